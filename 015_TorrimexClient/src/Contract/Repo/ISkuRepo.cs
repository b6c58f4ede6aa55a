/*
 * Declares the client contract for SKUs and extends the base SKU, web and media-upload contracts
 * with lookups by property, batch dto, search and barcode.
 */
#region

using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Skus;



#endregion

namespace Torrimex.Client.Contract.Repo
{
    public interface ISkuRepo : IBaseSkuRepo, IBaseWebRepo, IUploadMediaRepo<SkuDetailDto>
    {
        Task<IList<SkuDetailDto>> GetSkusWithProperty(string propertyName, string propertyValue);

        Task<List<SkuDetailDto>> GetDetailedSkus(GetDetailedSkusDto dto);

        /// <summary>
        /// Search and the barcode lookup return SkuSummaryDto, while the property and batch lookups
        /// return SkuDetailDto.
        /// </summary>
        Task<IList<SkuSummaryDto>> SearchSkus(SearchCollectionDto searchSkuQueryDto);

        /// <summary>
        /// The SKU with the given barcode.
        /// </summary>
        Task<SkuSummaryDto> GetSkuWithBarcode(string barcode);
    }
}
