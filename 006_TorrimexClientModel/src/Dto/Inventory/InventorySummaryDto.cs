/*
 * Describes one inventory count: its name, type, state and place. The two enum properties go
 * through TolerantStringEnumConverter in Json.NET, and StartedOn and CompletedOn may be null.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Inventory
{
    /// <summary>
    /// An inventory count of a place and the state it has reached.
    /// </summary>
    public class InventorySummaryDto : EntityDtoBase
    {
        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Navigator.SharedKernel.Enums.InventoryType InventoryType { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public InventoryStateType State { get; set; }

        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public DateTimeOffset? StartedOn { get; set; }
        public DateTimeOffset? CompletedOn { get; set; }
    }
}
