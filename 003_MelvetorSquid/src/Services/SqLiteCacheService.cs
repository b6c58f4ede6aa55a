/*
 * Keeps cached entities in a SQLite file at the configured location, with one table per entity
 * type. Each public method first calls CheckDbConnection, which opens the shared connection on
 * first use and ensures the type's table exists. It then hands the database work to LogIfError
 * together with a message naming the table and, where one is available, the serialised entity or
 * predicate. Push adds new rows, ReCache records a further send attempt on an existing one, and
 * GetNext and GetAll read rows oldest first by insert time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Melvetor.Squid.Contract.Configs;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;
using SQLite;

namespace Melvetor.Squid.Services
{
    public class SqLiteCacheService : ICacheService
    {
        private readonly ISerialiserService _serialiserService;
        private readonly ISqLiteCacheServiceConfig _config;
        /// <summary>
        /// Null until the first CheckDbConnection call, then reused for every entity type this
        /// instance handles.
        /// </summary>
        private SQLiteConnection _db;

        private ILogService _logService;

        public SqLiteCacheService(ISerialiserService serialiserService, ISqLiteCacheServiceConfig config, ILogService logService)
        {
            _serialiserService = serialiserService;
            _config = config;
            _logService = logService;
        }

        public void Push<TEntity>(
            TEntity cacheEntity)
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();

            // The interpolated message is built before LogIfError runs, so the entity is
            // serialised on every push, not only when an error occurs.
            _logService.LogIfError(() =>
            {
                _db.Insert(cacheEntity);
            }, $"Error caching into '{cacheEntity.GetType().Name}' table: {_serialiserService.Serialise(cacheEntity)}");
        }

        public void ReCache<TEntity>(
            TEntity cacheEntity)
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();

            _logService.LogIfError(
                () =>
                {
                    // Changes the caller's object as well as the row: a count of 1 becomes 2, and
                    // the last-send time moves to now. InsertOrReplace then overwrites the row
                    // with the same primary key.
                    cacheEntity.ResendAttempts++;
                    cacheEntity.LastSendUtcTimeStamp = DateTimeOffset.UtcNow;
                    _db.InsertOrReplace(cacheEntity);
                }, $"Error ReCacheing into table '{typeof(TEntity).Name}': {_serialiserService.Serialise(cacheEntity)}");
        }

        public List<TEntity> GetAll<TEntity>(Expression<Func<TEntity, bool>> predicate)
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();
            return _logService.LogIfError(() =>
            {
                // The predicate stays an expression tree so sqlite-net can turn it into a SQL
                // WHERE clause instead of filtering in memory.
                var result = _db.Table<TEntity>().Where(predicate).ToList();
                return result;
            }, $"Error Querying table '{typeof(TEntity).Name}': {_serialiserService.Serialise(predicate)}");
        }

        public List<TEntity> GetAll<TEntity>()
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();

            return _logService.LogIfError(() =>
            {
                // Oldest inserts come first, the same order GetNext uses.
                var result =
                    _db.Table<TEntity>().OrderBy(x => x.InsertUtcTimeStamp).ToList();
                return result;
            }, $"Error getting all records from table '{typeof(TEntity).Name}' in db");
        }

        public TEntity Get<TEntity>(Expression<Func<TEntity, bool>> predicate)
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();
            return _logService.LogIfError(() =>
            {
                // sqlite-net's Get throws when no row matches, unlike GetNext, which returns null.
                var result = _db.Get<TEntity>(predicate);
                return result;
            }, $"Error getting from table '{typeof(TEntity).Name}': {_serialiserService.Serialise(predicate)}");
        }

        public TEntity Get<TEntity>(int id)
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();
            return _logService.LogIfError(() =>
                {
                    // A primary-key lookup that also throws when the id is absent.
                    var result = _db.Get<TEntity>(id);
                    return result;
                },
                $"Error getting from table '{typeof(TEntity).Name}': Id = {id}");
        }

        public TEntity GetNext<TEntity>()
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();

            return _logService.LogIfError(() =>
            {
                // Returns null on an empty table. Rows with equal insert times have no fixed order
                // between them.
                var result =
                    _db.Table<TEntity>().OrderBy(x => x.InsertUtcTimeStamp).FirstOrDefault();
                return result;
            }, $"Error in GetNext for table '{typeof(TEntity).Name}' in db");
        }

        public int Count<TEntity>()
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();

            return _logService.LogIfError(() => _db.Table<TEntity>().Count(),
                $"Error getting count of table '{typeof(TEntity).Name}' in db");
        }

        public int Count<TEntity>(Expression<Func<TEntity, bool>> predicate)
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();

            return _logService.LogIfError(() => _db.Table<TEntity>().Count(predicate),
                $"Error getting count of table '{typeof(TEntity).Name}' : {_serialiserService.Serialise(predicate)}");
        }

        public void Remove<TEntity>(int id)
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();

            _logService.LogIfError(() =>
                {
                    // A missing id returns early without calling Delete.
                    var entity = _db.Table<TEntity>().FirstOrDefault(m => m.Id == id);
                    if (entity == null)
                        return;
                    _db.Delete(entity);
                },
                $"Error deleting from cache table '{typeof(TEntity).Name}' in db: {id}");
        }

        public void Remove<TEntity>(TEntity entity)
            where TEntity : class, ICachedEntity, new()
        {
            CheckDbConnection<TEntity>();

            // Deletes by the entity's primary key. The message uses entity?.Id so that building it
            // does not throw on a null entity.
            _logService.LogIfError(() => { _db.Delete(entity); },
                $"Error deleting from cache table '{typeof(TEntity).Name}' in db: {entity?.Id}");
        }

        public void EmptyCache<TEntity>()
            where TEntity : class, ICachedEntity
        {
            CheckDbConnection<TEntity>();

            _logService.LogIfError(() =>
                {
                    // Removes every row but keeps the table and its schema.
                    var result = _db.DeleteAll<TEntity>();
                },
                $"Error emptying cache table '{typeof(TEntity).Name}' in db");
        }

        /// <summary>
        /// Runs before every operation, so CreateTable is repeated on each call. In sqlite-net it
        /// creates the table only if it is missing and adds any new columns. Exceptions are logged
        /// and not rethrown, so _db can stay null and the caller's next step then fails inside
        /// LogIfError.
        /// </summary>
        private void CheckDbConnection<TEntity>()
        {
            try
            {
                if (_db == null)
                {
                    var path = _config.CacheLocation;
                    // The native SQLite provider must be initialised before any raw call or
                    // connection.
                    SQLitePCL.Batteries_V2.Init();
                    // sqlite3_config takes effect only before SQLite initialises, so it must come
                    // before the connection is opened.
                    SQLitePCL.raw.sqlite3_config(2);
                    _db = new SQLiteConnection(path);
                }

                _db.CreateTable<TEntity>();
            }
            catch (Exception ex)
            {
                _logService.LogMessage($"Error opening SqLite db for SqliteCacheService<{typeof(TEntity).Name}>",
                    ErrorLevel.Error, ex);
            }
        }
    }
}
