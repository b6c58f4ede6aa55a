/*
 * Pairs one collection's detail with one item place-movement history record so both travel
 * together.
 */
using Torrimex.Client.Model.Dto.Items;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CollectionItemMovementDto
    {
        public CollectionDetailDto Collection { get; set; }
        public ItemPlaceMovementHistoryDto ItemMovement { get; set; }
    }
}
