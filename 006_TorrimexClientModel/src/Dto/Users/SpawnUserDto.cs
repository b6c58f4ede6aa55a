/*
 * Request to turn an existing person into a user. Only PersonId comes from the detail passed in;
 * the caller sets login name, password and role.
 */
using System;
using Torrimex.Client.Model.Dto.Persons;

namespace Torrimex.Client.Model.Dto.Users
{
    public class SpawnUserDto
    {
        public Guid PersonId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public Guid RoleId { get; set; }

        public SpawnUserDto( PersonDetailDto detail )
        {
            PersonId = detail.Id;
        }
    }
}
