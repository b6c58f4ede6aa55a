/*
 * Carries a list of tag numbers, which the constructor sets to an empty list.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.TagReservation
{
    public class TagReservationDto
    {
        public IList<string> TagNumbers { get; set; }

        public TagReservationDto()
        {
            TagNumbers = new List<string>();
        }
    }
}
