/*
 * Request for a snapshot tied to an inventory. It is built by copying an existing snapshot request
 * and then adding the inventory id and notification fields.
 */
using Torrimex.Client.Model.Dto.Snapshots;
using System;
using System.ComponentModel;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Inventory
{
    public class AddInventorySnapshotDto : AddSnapshotDto<SnapshotTagDto>
    {
        public AddInventorySnapshotDto(
            Guid inventoryId,
            AddSnapshotDto<SnapshotTagDto> snapshotDto = null,
            bool notifyOnceComplete = false,
            Guid? notificationRecipientId = null)
        {
            this.InventoryId = inventoryId;
            this.NotifyOnceComplete = notifyOnceComplete;
            this.NotificationRecipientId = notificationRecipientId;

            // With a null source, every inherited snapshot property keeps its default and only the
            // three fields above are set.
            if (snapshotDto == null)
            {
                return;
            }

            // DeclaredProperties returns only the properties declared on
            // AddSnapshotDto<SnapshotTagDto> itself, not those it inherits from its own bases.
            // Each property that can be both read and written is copied by reference, so any list
            // in the source is shared, not cloned.
            var dtoProperties = typeof(AddSnapshotDto<SnapshotTagDto>).GetTypeInfo().DeclaredProperties;
            foreach (var property in dtoProperties)
            {
                if (!property.CanWrite || !property.CanRead)
                {
                    continue;
                }
                var propertyValue = property.GetValue(snapshotDto);
                property.SetValue(this, propertyValue);
            }
        }

        public Guid InventoryId { get; set; }

        public bool NotifyOnceComplete { get; set; }

        public Guid? NotificationRecipientId { get; set; }

        /// <summary>
        /// Defaults to true and is hidden from IntelliSense, but it is still public like the rest.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ReturnResultDto { get; set; } = true;
    }
}
