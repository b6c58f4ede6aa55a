using System;
using Navigator.SharedKernel.Enums;

namespace Torrimex.Client.Model.Dto.Orders
{
    /// <summary>
    /// Represents a change to an Order Sku as a result of an Order Transaction Record.
    /// </summary>
    public class OrderTransactionSkuDeltaDto
    {
        /// <summary>
        /// Id of delta
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// The id of the OrderSku that was modified
        /// </summary>
        public Guid OrderSkuId { get; set; }
        /// <summary>
        /// Underlying Sku Id
        /// </summary>
        public Guid? SkuId { get; set; }
        /// <summary>
        /// Underlying sku number
        /// </summary>
        public string SkuNumber { get; set; }
        /// <summary>
        /// The type of order count that was changed
        /// </summary>
        public OrderCountDimension ChangeType { get; set; }
        /// <summary>
        /// The count before the delta was applied
        /// </summary>
        public double PreviousCount { get; set; }
        /// <summary>
        /// The count after the delta was applied
        /// </summary>
        public double NewCount { get; set; }
        /// <summary>
        /// The count delta
        /// </summary>
        public double Delta { get; set; }
    }
}
