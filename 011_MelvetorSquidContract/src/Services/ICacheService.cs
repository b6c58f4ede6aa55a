using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Melvetor.Squid.Contract.Model;

namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// Use to provide the base functionalities of the offline cache
	/// </summary>
	public interface ICacheService
	{
		/// <summary>
		/// Adds an object to the cache to be sent when capabilities allow.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="cacheEntity"></param>
		void Push<TEntity>(TEntity cacheEntity) where TEntity : class, ICachedEntity, new();

		/// <summary>
		/// Re-caches the item with an updated datetime offset of now.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="cacheEntity"></param>
		void ReCache<TEntity>(TEntity cacheEntity) where TEntity : class, ICachedEntity, new();

		/// <summary>
		/// Lists all cached items matching a where clause
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="predicate"></param>
		/// <returns></returns>
		List<TEntity> GetAll<TEntity>(Expression<Func<TEntity, bool>> predicate) where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// Lists all cached items for a type
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <returns></returns>
		List<TEntity> GetAll<TEntity>() where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// Gets a single cache item matching a where clause
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="predicate"></param>
		/// <returns></returns>
		TEntity Get<TEntity>(Expression<Func<TEntity, bool>> predicate) where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// Gets a single cache item by the id primary key
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="id"></param>
		/// <returns></returns>
		TEntity Get<TEntity>(int id) where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// gets the first item in the cache with no filtering.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <returns></returns>
		TEntity GetNext<TEntity>() where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// provides the count of all cache items
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <returns></returns>
		int Count<TEntity>() where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// provides the count of all cache items matcrhing a where clause
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="predicate"></param>
		/// <returns></returns>
		int Count<TEntity>(Expression<Func<TEntity, bool>> predicate) where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// removes a cache item.  In most use cases this is done after an item has been sent.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="id"></param>
		void Remove<TEntity>(int id) where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// removes a cache item.  In most use cases this is done after an item has been sent.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="entity"></param>
		void Remove<TEntity>(TEntity entity) where TEntity : class, ICachedEntity, new();
		/// <summary>
		/// Empties the cache
		/// </summary>
		void EmptyCache<TEntity>() where TEntity : class, ICachedEntity;
	}
}
