using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Context;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Melvetor.Squid.Contract.Enums;
using EntityFrameworkQueryableExtensions = Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions;
using QueryableExtensions = Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions;

namespace Torrimex.Client.Repo.Offline
{
    public abstract partial class OfflineRepoBase<TSummaryEntity, TDetailEntity> : IBaseOfflineRepo
        where TSummaryEntity : EntityDtoBase
        where TDetailEntity : TSummaryEntity
    {
        #region Detail Methods

        /// <summary>
        /// If there is an existing local detail with same Id, Try to update the detail.
        /// Else, Add the given detail to local DB..
        /// </summary>
        /// <param name="item">The <typeparamref name="TDetailEntity"/> to update.</param>
        /// <returns>A <see cref="TorrimexClientContext"/> used for performing the update. Should be automatically disposed if update fails.</returns>
        /// <param name="allowResync">Whether or not to allow recursive resync attempts. This should only be set to false when executing PerformDetailSync.</param>
        /// <param name="context">A <see cref="TorrimexClientContext"/> to use for performing the update..</param>
        public async Task<TorrimexClientContext> PerformDetailSync(TorrimexClientContext context, TDetailEntity item, bool allowResync = true)
        {
            // Starts as the caller's context. Any failure path below disposes it and swaps in a
            // new one, and that new context is what gets returned.
            TorrimexClientContext _localContext = context;
            // Only the Id is matched here.
            var detail = await GetLocalDetailByAsync(_localContext, i => i.Id == item.Id);
            if (detail != null) // Update local DB
            {
                // Keep the local detail if it has a higher version number.
                if (detail.EntityVersionNo > item.EntityVersionNo)
                    return _localContext;

                //We don't need to keep destroying and creating a DB context. We also don't need versioning when we are updating the entire item anyway..
                //If we plan to keep track of Entities with a custom change-tracking-mechanism and then update only nessescary fields. Then versioning and created database-context objects might become nessessary.
                //So keeping it all in place for now. This does mean we are running more queries than we need to. But they do not appear ot be slow.
                UpdateFromDetail(_localContext, ref detail, item);
                try
                {
                    UpdateEntity(_localContext, detail);
                    await SaveChangesAsync(_localContext, $"{typeof(TSummaryEntity).Name} Sync error (UpdateEntity): {((ReferenceEntityTrackingBase)detail).Id}");
                }
                catch (Exception ex)
                {
                    // Logs the incoming item's Id, which matched the local detail's Id in the
                    // lookup above.
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} Sync error (UpdateEntity): {((ReferenceEntityTrackingBase)item).Id}", ErrorLevel.Error, ex);
                    // After a failed save the context is disposed and replaced, so callers must
                    // always go on with the returned context and never reuse the one they passed
                    // in.
                    _localContext?.Dispose();
                    _localContext = new TorrimexClientContext(_dbConfig);
                }
            }
            else  // New entry that doesn't exist locally.
            {
                try
                {
                    AddFromDetail(_localContext, ref item);
                    AddEntity(_localContext, item);
                    var updateResult = await SaveChangesAsync(_localContext, $"{typeof(TSummaryEntity).Name} Sync error (AddFromDetail): {((ReferenceEntityTrackingBase)item).Id}");
                    // The Success check adds nothing: only a concurrency failure leads to the
                    // reset; any other failed result falls through and returns the same context
                    // with no retry.
                    if (updateResult != DbOperationResult.Success && updateResult == DbOperationResult.Failure_DbUpdateConcurrencyException)
                    {
                        // something went wrong, probably an unconfirmed ID. Reset context & try sync again.
                        _localContext?.Dispose();
                        _localContext = new TorrimexClientContext(_dbConfig);
                        // The retry passes allowResync false, so there is at most one retry per
                        // item. This method returns the context that the retry returns, which
                        // may differ from the one made just above.
                        if (allowResync)
                            _localContext = await PerformDetailSync(_localContext, item, false);
                    }
                }
                catch (Exception ex)
                {
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} Sync error (AddFromDetail): {((ReferenceEntityTrackingBase)item).Id}", ErrorLevel.Error, ex);
                    _localContext?.Dispose();
                    _localContext = new TorrimexClientContext(_dbConfig);
                }
            }
            return _localContext;
        }

        

        public async Task<TDetailEntity> GetLocalDetailByAsync(TorrimexClientContext context, Expression<Func<TDetailEntity, bool>> predicate, bool noTracking = false)
        {
            // The noTracking argument is never used here. The included detail properties
            // are loaded with the match.
            var q = IncludeDetailProperties(context.Set<TDetailEntity>());

            try
            {
                var result = await QueryableExtensions.FirstOrDefaultAsync(q.Where(predicate));
                return result;
            }
            catch (Exception ex)
            {
                
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} GetLocalDetailByAsync error: {predicate}", ErrorLevel.Error, ex);
                                
                // This runs the same predicate without the detail includes and synchronously. It
                // only adds a log line saying whether the row exists, and if this query also
                // throws, the exception leaves the method.
                var testresult = Queryable.Any(context.Set<TDetailEntity>().Where(predicate));
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} GetLocalDetailByAsync error: it actually {(testresult ? "exists" : "doesn't exist")}", ErrorLevel.Error);
                // On a failed query the method returns null, so callers such as the sync methods
                // treat the record as missing and take the add path.
                return default (TDetailEntity);
            }
        }

        #endregion

        #region Summary Methods
        /// <summary>
        /// If there is an existing local detail with the same ID, Updates the detail.
        /// Else, creates a new local detail from the summary and adds it to the local DB.
        /// </summary>
        /// <param name="item">The <typeparamref name="TSummaryEntity"/> to update.</param>
        /// <param name="context">A <see cref="TorrimexClientContext"/> to use for performing the update.</param>
        /// <param name="allowResync">Whether or not to allow recursive resync attempts. This should only be set to false when executing PerformSummarySync.</param>
        /// <returns>A <see cref="TorrimexClientContext"/> used for performing the update. Should be automatically disposed if update fails.</returns>
        public async Task<TorrimexClientContext> PerformSummarySync(TorrimexClientContext context, TSummaryEntity item, bool allowResync = true)
        {
            TorrimexClientContext _localContext = context;
            var detail = await GetLocalDetailByAsync(_localContext, i => i.Id == item.Id);
            if (detail != null)
            {
                if (detail.EntityVersionNo > item.EntityVersionNo)
                    return _localContext;

                // Unlike the detail path, the summary update does not take the context, and the
                // whole detail is then written back through UpdateEntity.
                UpdateFromSummary(ref detail, item);
                try
                {
                    UpdateEntity(_localContext, detail);
                    await SaveChangesAsync(_localContext, $"{typeof(TSummaryEntity).Name} Sync error (UpdateEntity): {((ReferenceEntityTrackingBase)detail).Id}");
                }
                catch (Exception ex)
                {
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} Sync error (UpdateEntity): {((ReferenceEntityTrackingBase)item).Id}", ErrorLevel.Error, ex);
                    _localContext?.Dispose();
                    _localContext = new TorrimexClientContext(_dbConfig);
                }
            }
            else  // New entry that doesn't exist locally.
            {
                try
                {
                    // A summary with no local match becomes a new detail row, because the store
                    // holds only TDetailEntity rows.
                    var newEntry = NewFromSummary(item);
                    _localContext.Set<TDetailEntity>().Add(newEntry);
                    var updateResult = await SaveChangesAsync(_localContext, $"{typeof(TSummaryEntity).Name} Sync error (NewFromSummary): {((ReferenceEntityTrackingBase)item).Id}");
                    if (updateResult != DbOperationResult.Success && updateResult == DbOperationResult.Failure_DbUpdateConcurrencyException)
                    {
                        // something went wrong, probably an unconfirmed ID. Reset context & try sync again.
                        _localContext?.Dispose();
                        _localContext = new TorrimexClientContext(_dbConfig);
                        // There is at most one retry, as in PerformDetailSync. The retry's
                        // returned context is the one this method returns.
                        if (allowResync)
                            _localContext = await PerformSummarySync(_localContext, item, false);
                    }

                }
                catch (Exception ex)
                {
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} Sync error (NewFromSummary): {((ReferenceEntityTrackingBase)item).Id}", ErrorLevel.Error, ex);
                    _localContext?.Dispose();
                    _localContext = new TorrimexClientContext(_dbConfig);
                }
            }
            return _localContext;
        }

        public async Task<TSummaryEntity> GetSummaryByAsync(Expression<Func<TSummaryEntity, bool>> predicate)
        {
            // This uses its own short-lived context, so the entity it returns is no longer tracked
            // once the context is disposed.
            using (var context = new TorrimexClientContext(_dbConfig))
            {
                // The query runs over the detail set viewed as summaries, so it may return a
                // TDetailEntity instance.
                return await EntityFrameworkQueryableExtensions.FirstOrDefaultAsync(((IQueryable<TSummaryEntity>)context.Set<TDetailEntity>()).Where(predicate));
            }
        }
        #endregion
    }
}
