using System;
using Navigator.SharedKernel.Enums;

namespace Torrimex.Client.Model.Dto.Orders
{
    /// <summary>
    /// Represents a change to an Item as a result of an Order Transaction Record.
    /// </summary>
    public class OrderTransactionUniqueItemDeltaDto
    {
        /// <summary>
        /// Id of the delta itself. The changed item is identified separately by ItemId.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Id of the unique item that was changed
        /// </summary>
        public Guid ItemId { get; set; }
        /// <summary>
        /// The tag number of the unique item
        /// </summary>
        public string TagNumber { get; set; }
        /// <summary>
        /// The type of change applied to the item
        /// </summary>
        public OrderUniqueItemDeltaType ChangeType { get; set; }
    }
}
