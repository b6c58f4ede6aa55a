/*
 * Update-user request built on the update-person request, adding login name and role, plus a
 * separate password-change request.
 */
using Torrimex.Client.Model.Dto.Persons;
using System;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Users
{

    public class UpdateUserDto : UpdatePersonDto
    {
        public string UserName { get; set; }
        public Guid RoleId { get; set; }

        public UpdateUserDto()
        {

        }
        /// <summary>
        /// Copies person and user fields and rebuilds each extended property as a write entry that
        /// holds only its id and value. PersonExtendedPropertyList must not be null, since Select
        /// throws on a null source.
        /// </summary>
        public UpdateUserDto(UserDetailDto dto) {
            Id = dto.Id;
            GivenName = dto.GivenName;
            Surname = dto.Surname;
            Email = dto.Email;
            TemplateId = dto.TemplateId;
            PersonExtendedPropertyList = dto.PersonExtendedPropertyList.Select( p => new WriteEntityExtendedPropertyDto {

                ExtendedPropertyId = p.ExtendedPropertyId,
                Value = p.Value
            } ).ToList();
            RoleId = dto.RoleId;
            UserName = dto.UserName;
        }

        /// <summary>
        /// Unlike the constructor, this leaves TemplateId and PersonExtendedPropertyList at their
        /// defaults.
        /// </summary>
        public static UpdateUserDto FromUserDetail( UserDetailDto detail )
        {
            return new UpdateUserDto()
            {
                Email = detail.Email,
                GivenName = detail.GivenName,
                Id = detail.Id,
                RoleId = detail.RoleId,
                Surname = detail.Surname,
                UserName = detail.UserName,
            };
        }
    }

    public class UpdateUserPasswordDto
    {
        public Guid Id { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
