/*
 * Looks up SKUs by GTIN through the SKU repository. One method queries the combined company prefix
 * and item reference; the other tries a barcode lookup and falls back to a query.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class SkuRepoExtensions
    {
        public static async Task<IList<SkuSummaryDto>> GetAssetListBySgtinAsync(this ISkuRepo skuRepo, string gtin)
        {
            // Matches SKUs whose prefix plus reference contains the GTIN, or is non-empty and at
            // least the GTIN. A null repository result is returned as null.
            var query = QueryBuilder<SkuSummaryDto>
                .NewQuery(s => s.CompanyPrefix + s.ItemReference, gtin, ComparisonOperator.Contains)
                .OrOpenGroup()
                .And(p => p.CompanyPrefix + p.ItemReference, gtin, ComparisonOperator.GreaterThanOrEqual)
                .And(p => p.CompanyPrefix + p.ItemReference, "", ComparisonOperator.NotEquals)
                .CloseGroup()
                .Build();

            return (await skuRepo.QuerySkus(query))?.ToList();
        }
        
        public static async Task<SkuSummaryDto> GetSkuSummaryByGtinAsync(this ISkuRepo skuRepo, string gtin)
        {
            SkuSummaryDto sku = null;
            // Pads the GTIN to 13 characters with leading zeros, so "12345678" becomes
            // "0000012345678"; longer input is left unchanged.
            var paddedGtin = gtin.PadLeft(13, '0');
            try
            {
                // Only a thrown error triggers the fallback query, on the unpadded SKU number or
                // the padded barcode. A null result without an error is returned as is.
                sku = await skuRepo.GetSkuWithBarcode(paddedGtin); 
            }
            catch (System.Exception)
            {
                var query = QueryBuilder<SkuSummaryDto>
                .NewQuery(x => x.SkuNumber, gtin, ComparisonOperator.Equals)
                .Or(x => x.BarcodeNumber, paddedGtin, ComparisonOperator.Equals)
                .Build();

                return (await skuRepo.QuerySkus(query))?.ToList().FirstOrDefault();
            }
            return sku;
        }
    }
}
