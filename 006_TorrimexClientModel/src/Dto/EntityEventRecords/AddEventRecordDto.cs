using System;

namespace Torrimex.Client.Model.Dto.EntityEventRecords
{
	/// <summary>
	/// Only EntityId and EventId are non-nullable. Comments, ReferenceId, tag fields and RecordedOn
	/// may all be left null.
	/// </summary>
	public class AddEventRecordDto
	{
		/// <summary>
		/// Handles both item and sku scoped
		/// </summary>
		public Guid EntityId { get; set; }

		public Guid EventId { get; set; }

		public string Comments { get; set; }

		public string ReferenceId { get; set; }

		/// <summary>
		/// Item is preferred if not sku scoped
		/// </summary>
		public Guid? TagId { get; set; }

		/// <summary>
		/// Used for sku scoped
		/// </summary>
		public string TagNumber { get; set; }

		/// <summary>
		/// Date the event record was created. Defaults to the current date.
		/// </summary>
		public DateTime? RecordedOn { get; set; }
	}
}
