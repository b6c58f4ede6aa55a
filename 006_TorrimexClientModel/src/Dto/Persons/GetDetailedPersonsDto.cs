/*
 * Carries a list of person ids. Nothing initializes it, so it starts null.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Persons
{
    public class GetDetailedPersonsDto
    {
        public List<System.Guid> PersonIds { get; set; }
    }
}
