/*
 * SKU cache: a key string is resolved to a SKU summary by GTIN, and that summary's Id fetches the
 * full SKU detail, which the base class caches.
 */
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Extensions;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class CacheableSkuRepo : CacheableRepoBase<string, SkuSummaryDto, SkuDetailDto>
    {
        private readonly ISkuRepo _skuRepo;

        public CacheableSkuRepo(ISkuRepo skuRepo)
        {
            _skuRepo = skuRepo;
        }

        /// <summary>
        /// Both lookups pass straight through to the SKU repository.
        /// </summary>
        protected override async Task<SkuDetailDto> GetDetailDtoAsync(Guid id)
        {
            var skuDetailDto = await _skuRepo.GetSku(id);
            return skuDetailDto;
        }

        protected override async Task<SkuSummaryDto> GetSummaryDtoAsync(string key)
        {
            var skuSummary = await _skuRepo.GetSkuSummaryByGtinAsync(key);
            return skuSummary;
        }
    }
}
