/*
 * Returns an optional background task id together with the resulting order detail.
 */
using System;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class OrderOperationResultDto
    {
        public Guid? BackgroundTaskId { get; set; }
        public OrderDetailDto OrderDto { get; set; }
    }
}
