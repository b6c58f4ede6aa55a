/*
 * Turns a place detail into an update DTO, keeping the current name, description and extended
 * properties unless a replacement is passed.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Conversion;
public static class PlaceDtoConversions
{
    /// <summary>
    /// Only null keeps the current value; an empty string replaces it. With no property list
    /// passed, the update gets a new list holding the detail's entries, not the detail's own list.
    /// </summary>
    public static Dto.Places.UpdatePlaceDto Update(this Dto.Places.PlaceDetailDto placeDetail, string? updateName = null, string? updateDescription = null, IList<Dto.WriteEntityExtendedPropertyDto>? extendedProperties = null)
    {
        var updatePlace = new Dto.Places.UpdatePlaceDto()
        {
            Id = placeDetail.Id,
            Description = updateDescription ?? placeDetail.Description,
            Name = updateName ?? placeDetail.Name,
            PlaceExtendedPropertyList = extendedProperties ?? new List<Dto.WriteEntityExtendedPropertyDto>(placeDetail.PlaceExtendedPropertyList)
        };
        return updatePlace;
    }
}
