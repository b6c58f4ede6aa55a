using System;

namespace Melvetor.Squid.Contract.Model
{
	/// <summary>
	/// Defines an entity that can be stored and replayed from an offline cache
	/// </summary>
	public interface ICachedEntity
	{
		/// <summary>
		/// The cache Id, used to track records
		/// </summary>
		int Id { get; set; }
		/// <summary>
		/// The object to store in JSON format
		/// </summary>
		string EntityJson { get; set; }
		/// <summary>
		/// The date and time of the cached entry
		/// </summary>
		DateTimeOffset InsertUtcTimeStamp { get; set; }
		/// <summary>
		/// The last time a resent attempt was made on this cached item
		/// </summary>
		DateTimeOffset LastSendUtcTimeStamp { get; set; }
		/// <summary>
		/// The number of times the cache item has been re-sent attempted
		/// </summary>
		int ResendAttempts { get; set; }
	}

	/// <summary>
	/// Defines an entity that can be stored and replayed from an offline cache
	/// </summary>
	/// <typeparam name="TEntity">the entity type to be cached</typeparam>
	public interface ICachedEntity<TEntity>
	: ICachedEntity
	{
		/// <summary>
		/// The object to store for replay
		/// </summary>
		TEntity Entity { get; set; }
	}
}
