/*
 * Keeps DTOs in a local SQLite table so they can be sent again later, one table per TEntity type.
 * Push serialises a DTO to JSON and inserts it with one send attempt counted. CopyCache reads rows
 * back oldest first and counts another send attempt on each. Remove deletes a row by the id that
 * CopyCache handed out. Every public method first calls CheckDbConnection, because the connection
 * is only opened on first use, then runs its database work inside LogIfError.
 */
namespace Torrimex.Client.Service
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using SQLite;
	using Model.Model;
	using Melvetor.Squid.Logging.Contract;

	using Contract.Repo.Cache;
	using Repo.Cache;
	using Melvetor.Squid.Contract.Services;
	using Client.Contract.Config;

	public class SqliteCacheService<TEntity, TDto> : ICache<TDto>
		where TEntity : SqliteCacheEntity, new()
		where TDto : new()
	{
		readonly ISerialiserService _serialiserService;
		readonly ISqliteCacheServiceConfig _config;

		SQLiteConnection _db;
		ILogService _logService;

		public SqliteCacheService(
			ISerialiserService serialiserService,
			ISqliteCacheServiceConfig config,
			ILogService logService)
		{
			this._serialiserService = serialiserService;
			this._config = config;
			this._logService = logService;
		}

		public void Push(ICachedEntity<TDto> entity)
		{
			this.CheckDbConnection();

			this._logService.LogIfError(() =>
			{
				// The first attempt is counted at insert time, so a new row starts with
				// ResendAttempts at 1 and both timestamps set to now in UTC.
				var cachedEntity = new TEntity
				{
					ResendAttempts = 1,
					InsertTimeStamp = DateTime.UtcNow,
					LastSendTimeStamp = DateTime.UtcNow,
					EntityJson = this._serialiserService.Serialise(entity.Entity),
					RelativeUri = entity.Extra
				};

				this._db.Insert(cachedEntity);

			}, $"Error inserting into SqLiteCacheService<{typeof(TEntity).Name}>: {this._serialiserService.Serialise(entity)}");
		}

		public IList<ICachedEntity<TDto>> CopyCache(int? maxCopy = null)
		{
			this.CheckDbConnection();

			var cachedEntities = new List<ICachedEntity<TDto>>();

			this._logService.LogIfError(() =>
			{
				// Ordering by the auto-assigned Id returns the oldest rows first, so a maxCopy of
				// 5 copies the five earliest pushes.
				var entries = maxCopy.HasValue
					? this._db.Table<TEntity>().OrderBy(m => m.Id).Take(maxCopy.Value).ToList()
					: this._db.Table<TEntity>().OrderBy(m => m.Id).ToList();

				foreach (var cache in entries)
				{
					// The numeric row Id becomes the string id that Remove later parses back, so
					// row 7 is returned as "7" and Remove("7") deletes it.
					var cached = new CachedEntity<TDto>(
						cache.Id.ToString(),
						this._serialiserService.Deserialise<TDto>(cache.EntityJson),
						cache.RelativeUri);

					cachedEntities.Add(cached);

					cache.LastSendTimeStamp = DateTime.UtcNow;
					// Copying counts as another send attempt, so a row pushed once and copied
					// twice has ResendAttempts 3.
					cache.ResendAttempts++;
				}

				// The updated counters and timestamps live only on the in-memory rows until this
				// single bulk write stores them.
				this._db.UpdateAll(entries);
			}, $"Error copying cache from SqLiteCacheService<{typeof(TEntity).Name}>");

			return cachedEntities;
		}

		void CheckDbConnection()
		{
			try
			{
				// Opens the connection only once; later calls reuse the same connection.
				if (this._db != null)
				{
					return;
				}

				var location = this._config.OfflineCacheLocation;

				this._db = new SQLiteConnection(location, true);
				// Ensures that a table for TEntity exists before any read or write.
				this._db.CreateTable<TEntity>();
			}
			catch (Exception e)
			{
				this._logService.LogMessage($"Error opening SqLite db for SqliteCacheService<{typeof(TEntity).Name}>", exception: e);
			}
		}
		public void Remove(string id)
		{
			this.CheckDbConnection();

			this._logService.LogIfError(() =>
			{
				// The id must be a numeric string such as those made by CopyCache; an id with no
				// matching row leaves the table unchanged.
				var intId = Convert.ToInt32(id);
				var cached = this._db.Table<TEntity>().FirstOrDefault(m => m.Id == intId);

				if (cached == null)
				{
					return;
				}

				this._db.Delete(cached);

			}, $"Error deleting from SqLiteCacheService<{typeof(TEntity).Name}> db: {id}");
		}

		public void EmptyCache()
		{
			this.CheckDbConnection();

			this._logService.LogIfError(() =>
			{
				var count = this._db.DeleteAll<TEntity>();
			}, $"Error emptying SqLiteCacheService<{typeof(TEntity).Name}> db");
		}
	}
}
