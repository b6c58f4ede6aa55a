/*
 * Defines the detailed place model with the request and record types around it, and merges one
 * detailed place into another. The copy constructor and UpdateFromSummary copy properties by
 * reflection. UpdateFromDetail copies plain fields, hands the four lists to merge helpers, then
 * finishes with the summary fields. The coordinate merge matches entries by Id, marking matches
 * Modified, missing ones Deleted and unseen ones Added, and keeps deleted entries in the list. The
 * remaining classes are plain property holders for place managers, SKU requirements, counts,
 * variances, geo zones and tags.
 */
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvetor.Squid.Lite.Extensions;
using Torrimex.Client.Model.Conversion;
using System.Linq;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Places
{
    /// <summary>
    /// A place with its description, extended property values, tags, outline points and media.
    /// </summary>
    public class PlaceDetailDto : PlaceSummaryDto
    {
        /// <summary>
        /// The record an offline sync keeps for this entity type; the sync finds it by name.
        /// </summary>
        public static Model.Sync.RepoSyncRecord ConfigureRepoSyncRecord(string entityName) =>
            new Model.Sync.RepoSyncRecord { Id = System.Guid.NewGuid(), EntityName = entityName };

        /// <summary>
        /// Starts every list empty rather than null, because UpdateFromDetail passes these lists to
        /// merge helpers and UpdateGeoCoordinates enumerates GeoCoordinatesList directly, which
        /// throws on null.
        /// </summary>
        public PlaceDetailDto()
        {
            PlaceExtendedPropertyList = new List<ReadEntityExtendedPropertyDto>();
            PlaceTagList = new List<TagDetailDto>();
            GeoCoordinatesList = new List<PlaceGeoCoordinatesDto>();
            Media = new List<ReadMediaDto>();
        }

        /// <summary>
        /// The base constructor runs first with the same argument. Reflection then copies only the
        /// properties declared on PlaceDetailDto, since DeclaredProperties leaves out inherited
        /// ones. Lists are copied as references, so the new object shares its four list instances
        /// with dto.
        /// </summary>
        public PlaceDetailDto(PlaceDetailDto dto) : base(dto)
        {
            if (dto == null)
                return;

            foreach (var property in typeof(PlaceDetailDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }
        }

        /// <summary>
        /// Copies the summary fields and the entity base; the version number is copied only when
        /// asked for.
        /// </summary>
        public void UpdateFromSummary(PlaceSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            // Inherited members are not in DeclaredProperties, so this loop covers only
            // PlaceSummaryDto's own properties. Setting them on this works because PlaceDetailDto
            // derives from PlaceSummaryDto.
            foreach (var property in typeof(PlaceSummaryDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        /// <summary>
        /// Copies the plain fields, merges the lists so each entry records its change, then
        /// applies the summary fields.
        /// </summary>
        public void UpdateFromDetail(PlaceDetailDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            foreach (var property in typeof(PlaceDetailDto).GetTypeInfo().DeclaredProperties)
            {
                // Enumerable properties are skipped so this object keeps its own list instances.
                // Assigning dto's lists here would replace them before the merges below could
                // compare old entries with new ones.
                if (!property.IsNonStringEnumerable() && property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }

            PlaceExtendedPropertyList.UpdateExtendedProperties(dto.PlaceExtendedPropertyList, this);
            PlaceTagList.UpdateTagList(dto.PlaceTagList, this);
            // UpdateGeoCoordinates changes the current list in place and returns that same list,
            // so this assignment keeps the instance.
            GeoCoordinatesList = this.UpdateGeoCoordinates(dto.GeoCoordinatesList);
            Media.UpdateMedia(dto.Media, this);
            // dto is accepted as a PlaceSummaryDto through inheritance, and updateVersion is
            // passed through unchanged.
            UpdateFromSummary(dto, updateVersion);
        }

        public string Description { get; set; }
        public IList<ReadEntityExtendedPropertyDto> PlaceExtendedPropertyList { get; set; }
        public IList<TagDetailDto> PlaceTagList { get; set; }
        public IList<PlaceGeoCoordinatesDto> GeoCoordinatesList { get; set; }
        public IList<ReadMediaDto> Media { get; set; }
    }

    public static class PlaceDetailExtensions
    {
        /// <summary>
        /// Merges newCoords into currDto.GeoCoordinatesList by Id and returns that same list. Both
        /// lists must be non-null, since the LINQ calls throw on null. For current {A, B} and new
        /// {B2 with B's Id, C}: B takes B2's latitude, longitude and sequence and becomes Modified,
        /// A becomes Deleted, and a copy of C is appended as Added, giving A, B, C-copy.
        /// </summary>
        public static IList<PlaceGeoCoordinatesDto> UpdateGeoCoordinates(this PlaceDetailDto currDto, IList<PlaceGeoCoordinatesDto> newCoords)
        {
            var currCoords = currDto.GeoCoordinatesList;

            // Update any that already exist
            var existing = currCoords.Where(p => newCoords.Select(p1 => p1.Id).ToList().Contains(p.Id) && p.DbState != TrackingState.Deleted).ToList();

            // Entries already marked Deleted are left out of this update pass.
            foreach (var prop in existing)
            {
                // The Guid.Empty check means a current entry with an empty Id is never updated,
                // even when a new entry also has an empty Id.
                var newVal = newCoords.FirstOrDefault(p => p.Id == prop.Id && p.Id != Guid.Empty);
                if (newVal != null)
                {
                    prop.Latitude = newVal.Latitude;
                    prop.Longitude = newVal.Longitude;
                    prop.SequenceNumber = newVal.SequenceNumber;
                    // Modified is set whenever the Id matches, even if the values are unchanged.
                    prop.DbState = TrackingState.Modified;
                }
            }

            // Remove any that no longer exist
            var excluded = currCoords.Where(p => !newCoords.Select(p1 => p1.Id).ToList().Contains(p.Id)).ToList();
            // Entries are flagged, not taken out of the list, so the deletion stays visible
            // through DbState. An entry already Deleted stays Deleted.
            excluded.ForEach(prop => prop.DbState = TrackingState.Deleted);

            // Add any new ones
            var toAdd = newCoords.Where(p => !currCoords.Select(p1 => p1.Id).ToList().Contains(p.Id)).ToList();
            // The copy gets a fresh Guid instead of the incoming Id, and PlaceDetailDtoId links it
            // to the owning place.
            toAdd.ForEach(prop => currCoords.Add(new PlaceGeoCoordinatesDto()
            {
                DbState = TrackingState.Added,
                Id = Guid.NewGuid(),
                Latitude = prop.Latitude,
                Longitude = prop.Longitude,
                SequenceNumber = prop.SequenceNumber,
                PlaceDetailDtoId = currDto.Id
            }));
            // All three passes compare Ids only; latitude, longitude and sequence play no part in
            // deciding which case applies.
            return currCoords;
        }
    }

    public class PlaceGeoCoordinatesDto : ReferenceEntityTrackingBase
    {
        /// <summary>
        /// Id overrides the member from ReferenceEntityTrackingBase. DbState, which the merge above
        /// sets, is inherited as well, since it is not declared here.
        /// </summary>
        public override Guid Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int SequenceNumber { get; set; }
        /// <summary>
        /// JsonIgnore keeps this link out of the JSON that Newtonsoft.Json writes and reads, so it
        /// is set only in code, as UpdateGeoCoordinates does.
        /// </summary>
        [JsonIgnore]
        public Guid? PlaceDetailDtoId { get; set; }
    }

    public class PlaceManagerDto
    {
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public string PlaceCode { get; set; }
        public string PlaceDescription { get; set; }
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
    }

    public class PlaceSkuRequiredItemDto
    {
        public Guid Id { get; set; }
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public Guid SkuId { get; set; }
        public string SkuName { get; set; }
        public int MinCount { get; set; }
        public int MaxCount { get; set; }
        /// <summary>
        /// CurrentCount and AllowedVariance are nullable, so an unset value can be told apart from
        /// zero, while MinCount and MaxCount always hold a number.
        /// </summary>
        public int? CurrentCount { get; set; }
        public double? AllowedVariance { get; set; }
        public string SkuNumber { get; set; }
        public string BarcodeNumber { get; set; }

        public string ItemCode { get; set; }

        public string PlaceCode { get; set; }

        public string PlaceExternalRef { get; set; }

        public string SkuExternalRef { get; set; }
    }

    /// <summary>
    /// Has the same two ids as DeletePlaceManagerDto; the two types differ only in name.
    /// </summary>
    public class AddPlaceManagerDto
    {
        public Guid PlaceId { get; set; }
        public Guid UserId { get; set; }
    }

    public class DeletePlaceManagerDto
    {
        public Guid PlaceId { get; set; }
        public Guid UserId { get; set; }
    }

    public class SetPlaceSkuAllowedVarianceDto
    {
        public Guid? PlaceId { get; set; }

        public string PlaceCode { get; set; }

        public Guid? SkuId { get; set; }

        public string SkuNumber { get; set; }

        public string BarcodeNumber { get; set; }

        public double? AllowedVariance { get; set; }
    }

    public class SetPlaceSkuCurrentCountDto
    {
        public Guid? PlaceId { get; set; }

        public string PlaceCode { get; set; }

        public string PlaceExternalRef { get; set; }

        public Guid? SkuId { get; set; }

        public string SkuExternalRef { get; set; }

        public string SkuNumber { get; set; }

        public string BarcodeNumber { get; set; }

        /// <summary>
        /// Nullable, so null is a distinct value from a count of zero.
        /// </summary>
        public int? CurrentCount { get; set; }
    }

    public class SetSkuAllowedVarianceDto
    {
        public Guid? SkuId { get; set; }

        public string ExternalRef { get; set; }

        public string SkuNumber { get; set; }

        public string BarcodeNumber { get; set; }

        public double? AllowedVariance { get; set; }
    }

    public class SetSkuCurrentCountDto
    {
        public Guid? SkuId { get; set; }

        public string ExternalRef { get; set; }

        public string SkuNumber { get; set; }

        public string BarcodeNumber { get; set; }

        public int? CurrentCount { get; set; }
    }

    public class UpdatePlaceGeoZoneDto
    {
        public Guid Id { get; set; }
        public int Priority { get; set; }
        public string ZoneColour { get; set; }
        /// <summary>
        /// Not initialised, so it is null until set, unlike the coordinate list on PlaceDetailDto.
        /// </summary>
        public IList<PlaceGeoCoordinatesDto> GeoCoordinatesList { get; set; }
    }

    public class UpdatePlaceTagDto
    {
        public Guid Id { get; set; }
        public IList<WriteTagDto> PlaceTagList { get; set; }
        public UpdatePlaceTagDto()
        {
            PlaceTagList = new List<WriteTagDto>();
        }
        /// <summary>
        /// Chains to the parameterless constructor so PlaceTagList exists before the single tag
        /// carrying tagNumber is added.
        /// </summary>
        public UpdatePlaceTagDto(Guid placeId, string tagNumber) : this()
        {
            Id = placeId;
            PlaceTagList.Add(new WriteTagDto() { TagNumber = tagNumber });
        }

    }

    public class WritePlaceSkuRequiredItemDto
    {
        public Guid PlaceId { get; set; }
        public Guid SkuId { get; set; }
        public int MinCount { get; set; }
        public int MaxCount { get; set; }
        public int? CurrentCount { get; set; }
        public double? AllowedVariance { get; set; }
    }
}
