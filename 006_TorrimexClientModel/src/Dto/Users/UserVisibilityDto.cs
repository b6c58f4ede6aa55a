/*
 * Flat view of one user-to-place visibility link, with the place's name, code and description and
 * the user's name and email resolved next to the ids.
 */
using System;

namespace Torrimex.Client.Model.Dto.Users
{
    public class UserVisibilityDto
    {
        public Guid Id { get; set; }// <- Id of this visibility relation.
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public string PlaceCode { get; set; }
        public string PlaceDescription { get; set; }

        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
    }
}
