/*
 * Carries the writable fields of a SKU for an update, with catalogue references as id, external
 * ref and name, and a list of extended property values. Built from a SkuDetailDto, it copies the
 * source's values and rebuilds that list as new entries; ChangeTemplate later replaces the list
 * with one entry per property of a new template.
 */
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Model;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Utilities;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class UpdateSkuDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string CompanyPrefix { get; set; }
        public string ItemReference { get; set; }
        public string Indicator { get; set; }
        public string CustomPrefix { get; set; }
        public Guid TemplateId { get; set; }
        public string SkuNumber { get; set; }
        public string BarcodeNumber { get; set; }
        public string ExternalRef { get; set; }
        /// <summary>
        /// The same TolerantStringEnumConverter is applied to each enum property in this class.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuEncodingType SkuEncodingType { get; set; }
        public int? InnerQuantity { get; set; }
        public decimal? UpperBound { get; set; }
        public decimal? LowerBound { get; set; }
        public bool AutoCreate { get; set; }
        public bool? IsSkuLevelCost { get; set; }
        public decimal? UnitCost { get; set; }
        public string ItemCode { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuType SkuType { get; set; }
        /// <summary>
        /// Nests another update of the same type; null unless assigned.
        /// </summary>
        public UpdateSkuDto InnerSku { get; set; }
        /// <summary>
        /// Empty after the parameterless constructor and replaced by the detail constructor;
        /// ChangeTemplate clears it, so it must not be null when that runs.
        /// </summary>
        public IList<WriteSkuExtendedPropertyDto> SkuExtendedPropertyList { get; set; }
        public Guid? DefaultLabelTemplateId { get; set; }
        /// <summary>
        /// Each catalogue reference from department to colour comes as an optional id beside its
        /// external ref and name.
        /// </summary>
        public Guid? MerchandiseDepartmentId { get; set; }
        public string MerchandiseDepartmentExternalRef { get; set; }
        public string MerchandiseDepartmentName { get; set; }
        public Guid? CategoryId { get; set; }
        public string CategoryExternalRef { get; set; }
        public string CategoryName { get; set; }
        public Guid? BrandId { get; set; }
        public string BrandExternalRef { get; set; }
        public string BrandName { get; set; }
        public Guid? ProductFamilyId { get; set; }
        public string ProductFamilyExternalRef { get; set; }
        public string ProductFamilyName { get; set; }
        public Guid? StyleId { get; set; }
        public string StyleExternalRef { get; set; }
        public string StyleName { get; set; }
        public Guid? SeasonId { get; set; }
        public string SeasonExternalRef { get; set; }
        public string SeasonName { get; set; }
        public Guid? PrimarySupplierId { get; set; }
        public string PrimarySupplierExternalRef { get; set; }
        public string PrimarySupplierName { get; set; }
        public Guid? SizeId { get; set; }
        public string SizeExternalRef { get; set; }
        public string SizeName { get; set; }
        public Guid? ColourId { get; set; }
        public string ColourExternalRef { get; set; }
        public string ColourName { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Gender? Gender { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuLifecycleState? LifecycleState { get; set; }
        public decimal? RetailPrice { get; set; }
        public decimal? SalePrice { get; set; }
        public decimal? MemberPrice { get; set; }

        public UpdateSkuDto()
        {
            SkuExtendedPropertyList = new List<WriteSkuExtendedPropertyDto>();
        }

        /// <summary>
        /// CopyProperties runs first, then the assignments below set the listed fields from dto
        /// explicitly; fields not listed, such as Indicator, prices and catalogue references, keep
        /// whatever CopyProperties gave them or their defaults.
        /// </summary>
        public UpdateSkuDto(SkuDetailDto dto)
        {
            this.CopyProperties(dto);

            Id = dto.Id;
            Name = dto.Name;
            Description = dto.Description;
            CompanyPrefix = dto.CompanyPrefix;
            ItemReference = dto.ItemReference;
            CustomPrefix = dto.CustomPrefix;
            TemplateId = dto.TemplateId;
            SkuNumber = dto.SkuNumber;
            BarcodeNumber = dto.BarcodeNumber;
            SkuEncodingType = dto.SkuEncodingType;
            InnerQuantity = dto.InnerQuantity;
            UpperBound = dto.UpperBound;
            LowerBound = dto.LowerBound;
            AutoCreate = dto.AutoCreate;
            ItemCode = dto.ItemCode;

            // ToList gives a new list and each entry is a new WriteSkuExtendedPropertyDto, so
            // edits here do not change the detail's list or its entries.
            SkuExtendedPropertyList = dto.SkuExtendedPropertyList
                                                    .Select(e => new WriteSkuExtendedPropertyDto(e))
                                                    .ToList();
        }

        /// <summary>
        /// Rebuilds the extended properties for a switch to templateDto: clears the list, sets
        /// TemplateId, then adds one entry per template property in template order. A caller entry
        /// with the same ExtendedPropertyId is reused as is; otherwise a SKU-level entry with a
        /// generated value is added. Example: template properties A and B with extProps holding
        /// only B gives [new A, caller's B]; extProps entries the template lacks are dropped.
        /// </summary>
        public void ChangeTemplate(TemplateDetailDto templateDto, List<WriteSkuExtendedPropertyDto> extProps = null)
        {
            SkuExtendedPropertyList.Clear();

            TemplateId = templateDto.Id;

            foreach (var templateProp in templateDto.TemplateExtendedPropertyList)
            {
                // Only the first match counts; a null extProps makes every entry generated.
                var matchingProp = extProps == null
                    ? null
                    : extProps.Where(p => p.ExtendedPropertyId == templateProp.ExtendedPropertyId).FirstOrDefault();

                if (matchingProp != null)
                {
                    SkuExtendedPropertyList.Add(matchingProp);
                    continue;
                }

                // Generated entries are always flagged SKU-level; reused ones keep the caller's
                // flag.
                var skuProp = new WriteSkuExtendedPropertyDto
                {
                    ExtendedPropertyId = templateProp.ExtendedPropertyId,
                    Value = templateProp.ExtendedPropertyDataType.Value.GetRandomExtPropValue(templateProp.EpOptions),
                    IsSkuLevelProperty = true
                };

                SkuExtendedPropertyList.Add(skuProp);
            }
        }
    }

    /// <summary>
    /// One extended property value to write for a SKU: property id, text value and a SKU-level
    /// flag, on top of ReferenceEntityTrackingBase.
    /// </summary>
    public class WriteSkuExtendedPropertyDto : ReferenceEntityTrackingBase
    {
        public Guid ExtendedPropertyId { get; set; }
        public bool IsSkuLevelProperty { get; set; }
        public string Value { get; set; }

        public WriteSkuExtendedPropertyDto() { }

        /// <summary>
        /// Copies the three properties declared here by reflection; inherited members are not among
        /// DeclaredProperties and keep what the base constructor set. A null source returns a
        /// default instance.
        /// </summary>
        public WriteSkuExtendedPropertyDto(WriteSkuExtendedPropertyDto dto)
        {
            if (dto == null)
            {
                return;
            }

            var type = typeof(WriteSkuExtendedPropertyDto);
            var properties = type.GetTypeInfo().DeclaredProperties;
            foreach (var p in properties)
            {
                if (p.CanWrite && p.CanRead)
                {
                    var value = p.GetValue(dto);
                    p.SetValue(this, value);
                }
            }
        }

    }
}
