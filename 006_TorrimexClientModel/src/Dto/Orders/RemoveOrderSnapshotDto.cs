/*
 * Names, by id, the order whose snapshot is to be removed.
 */
using System;

namespace Torrimex.Client.Model.Dto.Orders;

public class RemoveOrderSnapshotDto
{
    public Guid OrderId { get; set; }
}
