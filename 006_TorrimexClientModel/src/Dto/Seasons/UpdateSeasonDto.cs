/*
 * Request body for editing a season, either built empty or filled from a SeasonDetailDto by
 * copying its Id, code, name and both nullable dates.
 */
using System;

namespace Torrimex.Client.Model.Dto.Seasons
{
    public class UpdateSeasonDto
    {
        public Guid Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTimeOffset? StartDate { get; set; }

        public DateTimeOffset? EndDate { get; set; }

        public UpdateSeasonDto()
        {
        }

        /// <summary>
        /// A null dto throws NullReferenceException on the first read.
        /// </summary>
        public UpdateSeasonDto(SeasonDetailDto dto)
        {
            Id = dto.Id;
            Code = dto.Code;
            Name = dto.Name;
            StartDate = dto.StartDate;
            EndDate = dto.EndDate;
        }
    }
}
