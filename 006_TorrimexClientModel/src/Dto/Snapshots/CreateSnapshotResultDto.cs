/*
 * A snapshot id together with the item notifications reported as unresolved.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Snapshots
{
    public class CreateSnapshotResultDto
    {
        public Guid SnapshotId { get; set; }
        public IList<ItemNotificationDto> UnResolvedItems { get; set; }
    }
}
