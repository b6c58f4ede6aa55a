using SQLite;
using Melvetor.Squid.Contract.Model;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Melvetor.Squid.Contract.Services
{
	/// <summary>
	/// Generic interface that allows you to inject the type into the repo.  When using this repo your Db classes
	/// can directly inherit from SqLiteDbEntity to implement your classes.
	/// </summary>
	/// <typeparam name="TEntity"></typeparam>
	public interface ISqLiteDbRepositoryService<TEntity>
		 where TEntity : SqLiteDbEntity, new()
	{
		/// <summary>
		/// obtains the entity table set
		/// </summary>
		/// <returns></returns>
		TableQuery<TEntity> GetCacheTable();
		/// <summary>
		/// Returns the first or default value in regards to the table structure.
		/// </summary>
		/// <param name="predExpr">a where expressions</param>
		/// <returns></returns>
		TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predExpr = null);
		/// <summary>
		/// returns the first or defaul value in regards to the table structure.
		/// </summary>
		/// <typeparam name="U"></typeparam>
		/// <param name="predExpr">a where expression</param>
		/// <param name="orderExpr">the order expression</param>
		/// <param name="acsending">is it sorted asending</param>
		/// <returns></returns>
		TEntity FirstOrDefault<U>(Expression<Func<TEntity, bool>> predExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool acsending = true);
		/// <summary>
		/// Returns the first or default value in regards to the table structure.
		/// Recursively goes down the structure chain when recursive = true.
		/// </summary>
		/// <param name="predExpr">a where expressions</param>
		/// <param name="recursive">recursively get all children for children</param>
		/// <returns></returns>
		TEntity FirstOrDefaultWithChildren(Expression<Func<TEntity, bool>> predExpr = null, bool recursive = false);
		/// <summary>
		/// returns the first or defaul value in regards to the table structure.
		/// Recursively goes down the structure chain when recursive = true.
		/// </summary>
		/// <typeparam name="U"></typeparam>
		/// <param name="predExpr">a where expression</param>
		/// <param name="orderExpr">the order expression</param>
		/// <param name="acsending">is it sorted asending</param>
		/// <param name="recursive">recursively get all children for children</param>
		/// <returns></returns>
		TEntity FirstOrDefaultWithChildren<U>(Expression<Func<TEntity, bool>> predExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool acsending = true, bool recursive = false);
		/// <summary>
		/// Returns the table as a list
		/// </summary>
		/// <returns></returns>
		List<TEntity> ToList();
		/// <summary>
		/// Returns the table as a list that match a where clause
		/// <see cref="https://www.mono-project.com/docs/advanced/expression-trees/" />
		/// </summary>
		/// <param name="whereExpr"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <returns></returns>
		List<TEntity> ToList(Expression<Func<TEntity, bool>> whereExpr = null, int skip = 0, int take = 0);
		/// <summary>
		/// Returns the table as a list that match a where clause
		/// The results can be sorted asc/desc with a Lamdba order expression
		/// <see cref="https://www.mono-project.com/docs/advanced/expression-trees/" />
		/// </summary>
		/// <typeparam name="U"></typeparam>
		/// <param name="whereExpr"></param>
		/// <param name="orderExpr"></param>
		/// <param name="ascending"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <returns></returns>
		List<TEntity> ToList<U>(Expression<Func<TEntity, bool>> whereExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool ascending = true, int skip = 0, int take = 0);
		/// <summary>
		/// Returns the table as a list.
		/// Recursively goes down the structure chain when recursive = true.
		/// </summary>
		/// <returns></returns>
		List<TEntity> ToListWithChildren();
		/// <summary>
		/// Returns the table as a list that match a where clause
		/// Recursively goes down the structure chain when recursive = true.
		/// <see cref="https://www.mono-project.com/docs/advanced/expression-trees/" />
		/// </summary>
		/// <param name="whereExpr"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <param name="recursive"></param>
		/// <returns></returns>
		List<TEntity> ToListWithChildren(Expression<Func<TEntity, bool>> whereExpr = null, int skip = 0, int take = 0, bool recursive = false);
		/// <summary>
		/// Returns the table as a list that match a where clause
		/// The results can be sorted asc/desc with a Lamdba order expression
		/// Recursively goes down the structure chain when recursive = true.
		/// <see cref="https://www.mono-project.com/docs/advanced/expression-trees/" />
		/// </summary>
		/// <typeparam name="U"></typeparam>
		/// <param name="whereExpr"></param>
		/// <param name="orderExpr"></param>
		/// <param name="ascending"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <param name="recursive"></param>
		/// <returns></returns>
		List<TEntity> ToListWithChildren<U>(Expression<Func<TEntity, bool>> whereExpr = null, Expression<Func<TEntity, U>> orderExpr = null, bool ascending = true, int skip = 0, int take = 0, bool recursive = false);
		/// <summary>
		/// gets an object in a table by primary key value.
		/// </summary>
		/// <param name="primaryKey"></param>
		/// <returns></returns>
		TEntity GetCacheRecordWithChildren(object primaryKey, bool recursive = false);
		/// <summary>
		/// Deletes all objects from a table
		/// </summary>
		void DeleteAllCacheRecords();
		/// <summary>
		/// closes the CacheDb for the table and also the user
		/// </summary>
		void DisposeCacheDb();
		/// <summary>
		/// delete a specific cached record in the local sqlite user file.
		/// </summary>
		/// <param name="recordToDelete"></param>
		int DeleteCacheRecord(TEntity recordToDelete);
		/// <summary>
		/// delete a specific cached record in the local sqlite user file.
		/// </summary>
		/// <param name="predExpr">Where expression to filter object with.</param>
		int DeleteCacheRecords(Expression<Func<TEntity, bool>> predExpr);
		/// <summary>
		/// Inserts the cache record into the local sqlite user file.  Returns true if successful
		/// </summary>
		/// <param name="recordToUpdate"></param>
		bool InsertCacheRecord(TEntity recordToUpdate);
		/// <summary>
		/// Inserts or replaces the structure item to the local cache file.
		/// </summary>
		/// <param name="record"></param>
		void InsertOrReplaceCacheRecord(TEntity record);
		/// <summary>
		/// Inserts or updates the record in the local sqlite user file.  Will insert if PrimaryKey is 0
		/// </summary>
		/// <param name="recordToUpdate"></param>
		void InsertOrUpdateCacheRecord(TEntity recordToUpdate);
		/// <summary>
		/// Inserts or updates the record and children in the local sqlite user file.  Will insert if PrimaryKey is 0
		/// </summary>
		/// <param name="recordToUpdate"></param>
		/// <param name="recursive">recursively goes down the chain of objects replacing if they are found otherwise inserting</param>
		void InsertOrUpdateCacheRecordWithChildren(TEntity recordToUpdate, bool recursive = false);
		/// <summary>
		/// Inserts the record and children in the local sqlite user file.
		/// </summary>
		/// <param name="recordToUpdate"></param>
		/// <param name="recursive">recursively goes down the chain of objects inserting them</param>
		void InsertCacheRecordWithChildren(TEntity recordToUpdate, bool recursive = false);
		/// <summary>
		/// Updates the record and children in the local sqlite user file.
		/// </summary>
		/// <param name="recordToUpdate"></param>
		void UpdateCacheRecordWithChildren(TEntity recordToUpdate);
		/// <summary>
		/// Get a records count from the table flavour.
		/// </summary>
		/// <returns></returns>
		int Count();
		/// <summary>
		/// Get a records count from the table with a where clause
		/// </summary>
		/// <param name="predExpr"></param>
		/// <returns></returns>
		int Count(Expression<Func<TEntity, bool>> predExpr);
		/// <summary>
		/// Sets the database connection string
		/// </summary>
		/// <param name="offlineDbConnectionString"></param>
		void SetConnectionString(string offlineDbConnectionString);
	}
}
