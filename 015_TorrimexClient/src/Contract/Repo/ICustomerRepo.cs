/*
 * Declares customer operations on the web API: a paged query by OData string or typed IRestQuery,
 * and a continuation query that returns an IQueryResult. It also covers lookup by id, create from
 * AddCustomerDto, update from UpdateCustomerDto, and delete with a bool result. Unlike most
 * sibling repositories here, it does not extend IBaseWebRepo.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Customers;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface ICustomerRepo
    {
        Task<PageResult<CustomerSummaryDto>> QueryCustomers(string oDataQueryOptions = null);
        Task<PageResult<CustomerSummaryDto>> QueryCustomers(IRestQuery<CustomerSummaryDto> query);
        Task<IQueryResult<CustomerSummaryDto>> QueryCustomersContinuation(IRestQuery<CustomerSummaryDto> query);
        Task<CustomerDetailDto> GetCustomerById(Guid id);
        Task<CustomerDetailDto> CreateCustomer(AddCustomerDto addDto);
        Task<CustomerDetailDto> UpdateCustomer(UpdateCustomerDto dto);
        Task<bool> DeleteCustomer(Guid id);
    }
}
