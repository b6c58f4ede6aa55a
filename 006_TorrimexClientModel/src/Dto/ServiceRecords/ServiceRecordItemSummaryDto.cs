/*
 * Item line of a service record, linking a service record id and an item id with a tag, notes,
 * three free attributes and a creation time. ItemName, TagNumber, Notes and the three attributes
 * carry WebTableProperty with the ServiceRecordItemSummaryList key; the ids, ServiceCode and
 * DateCreated carry none.
 */
using Torrimex.Client.Model.Internal;
using System;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class ServiceRecordItemSummaryDto    
    {
        public Guid Id { get; set; }

        public Guid ServiceRecordId { get; set; }

        public string ServiceCode { get; set; }

        public Guid ItemId { get; set; }

        [WebTableProperty("ServiceRecordItemSummaryList")]
        public string ItemName { get; set; }

        [WebTableProperty("ServiceRecordItemSummaryList")]
        public string TagNumber { get; set; }

        /// <summary>
        /// Notes and the three attributes also carry CustomisableProperty, while ItemName and
        /// TagNumber do not.
        /// </summary>
        [WebTableProperty("ServiceRecordItemSummaryList"), CustomisableProperty]
        public string Notes { get; set; }

        [WebTableProperty("ServiceRecordItemSummaryList"), CustomisableProperty]
        public string Attribute1 { get; set; }

        [WebTableProperty("ServiceRecordItemSummaryList"), CustomisableProperty]
        public string Attribute2 { get; set; }

        [WebTableProperty("ServiceRecordItemSummaryList"), CustomisableProperty]
        public string Attribute3 { get; set; }

        /// <summary>
        /// This is a plain DateTime, unlike the DateTimeOffset stamps on ServiceRecordReportDto, so
        /// no offset is carried.
        /// </summary>
        public DateTime DateCreated { get; set; }
    }
}
