/*
 * Adds nested summaries of the item, person, place, collection (the Collecton property) and event
 * type to the flat ids and names inherited from the record summary.
 */
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;

namespace Torrimex.Client.Model.Dto.EntityEventRecords
{
    public class EventRecordDetailDto : EventRecordSummaryDto
	{
		public ItemSummaryDto Item { get; set; }
		 
		public PersonSummaryDto Person { get; set; }

		public PlaceSummaryDto Place { get; set; }

        public CollectionSummaryDto Collecton { get; set; }

        public EventTypeSummaryDto EventType { get; set; }
    }
}
