/*
 * Profile update request seeded from a user's details. It covers name, email, image, dashboard
 * choice, alert periods, extended properties and notification preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Conversion;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Users
{
    public class UpdateUserProfileDto
    {
        /// <summary>
        /// Copies the detail's Id into UserId and maps each extended property to an id and value
        /// pair. Username, DashboardType, both alert periods and NotificationPreferences stay null
        /// for the caller to fill, and the source's extended property list must not be null.
        /// </summary>
        public UpdateUserProfileDto(UserDetailDto detail)
        {
            UserId = detail.Id;
            ImageUrl = detail.ImageUrl;
            GivenName = detail.GivenName;
            Surname = detail.Surname;
            Email = detail.Email;
            PersonExtendedPropertyList = detail.PersonExtendedPropertyList.Select( p => new WriteEntityExtendedPropertyDto
            {
                ExtendedPropertyId = p.ExtendedPropertyId,
                Value = p.Value
            }).ToList();
        }

        public Guid UserId { get; set; }
        public string ImageUrl { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Username { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public DashboardType? DashboardType { get; set; }
        public TimeSpan? AlertErrorPeriod { get; set; }
        public TimeSpan? AlertWarnPeriod { get; set; }
        public IList<WriteEntityExtendedPropertyDto> PersonExtendedPropertyList { get; set; }
        public IList<UpdateUserNotificationPreferenceDto> NotificationPreferences{ get; set; }
    }
}
