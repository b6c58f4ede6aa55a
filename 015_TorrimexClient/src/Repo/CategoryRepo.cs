/*
 * Client for the category endpoints. Each method builds a relative URL from CategoryUri and passes
 * it, with any body, to the inherited Get, Post or Delete helpers, which return the deserialised
 * result. The query-object overloads turn the query into an OData string and call the string
 * overload, which makes sure the URL carries a $count option. The two Handle overrides turn failed
 * responses into CategoryRepoException.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Categories;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class CategoryRepo : WebRepo, ICategoryRepo
    {
        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer from the connectivity service, handler
        /// factory and transferer config, and passes CategoryUri.ServiceName to the base
        /// constructor.
        /// </summary>
        public CategoryRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig, IServerLocationService serverLocationService,
            ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig), transferAuthorisedConfig, serverLocationService, serialiser, CategoryUri.ServiceName)
        {
        }

        #region Query

        public async Task<PageResult<CategorySummaryDto>> QueryCategories(string oDataQueryOptions = null)
        {
            var url = CategoryUri.GetCategories;

            // Null or empty options leave the bare collection URL. Options without a leading '?'
            // get one, so "$top=10" and "?$top=10" both produce GetCategories + "?$top=10".
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                if (oDataQueryOptions[0] != '?')
                {
                    url += "?";
                }

                url += oDataQueryOptions;
            }


            // This is a substring test, so any "$count" (even "$count=false") leaves the URL
            // untouched. Otherwise "$count=true" is joined with '&' after existing options, or
            // with '?' when there are none: "?$top=10" becomes "?$top=10&$count=true".
            if (!url.Contains("$count"))
            {
                url += url.Contains("?") ? "&$count=true" : "?$count=true";
            }

            var result = await Get<PageResult<CategorySummaryDto>>(url);

            return result;
        }

        /// <summary>
        /// Reuses the string overload, so the same '?' and $count handling applies; a null query
        /// fails here before any request is sent.
        /// </summary>
        public async Task<PageResult<CategorySummaryDto>> QueryCategories(IRestQuery<CategorySummaryDto> query)
        {
            var returnVal = await QueryCategories(query.AsRestQuery());

            return returnVal;
        }

        public async Task<IQueryResult<CategorySummaryDto>> QueryCategoriesContinuation(
            IRestQuery<CategorySummaryDto> query)
        {
            // Sends the same request as the overload above, then passes the page and the original
            // query to AsQueryResult instead of returning the page directly.
            var pageResult = await QueryCategories(query.AsRestQuery());
            var returnVal = pageResult.AsQueryResult<CategorySummaryDto>(query);

            return returnVal;
        }

        #endregion

        #region CRUD

        public async Task<CategoryDetailDto> GetCategory(Guid id)
        {
            var url = CategoryUri.GetCategory(id);
            var dto = await Get<CategoryDetailDto>(url);

            return dto;
        }

        public async Task<CategoryDetailDto> CreateCategory(AddCategoryDto addDto)
        {
            var url = CategoryUri.CreateCategory;
            var dto = await Post<CategoryDetailDto>(addDto, url);

            return dto;
        }

        public async Task<CategoryDetailDto> UpdateCategory(UpdateCategoryDto updateDto)
        {
            var url = CategoryUri.UpdateCategory;
            // The update URL carries no id, so the category being changed is known only from the
            // posted DTO.
            var dto = await Post<CategoryDetailDto>(updateDto, url);

            return dto;
        }

        public async Task<bool> DeleteCategory(Guid id)
        {
            var url = CategoryUri.DeleteCategory(id);
            var result = await Delete(url);

            return result;
        }

        public async Task<System.Collections.Generic.IList<BulkUpsertResultDto>> BulkUpsertCategories(
            System.Collections.Generic.IList<BulkUpsertDimItemDto> items)
        {
            // The whole list goes in one request, and the reply is read as a List of per-item
            // results.
            var resultDtos = await Post<System.Collections.Generic.List<BulkUpsertResultDto>>(items, CategoryUri.BulkUpsert);
            return resultDtos;
        }

        #endregion

        #region IWebRepoErrorHandler

        /// <inheritdoc />
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The body is read before throwing so that the message reads url -- payload -- server
            // response; the returned task therefore always ends faulted.
            var serverResponse = await GetResponseString(responseMessage);
            throw new CategoryRepoException(url + " -- " + payload + " -- " + serverResponse);
        }

        /// <inheritdoc />
        public override Task Handle(System.Collections.Generic.IEnumerable<CustomResponseMessage> serverMessages,
            System.Net.HttpStatusCode statusCode,
            string url,
            string payload)
        {
            // This overload is not async, so the exception is thrown straight to the caller rather
            // than stored in a returned task.
            throw new CategoryRepoException(serverMessages, statusCode, url, payload);
        }

        #endregion
    }
}
