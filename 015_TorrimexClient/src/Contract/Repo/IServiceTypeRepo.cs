/*
 * Declares the client contract for service types, with query, get, create, update and delete
 * operations, and it extends no base contract.
 */
using System;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Dto.ServiceMasters;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface IServiceTypeRepo
    {
        Task<PageResult<ServiceTypeSummaryDto>> QueryServiceTypes(string oDataQueryOptions = null);

        Task<PageResult<ServiceTypeSummaryDto>> QueryServiceTypes(
            IRestQuery<ServiceTypeSummaryDto> query);

        Task<IQueryResult<ServiceTypeSummaryDto>> QueryServiceTypesContinuation(
            IRestQuery<ServiceTypeSummaryDto> query);

        /// <summary>
        /// GetDetail, create, update and GetSystemServiceType all return ServiceTypeSummaryDto, the
        /// same type the queries page over.
        /// </summary>
        Task<ServiceTypeSummaryDto> GetDetail(Guid id);

        Task<ServiceTypeSummaryDto> CreateServiceType(AddServiceTypeDto dto);
        Task<ServiceTypeSummaryDto> UpdateServiceType(UpdateServiceTypeDto dto);
        /// <summary>
        /// Looks up a type by a SystemServiceType enum value rather than by id.
        /// </summary>
        Task<ServiceTypeSummaryDto> GetSystemServiceType(SystemServiceType serviceType);
        Task<bool> Delete(Guid id);
    }
}
