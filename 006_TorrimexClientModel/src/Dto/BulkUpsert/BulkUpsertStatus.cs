/*
 * Outcome of each record in a bulk upsert, with fixed values 0 to 3.
 */
namespace Torrimex.Client.Model.Dto.BulkUpsert;

public enum BulkUpsertStatus
{
    Created = 0,
    Updated = 1,
    Unchanged = 2,
    Failed = 3
}
