/*
 * Request body for creating a season, with a code, a name and start and end dates that may each be
 * null.
 */
using System;

namespace Torrimex.Client.Model.Dto.Seasons
{
    public class AddSeasonDto
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public DateTimeOffset? StartDate { get; set; }

        public DateTimeOffset? EndDate { get; set; }
    }
}
