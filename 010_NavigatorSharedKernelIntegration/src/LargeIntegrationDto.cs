/*
 * Defines a settable string message-data carrier and a generic integration DTO that carries a list
 * of typed payloads plus one optional large string payload.
 */
using MassTransit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class LargeMessagePayload : MessageData<string>, IMessageData
    {
        public Task<string> Value { get; set; }
        public Uri Address { get; set; }
        public bool HasValue { get; set; }
        public string RawValue { get; set; }

        public LargeMessagePayload()
        {
        }
    }
    public class LargeIntegrationDto<T> : IntegrationDto
    {
        public IList<IntegrationPayload<T>> PayloadCollection { get; set; }

        /// <summary>
        /// Typed as MessageData&lt;string&gt;, so a LargeMessagePayload or any other implementation
        /// fits here.
        /// </summary>
        public MessageData<string> LargePayload { get; set; }

        public LargeIntegrationDto(Guid messageId)
        {
            MessageId = messageId;
        }

        public LargeIntegrationDto()
        {
        }

        /// <summary>
        /// Gives only T's short name, so LargeIntegrationDto&lt;List&lt;int&gt;&gt; prints
        /// "List`1".
        /// </summary>
        public override string ToString()
        {
            return typeof(T).Name;
        }
    }
}
