/*
 * User list views. The current summary extends the person summary with login, role and last login.
 * A second flat summary built on EntityDtoBase can be filled from it by matching property names.
 */
using System;
using System.Reflection;
using Torrimex.Client.Model.Dto.Persons;

namespace Torrimex.Client.Model.Dto.Users
{
    public class UserSummaryDto : PersonSummaryDto
    {
        public UserSummaryDto()
        {

        }

        /// <summary>
        /// The person-summary copy runs first through base(dto). The loop then copies the five
        /// properties declared on UserSummaryDto itself.
        /// </summary>
        public UserSummaryDto( UserSummaryDto dto ) : base( dto )
        {
            if ( dto == null )
                return;
            var properties = typeof(UserSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach ( var property in properties )
            {
                if ( property.CanWrite && property.CanRead )
                {
                    var value = property.GetValue( dto );
                    property.SetValue( this , value );
                }
            }
        }

        public string UserName { get; set; }
        public Guid PersonId { get; set; }// will be ==UserDetailDtoId
        public Guid RoleId { get; set; }
        public string RoleName { get; set; }
        public DateTimeOffset? DateLastLoggedIn { get; set; }
    }

    public class UserSummaryDto_old : EntityDtoBase
    {

        public UserSummaryDto_old()
        {
            
        }

        /// <summary>
        /// Base fields come through the EntityDtoBase copy constructor. Each property declared on
        /// UserSummaryDto is then copied only where this class has a writable property with the
        /// same name and type. That matches RoleId, RoleName and DateLastLoggedIn; UserName and
        /// PersonId have no counterpart and are skipped.
        /// </summary>
        public UserSummaryDto_old( UserSummaryDto dto ) : base( dto )
        {
            if ( dto == null )
                return;
            var properties = typeof(UserSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach ( var property in properties )
            {
                var target = typeof(UserSummaryDto_old).GetRuntimeProperty( property.Name );
                if ( target != null && target.CanWrite && property.CanRead && target.PropertyType == property.PropertyType )
                {
                    var value = property.GetValue( dto );
                    target.SetValue( this , value );
                }
            }
        }


        /// <summary>
        /// Null parts count as empty text, so a null GivenName with Surname "S" gives " S".
        /// </summary>
        public string Name => $"{GivenName} {Surname}";
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public Guid RoleId { get; set; }
        public string RoleName { get; set; }
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; }
        public string TagNumber { get; set; }
        public string TagType { get; set; }
        public Guid? PlaceId { get; set; }
        public string PlaceName { get; set; }
        public Guid? AssignedPlaceId { get; set; }
        public string AssignedPlaceName { get; set; }
        public Guid? DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        public DateTimeOffset? DateLastLoggedIn { get; set; }
    }
}
