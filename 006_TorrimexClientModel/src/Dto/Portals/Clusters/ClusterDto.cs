/*
 * Holds a cluster of tags with optional event and in/out place ids, plus the rule type and action
 * flags that decide what is done with it. The extension method reads RuleActions as a bit mask and
 * treats zero as moving items.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals.Clusters
{
    public class ClusterDto : ICacheable
    {
        public IList<ClusterTagDto> Tags {get;set;}
        public Guid? EventId { get; set; }
        public Guid? PlaceInId { get; set; }
        public Guid? PlaceOutId { get; set; }
        public string PlaceTagNumber { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalRuleType RuleType { get; set; }
        public int RuleActions { get; set; }

        [Obsolete("Replaced by PlaceInId")]
        public Guid? PlaceId
        {
            get => PlaceInId;
            // A null write is ignored, so this alias can never clear PlaceInId.
            set { if (value != null) { PlaceInId = value;} }
        }

        public ClusterDto()
        {
            // Id starts as the string form of an empty Guid rather than null.
            Id = Guid.Empty.ToString();
            Tags = new List<ClusterTagDto>();
        }
         public string Id { get; set; }
    }

    public static class  ClusterDtoExtensions
    {
        /// <summary>
        /// Returns true for the MoveItems Flag if
        /// No flags are set (legacy mode)
        /// The flag is explicitly set
        /// </summary>
        public static bool HasConfiguredAction(this ClusterDto cluster, PortalRuleAction mode)
        {
            if (cluster.RuleActions == 0 && mode == PortalRuleAction.MoveItems) return true;

            // With RuleActions 5 and a mode of 4, 5 & 4 is 4, so the result is true. A mode that
            // combines several flags needs all of them set.
            return (cluster.RuleActions & (int)mode) == (int)mode;
        }
    }
}
