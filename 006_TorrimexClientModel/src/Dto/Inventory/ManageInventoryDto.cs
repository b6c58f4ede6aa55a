/*
 * Request to act on an inventory's approval state. It carries a comment and can ask for a
 * notification when the work completes.
 */
using Torrimex.Client.Model.Conversion;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Torrimex.Client.Model.Dto.Inventory
{
    public class ManageInventoryDto
    {
        public Guid InventoryId { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ApprovalState ApprovalState { get; set; }
        public string Comment { get; set; }
        public bool NotifyOnceComplete { get; set; }
        public Guid? NotificationRecipientId { get; set; }
        /// <summary>
        /// Defaults to true and is hidden from IntelliSense while staying public.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ReturnResultDto { get; set; } = true;
    }
}
