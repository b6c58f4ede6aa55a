/*
 * Stores and looks up cached order processor groups: whole groups are inserted, updated or
 * deleted, found by int id or by order id, and single processors are queried with an optional
 * predicate expression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Torrimex.Client.Model.Orders.Caching;

namespace Torrimex.Client.Contract.Service
{
    public interface IOrderProcessorCacheService
    {
        void InsertOrUpdateCache(CachedOrderProcessorGroup group);
        void DeleteCachedGroup(CachedOrderProcessorGroup group);
        List<CachedOrderProcessorGroup> GetAllGroups();

        CachedOrderProcessorGroup GetCachedGroupByOrderId(Guid orderId);
        CachedOrderProcessor GetCachedOrderProcessor(Expression<Func<CachedOrderProcessor, bool>> predExpr = null);
        List<CachedOrderProcessor> GetCachedOrderProcessors(Expression<Func<CachedOrderProcessor, bool>> predExpr = null);
        CachedOrderProcessorGroup GetGroupById(int id);
    }
}
