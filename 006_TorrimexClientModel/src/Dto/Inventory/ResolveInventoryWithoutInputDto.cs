using System;
using System.ComponentModel;
using Torrimex.Client.Model.Dto.CycleCountDtos;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Skus;

namespace Torrimex.Client.Model.Dto.Inventory
{

	/// <summary>
	/// Carries only the inventory id and notification options, with no tag data. ReturnResultDto
	/// defaults to true on every instance, including ones built by either constructor.
	/// </summary>
	public class ResolveInventoryWithoutInputDto
	{
        public Guid InventoryId { get; set; }

		/// <summary>
		/// when true, will create a notification that is emailed to the InitiatedBy person and the Department manager where
		/// the cycle count is finalised.
		/// </summary>
        public bool NotifyOnceComplete { get; set; }

		/// <summary>
		/// OverrideNotificationRecipient is the Person.Id of the recipient of the notification of completion of the
		/// cycle count, overriding the department manager.
		/// </summary>
        public Guid? NotificationRecipientId { get; set; }

        /// <summary>
        /// ONLY for maintenance mode, when true, the controller will return a
        /// <see cref="CycleCountResultDto" /> instead of just the status dto
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		// ReSharper disable once InconsistentNaming
        public bool ReturnResultDto { get; set; } = true;

		public ResolveInventoryWithoutInputDto()
		{
		}

		/// <summary>
		/// Copies only the Id from the summary. The notification fields keep false and null. A null
		/// summary throws.
		/// </summary>
		public ResolveInventoryWithoutInputDto(InventorySummaryDto inventorySummary)
		{
			InventoryId = inventorySummary.Id;
		}

	}

    public class ResolveItemDto
    {
        public Guid Id { get; set; }
        public Guid? ReasonId { get; set; }

        /// <summary>
        /// ReasonId is optional, and both constructors leave it null unless one is passed.
        /// </summary>
        public ResolveItemDto()
        {
            ReasonId = null;
        }
        public ResolveItemDto(Guid itemId, Guid? reasonId = null)
        {
            Id = itemId;
            ReasonId = reasonId;
        }
    }
}
