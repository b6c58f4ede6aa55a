using System;
using System.IO;
using System.Linq;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Model.Orders.Caching;
using Torrimex.Client.Service;
using Xunit;

namespace ClientProcessing.Tests
{
    public class OrderProcessorCacheTests
    {
        /// <summary>
        /// A group of order processors is kept in the SQLite cache with its processors, read back
        /// whole (all groups, one by id, or the one holding an order) and deleted.
        /// </summary>
        [Fact]
        public void GroupsAreCachedWithTheirProcessors()
        {
            var path = Path.Combine(Path.GetTempPath(), "order-cache-" + Guid.NewGuid().ToString("N") + ".db");
            var cache = new OrderProcessorCacheService(new DefaultOrderProcessorCacheConfig { DbPath = path });
            var orderIds = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var group = new CachedOrderProcessorGroup();
            Array.ForEach(orderIds, id => group.OrderProcessors.Add(new CachedOrderProcessor { OrderId = id }));

            cache.InsertOrUpdateCache(group);
            Assert.Equal(orderIds, cache.GetAllGroups().Single().OrderProcessors.Select(p => p.OrderId));
            Assert.Equal(group.Id, cache.GetCachedGroupByOrderId(orderIds[0]).Id);
            Assert.Null(cache.GetCachedGroupByOrderId(Guid.NewGuid()));

            group.OrderProcessors.RemoveAt(0);
            cache.InsertOrUpdateCache(group);
            Assert.Equal(orderIds[1], cache.GetGroupById(group.Id).OrderProcessors.Single().OrderId);

            cache.DeleteCachedGroup(group);
            Assert.Empty(cache.GetAllGroups());
            var kept = orderIds[1];
            Assert.Empty(cache.GetCachedOrderProcessors(p => p.OrderId == kept));
        }
    }
}
