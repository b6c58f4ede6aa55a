/*
 * Summary read model of a colour, adding Name and ExternalRef to EntityDtoBase. The copy
 * constructor and UpdateFromSummary copy values by reflection and take only the properties
 * declared on ColourSummaryDto, so inherited fields are left to the base constructor or to
 * UpdateEntityDtoBase. UpdateFromDetail copies the detail-level fields, skipping those that
 * IsNonStringEnumerable flags, then calls UpdateFromSummary so the summary and base fields are
 * refreshed last.
 */
using System;
using System.Reflection;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Colours
{
    public class ColourSummaryDto : EntityDtoBase
    {
        public ColourSummaryDto()
        {
        }

        /// <summary>
        /// The base constructor receives dto before the null check here, so it is also handed a
        /// null source.
        /// </summary>
        public ColourSummaryDto(ColourSummaryDto dto) : base(dto)
        {
            if (dto == null)
            {
                return;
            }

            var properties = typeof(ColourSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var property in properties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }
        }
        public String Name { get; set; }
        public String ExternalRef { get; set; }

        public void UpdateFromSummary(ColourSummaryDto dto, Boolean updateVersion = false)
        {
            if (dto == null)
            {
                return;
            }
            var properties = typeof(ColourSummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in properties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }
            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        /// <summary>
        /// Accepts a ColourDetailDto because that type derives from this one, which also lets the
        /// same object be passed straight on to UpdateFromSummary.
        /// </summary>
        public void UpdateFromDetail(ColourDetailDto dto, Boolean updateVersion = false)
        {
            if (dto == null)
            {
                return;
            }
            var properties = typeof(ColourDetailDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in properties)
            {
                if (!property.IsNonStringEnumerable() && property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }

            UpdateFromSummary(dto, updateVersion);
        }
    }
}
