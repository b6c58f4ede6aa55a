/*
 * Pairs an order snapshot request with a ProcessAs choice, which goes through
 * TolerantStringEnumConverter in JSON. It copies the remaining fields from an existing
 * AddOrderSnapshotDto.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class AppendTagsToOrderDto : AddOrderSnapshotDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ProcessAppendTagsAs ProcessAs { get; set; }

        /// <summary>
        /// The base call already copies the generic snapshot properties. With a null dto, both ids
        /// fall back to Guid.Empty.
        /// </summary>
        public AppendTagsToOrderDto(ProcessAppendTagsAs processAs, AddOrderSnapshotDto dto = null) : base(dto?.OrderId ?? Guid.Empty, dto?.PlaceId ?? Guid.Empty, dto)
        {
            ProcessAs = processAs;

            if (dto == null)
                return;

            // This second pass copies the properties declared on AddOrderSnapshotDto itself. That
            // includes NotifyOnceComplete and NotificationRecipientId, which the base constructor
            // never sets.
            var properties = typeof(AddOrderSnapshotDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in properties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);

                    property.SetValue(this, value);
                }
            }
        }
    }
}
