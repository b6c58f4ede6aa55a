/*
 * Gives lock-guarded access to one SQLite table whose rows are TEntity, in a database named by a
 * connection string. Each public call reads CacheConnectionString, takes the lock object kept for
 * that string, gets or opens the connection shared for it, and runs one sqlite-net or
 * SQLiteNetExtensions operation, so calls on the same string run one at a time. A connection
 * string must be set first, through the string constructor or SetConnectionString, which also
 * creates the table. The lock and connection maps are static, and because the class is generic,
 * each closed TEntity type has its own pair of maps.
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
    /// <summary>
    /// TEntity must derive from SqLiteDbEntity, which supplies the Id read by the insert-or-update
    /// methods. It must also have a parameterless constructor, which sqlite-net's Table&lt;T&gt;
    /// requires to build the rows it reads.
    /// </summary>
    public class SqLiteDbRepositoryService<TEntity> : ISqLiteDbRepositoryService<TEntity>
        where TEntity : SqLiteDbEntity, new()
    {
        /// <summary>
        /// Holds the database connection string. It stays null after the parameterless constructor
        /// until SetConnectionString assigns it.
        /// </summary>
        private string _cacheConnectionString;

        /// <summary>
        /// Every public method reads the string through here. A null or empty value therefore
        /// throws ArgumentException before any lock is taken or any connection is opened.
        /// </summary>
        private string CacheConnectionString
        {
            get 
            {
                if (String.IsNullOrEmpty(_cacheConnectionString)) 
                {
                    throw new ArgumentException("Connection string required.");
                }

                return _cacheConnectionString;
            }
        }

        /// <summary>
        /// Keeps one lock object per connection string. Because the field is static in a generic
        /// class, the map is shared by every instance with the same TEntity but not across
        /// different TEntity types.
        /// </summary>
        private static ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// Keeps open connections under the same keys. An entry lives until DisposeCacheDb removes
        /// it, so every instance using a string shares one connection.
        /// </summary>
        private static ConcurrentDictionary<string, SQLiteConnection> _cacheDbs = new ConcurrentDictionary<string, SQLiteConnection>();

        /// <summary>
        /// Leaves the instance with no connection string. Every data call throws ArgumentException
        /// until SetConnectionString is called.
        /// </summary>
        public SqLiteDbRepositoryService()
        {
        }
            
        public SqLiteDbRepositoryService(string offlineDbConnectionString)
        {
            _cacheConnectionString = offlineDbConnectionString;

            // Reading the value back through CacheConnectionString rejects null or empty input
            // before Initialise opens anything.
            Initialise(CacheConnectionString);
        }

        /// <summary>
        /// Runs the native SQLite setup on every call, before this method first opens a connection
        /// for the string. It then creates the TEntity table under that string's lock so that later
        /// queries find it.
        /// </summary>
        private void Initialise(string offlineDbConnectionString)
        {
            SQLitePCL.Batteries_V2.Init();
            SQLitePCL.raw.sqlite3_config(2);

            _cacheConnectionString = offlineDbConnectionString;

            lock (GetLockObject(_cacheConnectionString))
            {
                // Runs again each time another instance initialises with the same string.
                // sqlite-net's CreateTable keeps an existing table's rows.
                GetCacheDb(_cacheConnectionString).CreateTable<TEntity>(CreateFlags.None);
            }
        }

        /// <summary>
        /// Lets an instance switch to another database. Later calls use the new string's lock and
        /// connection, while the connection for the old string stays open in the static map.
        /// </summary>
        public void SetConnectionString(string offlineDbConnectionString)
        {
            _cacheConnectionString = offlineDbConnectionString;

            Initialise(CacheConnectionString);
        }

        /// <summary>
        /// Returns a query that has not run yet. The lock only covers building it, so whatever the
        /// caller adds and enumerates runs after the lock is released.
        /// </summary>
        public virtual TableQuery<TEntity> GetCacheTable()
        {
            lock (GetLockObject(CacheConnectionString))
            {
                return GetCacheDb(CacheConnectionString).Table<TEntity>();
            }
        }

        /// <summary>
        /// With no predicate, returns the first row in the order SQLite reads the table. Returns
        /// null when nothing matches or the table is empty.
        /// </summary>
        public virtual TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predExpr = null)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var result = GetCacheDb(CacheConnectionString).Table<TEntity>();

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
        /// The order is applied before the predicate, so FirstOrDefault(predExpr) picks the first
        /// match in that order. Example: orderExpr x =&gt; x.Id with acsending false returns the
        /// matching row with the largest Id. With a null orderExpr, U goes unused and SQLite
        /// decides which row comes first.
        /// </summary>
        public virtual TEntity FirstOrDefault<U>(Expression<Func<TEntity, bool>> predExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool acsending = true)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var result = GetCacheDb(CacheConnectionString).Table<TEntity>();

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
        /// Finds the row the way FirstOrDefault does, then fills its relationship properties
        /// through SQLiteNetExtensions on the same connection while still holding the lock. The
        /// recursive flag is passed on so that the children's own relations load too.
        /// </summary>
        public virtual TEntity FirstOrDefaultWithChildren(Expression<Func<TEntity, bool>> predExpr = null, bool recursive = false)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var connection = GetCacheDb(CacheConnectionString);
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

                // GetChildren runs only on a found row. When nothing matches, the method returns
                // null without loading any relations.
                if (result != null)
                {
                    connection.GetChildren(result, recursive);
                }

                return result;
            }
        }

        /// <summary>
        /// Follows the same ordering and predicate rules as FirstOrDefault&lt;U&gt;, then loads
        /// children as FirstOrDefaultWithChildren does.
        /// </summary>
        public virtual TEntity FirstOrDefaultWithChildren<U>(Expression<Func<TEntity, bool>> predExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool acsending = true, bool recursive = false)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var connection = GetCacheDb(CacheConnectionString);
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
        /// A call with no arguments binds here rather than to the overload whose parameters are all
        /// optional, and it loads every row.
        /// </summary>
        public virtual List<TEntity> ToList()
        {
            lock (GetLockObject(CacheConnectionString))
            {
                return GetCacheDb(CacheConnectionString).Table<TEntity>().ToList();
            }
        }

        /// <summary>
        /// A skip or take of zero or below adds no clause, so take = 0 means no limit. With no
        /// ORDER BY, SQLite decides which rows fall in a page. Example: skip 20 and take 10 return
        /// at most the 21st to 30th rows as read.
        /// </summary>
        public virtual List<TEntity> ToList(Expression<Func<TEntity, bool>> whereExpr = null, int skip = 0, int take = 0)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var records = GetCacheDb(CacheConnectionString).Table<TEntity>();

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
        /// page 3 of size 10, newest first, is orderExpr on the date with ascending false, skip 20
        /// and take 10.
        /// </summary>
        public virtual List<TEntity> ToList<U>(Expression<Func<TEntity, bool>> whereExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool ascending = true, int skip = 0, int take = 0)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var records = GetCacheDb(CacheConnectionString).Table<TEntity>();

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

        public virtual List<TEntity> ToListWithChildren()
        {
            lock (GetLockObject(CacheConnectionString))
            {
                // The cast gives the null filter the expression type that GetAllWithChildren
                // takes. Every row comes back with its direct relations loaded, because recursive
                // is false.
                return GetCacheDb(CacheConnectionString).GetAllWithChildren<TEntity>((Expression<Func<TEntity, bool>>)null, false);
            }
        }

        /// <summary>
        /// Rows are first read into a list, then GetChildren runs once per row on the same
        /// connection, all within one hold of the lock. A page of 50 rows means 50 separate child
        /// loads.
        /// </summary>
        public virtual List<TEntity> ToListWithChildren(Expression<Func<TEntity, bool>> whereExpr = null, int skip = 0, int take = 0, bool recursive = false)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var connection = GetCacheDb(CacheConnectionString);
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
        /// Combines the ordered paging of ToList&lt;U&gt; with the per-row child loading of
        /// ToListWithChildren.
        /// </summary>
        public virtual List<TEntity> ToListWithChildren<U>(Expression<Func<TEntity, bool>> whereExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool ascending = true, int skip = 0, int take = 0, bool recursive = false)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var connection = GetCacheDb(CacheConnectionString);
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
        /// call. Unlike the FirstOrDefault methods, it has no separate null check.
        /// </summary>
        public virtual TEntity GetCacheRecordWithChildren(object primaryKey, bool recursive = false)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                return GetCacheDb(CacheConnectionString).GetWithChildren<TEntity>(primaryKey, recursive);
            }
        }

        /// <summary>
        /// Deletes by the record's primary key and returns sqlite-net's count of removed rows,
        /// which is 0 when no row matched.
        /// </summary>
        public int DeleteCacheRecord(TEntity recordToDelete)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                return GetCacheDb(CacheConnectionString).Delete(recordToDelete);
            }
        }

        /// <summary>
        /// All matching rows are read into a list before the first delete, so no query is still
        /// being read while rows are removed. Each row is then deleted on its own and the counts
        /// are added up, so 3 matches normally return 3.
        /// </summary>
        public int DeleteCacheRecords(Expression<Func<TEntity, bool>> predExpr)         
        {
            lock (GetLockObject(CacheConnectionString))
            {
                var connection = GetCacheDb(CacheConnectionString);
                var records = connection.Table<TEntity>().Where(predExpr).ToList();
                var result = 0;

                foreach (var rec in records)
                {
                    result += connection.Delete(rec);
                }

                return result;
            }
        }

        /// <summary>
        /// An Id of zero or below goes to a plain Insert. A positive Id goes to InsertOrReplace,
        /// which overwrites a conflicting row. Example: Id 0 inserts a new row, while Id 7 writes
        /// the row keyed 7, replacing any row already there.
        /// </summary>
        public void InsertOrReplaceCacheRecord(TEntity record)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                if (record.Id <= 0)
                {
                    GetCacheDb(CacheConnectionString).Insert(record);
                }
                else
                {
                    GetCacheDb(CacheConnectionString).InsertOrReplace(record);
                }
            }
        }

        /// <summary>
        /// A positive Id goes to Update, which writes only to an existing row with that key, and
        /// the row count is not returned. An Id of zero or below inserts.
        /// </summary>
        public void InsertOrUpdateCacheRecord(TEntity recordToUpdate)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                if (recordToUpdate.Id > 0)
                {
                    GetCacheDb(CacheConnectionString).Update(recordToUpdate);
                }
                else
                {
                    GetCacheDb(CacheConnectionString).Insert(recordToUpdate);
                }
            }
        }

        /// <summary>
        /// The recursive flag reaches only the insert branch. The update branch calls
        /// UpdateWithChildren with nothing but the record.
        /// </summary>
        public void InsertOrUpdateCacheRecordWithChildren(TEntity recordToUpdate, bool recursive = false)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                if (recordToUpdate.Id > 0)
                {
                    GetCacheDb(CacheConnectionString).UpdateWithChildren(recordToUpdate);
                }
                else
                {
                    GetCacheDb(CacheConnectionString).InsertWithChildren(recordToUpdate, recursive);
                }
            }
        }

        public void UpdateCacheRecordWithChildren(TEntity recordToUpdate)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                GetCacheDb(CacheConnectionString).UpdateWithChildren(recordToUpdate);
            }
        }

        public void InsertCacheRecordWithChildren(TEntity recordToUpdate, bool recursive = false)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                GetCacheDb(CacheConnectionString).InsertWithChildren(recordToUpdate, recursive);
            }
        }

        /// <summary>
        /// Returns true when sqlite-net reports at least one inserted row.
        /// </summary>
        public bool InsertCacheRecord(TEntity recordToUpdate)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                return GetCacheDb(CacheConnectionString).Insert(recordToUpdate) > 0;
            }
        }

        /// <summary>
        /// The count runs as SQL on the table, without loading any rows.
        /// </summary>
        public int Count()
        {
            lock (GetLockObject(CacheConnectionString))
            {
                return GetCacheDb(CacheConnectionString).Table<TEntity>().Count();
            }
        }

        /// <summary>
        /// The predicate becomes the WHERE clause of that SQL count.
        /// </summary>
        public int Count(Expression<Func<TEntity, bool>> predExpr)
        {
            lock (GetLockObject(CacheConnectionString))
            {
                return GetCacheDb(CacheConnectionString).Table<TEntity>().Count(predExpr);
            }
        }

        /// <summary>
        /// Removes every row of the TEntity table but leaves the table itself in place.
        /// </summary>
        public void DeleteAllCacheRecords()
        {
            lock (GetLockObject(CacheConnectionString))
            {
                GetCacheDb(CacheConnectionString).DeleteAll<TEntity>();
            }
        }

        /// <summary>
        /// One atomic step on the concurrent map, so callers get the same object back for the same
        /// string every time.
        /// </summary>
        private object GetLockObject(string connString)
        {
            return _locks.GetOrAdd(connString, key => new object());
        }

        /// <summary>
        /// Connections are created with DateTime values stored as ticks. Every database opened
        /// through this map must keep that setting so that existing date columns read back the same
        /// way. FullMutex lets SQLite serialise a query that GetCacheTable hands out and that is
        /// enumerated outside the lock.
        /// </summary>
        private SQLiteConnection GetCacheDb(string connString)
        {
            // Checking and storing are two separate steps on the map. Every caller already holds
            // this string's lock, so two threads cannot both open a connection for it.
            if (!_cacheDbs.ContainsKey(connString))
            {
                _cacheDbs[connString] = new SQLiteConnection(connString, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, storeDateTimeAsTicks: true);
            }

            return _cacheDbs[connString];
        }

        /// <summary>
        /// Closes and removes the connection for this string, which every instance with the same
        /// TEntity and string shares. The lock object stays in _locks, and the next call on any
        /// such instance opens a fresh connection.
        /// </summary>
        public void DisposeCacheDb()
        {
            lock (GetLockObject(CacheConnectionString))
            {
                if (_cacheDbs.ContainsKey(CacheConnectionString))
                {
                    _cacheDbs[CacheConnectionString].Dispose(); // this closes the db connection
                    SQLiteConnection db;
                    // Removing the entry is what makes GetCacheDb open a new connection next time
                    // instead of returning the disposed one.
                    _cacheDbs.TryRemove(CacheConnectionString, out db);
                }
            }
        }
    }
}
