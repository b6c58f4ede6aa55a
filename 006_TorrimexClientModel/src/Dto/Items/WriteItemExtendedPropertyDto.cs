/*
 * Extended property value written for an item. Id overrides the base class's Id so that
 * data-annotation attributes can mark it as the key, as required, and as an identity value
 * generated by the database.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Torrimex.Client.Model.Model;

namespace Torrimex.Client.Model.Dto.Items
{
    public class WriteItemExtendedPropertyDto : ReferenceEntityTrackingBase
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public override Guid Id { get; set; }

        public Guid ExtendedPropertyId { get; set; }

        public string Value { get; set; }
    }
}
