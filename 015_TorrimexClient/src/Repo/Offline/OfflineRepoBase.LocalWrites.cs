using System;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Model.Sync;
using Microsoft.EntityFrameworkCore;
using Melvetor.Squid.Contract.Enums;

namespace Torrimex.Client.Repo.Offline
{
    public abstract partial class OfflineRepoBase<TSummaryEntity, TDetailEntity> : IBaseOfflineRepo
        where TSummaryEntity : EntityDtoBase
        where TDetailEntity : TSummaryEntity
    {

        /// <summary>
        /// When updating remote, the app will optimistically update this table with the update.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        public async Task<DbOperationResult> InsertOrUpdateFromDetailAsync(TorrimexClientContext context, TDetailEntity detail)
        {
            // Nothing here saves; adds and updates stay pending in the context until the caller
            // saves it, and any exception is logged and turned into Failed instead of being
            // thrown.
            try
            {
                TDetailEntity entity = await GetLocalDetailByAsync(context, i => i.Id == detail.Id);

                // No entity found
                if (entity == null)
                {
                    try
                    {
                        // This pre-tracks the response entity in Sqlite context
                        AddFromDetail(context, ref detail);
                        AddEntity(context, detail);
                        return DbOperationResult.Added;
                    }
                    /*
                     * This is just a precaution - The Add would originally success and hit the 'update'. At the time the issue arose
                     * from the system failing to add seemingly causing the Sqlite to not context track, leading all subsequent
                     * retrieves to return a null entity. This should no longer occur with the changes to AddEntity and UpdateEntity
                     * ensuring that DbContext has now returned to a committed state.
                     */
                    catch (Exception addEx)
                    {
                        // If adding threw, the same record is handed to the context as an update
                        // instead, so a failed add still leaves the entity tracked and the call
                        // reports Updated rather than Failed.
                        context.Set<TDetailEntity>().Update(detail);
                        return DbOperationResult.Updated;
                    }
                }

                // Remote stock is newer version, so no local update. This should not occur
                if (entity.EntityVersionNo > detail.EntityVersionNo)
                {
                    // Only a strictly newer local version blocks the update; equal versions go
                    // through, so local 3 vs incoming 3 updates while local 4 vs incoming 3 is
                    // ignored.
                    return DbOperationResult.Ignored;
                }

                // Update all update properties
                bool result = UpdateFromDetail(context, ref entity, detail);

                // UpdateFromDetail returning false means nothing is applied, and the result is
                // Ignored without marking the entity for update.
                if (!result)
                    return DbOperationResult.Ignored;

                UpdateEntity(context, entity);

                return DbOperationResult.Updated;
            }
            catch (Exception e)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} InsertOrUpdateFromDetailAsync error: {detail.Id}", ErrorLevel.Error, e);
                return DbOperationResult.Failed;
            }
        }

        /// <summary>
        /// Inserts a new local entity from a Summary.
        /// Must be a new local - don't use this to update
        /// </summary>
        /// <param name="context"></param>
        /// <param name="summary"></param>
        /// <returns></returns>
        public async Task<DbOperationResult> InsertNewFromSummaryAsync(TorrimexClientContext context, TSummaryEntity summary)
        {
            // Despite the name, an existing local record is not an error: it is updated from the
            // summary under the same version rule as the detail path.
            TDetailEntity detail = await GetLocalDetailByAsync(context, i => i.Id == summary.Id);
            if (detail != null)
            {
                /*
               * Because the animation takes longer, this, along with the other successive calls also return - New
               * which likely shouldn't happen. This will ignore that purely for the consistent result.
               * The previous fix see in inserting detail is similar, but maybe more elegant
               */
                if (detail.EntityVersionNo > summary.EntityVersionNo)
                    return DbOperationResult.Ignored;

                // The summary path calls UpdateFromSummary without the context, unlike the detail
                // path.
                bool result = UpdateFromSummary(ref detail, summary);
                if (!result)
                    return DbOperationResult.Ignored;

                UpdateEntity(context, detail);
                return DbOperationResult.Updated;
            }

            // This pre-tracks the response entity in Sqlite context
            context.Set<TDetailEntity>().Add(NewFromSummary(summary));
            // The new entity is only added to the context and not saved, and this path has no
            // try/catch, so exceptions reach the caller unlogged.
            return DbOperationResult.Added;
        }

        /// <summary>
        /// Inserts the entity to DB, a common function for inserting an Entity (detail version). This is intended to be
        /// a transactional function. However, the context tracker will update with the temp details (unless saved, or context
        /// is reset. This ensures that the local DB has updated and the tracker is cleared.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task<DbOperationResult> InsertLocalEntityWithSaveAsync(TorrimexClientContext context, TDetailEntity entity)
        {
            try
            {
                // AddFromDetail takes the entity by ref and may replace it, so AddEntity and the
                // log message both use the replaced instance.
                AddFromDetail(context, ref entity);
                AddEntity(context, entity);
                // Saving here commits the add, so the tracker is not left holding an unsaved
                // insert.
                return await SaveChangesAsync(context, $"InsertLocalEntityWithSaveAsync error: {entity.Id}");
            }
            catch (Exception e)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} InsertLocalEntityWithSaveAsync error: {entity.Id}", ErrorLevel.Error, e);
                return DbOperationResult.Failed;
            }
        }


        /// <summary>
        /// Updates the entity to DB, a common function for inserting an Entity (detail version). This is intended to be
        /// a transactional function. However, the context tracker will update with the temp details (unless saved, or context
        /// is reset. This ensures that the local DB has updated and the tracker is cleared.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task<DbOperationResult> UpdateLocalEntityWithSaveAsync(TorrimexClientContext context, TDetailEntity entity)
        {
            try
            {
                TDetailEntity detail = await GetLocalDetailByAsync(context, i => i.Id == entity.Id);

                // No entity found
                if (detail == null)
                {
                    // A missing local record falls through to an insert with save, so this call
                    // also creates records.
                    return await InsertLocalEntityWithSaveAsync(context, entity);
                }

                // Remote stock is newer version, so no local update. This should not occur
                if (detail.EntityVersionNo > entity.EntityVersionNo)
                    return DbOperationResult.Ignored;

                // Update all update properties
                UpdateFromDetail(context, ref detail, entity);

                // Unlike InsertOrUpdateFromDetailAsync, the result of UpdateFromDetail is not
                // checked here, so the record is saved even when it reports no change.
                return await UpdateEntityWithSaveAsync(context, detail);
            }
            catch (Exception e)
            {
                // The message names InsertOrUpdateLocalEntityWithSaveAsync, not this method, so
                // search logs by that text.
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} InsertOrUpdateLocalEntityWithSaveAsync error: {entity.Id}", ErrorLevel.Error, e);
                return DbOperationResult.Failed;
            }
        }

        /// <summary>
        /// Updates the entity to DB, a common function for inserting an Entity (detail version). This is intended to be
        /// a transactional function. However, the context tracker will update with the temp details (unless saved, or context
        /// is reset. This ensures that the local DB has updated and the tracker is cleared.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task<DbOperationResult> UpdateEntityWithSaveAsync(TorrimexClientContext context, TDetailEntity entity)
        {
            try
            {
                // This must be before update path as a new 'detail' needs to be created from the summary (non-Detail updates)
                ProcessListTypePropertyEntities(context, entity);

                // Update marks the whole entity graph as modified, so the list-type properties
                // must already be prepared by the call above.
                context.Set<TDetailEntity>().Update(entity);
                return await SaveChangesAsync(context, $"UpdateEntityWithSaveAsync error: {entity.Id}");
            }
            catch (Exception e)
            {
                _logService.LogMessage($"{typeof(TSummaryEntity).Name} UpdateEntityWithSaveAsync error: {entity.Id}", ErrorLevel.Error, e);
                return DbOperationResult.Failed;
            }
        }
    }


}
