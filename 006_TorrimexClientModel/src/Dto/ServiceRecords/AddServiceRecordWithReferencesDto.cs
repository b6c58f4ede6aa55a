using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Dto.ServiceMasters;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    /// <summary>
    /// Holds full referenced objects next to the base ids. Nothing in this class keeps the two in
    /// step.
    /// </summary>
    public class AddServiceRecordWithReferencesDto : AddServiceRecordDto
    {
        /// <summary>
        /// This is for the user to choose a service master
        /// </summary>
        public ServiceMasterDetailDto ServiceMaster { get; set; } = new ServiceMasterDetailDto();

        /// <summary>
        /// These reference objects start as empty instances, not null, until they are replaced.
        /// </summary>
        public PlaceDetailDto FromPlace { get; set; } = new PlaceDetailDto();

        public PlaceDetailDto ToPlace { get; set; } = new PlaceDetailDto();

        public ReasonDetailDto Reason { get; set; } = new ReasonDetailDto();

        // Info is just for display read only data
        public List<GenericReadExtendedPropertyDto> ReadExtendedProperties { get; set; } = new List<GenericReadExtendedPropertyDto>();
    }
}
