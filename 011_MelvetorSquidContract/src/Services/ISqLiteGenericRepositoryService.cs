using Melvetor.Squid.Contract.Model;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// Provides the ctructure needed to use the SqLite Repo
	/// </summary>
	public interface ISqLiteGenericRepositoryService
	{
		/// <summary>
		/// Returns the first or default value in regards to the table structure.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="predExpr">a where expressions</param>
		/// <returns></returns>
		TEntity FirstOrDefault<TEntity>(Expression<Func<TEntity, bool>> predExpr = null) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// returns the first or defaul value in regards to the table structure.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <typeparam name="U"></typeparam>
		/// <param name="predExpr">a where expression</param>
		/// <param name="orderExpr">the order expression</param>
		/// <param name="acsending">is it sorted asending</param>
		/// <returns></returns>
		TEntity FirstOrDefault<TEntity, U>(Expression<Func<TEntity, bool>> predExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool acsending = true) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Returns the first or default value in regards to the table structure.
		/// Recursively goes down the structure chain when recursive = true.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="predExpr">a where expressions</param>
		/// <returns></returns>
		TEntity FirstOrDefaultWithChildren<TEntity>(Expression<Func<TEntity, bool>> predExpr = null, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// returns the first or defaul value in regards to the table structure.
		/// Recursively goes down the structure chain when recursive = true.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <typeparam name="U"></typeparam>
		/// <param name="predExpr">a where expression</param>
		/// <param name="orderExpr">the order expression</param>
		/// <param name="acsending">is it sorted asending</param>
		/// <returns></returns>
		TEntity FirstOrDefaultWithChildren<TEntity, U>(Expression<Func<TEntity, bool>> predExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool acsending = true, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Returns the table as a list
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <returns></returns>
		List<TEntity> ToList<TEntity>() where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Returns the table as a list that match a where clause
		/// <see cref="https://www.mono-project.com/docs/advanced/expression-trees/" />
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="whereExpr"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <returns></returns>
		List<TEntity> ToList<TEntity>(Expression<Func<TEntity, bool>> whereExpr = null, int skip = 0, int take = 0) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Returns the table as a list that match a where clause
		/// The results can be sorted asc/desc with a Lamdba order expression
		/// <see cref="https://www.mono-project.com/docs/advanced/expression-trees/" />
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <typeparam name="U"></typeparam>
		/// <param name="whereExpr"></param>
		/// <param name="orderExpr"></param>
		/// <param name="ascending"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <returns></returns>
		List<TEntity> ToList<TEntity, U>(Expression<Func<TEntity, bool>> whereExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool ascending = true, int skip = 0, int take = 0) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Returns the table as a list.
		/// Recursively goes down the structure chain when recursive = true.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <returns></returns>
		List<TEntity> ToListWithChildren<TEntity>() where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Returns the table as a list that match a where clause
		/// Recursively goes down the structure chain when recursive = true.
		/// <see cref="https://www.mono-project.com/docs/advanced/expression-trees/" />
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="whereExpr"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <param name="recursive"></param>
		/// <returns></returns>
		List<TEntity> ToListWithChildren<TEntity>(Expression<Func<TEntity, bool>> whereExpr = null, int skip = 0, int take = 0, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Returns the table as a list that match a where clause
		/// The results can be sorted asc/desc with a Lamdba order expression
		/// Recursively goes down the structure chain when recursive = true.
		/// <see cref="https://www.mono-project.com/docs/advanced/expression-trees/" />
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <typeparam name="U"></typeparam>
		/// <param name="whereExpr"></param>
		/// <param name="orderExpr"></param>
		/// <param name="ascending"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <param name="recursive"></param>
		/// <returns></returns>
		List<TEntity> ToListWithChildren<TEntity, U>(Expression<Func<TEntity, bool>> whereExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool ascending = true, int skip = 0, int take = 0, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// gets an object in a table by primary key value.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="primaryKey"></param>
		/// <returns></returns>
		TEntity GetCacheRecordWithChildren<TEntity>(object primaryKey, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Deletes all objects from a table
		/// </summary>
		void DeleteAllCacheRecords<TEntity>() where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// closes the CacheDb for the table and also the user
		/// </summary>
		void DisposeCacheDb();
		/// <summary>
		/// delete a specific cached record in the local sqlite user file.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="recordToDelete"></param>
		/// <param name="recursive"></param>
		void DeleteCacheRecord<TEntity>(TEntity recordToDelete, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Inserts the cache record into the local sqlite user file.  Returns true if successful
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="recordToUpdate"></param>
		bool InsertCacheRecord<TEntity>(TEntity recordToUpdate) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Inserts or replaces the structure item to the local cache file.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="record"></param>
		void InsertOrReplaceCacheRecord<TEntity>(TEntity record) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Inserts or updates the record in the local sqlite user file.  Will insert if PrimaryKey is 0
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="recordToUpdate"></param>
		void InsertOrUpdateCacheRecord<TEntity>(TEntity recordToUpdate) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Inserts or updates the record and children in the local sqlite user file.  Will insert if PrimaryKey is 0
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="recordToUpdate"></param>
		/// <param name="recursive">recursively goes down the chain of objects replacing if they are found otherwise inserting</param>
		void InsertOrUpdateCacheRecordWithChildren<TEntity>(TEntity recordToUpdate, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Inserts or replaces the record and children in the local sqlite user file.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="recordToUpdate"></param>
		/// <param name="recursive">recursively goes down the chain of objects inserting or replacing them</param>
		void InsertOrReplaceCacheRecordWithChildren<TEntity>(TEntity recordToUpdate, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Inserts the record and children in the local sqlite user file.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="recordToUpdate"></param>
		/// <param name="recursive">recursively goes down the chain of objects inserting them</param>
		void InsertCacheRecordWithChildren<TEntity>(TEntity recordToUpdate, bool recursive = false) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Updates the record and children in the local sqlite user file.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="recordToUpdate"></param>
		void UpdateCacheRecordWithChildren<TEntity>(TEntity recordToUpdate) where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Get a records count from the table flavour.
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <returns></returns>
		int Count<TEntity>() where TEntity : SqLiteDbEntity, new();
		/// <summary>
		/// Get a records count from the table with a where clause
		/// </summary>
		/// <typeparam name="TEntity"></typeparam>
		/// <param name="predExpr"></param>
		/// <returns></returns>
		int Count<TEntity>(Expression<Func<TEntity, bool>> predExpr) where TEntity : SqLiteDbEntity, new();
	}
}
