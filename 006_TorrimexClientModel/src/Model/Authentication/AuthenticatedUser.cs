/*
 * Holds an authenticated user's identifiers, password hash, tokens, names and permissions as a
 * data-annotated entity keyed by an Id that the application assigns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torrimex.Client.Model.Model.Authentication
{
    public class AuthenticatedUser
    {
        /// <summary>
        /// The database will not create this key, so it must be set before the entity is saved.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        [Required]
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public Guid PersonId { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string PasswordHash { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string SsoUsername { get; set; }
        public IList<Permission> Permissions { get; set; }

        public AuthenticatedUser()
        {
            // Empty list by default, as in AuthenticatedAgent.
            Permissions = new List<Permission>();
        }
    }
}
