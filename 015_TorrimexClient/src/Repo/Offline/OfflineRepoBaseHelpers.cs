/*
 * Extension helpers for applying offline changes to an EF Core context, and one connectivity test
 * for exceptions. Each entity carries its own TrackingState in DbState. RemoveDeletedListEntities
 * drops Deleted entities from both the DbSet and the in-memory list. ProcessDetachedEntities
 * copies each entity's flag onto EF's change tracker. The RemoveDeletedEpOptions overloads apply
 * the removal to the EpOptions list of each kind of extended property. Every helper except
 * IsConnectivityException catches and discards any exception, so work done before a failure stays
 * in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Repo.Cache;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Repo.Offline
{
    public static class OfflineRepoBaseHelpers
    {
        public static void RemoveDeletedListEntities<T>(this DbSet<T> dbSet, IList<T> entities) where T : ReferenceEntityTrackingBase
        {
            try
            {
                // Deleted entities are collected first because the loop below removes them from
                // entities.
                var deletedEntites = entities.Where(e => e.DbState == TrackingState.Deleted).ToList();
                foreach (var entity in deletedEntites)
                {
                    // Looks the row up by Id; if none exists, the entity is still dropped from the
                    // list.
                    var match = dbSet.FirstOrDefault(e => e.Id == entity.Id);
                    if (match != null)
                        dbSet.Remove(match);

                    // Afterwards the caller's list holds only entities not flagged Deleted. A
                    // read-only IList throws here, and the catch ends the pass.
                    entities.Remove(entity);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static void ProcessDetachedEntities<T>(this DbContext context, IList<T> entities) where T : ReferenceEntityTrackingBase
        {
            try
            {
                // Iterates over a copy, so the caller's list is only read.
                var entitiesClone = entities.ToList();

                foreach (var entity in entitiesClone)
                {
                    AttachToContext(context, entity);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only Modified, Added and Deleted change anything; any other DbState leaves the context
        /// untouched.
        /// </summary>
        static void AttachToContext(DbContext context, ReferenceEntityTrackingBase entity)
        {

            switch (entity.DbState)
            {
                case TrackingState.Modified:
                    // A detached entity is walked with TrackGraph, but the callback sets a state
                    // only on the root entity, not on the related entities the walk reaches.
                    if (context.Entry(entity).State == EntityState.Detached)
                    {
                        context.ChangeTracker.TrackGraph(entity, x =>
                         {
                             if (x.Entry.Entity == entity)
                             {
                                 x.Entry.State = EntityState.Modified;
                             }
                         });
                    }
                    else
                    {
                        // Already tracked, so the state is changed on the existing entry.
                        context.Entry(entity).State = EntityState.Modified;
                    }
                    break;
                case TrackingState.Added:
                    if (context.Entry(entity).State == EntityState.Detached)
                    {
                        context.ChangeTracker.TrackGraph(entity, x =>
                        {
                            if (x.Entry.Entity == entity)
                            {
                                x.Entry.State = EntityState.Added;
                            }
                        });
                    }
                    else
                    {
                        context.Entry(entity).State = EntityState.Added;
                    }
                    break;
                case TrackingState.Deleted:
                    if (context.Entry(entity).State == EntityState.Detached)
                    {
                        context.ChangeTracker.TrackGraph(entity, x =>
                        {
                            if (x.Entry.Entity == entity)
                            {
                                x.Entry.State = EntityState.Deleted;
                            }
                        });
                    }
                    else
                    {
                        context.Entry(entity).State = EntityState.Deleted;
                    }
                    break;
            }
        }

        /// <summary>
        /// A null EpOptions list fails inside RemoveDeletedListEntities and is caught there, so the
        /// loop goes on to the next property.
        /// </summary>
        public static void RemoveDeletedEpOptions(this DbSet<EpOptionsDto> dbSet, IList<ReadEntityExtendedPropertyDto> extProps)
        {
            try
            {
                for (var i = 0; i < extProps.Count; i++)
                {
                    RemoveDeletedListEntities(dbSet, extProps[i].EpOptions);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static void RemoveDeletedEpOptions(this DbSet<EpOptionsDto> dbSet, IList<ReadCollectionExtendedPropertyDto> extProps)
        {
            try
            {
                foreach (var t in extProps)
                {
                    RemoveDeletedListEntities(dbSet, t.EpOptions);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static void RemoveDeletedEpOptions(this DbSet<EpOptionsDto> dbSet, IList<ReadSkuExtendedPropertyDto> extProps)
        {
            try
            {
                for (var i = 0; i < extProps.Count; i++)
                {
                    RemoveDeletedListEntities(dbSet, extProps[i].EpOptions);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static void RemoveDeletedEpOptions(this DbSet<EpOptionsDto> dbSet, IList<ReadItemExtendedPropertyDto> extProps)
        {
            try
            {
                for (var i = 0; i < extProps.Count; i++)
                {
                    RemoveDeletedListEntities(dbSet, extProps[i].EpOptions);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static void RemoveDeletedEpOptions(this DbSet<EpOptionsDto> dbSet, IList<TemplateExtendedPropertyDto> extProps)
        {
            try
            {
                for (var i = 0; i < extProps.Count; i++)
                {
                    RemoveDeletedListEntities(dbSet, extProps[i].EpOptions);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Judges only the exception itself, not its InnerException; e.g. an HttpRequestException
        /// wrapped in another exception gives false.
        /// </summary>
        public static bool IsConnectivityException(this Exception e)
        {
            // TaskCanceledException counts as connectivity. Java exceptions are matched by the
            // case-insensitive prefix of the type's full name, so no Java types are referenced. A
            // null exception throws at GetType.
            return e is HttpRequestException ||
                   e is WebException ||
                   e is TaskCanceledException ||
                   e is IOException ||
                   e.GetType().FullName.StartsWith("Java.IO", StringComparison.CurrentCultureIgnoreCase) ||
                   e.GetType().FullName.StartsWith("Java.Net", StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
