/*
 * Gives lock-guarded SQLite access where one instance serves any entity type, chosen as a generic
 * argument on each call. Each public method takes the lock for the instance's connection string,
 * calls CheckDbConnection, which hands TEntity and the instance's set of created types to
 * CreateTablesRecursive, and then runs one sqlite-net or SQLiteNetExtensions operation. The
 * connection comes from a static map. Because the class is not generic, that map and the lock map
 * are shared by all instances and entity types using the same string. DisposeCacheDb closes that
 * shared connection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using SQLite;

using SQLiteNetExtensions.Extensions;

using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Lite.Extensions;

namespace Melvetor.Squid.Services
{
    public class SqLiteGenericRepositoryService : ISqLiteGenericRepositoryService
    {
        /// <summary>
        /// Static in a non-generic class, so there is one lock object per connection string for the
        /// whole process, whatever TEntity a call uses. These maps are separate from
        /// SqLiteDbRepositoryService's, so one string used through both classes gets two locks and
        /// two connections.
        /// </summary>
        private static ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>();
        private static ConcurrentDictionary<string, SQLiteConnection> _cacheDbs = new ConcurrentDictionary<string, SQLiteConnection>();

        private string _cacheConnectionString;
        /// <summary>
        /// Belongs to each instance and is handed to CreateTablesRecursive on every call. A new
        /// instance starts with an empty set, even on a database that already exists.
        /// </summary>
        private HashSet<Type> _createdTableTypes = new HashSet<Type>();

        /// <summary>
        /// Runs the native SQLite setup and stores the string, but opens no connection and creates
        /// no table until the first data call. A null string makes that first call throw
        /// ArgumentNullException, because ConcurrentDictionary rejects null keys.
        /// </summary>
        public SqLiteGenericRepositoryService(string offlineDbConnectionString)
        {
            SQLitePCL.Batteries_V2.Init();
            SQLitePCL.raw.sqlite3_config(2);

            _cacheConnectionString = offlineDbConnectionString;
        }

        /// <summary>
        /// Takes the same lock the calling method already holds. Monitor locks are re-entrant, so
        /// the nested lock on the same thread does not block. _createdTableTypes is used only here,
        /// under this lock.
        /// </summary>
        private void CheckDbConnection<TEntity>()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                GetCacheDb(_cacheConnectionString).CreateTablesRecursive<TEntity>(_createdTableTypes);
            }
        }

        /// <summary>
        /// With no predicate, returns the first row in the order SQLite reads the table. Returns
        /// null when nothing matches.
        /// </summary>
        public virtual TEntity FirstOrDefault<TEntity>(Expression<Func<TEntity, bool>> predExpr = null) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                var result = GetCacheDb(_cacheConnectionString).Table<TEntity>();

                if (predExpr != null)
                {
                    return result.FirstOrDefault(predExpr);
                }
                else
                {
                    return result.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// The order is applied before the predicate, so the first match in that order is returned.
        /// Example: orderExpr x =&gt; x.Id with acsending false gives the matching row with the
        /// largest Id.
        /// </summary>
        public virtual TEntity FirstOrDefault<TEntity, U>(Expression<Func<TEntity, bool>> predExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool acsending = true) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                var result = GetCacheDb(_cacheConnectionString).Table<TEntity>();

                if (orderExpr != null)
                {
                    if (acsending)
                    {
                        result = result.OrderBy(orderExpr);
                    }
                    else
                    {
                        result = result.OrderByDescending(orderExpr);
                    }
                }

                if (predExpr != null)
                {
                    return result.FirstOrDefault(predExpr);
                }
                else
                {
                    return result.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Finds the row as FirstOrDefault does and then loads its relations on the same
        /// connection. When nothing matches, it returns null without loading any relations.
        /// </summary>
        public virtual TEntity FirstOrDefaultWithChildren<TEntity>(Expression<Func<TEntity, bool>> predExpr = null, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                var connection = GetCacheDb(_cacheConnectionString);
                var record = connection.Table<TEntity>();
                TEntity result;

                if (predExpr != null)
                {
                    result = record.FirstOrDefault(predExpr);
                }
                else
                {
                    result = record.FirstOrDefault();
                }

                if (result != null)
                {
                    connection.GetChildren(result, recursive);
                }

                return result;
            }
        }

        /// <summary>
        /// Follows the ordering rules of FirstOrDefault&lt;TEntity, U&gt;, then loads children only
        /// when a row was found. The recursive flag is passed on to GetChildren.
        /// </summary>
        public virtual TEntity FirstOrDefaultWithChildren<TEntity, U>(Expression<Func<TEntity, bool>> predExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool acsending = true, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                var connection = GetCacheDb(_cacheConnectionString);
                var record = connection.Table<TEntity>();

                if (orderExpr != null)
                {
                    if (acsending)
                    {
                        record = record.OrderBy(orderExpr);
                    }
                    else
                    {
                        record = record.OrderByDescending(orderExpr);
                    }
                }

                TEntity result;
                if (predExpr != null)
                {
                    result = record.FirstOrDefault(predExpr);
                }
                else
                {
                    result = record.FirstOrDefault();
                }

                if (result != null)
                {
                    connection.GetChildren(result, recursive);
                }

                return result;
            }
        }

        /// <summary>
        /// A call with only the type argument binds here and loads every row of TEntity without
        /// relations.
        /// </summary>
        public virtual List<TEntity> ToList<TEntity>() where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                return GetCacheDb(_cacheConnectionString).Table<TEntity>().ToList();
            }
        }

        /// <summary>
        /// A skip or take of zero or below adds no clause, so take = 0 means no limit. Example:
        /// skip 20 and take 10 return at most the 21st to 30th rows in SQLite's read order.
        /// </summary>
        public virtual List<TEntity> ToList<TEntity>(Expression<Func<TEntity, bool>> whereExpr = null, int skip = 0, int take = 0) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                var records = GetCacheDb(_cacheConnectionString).Table<TEntity>();

                if (whereExpr != null)
                {
                    records = records.Where(whereExpr);
                }

                if (skip > 0)
                {
                    records = records.Skip(skip);
                }

                if (take > 0)
                {
                    records = records.Take(take);
                }

                return records.ToList();
            }
        }

        /// <summary>
        /// Filters, then sorts, then pages, so skip and take count rows after sorting. Example:
        /// page 3 of size 10 sorted by Id is skip 20 and take 10 with orderExpr x =&gt; x.Id.
        /// </summary>
        public virtual List<TEntity> ToList<TEntity, U>(Expression<Func<TEntity, bool>> whereExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool ascending = true, int skip = 0, int take = 0) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {

                CheckDbConnection<TEntity>();
                var records = GetCacheDb(_cacheConnectionString).Table<TEntity>();

                if (whereExpr != null)
                {
                    records = records.Where(whereExpr);
                }

                if (orderExpr != null)
                {
                    if (ascending)
                    {
                        records = records.OrderBy(orderExpr);
                    }
                    else
                    {
                        records = records.OrderByDescending(orderExpr);
                    }
                }

                if (skip > 0)
                {
                    records = records.Skip(skip);
                }

                if (take > 0)
                {
                    records = records.Take(take);
                }

                return records.ToList();
            }
        }

        public virtual List<TEntity> ToListWithChildren<TEntity>() where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                // The null filter is cast to the expression type that GetAllWithChildren takes.
                // Every row's relations load one level deep, because recursive is false.
                return GetCacheDb(_cacheConnectionString).GetAllWithChildren<TEntity>((Expression<Func<TEntity, bool>>)null, false);
            }
        }

        /// <summary>
        /// Reads the page into a list, then runs GetChildren once per row, all while holding the
        /// lock. Ten rows mean ten separate child loads.
        /// </summary>
        public virtual List<TEntity> ToListWithChildren<TEntity>(Expression<Func<TEntity, bool>> whereExpr = null, int skip = 0, int take = 0, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                var connection = GetCacheDb(_cacheConnectionString);
                var records = connection.Table<TEntity>();

                if (whereExpr != null)
                {
                    records = records.Where(whereExpr);
                }

                if (skip > 0)
                {
                    records = records.Skip(skip);
                }

                if (take > 0)
                {
                    records = records.Take(take);
                }

                var result = records.ToList();

                foreach (var res in result)
                {
                    connection.GetChildren(res, recursive);
                }

                return result;
            }
        }

        /// <summary>
        /// Combines the ordered paging of ToList&lt;TEntity, U&gt; with the per-row child loading
        /// above.
        /// </summary>
        public virtual List<TEntity> ToListWithChildren<TEntity, U>(Expression<Func<TEntity, bool>> whereExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool ascending = true, int skip = 0, int take = 0, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                var connection = GetCacheDb(_cacheConnectionString);
                var records = connection.Table<TEntity>();

                if (whereExpr != null)
                {
                    records = records.Where(whereExpr);
                }

                if (orderExpr != null)
                {
                    if (ascending)
                    {
                        records = records.OrderBy(orderExpr);
                    }
                    else
                    {
                        records = records.OrderByDescending(orderExpr);
                    }
                }

                if (skip > 0)
                {
                    records = records.Skip(skip);
                }

                if (take > 0)
                {
                    records = records.Take(take);
                }

                var result = records.ToList();

                foreach (var res in result)
                {
                    connection.GetChildren(res, recursive);
                }

                return result;
            }
        }

        /// <summary>
        /// Finds the row by primary key and loads its relations in a single SQLiteNetExtensions
        /// call, passing recursive on.
        /// </summary>
        public virtual TEntity GetCacheRecordWithChildren<TEntity>(object primaryKey, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                return GetCacheDb(_cacheConnectionString).GetWithChildren<TEntity>(primaryKey, recursive);
            }
        }

        /// <summary>
        /// The two-argument Delete comes from SQLiteNetExtensions, and recursive is passed straight
        /// to it. Unlike the typed repository's DeleteCacheRecord, this method returns no count.
        /// </summary>
        public void DeleteCacheRecord<TEntity>(TEntity recordToDelete, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                GetCacheDb(_cacheConnectionString).Delete(recordToDelete, recursive);
            }
        }

        /// <summary>
        /// An Id of zero or below goes to a plain Insert, and a positive Id goes to
        /// InsertOrReplace. Example: Id 0 adds a new row, while Id 12 writes the row keyed 12,
        /// replacing any conflicting row.
        /// </summary>
        public void InsertOrReplaceCacheRecord<TEntity>(TEntity record) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();

                if (record.Id <= 0)
                {
                    GetCacheDb(_cacheConnectionString).Insert(record);
                }
                else
                {
                    GetCacheDb(_cacheConnectionString).InsertOrReplace(record);
                }
            }
        }

        /// <summary>
        /// A positive Id goes to Update, which changes only an existing row with that key. An Id of
        /// zero or below inserts a new row.
        /// </summary>
        public void InsertOrUpdateCacheRecord<TEntity>(TEntity recordToUpdate) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();

                if (recordToUpdate.Id > 0)
                {
                    GetCacheDb(_cacheConnectionString).Update(recordToUpdate);
                }
                else
                {
                    GetCacheDb(_cacheConnectionString).Insert(recordToUpdate);
                }
            }
        }

        /// <summary>
        /// The recursive flag is used only on the insert branch. The update branch calls
        /// UpdateWithChildren with nothing but the record.
        /// </summary>
        public void InsertOrUpdateCacheRecordWithChildren<TEntity>(TEntity recordToUpdate, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();

                if (recordToUpdate.Id > 0)
                {
                    GetCacheDb(_cacheConnectionString).UpdateWithChildren(recordToUpdate);
                }
                else
                {
                    GetCacheDb(_cacheConnectionString).InsertWithChildren(recordToUpdate, recursive);
                }
            }
        }

        /// <summary>
        /// Does not inspect Id. InsertOrReplaceWithChildren receives the record, and recursive is
        /// passed straight through.
        /// </summary>
        public void InsertOrReplaceCacheRecordWithChildren<TEntity>(TEntity recordToUpdate, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                GetCacheDb(_cacheConnectionString).InsertOrReplaceWithChildren(recordToUpdate, recursive);
            }
        }

        public void UpdateCacheRecordWithChildren<TEntity>(TEntity recordToUpdate) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                GetCacheDb(_cacheConnectionString).UpdateWithChildren(recordToUpdate);
            }
        }

        public void InsertCacheRecordWithChildren<TEntity>(TEntity recordToUpdate, bool recursive = false) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                GetCacheDb(_cacheConnectionString).InsertWithChildren(recordToUpdate, recursive);
            }
        }

        /// <summary>
        /// Returns true when sqlite-net reports at least one inserted row.
        /// </summary>
        public bool InsertCacheRecord<TEntity>(TEntity recordToUpdate) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                return GetCacheDb(_cacheConnectionString).Insert(recordToUpdate) > 0;
            }
        }

        /// <summary>
        /// The count runs as SQL, without reading any rows into memory.
        /// </summary>
        public int Count<TEntity>() where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                return GetCacheDb(_cacheConnectionString).Table<TEntity>().Count();
            }
        }

        /// <summary>
        /// The predicate becomes the WHERE clause of the SQL count.
        /// </summary>
        public int Count<TEntity>(Expression<Func<TEntity, bool>> predExpr) where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                return GetCacheDb(_cacheConnectionString).Table<TEntity>().Count(predExpr);
            }
        }

        /// <summary>
        /// Removes every row of the TEntity table but leaves the table itself in place.
        /// </summary>
        public void DeleteAllCacheRecords<TEntity>() where TEntity : SqLiteDbEntity, new()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                CheckDbConnection<TEntity>();
                GetCacheDb(_cacheConnectionString).DeleteAll<TEntity>();
            }
        }

        /// <summary>
        /// Concurrent first calls for a new string still share one lock object, because the map
        /// keeps whichever object was stored first.
        /// </summary>
        private object GetLockObject(string connString)
        {
            return _locks.GetOrAdd(connString, key => new object());
        }

        /// <summary>
        /// Opens with storeDateTimeAsTicks set, as the typed repository does, and leaves the open
        /// flags to sqlite-net's defaults. Check and store are separate steps, and every caller
        /// holds this string's lock, so one thread at a time can open it.
        /// </summary>
        private SQLiteConnection GetCacheDb(string connString)
        {
            if (!_cacheDbs.ContainsKey(connString))
            {
                _cacheDbs[connString] = new SQLiteConnection(connString, storeDateTimeAsTicks: true);
            }

            return _cacheDbs[connString];
        }

        /// <summary>
        /// Closes the connection that every instance of this class shares for the string, across
        /// all entity types. The next call on any of them opens a new connection.
        /// </summary>
        public void DisposeCacheDb()
        {
            lock (GetLockObject(_cacheConnectionString))
            {
                if (_cacheDbs.ContainsKey(_cacheConnectionString))
                {
                    _cacheDbs[_cacheConnectionString].Dispose(); // this closes the db connection
                    SQLiteConnection db;
                    // Removing the entry is what makes GetCacheDb open a new connection instead of
                    // returning the disposed one.
                    _cacheDbs.TryRemove(_cacheConnectionString, out db);
                }
            }
        }
    }
}
