/*
 * Snapshot summary extended with place name, duration in seconds and total tag count.
 */
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Snapshots
{
    public class SnapshotHeaderDto : SnapshotSummaryDto
    {
        public string PlaceName { get; set; }
        public double DurationSeconds { get; set; }
        public int TotalTagCount { get; set; }

        public SnapshotHeaderDto()
        {
        }

        /// <summary>
        /// SnapshotSummaryDto copies the inherited fields first, then this loop adds the three
        /// declared here. A null dto leaves those three at empty or zero values.
        /// </summary>
        public SnapshotHeaderDto(SnapshotHeaderDto dto) : base(dto)
        {
            if (dto == null)
            {
                return;
            }

            var oType = typeof(SnapshotHeaderDto);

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
