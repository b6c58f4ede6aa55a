using System.Collections.Generic;
using Melvetor.Squid.Contract.Model;
using SQLiteNetExtensions.Attributes;

namespace Torrimex.Client.Model.Orders.Caching
{
    /// <summary>
    /// A group of order processors cached together; each processor is a row pointing at the group.
    /// </summary>
    public class CachedOrderProcessorGroup : SqLiteDbEntity
    {
        public CachedOrderProcessorGroup()
        {
            OrderProcessors = new List<CachedOrderProcessor>();
        }

        [OneToMany]
        public List<CachedOrderProcessor> OrderProcessors { get; set; }
    }
}
