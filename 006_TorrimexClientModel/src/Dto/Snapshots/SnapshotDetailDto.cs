/*
 * Snapshot summary with its tag records and item ids. The copy constructor lets SnapshotSummaryDto
 * copy its fields and then copies the two lists declared here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Snapshots
{
    public class SnapshotDetailDto : SnapshotSummaryDto
    {
        public List<SnapshotTagDto> Tags { get; set; }
        public List<Guid> Items { get; set; }

        /// <summary>
        /// Sets Id to Guid.Empty explicitly, and both lists start empty.
        /// </summary>
        public SnapshotDetailDto()
        {
            Id = Guid.Empty;
            Tags = new List<SnapshotTagDto>();
            Items = new List<Guid>();
        }

        public SnapshotDetailDto(SnapshotDetailDto dto) : base(dto)
        {
            // A null dto returns here, after base(dto) has run. Tags and Items stay null, because
            // this constructor does not chain to the default one.
            if (dto == null)
            {
                return;
            }

            var oType = typeof(SnapshotDetailDto);

            var oValueProps = oType.GetTypeInfo().DeclaredProperties;

            foreach (var oProp in oValueProps)
            {
                // The lists are assigned by reference, so the copy shares them with dto.
                if (oProp.CanWrite && oProp.CanRead)
                {
                    var oValue = oProp.GetValue(dto);
                    oProp.SetValue(this, oValue);
                }
            }
        }

    }
}
