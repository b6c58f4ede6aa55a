/*
 * Extends an entity extended property with full detail objects for a referenced item, place,
 * person or collection, where ReadCollectionExtendedPropertyDto holds summaries instead.
 */
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class ReadCollectionAdvancedExtendedPropertyDto : ReadEntityExtendedPropertyDto
    {
        public ItemDetailDto Item { get; set; }
        public PlaceDetailDto Place { get; set; }
        public PersonDetailDto Person { get; set; }
        public CollectionDetailDto Collection { get; set; }
    }
}
