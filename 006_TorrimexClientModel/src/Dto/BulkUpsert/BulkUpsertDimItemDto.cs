/*
 * One bulk upsert item: external reference, name, the parent's external reference and extra string
 * fields.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.BulkUpsert
{
    public class BulkUpsertDimItemDto
    {
        public string ExternalRef { get; set; }
        public string Name { get; set; }
        public string ParentExternalRef { get; set; }
        public IDictionary<string, string> ExtraFields { get; set; }
    }
}
