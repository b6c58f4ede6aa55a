/*
 * Service record row on EntityDtoBase whose display fields are tagged with WebTableProperty using
 * the ServiceRecordSummaryList key, most of them also with CustomisableProperty. The id fields and
 * MoveItemsOnComplete carry neither attribute. Status is the ServiceRecordStatus enum, read and
 * written through TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Internal;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class ServiceRecordSummaryDto : EntityDtoBase 
    {
        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string ServiceNumber { get; set; }

        /// <summary>
        /// Ids such as this one stay untagged, and the matching display text, here
        /// ServiceMasterCode, is the tagged property.
        /// </summary>
        public Guid ServiceMasterId { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string ServiceMasterCode { get; set; }

        public Guid? FromPlaceId { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string FromPlaceName { get; set; }

        public Guid? ToPlaceId { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string ToPlaceName { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string Notes { get; set; }

        /// <summary>
        /// Adjusted and manual quantities are nullable, so an absent value stays distinct from
        /// zero, while requested and scanned quantities always hold a number, 0 by default.
        /// </summary>
        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public int? AdjustedQty { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public int? ManualQty { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public int RequestedQty { get; set; }
        
        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public int ScannedQty { get; set; }

        public Guid? ReasonId { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string ReasonDescription { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty, JsonConverter(typeof(TolerantStringEnumConverter))]
        public ServiceRecordStatus Status { get; set; }

        /// <summary>
        /// CompletedOn is tagged with WebTableProperty but, unlike the other tagged fields, not
        /// with CustomisableProperty; it stays null until a completion time is set.
        /// </summary>
        [WebTableProperty("ServiceRecordSummaryList")]
        public DateTimeOffset? CompletedOn { get; set; }

        /// <summary>
        /// Carries no attributes, and is the one flag here that UpdateServiceRecordDto also sends
        /// back.
        /// </summary>
        public bool MoveItemsOnComplete { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string Attribute1 { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string Attribute2 { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public string Attribute3 { get; set; }

        [WebTableProperty("ServiceRecordSummaryList"), CustomisableProperty]
        public DateTimeOffset? ScheduledDate { get; set; }
    }
}
