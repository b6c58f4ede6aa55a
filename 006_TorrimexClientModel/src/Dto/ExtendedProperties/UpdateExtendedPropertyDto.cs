/*
 * Request body for editing an extended property's name, description and options.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ExtendedProperties
{
	public class UpdateExtendedPropertyDto
	{
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public IList<EpOptionsDto> EpOptions { get; set; }

        public UpdateExtendedPropertyDto()
        {

        }

        /// <summary>
        /// Copies Id, Name and Description only; EpOptions stays null, and dto must not be null.
        /// </summary>
        public UpdateExtendedPropertyDto(ExtendedPropertyDetailDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            Description = dto.Description;
        }
    }

}
