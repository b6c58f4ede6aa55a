using Torrimex.Client.Model.Conversion;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.SystemEventSubscriptions
{
    public class SystemEventSubscriptionSummaryDto
    {
        public Guid Id { get; set; }
        public Guid SubscriberId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// ItemConverterType does not act on a single value, so it has no effect here.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(TolerantStringEnumConverter))]
        public SystemEventType? EventType { get; set; }
        public string Filter { get; set; }
        public bool AutoDelete { get; set; }
        public DateTimeOffset DateCreated { get; set; }
    }
}
