/*
 * Full SKU read model that adds extended properties, media and extra barcodes to the summary
 * fields. Copying and merging walk properties by reflection, with each level handling only what
 * its own type declares. The copy constructor lets SkuSummaryDto copy its fields and then copies
 * this type's lists. UpdateFromDetail passes the lists to extension methods and finishes with
 * UpdateFromSummary, which copies BaseSkuDto fields, merges the inner SKU and updates the entity
 * base. FromReadOrderSkuDto maps an order SKU instead.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Utilities;
using System;
using System.Collections.Generic;
using System.Reflection;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class SkuDetailDto : SkuSummaryDto
    {
        /// <summary>
        /// The record an offline sync keeps for this entity type; the sync finds it by name.
        /// </summary>
        public static Model.Sync.RepoSyncRecord ConfigureRepoSyncRecord(string entityName) =>
            new Model.Sync.RepoSyncRecord { Id = System.Guid.NewGuid(), EntityName = entityName };

        /// <summary>
        /// Starts all three lists empty rather than null.
        /// </summary>
        public SkuDetailDto()
        {
            SkuExtendedPropertyList = new List<ReadSkuExtendedPropertyDto>();
            AdditionalBarcodes = new List<SkuBarcodeDto>();
            Media = new List<ReadMediaDto>();
        }

        public SkuDetailDto(SkuDetailDto dto) : base(dto)
        {
            if (dto != null)
            {
                // DeclaredProperties lists only what this type declares, here the three lists.
                // Assigning them through reflection makes the copy share those list objects with
                // dto rather than duplicating them.
                foreach (var p in typeof(SkuDetailDto).GetTypeInfo().DeclaredProperties)
                {
                    if (p.CanWrite && p.CanRead)
                    {
                        var val = p.GetValue(dto);
                        p.SetValue(this, val);
                    }
                }
            }
        }

        public IList<ReadSkuExtendedPropertyDto> SkuExtendedPropertyList { get; set; }
        public IList<ReadMediaDto> Media { get; set; }

        public IList<SkuBarcodeDto> AdditionalBarcodes { get; set; }

        /// <summary>
        /// Returns the associated summary dto - doesn't include extended properties or media or barcodes, but includes any associations (like inner sku).
        /// </summary>
        /// <returns></returns>
        public SkuSummaryDto AsSkuSummary()
        {
            var summ = new SkuSummaryDto(this) { InnerSku = InnerSku };
            return summ;
        }

        /// <summary>
        /// Copies the properties declared on BaseSkuDto and ignores a null dto. For a summary with
        /// an inner SKU, it creates InnerSku if absent and updates it recursively with
        /// updateVersion left false. UpdateEntityDtoBase is applied last with the caller's
        /// updateVersion.
        /// </summary>
        public void UpdateFromSummary(BaseSkuDto dto, bool updateVersion = false)
        {
            if (dto == null) return;

            // dont want to accidently copy across unwanted properties - obviously better to add EF Conventions!
            foreach (var oProp in typeof(BaseSkuDto)
                .GetTypeInfo()
                .DeclaredProperties)
            {
                if (oProp.CanWrite && oProp.CanRead)
                {
                    object oValue = oProp.GetValue(dto);
                    oProp.SetValue(this, oValue);
                }
            }

            if (dto is SkuSummaryDto summ)
            {
                if (summ.InnerSku != null)
                {
                    if (InnerSku == null) { InnerSku = new SkuDetailDto(); }
                    InnerSku.UpdateFromSummary(summ.InnerSku);
                }
            }
            else if (dto is SkuDetailDto det)
            {
                if (det.InnerSku != null)
                {
                    if (InnerSku == null) { InnerSku = new SkuDetailDto(); }
                    InnerSku.UpdateFromDetail(det.InnerSku, true);
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public void UpdateFromDetail(SkuDetailDto dto, bool updateVersion = false)
        {
            if (dto == null) return;

            // dont want to accidently copy across unwanted properties - obviously better to add EF Conventions!
            foreach (var oProp in typeof(SkuDetailDto)
                .GetTypeInfo()
                .DeclaredProperties)
            {
                // Properties flagged by IsNonStringEnumerable are not assigned here. The lists are
                // instead handed, with this instance, to their Update extension methods below.
                if (!oProp.IsNonStringEnumerable() && oProp.CanWrite && oProp.CanRead)
                {
                    object oValue = oProp.GetValue(dto);
                    oProp.SetValue(this, oValue);
                }
            }

            SkuExtendedPropertyList.UpdateSkuExtendedProperties(dto.SkuExtendedPropertyList, this);

            Media.UpdateMedia(dto.Media, this);

            AdditionalBarcodes.UpdateSkuAdditionalBarcodes(dto.AdditionalBarcodes, this);

            // Runs last, so the BaseSkuDto fields, inner SKU and entity base are taken from dto
            // after the lists are updated.
            this.UpdateFromSummary(dto, updateVersion);
        }

        public static SkuDetailDto FromReadOrderSkuDto(ReadOrderSkuDto dto)
        {
            try
            {
                // Any exception from MapData is swallowed, and a blank SkuDetailDto with empty
                // lists is returned instead, so a failed map gives an object rather than an
                // exception.
                return TorrimexHelpers.MapData<ReadOrderSkuDto, SkuDetailDto>(dto);
            }
            catch (Exception)
            {
            }
            return new SkuDetailDto();
        }
    }
}
