using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Skus;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{

    /// <summary>
    /// Offline Backed SKU Repository.
    /// </summary>
    public interface IOfflineBackedSkuRepo : IOfflineRepoBase<SkuSummaryDto, SkuDetailDto>, IBaseSkuRepo, IUploadMediaRepo<SkuDetailDto>
    {

        /// <summary>
        /// Delete an Sku.
        /// </summary>
        /// <param name="itemId">The id of the Sku.</param>
        Task<bool> DeleteSku(Guid itemId, bool addToCache = true);

        /// <summary>
        /// Create an Sku.
        /// </summary>
        /// <param name="addDto">Sku object to add.</param>
        Task<SkuDetailDto> CreateSku(AddSkuDto addDto, bool addToCache = true);

        /// <summary>
        /// Update an Sku.
        /// </summary>
        /// <param name="updateDto">Sku object to update.</param>
        Task<SkuDetailDto> UpdateSku(UpdateSkuDto updateDto, bool addToCache = true);

    }
}
