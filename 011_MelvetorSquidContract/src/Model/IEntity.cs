using System;

namespace Melvetor.Squid.Contract.Model
{
	/// <summary>
	/// Provides the base entity structure needed to store an entity using a Guid
	/// </summary>
	public interface IEntity
	{
		/// <summary>
		/// ID, used to track entity
		/// </summary>
		Guid Id { get; set; }
	}
}
