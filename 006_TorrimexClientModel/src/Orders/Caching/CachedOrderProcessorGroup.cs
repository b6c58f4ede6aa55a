using System.Collections.Generic;
using Melvetor.Squid.Contract.Model;
using SQLiteNetExtensions.Attributes;

namespace Torrimex.Client.Model.Orders.Caching
{
    /// <summary>
    /// A group of order processors cached together; the processors are kept as JSON in the
    /// group's row.
    /// </summary>
    public class CachedOrderProcessorGroup : SqLiteDbEntity
    {
        public CachedOrderProcessorGroup()
        {
            OrderProcessors = new List<CachedOrderProcessor>();
        }

        [TextBlob(nameof(OrderProcessorsBlobbed))]
        public List<CachedOrderProcessor> OrderProcessors { get; set; }

        public string OrderProcessorsBlobbed { get; set; }
    }
}
