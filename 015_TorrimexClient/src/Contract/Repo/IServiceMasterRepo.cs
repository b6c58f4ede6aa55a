/*
 * Declares the client contract for service masters, with query, detail, create, update and delete
 * operations, and it extends no base contract.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ServiceMasters;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface IServiceMasterRepo
    {
        Task<PageResult<ServiceMasterSummaryDto>> QueryServices(string oDataQueryOptions = null);

        Task<PageResult<ServiceMasterSummaryDto>> QueryServices(
            IRestQuery<ServiceMasterSummaryDto> query);

        Task<IQueryResult<ServiceMasterSummaryDto>> QueryServicesContinuation(
            IRestQuery<ServiceMasterSummaryDto> query);

        Task<ServiceMasterDetailDto> GetDetail(Guid id);
        /// <summary>
        /// Takes a nullable long cutoff and returns only ids, not dtos.
        /// </summary>
        Task<List<Guid>> GetDeletedServices(long? deletedOnOrAfter);
        Task<ServiceMasterDetailDto> CreateService(AddServiceMasterDto dto);
        Task<ServiceMasterDetailDto> UpdateService(UpdateServiceMasterDto dto);
        Task<bool> Delete(Guid id);
    }
}
