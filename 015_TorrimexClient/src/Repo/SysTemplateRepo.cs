/*
 * Reads system templates from a web service: a paged OData listing of template summaries, and
 * detail lookups by id or by device, portal rule or agent name. Every read builds a relative URL
 * from SysTemplateUri and passes it to the inherited Get, typed with the expected result. The base
 * class is given a SimpleHttpTransferer built here and the SysTemplateUri service name. The
 * typed-query overloads reduce to the string overload through AsRestQuery. The two Handle
 * overrides throw TemplateRepoException with the url, payload and response details.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;

using Torrimex.Client.Contract.Service;
using Torrimex.Client.Contract.Http;

using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Config;

using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;

namespace Torrimex.Client.Repo
{
	public class SysTemplateRepo : WebRepo, ISysTemplateRepo
	{
		/// <summary>
		/// The transferer is not injected: each repo builds its own from the connectivity service
		/// and the handler factory.
		/// </summary>
		public SysTemplateRepo(IAuthenticationRepo authenticationRepo,
			ITorrimexOnlineConnectivityService onlineConnectivityService, 
			IHttpClientHandlerFactory httpClientHandlerFactory,
			IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
			IServerLocationService serverLocationService, 
			ISerialiserService serialiser)
			: base(
				  authenticationRepo, 
				  onlineConnectivityService, 
				  new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), 
				  transferAuthorisedConfig, 
				  serverLocationService, 
				  serialiser, 
				  SysTemplateUri.ServiceName)
		{

		}

		#region ISysTemplateRepo implementation

		public async Task<Model.PageResult<Model.Dto.Templates.TemplateSummaryDto>> QuerySysTemplates(string oDataQueryOptions = null)
		{
			//OData: '?' is optional for a query. But we want to ensure it is always there.
			//We will also include the count by default to enable paging - if required.

			var queryUrl = SysTemplateUri.GetSysTemplates;

			// Null or empty options leave the bare listing URL, which then gains only
			// "?$count=true".
			if (!string.IsNullOrEmpty(oDataQueryOptions))
			{
				// Example: "$top=10" becomes the listing URL plus "?$top=10", while "?$top=10" is
				// appended unchanged, so the separator is never doubled.
				if (oDataQueryOptions[0] != '?')
					queryUrl += "?";

				queryUrl += oDataQueryOptions;
			}


			// A "$count" already present, even "$count=false", is kept as the caller wrote it.
			// Otherwise "?$top=10" ends as "?$top=10&$count=true". The '?' test looks at the whole
			// URL built so far.
			if (!queryUrl.Contains("$count"))
			{
				//We always set to return a count for pagination.
				if (queryUrl.Contains("?"))
					queryUrl += "&$count=true";
				else
					queryUrl += "?$count=true";
			}

			var result = await Get<Model.PageResult<Model.Dto.Templates.TemplateSummaryDto>>(queryUrl);
			return result;
		}

		public async Task<Model.PageResult<Model.Dto.Templates.TemplateSummaryDto>> QuerySysTemplates(Model.Query.IRestQuery<Model.Dto.Templates.TemplateSummaryDto> query)
		{
			// Going through the string overload means typed queries get the same '?' and $count
			// handling.
			var pagedResult = await QuerySysTemplates(query.AsRestQuery());
			return pagedResult;
		}

		public async Task<Model.Query.IQueryResult<Model.Dto.Templates.TemplateSummaryDto>> QuerySysTemplatesContinuation(Model.Query.IRestQuery<Model.Dto.Templates.TemplateSummaryDto> query)
		{
			var pagedResult = await QuerySysTemplates(query.AsRestQuery());
			// The page is converted with the original query, so the caller gets the continuation
			// form rather than the raw PageResult.
			return pagedResult.AsQueryResult(query);
		}

		public async Task<Model.Dto.Templates.TemplateDetailDto> GetSysTemplateById(Guid id)
		{
			var url = SysTemplateUri.GetSysTemplate(id);

			var result = await Get<Model.Dto.Templates.TemplateDetailDto>(url);
			return result;
		}

		public async Task<Model.Dto.Templates.TemplateDetailDto> GetDeviceTemplate(string name)
		{
			var url = SysTemplateUri.GetDeviceTemplate(name);

			var result = await Get<Model.Dto.Templates.TemplateDetailDto>(url);
			return result;
		}

		public async Task<Model.Dto.Templates.TemplateDetailDto> GetDeviceTemplateFor(Model.Enums.DeviceType deviceType)
		{
			// The enum member's name from ToString() becomes the template name on the same
			// endpoint as GetDeviceTemplate, so renaming a member changes the requested URL.
			var url = SysTemplateUri.GetDeviceTemplate(deviceType.ToString());

			var result = await Get<Model.Dto.Templates.TemplateDetailDto>(url);
			return result;
		}

		public async Task<Model.Dto.Templates.TemplateDetailDto> GetPortalRuleTemplate(string name)
		{
			var url = SysTemplateUri.GetPortalRuleTemplate(name);

			var result = await Get<Model.Dto.Templates.TemplateDetailDto>(url);
			return result;
		}

		public async Task<Model.Dto.Templates.TemplateDetailDto> GetPortalRuleTemplateFor(Model.Enums.PortalRuleType ruleType)
		{
			var url = SysTemplateUri.GetPortalRuleTemplate(ruleType.ToString());

			var result = await Get<Model.Dto.Templates.TemplateDetailDto>(url);
			return result;
		}

		public async Task<Model.Dto.Templates.TemplateDetailDto> GetAgentTemplate(string name)
		{
			var url = SysTemplateUri.GetAgentTemplate(name);

			var result = await Get<Model.Dto.Templates.TemplateDetailDto>(url);
			return result;
		}

		public async Task<Model.Dto.Templates.TemplateDetailDto> GetAgentTemplateFor(Model.Enums.LicenseAgentType agentType)
		{
			var url = SysTemplateUri.GetAgentTemplate(agentType.ToString());

			var result = await Get<Model.Dto.Templates.TemplateDetailDto>(url);
			return result;
		}

		#endregion

		#region IWebRepoErrorHandler implementation

		/// <summary>
		/// The response body is awaited before throwing so the message carries url, request payload
		/// and body joined by " -- ".
		/// </summary>
		public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
		{
			var responsePayload = await GetResponseString(responseMessage);

			throw new TemplateRepoException(url + " -- " + payload + " -- " + responsePayload);
		}

		/// <summary>
		/// This overload is not async, so the exception is thrown directly to the caller instead of
		/// inside a returned Task.
		/// </summary>
		public override Task Handle(IEnumerable<Model.Responses.CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
		{
			throw new TemplateRepoException(serverMessages, statusCode, url, payload);
		}

		#endregion
	}
}
