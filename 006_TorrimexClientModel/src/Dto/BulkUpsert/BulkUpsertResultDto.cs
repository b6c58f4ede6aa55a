/*
 * Per-item outcome of a bulk upsert: the external reference, the resulting id if any, a status and
 * an error message.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.BulkUpsert
{
    public class BulkUpsertResultDto
    {
        public string ExternalRef { get; set; }
        public Guid? Id { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public BulkUpsertStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}
