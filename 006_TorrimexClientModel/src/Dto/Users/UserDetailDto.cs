/*
 * Extends a user summary with an image link, the person's extended property values and the
 * person's tags. The copy constructor duplicates another detail through reflection on top of the
 * base copy.
 */
using System.Collections.Generic;
using System.Reflection;
using Torrimex.Client.Model.Dto.Tags;

namespace Torrimex.Client.Model.Dto.Users
{
    /// <summary>
    /// A user with the person fields, extended property values and tags behind it.
    /// </summary>
    public class UserDetailDto : UserSummaryDto
    {
        public UserDetailDto()
        {
            PersonExtendedPropertyList = new List<ReadEntityExtendedPropertyDto>();
            PersonTagList = new List<TagDetailDto>();
        }

        public UserDetailDto(UserDetailDto dto) : base(dto)
        {
            if (dto == null)
                return;

            // Values are assigned as is, so the copy and the source share the same list instances:
            // adding a tag to one shows in the other.
            foreach (var property in typeof(UserDetailDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }
        }

        public string ImageUrl { get; set; }
        public IList<ReadEntityExtendedPropertyDto> PersonExtendedPropertyList { get; set; }
        public IList<TagDetailDto> PersonTagList { get; set; }
    }
}
