/*
 * Bulk SKU upsert request: a list of SKUs plus an UpsertKey enum serialised through
 * TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.BulkUpsert
{
    public class BulkUpsertSkuDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuUpsertKey UpsertKey { get; set; }
        public IList<UpsertSkuDto> Skus { get; set; }
    }
}
