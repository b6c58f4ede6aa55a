/*
 * Request body for editing an event type.
 */
using System;

namespace Torrimex.Client.Model.Dto.EntityEventRecords
{
	public class UpdateEventTypeDto
	{
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

		public string ExternalReference { get; set; }

        public UpdateEventTypeDto()
        {

        }

        /// <summary>
        /// Copies only Id, so Name, Description and ExternalReference stay null until set; dto must
        /// not be null.
        /// </summary>
        public UpdateEventTypeDto(EventTypeSummaryDto dto)
        {
            Id = dto.Id;
        }
    }
}
