/*
 * Extends the generic snapshot request with the order and place ids and notification settings.
 */
using Torrimex.Client.Model.Dto.Snapshots;
using System;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class AddOrderSnapshotDto : AddSnapshotDto<OrderSnapshotTagDto>
    {
        public AddOrderSnapshotDto()
        {
        }

        public AddOrderSnapshotDto(Guid orderId, Guid placeId, AddSnapshotDto<OrderSnapshotTagDto> dto)
        {
            OrderId = orderId;
            PlaceId = placeId;

            // With a null dto, only the two ids are set.
            if (dto == null)
                return;

            // DeclaredProperties holds only the properties declared directly on
            // AddSnapshotDto<OrderSnapshotTagDto>. Those with both a getter and a setter are
            // copied from dto onto this instance, and anything that type inherits is left unset.
            var properties = typeof(AddSnapshotDto<OrderSnapshotTagDto>).GetTypeInfo().DeclaredProperties;

            foreach (var property in properties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);

                    property.SetValue(this, value);
                }
            }
        }

        public Guid OrderId { get; set; }
        public Guid PlaceId { get; set; }
        public bool NotifyOnceComplete { get; set; }
        public Guid? NotificationRecipientId { get; set; }
    }
}
