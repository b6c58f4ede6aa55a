using System;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Reasons
{
    public class ReasonSummaryDto : EntityDtoBase
    {
        /// <inheritdoc />
        public ReasonSummaryDto()
        {
           
        }

        /// <inheritdoc />
        public ReasonSummaryDto(ReasonSummaryDto dto):base(dto)
        {
            if (dto == null) return;
            // DeclaredProperties leaves out inherited members, so only the properties declared on
            // this class are copied here. Inherited values are left to base(dto).
            var currentType = typeof(ReasonSummaryDto);
            var currentProperties = currentType.GetTypeInfo().DeclaredProperties;

            foreach (var prop in currentProperties)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    // The obsolete ReasonNumber also passes the CanRead/CanWrite check, but it
                    // only reassigns ReasonCode with the same value.
                    var val = prop.GetValue(dto); //copy the property value over
                    prop.SetValue(this, val);
                }
            }
        }
        
        public string ReasonCode { get; set; }
        
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ReasonScope Scope { get; set; }
        
        public string Description { get; set; }

        [Obsolete("Maintained for backwards compatibility, use ReasonCode")]
        public string ReasonNumber
        {
            get => ReasonCode;
            set => ReasonCode = value;
        }
        
        /// <inheritdoc/>
        public override string ToString()
        {
            // Returns Description unchanged, so it is null when no description is set.
            return Description;
        }

        /// <summary>
        /// Copies all properties from the given summariy dto onto this one
        /// </summary>
        public void UpdateFromSummary(ReasonSummaryDto dto, bool updateVersion = false)
        {
            // A null source is ignored and leaves this object untouched, including its entity-base
            // fields.
            if (dto == null) return;
            var currentType = typeof(ReasonSummaryDto);
            var currentProperties = currentType.GetTypeInfo().DeclaredProperties;


            foreach (var prop in currentProperties)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    var val = prop.GetValue(dto); //copy the property value over
                    prop.SetValue(this, val);
                }
            }
            // Entity-base fields are copied after the declared properties, and updateVersion is
            // passed through to that step.
            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        /// <summary>
        /// Copies all properties from the given detail dto onto this one
        /// Not performance optimised, do not use it for shifting data about hundreds of times +
        /// </summary>
        public void UpdateFromDetail(ReasonDetailDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            var currentType = typeof(ReasonDetailDto);
            var currentProperties = currentType.GetTypeInfo().DeclaredProperties;

            foreach (var prop in currentProperties)
            {
                // Properties flagged by IsNonStringEnumerable are skipped and keep their current
                // values on this object.
                if (prop.IsNonStringEnumerable()) continue;
                if (prop.CanWrite && prop.CanRead)
                {
                    var val = prop.GetValue(dto); //copy the property value over
                    prop.SetValue(this, val);
                }
            }
            // Summary and entity-base values are then copied by UpdateFromSummary, which accepts
            // the detail because it derives from the summary.
            this.UpdateFromSummary(dto, updateVersion);
        }

    }  
  
  }
