using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Dto.Users;
using Torrimex.Client.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Persons
{
    public class UpdatePersonTagDto
    {
        public Guid Id { get; set; }
        public IList<WriteTagDto> PersonTagList { get; set; }

        /// <summary>
        /// Converts a <see cref="PersonSummaryDto"/> to an <see cref="UpdatePersonTagDto"/>
        /// </summary>
        /// <param name="detail">The <see cref="PersonSummaryDto"/>, must be the most recent version</param>
        /// <param name="newTagNumber">The new tag number to assign</param>
        /// <param name="newTagType">the type of tag being assigned</param>
        /// <returns>The resulting <see cref="UpdatePersonTagDto"/></returns>
        public static UpdatePersonTagDto FromPerson(PersonSummaryDto detail, String newTagNumber, TagType newTagType = TagType.PassiveRfid)
        {
            // The parameterless constructor creates the empty list that Add relies on below.
            var dto = new UpdatePersonTagDto()
            {
                Id = detail.Id
            };

            // The list holds only the new tag, so the person's current TagNumber and TagType are
            // not carried over.
            dto.PersonTagList.Add(new WriteTagDto()
            {
                TagNumber = newTagNumber,
                TagType = newTagType
            });

            return dto;
        }
    
        public UpdatePersonTagDto() {
            PersonTagList = new List<WriteTagDto>();
        }

        public UpdatePersonTagDto(PersonDetailDto detail) {
            Id = detail.Id;
            PersonTagList = new List<WriteTagDto>(detail.PersonTagList);
        }

        /// <summary>
        /// Id comes from the user's PersonId, and each tag is rebuilt with only its number and
        /// type.
        /// </summary>
        public UpdatePersonTagDto(UserDetailDto detail) {
            Id = detail.PersonId;
            PersonTagList = detail.PersonTagList.Select(t => new WriteTagDto()
            {
                TagNumber = t.TagNumber,
                TagType = t.TagType
            }).ToList();
        }
    }
}
