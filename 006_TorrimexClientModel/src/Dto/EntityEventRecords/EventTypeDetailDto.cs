using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.EntityEventRecords
{
	/// <summary>
	/// Declares no members, so UpdateFromDetail finds no properties of its own to copy.
	/// </summary>
	public class EventTypeDetailDto : EventTypeSummaryDto
	{
        /// <summary>
        /// The record an offline sync keeps for this entity type; the sync finds it by name.
        /// </summary>
        public static Model.Sync.RepoSyncRecord ConfigureRepoSyncRecord(string entityName) =>
            new Model.Sync.RepoSyncRecord { Id = System.Guid.NewGuid(), EntityName = entityName };


	}
}
