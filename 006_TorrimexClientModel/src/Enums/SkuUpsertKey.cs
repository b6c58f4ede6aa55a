/*
 * Field that matches existing SKUs in an upsert. It is read with the tolerant converter, so
 * unknown text becomes Id, the value 0.
 */
using Torrimex.Client.Model.Conversion;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Enums;

[JsonConverter(typeof(TolerantStringEnumConverter))]
public enum SkuUpsertKey
{
    Id,
    ExternalRef,
    SkuNumber,
    BarcodeNumber
}
