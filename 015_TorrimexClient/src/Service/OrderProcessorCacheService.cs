/*
 * Stores cached order processor groups through a SqLiteGenericRepositoryService opened at the
 * configured database path, reading and writing each record together with its children. Groups are
 * saved, deleted and listed whole. Single order processors are found by a predicate expression. A
 * group can be reached from an order id by first finding that order's processor and then loading
 * the group by its GroupId.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model.Orders.Caching;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Services;

namespace Torrimex.Client.Service
{
    public class OrderProcessorCacheService : IOrderProcessorCacheService
    {
        private ISqLiteGenericRepositoryService _repo;

        public OrderProcessorCacheService(IOrderProcessorCacheConfig config)
        {
            // The repository is created once in the constructor and kept for the service's
            // lifetime.
            _repo = new SqLiteGenericRepositoryService(config.DbPath);
        }

        public void InsertOrUpdateCache(CachedOrderProcessorGroup group)
        {
            _repo.InsertOrUpdateCacheRecordWithChildren(group, true);
        }

        public void DeleteCachedGroup(CachedOrderProcessorGroup group)
        {
            _repo.DeleteCacheRecord(group, true);
        }

        public List<CachedOrderProcessorGroup> GetAllGroups()
        {
            return _repo.ToListWithChildren<CachedOrderProcessorGroup>();
        }

        /// <summary>
        /// Returns null when no cached processor holds the order id; otherwise a second lookup
        /// loads the group through the processor's GroupId.
        /// </summary>
        public CachedOrderProcessorGroup GetCachedGroupByOrderId(Guid orderId)
        {
            var cachedOrder = GetCachedOrderProcessor(x => x.OrderId == orderId);
            if (cachedOrder == null)
            {
                return null;
            }

            return GetGroupById(cachedOrder.GroupId);
        }

        public CachedOrderProcessor GetCachedOrderProcessor(Expression<Func<CachedOrderProcessor, bool>> predExpr = null)
        {
            return _repo.FirstOrDefaultWithChildren(predExpr, true);
        }

        public List<CachedOrderProcessor> GetCachedOrderProcessors(Expression<Func<CachedOrderProcessor, bool>> predExpr = null)
        {
            return _repo.ToListWithChildren(whereExpr: predExpr, recursive: true);
        }

        public CachedOrderProcessorGroup GetGroupById(int id)
        {
            return _repo.GetCacheRecordWithChildren<CachedOrderProcessorGroup>(id, true);
        }
    }
}
