/*
 * Permission row that reuses the tracking base but re-declares Id so the database does not
 * generate it. Its nullable user and agent ids are skipped by Newtonsoft.Json when serialising.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Model.Authentication
{
    public class Permission : ReferenceEntityTrackingBase
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        [Required]
        public override Guid Id { get; set; }
        public string ModuleName { get; set; }
        public int PermissionLevel { get; set; }

        [JsonIgnore]
        public Guid? AuthenticatedUserId { get; set; }

        [JsonIgnore]
        public Guid? AuthenticatedAgentId { get; set; }
    }
}
