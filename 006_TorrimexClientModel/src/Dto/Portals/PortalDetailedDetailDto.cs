/*
 * Combines a portal summary with its devices, its rules and its timing and threshold settings. The
 * copy constructor turns a PortalDetailDto into this type by reflection. It copies each property
 * whose name and type both match, so a property that differs in either stays at its default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalDetailedDetailDto : PortalSummaryDto
    {
        public IList<DeviceDetailDto> PortalDevices { get; set; }
        public IList<PortalRuleDetailDto> PortalRules { get; set; }

        public PortalDetailedDetailDto()
        {
            PortalDevices = new List<DeviceDetailDto>();
            PortalRules = new List<PortalRuleDetailDto>();
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so it creates the lists
        /// itself. A null source leaves an instance with empty lists.
        /// </summary>
        public PortalDetailedDetailDto(PortalDetailDto dto)
        {
            PortalDevices = new List<DeviceDetailDto>();
            PortalRules = new List<PortalRuleDetailDto>();

            if (dto == null) return;
            // GetRuntimeProperties on both types includes inherited members.
            var currentType = typeof(PortalDetailedDetailDto);
            var currentProperties = currentType.GetRuntimeProperties();

            var baseType = typeof(PortalDetailDto);
            var baseProperties = baseType.GetRuntimeProperties();

            foreach (var baseProperty in baseProperties)
            {
                // Matching needs both the name and the type. A property with the same name but
                // another type is skipped, so SetValue never gets a value of the wrong type.
                var currentProperty = currentProperties.FirstOrDefault(p => p.Name == baseProperty.Name && p.PropertyType == baseProperty.PropertyType);
                if (currentProperty != null)
                {
                    var val = baseProperty.GetValue(dto); //copy the property value over
                    currentProperty.SetValue(this, val);
                }
            }
        }
        public int ReaderConnectBackoffDelay { get; set; }

        public int OnlineTestPingDelay { get; set; }

        public int OnlineThreshold { get; set; }

        public int OfflineThreshold { get; set; }

        public int CacheFlushAmount { get; set; }

        public int CacheFlushInterval { get; set; }

        public int HeartBeatDuration { get; set; }

        public int HeartBeatMissedThreshold { get; set; }
    }
}
