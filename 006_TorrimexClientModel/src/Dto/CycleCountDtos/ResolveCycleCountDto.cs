using System;
using System.Reflection;
using Torrimex.Client.Model.Dto.Snapshots;

namespace Torrimex.Client.Model.Dto.CycleCountDtos
{
	public class ResolveCycleCountDto : AddSnapshotDto<SnapshotTagDto>
	{
		/// <summary>
		/// The system generated id of the Cycle Count to be resolved
		/// </summary>
		public Guid CycleCountId { get; set; }

		/// <summary>
		/// when true, will create a notification that is emailed to the InitiatedBy person and the Department manager where
		/// the cycle count is finalised.
		/// </summary>
		public bool NotifyOnceComplete { get; set; }

		/// <summary>
		/// OverrideNotificationRecipient is the Person.Id of the recipient of the notification of completion of the
		/// cycle count, overriding the department manager.
		/// </summary>
		public Guid? NotificationRecipientId { get; set; }

		public ResolveCycleCountDto()
		{
		}

		public ResolveCycleCountDto(Guid id)
		{
			CycleCountId = id;
		}

		/// <summary>
		/// The copy constructor runs first and the id is set afterwards. As a result, CycleCountId
		/// is set even when dto is null.
		/// </summary>
		public ResolveCycleCountDto(Guid id, AddSnapshotDto<SnapshotTagDto> dto) : this(dto)
		{
			CycleCountId = id;
		}

		/// <summary>
		/// Copies only properties declared directly on AddSnapshotDto&lt;SnapshotTagDto&gt;.
		/// CycleCountId and the notification settings are not touched.
		/// </summary>
		public ResolveCycleCountDto(AddSnapshotDto<SnapshotTagDto> dto)
		{
			if (dto == null)
			{
				return;
			}

			var properties = typeof(AddSnapshotDto<SnapshotTagDto>).GetTypeInfo().DeclaredProperties;

			foreach (var prop in properties)
			{

				if (prop.CanWrite && prop.CanRead)
				{

					var value = prop.GetValue(dto);

					prop.SetValue(this, value);

				}
			}
		}

		/// <summary>
		/// Performs the same copy as the constructor, onto an existing instance. A null dto is
		/// ignored, and CycleCountId and the notification settings keep their values.
		/// </summary>
		public void AddSnapshotDto(AddSnapshotDto<SnapshotTagDto> dto)
		{
			if (dto == null)
			{
				return;
			}

			var properties = typeof(AddSnapshotDto<SnapshotTagDto>).GetTypeInfo().DeclaredProperties;

			foreach (var prop in properties)
			{

				if (prop.CanWrite && prop.CanRead)
				{

					var value = prop.GetValue(dto);

					prop.SetValue(this, value);

				}
			}
		}
	}
}
