/*
 * Merges an incoming extended property list into a template's current list in place, keyed by
 * ExtendedPropertyId, marking entries Added or Deleted instead of removing them. The first
 * overload takes full detail entries and also syncs names, data types and options; the second
 * takes add DTOs and syncs only the required flag. Both return the same list they were given.
 */
using System;
using System.Linq;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using System.Collections.Generic;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.Templates
{
    public static class TemplateDetailExtensions
    {
        public static IList<TemplateExtendedPropertyDto> UpdateTemplateExtendedProperties(this IList<TemplateExtendedPropertyDto> currList, IList<TemplateExtendedPropertyDto> newList, EntityDtoBase forreignEntity)
        {
            // Only live matches are updated; with duplicate ids in newList the first match wins. A
            // current entry already marked Deleted whose id reappears is neither updated, removed
            // nor re-added, so it stays Deleted.
            var updateList = currList.Where(p => newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId) && p.DbState != TrackingState.Deleted).ToList();
            foreach(var extPropToUpdate in updateList)
            {
                var updatedExtProp = newList.FirstOrDefault(p => p.ExtendedPropertyId == extPropToUpdate.ExtendedPropertyId);
                if (updatedExtProp != null)
                {
                    // Only these four fields are refreshed; Grouping, OrderNo and TemplateId of an
                    // existing entry stay as they were.
                    extPropToUpdate.ExtendedPropertyName = updatedExtProp.ExtendedPropertyName;
                    extPropToUpdate.ExtendedPropertyDescription = updatedExtProp.ExtendedPropertyDescription;
                    extPropToUpdate.TemplateExtendedPropertyIsRequired = updatedExtProp.TemplateExtendedPropertyIsRequired;
                    extPropToUpdate.ExtendedPropertyDataType = updatedExtProp.ExtendedPropertyDataType;
                    // Options match on the pair of UserDefinedId and Value. Example: current
                    // (1,A),(2,B) and incoming (2,B),(3,C) mark (1,A) Deleted, add (3,C) with a
                    // new Id, and leave (2,B) untouched; deleted options stay in the list.
                    var epOptionsToVirtuallyDelete = extPropToUpdate.EpOptions.Where(p => !updatedExtProp.EpOptions.Any(p1 => p1.UserDefinedId.Equals(p.UserDefinedId) && p1.Value.Equals(p.Value))).ToList();
                    epOptionsToVirtuallyDelete.ForEach(op => op.DbState = TrackingState.Deleted);

                    // Compared against all current options including Deleted ones, so an option
                    // that reappears after deletion is not added again.
                    var epOptionsToAdd = updatedExtProp.EpOptions.Where(p => !extPropToUpdate.EpOptions.Any(p1 => p1.UserDefinedId.Equals(p.UserDefinedId) && p1.Value.Equals(p.Value))).ToList();
                    epOptionsToAdd.ForEach(op =>
                    {
                        // Added options get a fresh Id and point at the current property's Id.
                        extPropToUpdate.EpOptions.Add(new EpOptionsDto()
                        {
                            DbState = TrackingState.Added,
                            Id = Guid.NewGuid(),
                            UserDefinedId = op.UserDefinedId,
                            Value = op.Value,
                            TemplateExtendedPropertyDtoId = extPropToUpdate.Id
                        });
                    });
                }
            }

            // Soft removal: current entries whose id is absent from newList stay in the list but
            // get DbState Deleted.
            var removeList = currList.Where(p => !newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)).ToList();
            removeList.ForEach(prop => prop.DbState = TrackingState.Deleted);

            // Taken as a list before adding, so two incoming entries with the same new id both get
            // added; each new entry reuses the incoming EpOptions list by reference and points at
            // forreignEntity through TemplateDetailDtoId.
            var newExtPropList = newList.Where(p => !currList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)).ToList();
            newExtPropList.ForEach(prop =>
            {
                currList.Add(new TemplateExtendedPropertyDto()
                {
                    DbState = TrackingState.Added,
                    EpOptions = prop.EpOptions,
                    ExtendedPropertyDataType = prop.ExtendedPropertyDataType,
                    ExtendedPropertyId = prop.ExtendedPropertyId,
                    ExtendedPropertyName = prop.ExtendedPropertyName,
                    Id = Guid.NewGuid(),
                    ExtendedPropertyDescription = prop.ExtendedPropertyDescription,
                    Grouping = prop.Grouping,
                    OrderNo = prop.OrderNo,
                    TemplateExtendedPropertyIsRequired = prop.TemplateExtendedPropertyIsRequired,
                    TemplateId = prop.TemplateId,
                    TemplateDetailDtoId = forreignEntity.Id,
                });
            });

            return currList;
        }

        public static IList<TemplateExtendedPropertyDto> UpdateTemplateExtendedProperties(this IList<TemplateExtendedPropertyDto> currList, IList<AddTemplateExtendedPropertyDto> newList)
        {
            // Same three passes as above, but only TemplateExtendedPropertyIsRequired is refreshed
            // on matches.
            var updateList = currList.Where(p => newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId) && p.DbState != TrackingState.Deleted).ToList();
            foreach(var prop in updateList)
            {
                var updatedExtProp = newList.FirstOrDefault(p => p.ExtendedPropertyId == prop.ExtendedPropertyId);
                if (updatedExtProp != null)
                {
                    prop.TemplateExtendedPropertyIsRequired = updatedExtProp.IsRequired;
                }
            }

            var removeList = currList.Where(p => !newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)).ToList();
            removeList.ForEach(prop => prop.DbState = TrackingState.Deleted);

            var newExtPropList = newList.Where(p => !currList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)).ToList();
            newExtPropList.ForEach(prop =>
            {
                // New entries carry only a fresh Id, the property id, the required flag and Added
                // state; no name, options or foreign Id is set.
                currList.Add(new TemplateExtendedPropertyDto()
                {
                    Id = Guid.NewGuid(),
                    ExtendedPropertyId = prop.ExtendedPropertyId,
                    TemplateExtendedPropertyIsRequired = prop.IsRequired,
                    DbState = TrackingState.Added
                });
            });

            return currList;
        }
    }
    
}
