/*
 * Create-user request layered on the create-person request, adding login name, password and role.
 * A separate small DTO pairs a user with a place for visibility.
 */
using System;
using System.Reflection;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.Users
{
    public class AddUserDto : AddPersonDto
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public Guid RoleId { get; set; }

        public AddUserDto()
        {
            
        }

        /// <summary>
        /// Person fields and template handling pass to AddPersonDto. A blank or null password is
        /// replaced with a random Guid string, so the user always gets a non-empty password.
        /// </summary>
        public AddUserDto( TemplateDetailDto template, Guid roleId,
            string name = "", string surname = "", string email = "", string password = "",
            string tagNumber = "", TagType tagType = TagType.PassiveRfid, Guid? assignedPlaceId = null, string username = "", bool populateRandomExtPropValues = false )
            : base( template, name, surname, email, tagNumber, tagType, assignedPlaceId, populateRandomExtPropValues )
        {
            if ( string.IsNullOrEmpty( password ) )
                Password = Guid.NewGuid().ToString();
            else
                Password = password;
            RoleId = roleId;
            UserName = username;
        }

        /// <summary>
        /// Runs AddPersonDto's parameterless constructor, then copies only properties declared
        /// directly on AddPersonDto. Properties from its own base classes keep their defaults, as
        /// do UserName, Password and RoleId, and a null source copies nothing.
        /// </summary>
        public AddUserDto( AddPersonDto dto )
        {
            if ( dto == null )
                return;
            var properties = typeof(AddPersonDto).GetTypeInfo().DeclaredProperties;
            foreach ( var property in properties )
            {
                if ( property.CanWrite && property.CanRead )
                {
                    var value = property.GetValue( dto );
                    property.SetValue( this , value );
                }
            }
        }
    }

    public class AddUserVisibilityDto
    {
        public Guid UserId { get; set; }

        public Guid PlaceId { get; set; }
    }
}
