/*
 * Core snapshot fields on top of EntityDtoBase: name, place, UTC start and end, user and type. The
 * copy constructor lets EntityDtoBase copy its own members, then copies only the properties
 * declared here, a pattern SnapshotHeaderDto and SnapshotDetailDto repeat one level down.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Snapshots
{
    public class SnapshotSummaryDto : EntityDtoBase
    {
        public string Name { get; set; }
        public Guid PlaceId { get; set; }
        public DateTime StartTimeUtc { get; set; }
        public DateTime EndTimeUtc { get; set; }
        public Guid UserId { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SnapshotType SnapshotType { get; set; }

        public SnapshotSummaryDto()
        {
            
        }

        /// <summary>
        /// Because DeclaredProperties excludes inherited properties, each level copies only its
        /// own. Without base(dto), the EntityDtoBase members would not be copied.
        /// </summary>
        public SnapshotSummaryDto(SnapshotSummaryDto dto) : base(dto)
        {
            // A null dto is still passed to the base constructor first; this constructor then
            // returns with its own fields at their defaults.
            if (dto == null)
            {
                return;
            }
            var oType = typeof(SnapshotSummaryDto);

            var oValueProps = oType.GetTypeInfo().DeclaredProperties;

            foreach (var oProp in oValueProps)
            {
                if (oProp.CanWrite && oProp.CanRead)
                {
                    var oValue = oProp.GetValue(dto);
                    oProp.SetValue(this, oValue);
                }
            }
            
        }
    }
}
