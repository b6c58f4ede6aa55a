/*
 * Wraps the department endpoints of a remote service in typed async calls. Each method picks a
 * relative address from DepartmentUri, hands it to the inherited Get, Post or Delete helper, and
 * returns the deserialised body unchanged. The paged queries all funnel into the string-based
 * QueryDepartments, so OData options built from an IRestQuery and raw option strings reach the
 * same endpoint the same way. The two Handle overrides turn failures into DepartmentRepoException:
 * one carries the server's structured messages and status code, the other a flat text built from
 * the url, the payload and the response body.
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
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Departments;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class DepartmentRepo : WebRepo, IWebRepoErrorHandler,IDepartmentRepo
    {
        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer over the same connectivity service it
        /// passes to the base, and hands DepartmentUri.ServiceName to the base with the other
        /// dependencies.
        /// </summary>
        public DepartmentRepo(
            IAuthenticationRepo authenticationRepo,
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
                serialiser, DepartmentUri.ServiceName)
        {
        }


        public async Task<PageResult<DepartmentSummaryDto>> QueryDepartments(string oDataQueryOptions = null)
        {
            // The option string, which defaults to null, is applied to the department list address
            // through ApplyOdataQueryOptions before the Get; both typed overloads below end up
            // here.
            var result = await Get<PageResult<DepartmentSummaryDto>>(DepartmentUri.GetDepartments.ApplyOdataQueryOptions(oDataQueryOptions));
            return result;
        }

        public async Task<PageResult<DepartmentSummaryDto>> QueryDepartments(IRestQuery<DepartmentSummaryDto> query)
        {
            // Converts the typed query into its OData option string with AsRestQuery and reuses
            // the string overload, so both overloads hit the same endpoint.
            var pageResult = await QueryDepartments(query.AsRestQuery());
            return pageResult;
        }

        public async Task<IQueryResult<DepartmentSummaryDto>> QueryDepartmentsContinuation(IRestQuery<DepartmentSummaryDto> query)
        {
            // Sends the same request as the typed QueryDepartments, then wraps the page with
            // AsQueryResult, passing the original query in as well.
            var pageResult = await QueryDepartments(query.AsRestQuery());
            return pageResult.AsQueryResult(query);
        }

        public async Task<DepartmentDetailDto> GetDepartmentById(Guid id)
        {
            // The four single-department reads differ only in the address builder and the DTO
            // shape, ranging from plain detail to people, items or full detail.
            var uri = DepartmentUri.GetDepartment(id);
            var result = await Get<DepartmentDetailDto>(uri);
            return result;
        }

        public async Task<DepartmentPeopleDetailDto> GetDepartmentWithPeopleById(Guid id)
        {
            var uri = DepartmentUri.GetDepartmentWithPeople(id);
            var result = await Get<DepartmentPeopleDetailDto>(uri);
            return result;
        }
        public async Task<DepartmentItemsDetailDto> GetDepartmentWithItemsById(Guid id)
        {
            var uri = DepartmentUri.GetDepartmentWithItems(id);
            var result = await Get<DepartmentItemsDetailDto>(uri);
            return result;
        }
        public async Task<DepartmentFullDetailDto> GetDepartmentFullById(Guid id)
        {
            var uri = DepartmentUri.GetDepartmentFullDetail(id);
            var result = await Get<DepartmentFullDetailDto>(uri);
            return result;
        }

        public async Task<IList<DepartmentSummaryDto>> GetMyDepartments()
        {
            var uri = DepartmentUri.GetMyDepartments;
            // The body is read as a concrete List and returned through the IList signature; the
            // other GetMy methods follow the same pattern with richer DTOs.
            var result = await Get<List<DepartmentSummaryDto>>(uri);
            return result;
        }

        public async Task<IList<DepartmentDetailDto>> GetMyDetailDepartments()
        {
            var uri = DepartmentUri.GetMyDepartmentsDetail;
            var result = await Get<List<DepartmentDetailDto>>(uri);
            return result;
        }
        public async Task<IList<DepartmentPeopleDetailDto>> GetMyDetailDepartmentsWithPeople()
        {
            var uri = DepartmentUri.GetMyDepartmentsDetailWithPeople;
            var result = await Get<List<DepartmentPeopleDetailDto>>(uri);
            return result;
        }
        public async Task<IList<DepartmentItemsDetailDto>> GetMyDetailDepartmentsWithItems()
        {
            var uri = DepartmentUri.GetMyDepartmentsDetailWithItems;
            var result = await Get<List<DepartmentItemsDetailDto>>(uri);
            return result;
        }
        public async Task<IList<DepartmentFullDetailDto>> GetMyDetailDepartmentsFull()
        {
            var uri = DepartmentUri.GetMyDepartmentsDetailFull;
            var result = await Get<List<DepartmentFullDetailDto>>(uri);
            return result;
        }

        public async Task<IList<PersonSummaryDto>> GetMyPeopleInMyDepartments()
        {
            var uri = DepartmentUri.GetMyPeopleInMyDepartments;
            var result = await Get<List<PersonSummaryDto>>(uri);
            return result;
        }

        public async Task<DepartmentDetailDto> CreateDepartment(AddDepartmentDto addDto)
        {
            var uri = DepartmentUri.CreateDepartment;
            var result = await Post<DepartmentDetailDto>(addDto, uri);
            return result;
        }

        public async Task<DepartmentDetailDto> UpdateDepartment(UpdateDepartmentDto dto)
        {
            var uri = DepartmentUri.UpdateDepartment;
            // Updates go out as POST to a fixed address that takes no id, so the department being
            // changed can only be identified inside the DTO.
            var result = await Post<DepartmentDetailDto>(dto, uri);

            return result;
        }

        public async Task<DepartmentDetailDto> UpdateDepartmentPeople(UpdateDepartmentPeopleDto dto)
        {
            var uri = DepartmentUri.UpdateDepartmentPeople;
            var result = await Post<DepartmentDetailDto>(dto, uri);

            return result;
        }

        public async Task<bool> UpdateDepartmentStructure(IList<UpdateDepartmentBowersDto> dto)
        {
            var uri = DepartmentUri.UpdateDepartmentStructure;
            // Uses the non-generic Post, which yields only a bool instead of a deserialised DTO,
            // and sends the whole list in one request.
            var result = await Post(dto, uri);

            return result;
        }

        public async Task<bool> DeleteDepartment(Guid id)
        {
            var uri = DepartmentUri.DeleteDepartment(id);
            // The id is part of the address, and the caller learns only the bool that Delete
            // returns.
            var result = await Delete(uri);
            return result;

        }



        #region Error Handlers
    
        public override Task Handle(
            IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode, 
            string url, 
            string payload)
        {
            // The method is not async, so this exception is thrown straight out of the call rather
            // than stored in a returned Task.
            throw new DepartmentRepoException(serverMessages,statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            var responseMsg = await GetResponseString(responseMessage);
            // Joins the url, payload and response body with " -- ". For example, url
            // "departments", payload "{}" and body "bad" become "departments -- {} -- bad".
            // Because the method is async, the exception surfaces when the returned Task is
            // awaited.
            throw new DepartmentRepoException(url + " -- " + payload + " -- " + responseMsg);
        }
        #endregion
    }
}
