/*
 * Holds an authenticated agent's identity, hardware key, tokens, heartbeat settings and
 * permissions as a data-annotated entity whose Id the database does not generate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torrimex.Client.Model.Model.Authentication
{
    public class AuthenticatedAgent
    {
        /// <summary>
        /// With DatabaseGeneratedOption.None the Id must be assigned before saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        [Required]
        public Guid Id { get; set; }
        public Guid AgentId { get; set; }
        public string Name { get; set; }
        public string HardwareKey { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public int HeartBeatDurationSeconds { get; set; }
        public int HeartBeatMissedThreshold { get; set; }
        public IList<Permission> Permissions { get; set; }

        public AuthenticatedAgent()
        {
            // Starts with an empty list so permissions can be added without a null check, unless a
            // caller later sets the property to null.
            Permissions = new List<Permission>();
        }
    }
}
