/*
 * Writes tracked changes from offline DTO graphs into the local SQLite store through the Entity
 * Framework context, then commits them with retries. ProcessListTypePropertyEntities walks an
 * entity's collection properties by reflection. It marks each child as added, removed or updated
 * in the context according to its DbState, so the later save also writes the child rows.
 * SaveChanges and SaveChangesAsync commit the context, retrying on concurrency conflicts and on a
 * locked database for up to _maxSaveRetry attempts. Between attempts, HandleConcurrencyException
 * refreshes the original values. Each save reports its outcome as a DbOperationResult and lets no
 * exception escape.
 */
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Model.Sync;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace Torrimex.Client.Repo.Offline
{
    public abstract partial class OfflineRepoBase<TSummaryEntity, TDetailEntity> : IBaseOfflineRepo where TSummaryEntity : EntityDtoBase where TDetailEntity : TSummaryEntity
    {
        /// <summary>
        /// Registers every tracked child found in the entity's list properties with the context and
        /// recurses into those children, so a nested graph is registered depth-first before a save
        /// is called.
        /// </summary>
        private void ProcessListTypePropertyEntities(TorrimexClientContext context, dynamic entity)
        {
            // The runtime type is used, so properties declared on the concrete DTO are found, not
            // only those of the static type.
            var details = entity.GetType();

            var listTypeProperties = ReflectionExtensions.GetAllDeclaredProperties(details);

            foreach (var property in listTypeProperties)
            {
                // String is itself enumerable, so it is excluded to keep text properties from
                // being treated as child lists.
                if (ReflectionExtensions.IsNonStringEnumerable(property))
                {
                    var propertyListValue = property.GetValue(entity) as System.Collections.IEnumerable;

                    // A list property that was never set is skipped rather than treated as an
                    // error.
                    if (propertyListValue == null)
                        continue;

                    foreach (var itemInList in propertyListValue)
                    {
                        if (itemInList is ReferenceEntityTrackingBase)
                        {
                            try
                            {
                                dynamic e = itemInList; //The explicit cast to EntityTrackingBase was causing an issue where a reference type was return as a null type

                                // Only these three states change tracking; any other state leaves
                                // the item as the context already has it.
                                switch (e.DbState)
                                {
                                    case TrackingState.New:
                                        context.Add(e);
                                        break;
                                    case TrackingState.Deleted:
                                        context.Remove(e);
                                        break;
                                    case TrackingState.Updated:
                                        context.Update(e);
                                        break;
                                }

                                // Recursing on the child picks up its own lists, so grandchildren
                                // with changes are also registered.
                                ProcessListTypePropertyEntities(context, e);
                            }
                            catch (Exception ex)
                            {

                                //Do nothing here its possible a collectionItem is selected that does not have a property. In this instance its only the
                                //extended property on a template that needs to be saved so we're safe to skip inner items.
                            }

                        }
                        // This check is a separate if, not an else, so it runs for every item
                        // whether or not the block above handled it.
                        if (itemInList is ReadCollectionExtendedPropertyDto)
                        {
                            var extendedProp = (itemInList as ReadCollectionExtendedPropertyDto);

                            // Only the reference that matches the declared data type is
                            // registered, even if other references are set; an unlisted data type
                            // registers nothing.
                            switch (extendedProp.ExtendedPropertyDataType)
                            {
                                case TemplateDataTypes.Item:
                                    // Inside the switch, continue moves straight on to the next
                                    // list item.
                                    if (extendedProp.Item == null)
                                        continue;

                                    switch (extendedProp.Item.DbState)
                                    {
                                        case TrackingState.New:
                                            context.Add(extendedProp.Item);
                                            break;
                                        case TrackingState.Deleted:
                                            context.Remove(extendedProp.Item);
                                            break;
                                        case TrackingState.Updated:
                                            context.Update(extendedProp.Item);
                                            break;
                                    }
                                    break;
                                case TemplateDataTypes.Place:
                                    if (extendedProp.Place == null)
                                        continue;

                                    switch (extendedProp.Place.DbState)
                                    {
                                        case TrackingState.New:
                                            context.Add(extendedProp.Place);
                                            break;
                                        case TrackingState.Deleted:
                                            context.Remove(extendedProp.Place);
                                            break;
                                        case TrackingState.Updated:
                                            context.Update(extendedProp.Place);
                                            break;
                                    }
                                    break;
                                case TemplateDataTypes.Person:
                                    if (extendedProp.Person == null)
                                        continue;

                                    switch (extendedProp.Person.DbState)
                                    {
                                        case TrackingState.New:
                                            context.Add(extendedProp.Person);
                                            break;
                                        case TrackingState.Deleted:
                                            context.Remove(extendedProp.Person);
                                            break;
                                        case TrackingState.Updated:
                                            context.Update(extendedProp.Person);
                                            break;
                                    }
                                    break;
                                case TemplateDataTypes.Collection:
                                    if (extendedProp.Collection == null)
                                        continue;

                                    switch (extendedProp.Collection.DbState)
                                    {
                                        case TrackingState.New:
                                            context.Add(extendedProp.Collection);
                                            break;
                                        case TrackingState.Deleted:
                                            context.Remove(extendedProp.Collection);
                                            break;
                                        case TrackingState.Updated:
                                            context.Update(extendedProp.Collection);
                                            break;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when every conflicting entry was refreshed and the save can be retried.
        /// Returns false when a detail row no longer exists in the database. Throws for any other
        /// entity type, and both callers turn that into DbOperationResult.Error.
        /// </summary>
        private bool HandleConcurrencyException(DbUpdateConcurrencyException ex, string errorDescription, int count)
        {
            _logService.LogMessage(
                $"{typeof(TSummaryEntity).Name} Error: {errorDescription}, {nameof(DbUpdateConcurrencyException)}, count: {count}",
                Melvetor.Squid.Contract.Enums.ErrorLevel.Error, ex);

            foreach (var entry in ex.Entries)
            {
                if (entry.Entity is TDetailEntity)
                {
                    var proposedValues = entry.CurrentValues;
                    // This queries the database for the row's current values, and it yields null
                    // when the row has been deleted.
                    var databaseValues = entry.GetDatabaseValues();

                    // A deleted row cannot be reconciled by retrying, so the caller gives up on
                    // the save.
                    if (databaseValues == null)
                        return false;

                    // Update original values to
                    // the database values
                    entry.OriginalValues.SetValues(databaseValues);
                }
                else
                {
                    // Conflicts on anything other than the detail entity type abort the whole
                    // retry loop in the caller.
                    throw new NotSupportedException(
                        "Don't know how to handle concurrency conflicts for "
                        + entry.Metadata.Name);
                }
            }

            return true;
        }

        /// <summary>
        /// Tries the commit up to _maxSaveRetry times. For example, with a limit of 3, two
        /// SQLITE_BUSY errors followed by a successful save return Success on the third pass, while
        /// three BUSY errors return Error. A limit of zero or less makes no attempt and returns
        /// Error.
        /// </summary>
        protected async Task<DbOperationResult> SaveChangesAsync(TorrimexClientContext context,
            string errorDescription)
        {
            var saved = false;
            var count = 0;

            // The loop only exits by count, because every path that ends the save returns
            // directly.
            while (!saved && count < _maxSaveRetry)
            {
                count++;
                try
                {
                    await context.SaveChangesAsync();
                    return DbOperationResult.Success;
                }
                catch (DbUpdateConcurrencyException cEx)
                {
                    try
                    {
                        // The concurrency catch must come before the DbUpdateException catch,
                        // because a concurrency exception is also a DbUpdateException and would
                        // otherwise be reported as Failure.
                        if (!HandleConcurrencyException(cEx, errorDescription, count))
                            return DbOperationResult.Error;
                    }
                    catch (Exception e)
                    {
                        _logService.LogMessage($"{typeof(TSummaryEntity).Name} {nameof(SaveChangesAsync)} Error Handling {nameof(DbUpdateConcurrencyException)}: {errorDescription}",
                           Melvetor.Squid.Contract.Enums.ErrorLevel.Error, e);

                        return DbOperationResult.Error;
                    }
                }
                catch (DbUpdateException dbEx)
                {
                    // Other update failures, such as constraint violations, are reported as
                    // Failure rather than Error, and they are not logged or retried.
                    return DbOperationResult.Failure;
                }
                catch (SqliteException sqlEx)
                {
                    // A locked database is retried at once, with no delay, and the attempt counts
                    // toward the limit.
                    if (sqlEx.SqliteErrorCode == SQLitePCL.raw.SQLITE_BUSY) //error code when the SQLite DB is locked
                        continue;//retry
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} {nameof(SaveChangesAsync)} Error: {errorDescription}", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, sqlEx);
                    return DbOperationResult.Error;
                }
                catch (Exception ex)
                {
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} {nameof(SaveChangesAsync)} Error: {errorDescription}", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, ex);
                    return DbOperationResult.Error;
                }
            }

            // Reached only when every attempt ended in a retryable conflict or lock.
            return DbOperationResult.Error;
        }

        /// <summary>
        /// Synchronous twin of SaveChangesAsync, with the same retry limit, outcome mapping and
        /// catch order.
        /// </summary>
        protected DbOperationResult SaveChanges(TorrimexClientContext context, string errorDescription)
        {
            var saved = false;
            var count = 0;

            while (!saved && count < _maxSaveRetry)
            {
                count++;
                try
                {
                    context.SaveChanges();
                    return DbOperationResult.Success;
                }
                catch (DbUpdateConcurrencyException cEx)
                {
                    try
                    {
                        if (!HandleConcurrencyException(cEx, errorDescription, count))
                            return DbOperationResult.Error;
                    }
                    catch (Exception e)
                    {
                        _logService.LogMessage($"{typeof(TSummaryEntity).Name} {nameof(SaveChanges)} Error Handling {nameof(DbUpdateConcurrencyException)}: {errorDescription}",
                           Melvetor.Squid.Contract.Enums.ErrorLevel.Error, e);
                        return DbOperationResult.Error;
                    }
                }
                catch (DbUpdateException dbEx)
                {
                    return DbOperationResult.Failure;
                }
                catch (SqliteException sqlEx)
                {
                    if (sqlEx.SqliteErrorCode == SQLitePCL.raw.SQLITE_BUSY) //error code when the SQLite DB is locked
                        continue;//retry
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} {nameof(SaveChangesAsync)} Error: {errorDescription}", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, sqlEx);
                    return DbOperationResult.Error;
                }
                catch (Exception ex)
                {
                    _logService.LogMessage($"{typeof(TSummaryEntity).Name} {nameof(SaveChanges)} Error: {errorDescription}", Melvetor.Squid.Contract.Enums.ErrorLevel.Error, ex);
                    return DbOperationResult.Error;
                }
            }

            return DbOperationResult.Error;
        }

        #region Cached Request CRUD
        /// <summary>
        /// Opens a short-lived context from _dbConfig for this call only. The await inside the
        /// using block keeps the context alive until the query finishes, and the context is
        /// disposed afterwards.
        /// </summary>
        public async Task<IList<CachedRequest<TDetailEntity>>> GetCachedRequests()
        {
            using (var context = new TorrimexClientContext(_dbConfig))
            {
                return await GetCachedRequests(context);
            }
        }
        #endregion
    }
}
