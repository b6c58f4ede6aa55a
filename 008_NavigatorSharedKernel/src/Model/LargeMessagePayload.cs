/*
 * MassTransit MessageData<string> for a large string payload. The id constructor builds Address
 * from the id under a fixed internal host and sets HasValue true. The parameterless one leaves
 * every property at its default.
 */
using MassTransit;
using System;
using System.Threading.Tasks;

namespace Navigator.SharedKernel.Model
{
    public class LargeMessagePayload : MessageData<string>
    {
        public Task<string> Value { get; set; }

        public Uri Address { get; set; }

        public bool HasValue { get; set; }

        public string RawValue { get; set; }

        public Guid LargeMessageId { get; set; }

        public LargeMessagePayload() { }

        public LargeMessagePayload(Guid messageId)
        {
            var uriAsString = $"http://internal.torrimex/{ messageId}";
            this.LargeMessageId = messageId;
            this.Address = new UriBuilder(uriAsString).Uri;
            this.HasValue = true;
        }
    }
}
