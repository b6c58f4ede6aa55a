/*
 * Names one item for an order, with its pick and pack sequence positions.
 */
using System;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class AddOrderUniqueItemDto
    {
        public Guid ItemId { get; set; }
        public int PickSequence { get; set; }
        public int PackSequence { get; set; }
    }
}
