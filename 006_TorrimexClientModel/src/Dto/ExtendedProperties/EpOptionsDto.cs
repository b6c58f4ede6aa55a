/*
 * One selectable option of an extended property. Equality is decided by UserDefinedId and Value,
 * not by the database key.
 */
using Torrimex.Client.Model.Model;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.ExtendedProperties
{
    public class EpOptionsDto : ReferenceEntityTrackingBase
    {
        /// <summary>
        /// Annotated as the required key, generated by the database on insert.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [Required]
        public override Guid Id { get; set; }

        public string UserDefinedId { get; set; }
        public string Value { get; set; }
        
        /// <summary>
        /// These link ids are left out of JSON.
        /// </summary>
        [JsonIgnore]
        public Guid? ReadEntityExtendedPropertyDtoId { get; set; }
        [JsonIgnore]
        public Guid? ReadItemExtendedPropertyDtoId { get; set; }
        [JsonIgnore]
        public Guid? ReadSkuExtendedPropertyDtoId { get; set; }
        [JsonIgnore]
        public Guid? TemplateExtendedPropertyDtoId { get; set; }

        public EpOptionsDto()
        {
            
        }

        /// <summary>
        /// The id argument sets UserDefinedId, not the Id key.
        /// </summary>
        public EpOptionsDto(string id, string value)
        {
            UserDefinedId = id;
            Value = value;
        }

        /// <summary>
        /// Id and the link ids are ignored, so two options with the same UserDefinedId and Value
        /// are equal even with different keys. Null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var epOption = obj as EpOptionsDto;

            return epOption != null && epOption.UserDefinedId == UserDefinedId && epOption.Value == Value;
        }

        public override int GetHashCode()
        {
            // Null fields hash as 0 and overflow wraps, matching Equals on the same two fields.
            unchecked
            {
                return ((UserDefinedId != null ? UserDefinedId.GetHashCode() : 0) * 397) ^ (Value != null ? Value.GetHashCode() : 0);
            }
        }
    }
}
