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
        /// The converter is applied directly, since ItemConverterType does not act on a single value.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SystemEventType? EventType { get; set; }
        public string Filter { get; set; }
        public bool AutoDelete { get; set; }
        public DateTimeOffset DateCreated { get; set; }
    }
}
