/*
 * Gives typed access to print templates on a remote service. Each method builds a URI from
 * PrintTemplateUri and passes it to the inherited Get, Post or Delete helpers of WebRepo,
 * returning the DTO or page they produce. The string-based Query is the one place where query text
 * is assembled, and the IRestQuery overloads convert their query to text and route through it. The
 * two Handle overrides turn error responses into PrintTemplateRepoException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.ErrorHandlers;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.PrintTemplates;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class PrintTemplateRepo : WebRepo, IPrintTemplateRepo
    {
        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer from the connectivity service and
        /// handler factory, and gives the base PrintTemplateUri.ServiceName as its service name.
        /// </summary>
        public PrintTemplateRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser)
            : base(authenticationRepo, onlineConnectivityService,
                  new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), transferAuthorisedConfig,
                  serverLocationService, serialiser, PrintTemplateUri.ServiceName)
        {
        }

        /// <summary>
        /// Appends the caller's OData options to the list URI and always ensures a $count option is
        /// present. For example, "$top=10" becomes base + "?$top=10&amp;$count=true", while
        /// "?$top=10" is appended as given. Null or empty options give base + "?$count=true" when
        /// the base has no '?'.
        /// </summary>
        public async Task<PageResult<PrintTemplateDetailDto>> Query(string oDataQueryOptions = null)
        {
            var actualUri = PrintTemplateUri.GetPrintTemplates;

            // Options that already start with '?' are appended unchanged; otherwise a '?' is
            // inserted first.
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // Start with the query uri
                if (oDataQueryOptions[0] != '?')
                {
                    actualUri += "?";
                }

                actualUri += oDataQueryOptions;
            }

            // Ensure the count option if not supplied
            if (!actualUri.Contains("$count"))
            {
                // The outer test is a plain substring match, so a caller-supplied $count=false is
                // kept and no second $count is added. Here '&' or '?' is chosen by whether a query
                // string already exists.
                if (actualUri.Contains("?"))
                {
                    actualUri += "&$count=true";
                }
                else
                {
                    actualUri += "?$count=true";
                }
            }

            var result = await this.Get<PageResult<PrintTemplateDetailDto>>(actualUri);
            return result;
        }

        /// <inheritdoc />
        public async Task<PageResult<PrintTemplateDetailDto>> Query(IRestQuery<PrintTemplateDetailDto> query)
        {
            // Delegates to the string overload, so the $count handling applies here too.
            var result = await Query(query.AsRestQuery());
            return result;
        }

        /// <inheritdoc />
        public async Task<IQueryResult<PrintTemplateDetailDto>> QueryContinuation(IRestQuery<PrintTemplateDetailDto> query)
        {
            var printTemplates = await Query(query.AsRestQuery());
            // The page is converted using the original query object, not just its text form.
            return printTemplates.AsQueryResult(query);
        }

        public async Task<PrintTemplateDetailDto> Get(Guid id)
        {
            var actualUri = PrintTemplateUri.GetPrintTemplate(id);
            var result = await this.Get<PrintTemplateDetailDto>(actualUri);
            return result;
        }
        public async Task<PrintTemplateDetailDto> Create(PrintTemplateDetailDto dto)
        {
            var actualUri = PrintTemplateUri.CreatePrintTemplate;
            var result = await this.Post<PrintTemplateDetailDto>(dto, actualUri);
            return result;
        }

        /// <summary>
        /// Sends the DTO by POST, the same verb as Create; only the target URI differs.
        /// </summary>
        public async Task<PrintTemplateDetailDto> Update(PrintTemplateDetailDto dto)
        {
            var actualUri = PrintTemplateUri.UpdatePrintTemplate;
            var result = await this.Post<PrintTemplateDetailDto>(dto, actualUri);
            return result;
        }


        /// <summary>
        /// Returns the bool produced by the delete call for the id-specific URI.
        /// </summary>
        public async Task<bool> Delete(Guid id)
        {
            var actualUri = PrintTemplateUri.DeletePrintTemplate(id);
            var result = await Delete(actualUri);
            return result;
        }

        /// <summary>
        /// Reads the raw response body and throws it with the URL and payload, joined by " -- ", so
        /// this hook never completes normally.
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            var rawErrorString = await GetResponseString(responseMessage);
            throw new PrintTemplateRepoException($"{url} -- {payload} -- {rawErrorString}");
        }

        /// <summary>
        /// Wraps the server's structured messages and status code in the exception; the method
        /// throws instead of returning a Task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, String url, String payload)
        {
            throw new PrintTemplateRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
