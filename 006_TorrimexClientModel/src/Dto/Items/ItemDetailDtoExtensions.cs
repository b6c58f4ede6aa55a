/*
 * Reconciles an item's current extended-property list against an incoming list by setting each
 * entry's DbState, without removing any entry. Both overloads run the same three passes in order,
 * matching on ExtendedPropertyId. First they update matches that are not already Deleted, then
 * mark entries absent from the new list as Deleted, then append entries for new ids as Added with
 * fresh Ids. The current list is changed in place and also returned. The richer overload also
 * copies descriptive fields, reconciles each property's EpOptions, and links new entries to the
 * context entity.
 */
using System;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Conversion;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    public static class ItemDetailDtoExtensions
    {
        public static IList<ReadItemExtendedPropertyDto> UpdateItemExtendedProperties(
            this IList<ReadItemExtendedPropertyDto> currList, IList<WriteItemExtendedPropertyDto> newList)
        {
            //Update 
            var epsToUpdate = currList.Where(p => newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)
                                             && p.DbState != TrackingState.Deleted).ToList();
            foreach (var prop in epsToUpdate)
            {
                // If newList holds the same id twice, only the first occurrence supplies the
                // value.
                var updatedExtProp = newList.FirstOrDefault(p => p.ExtendedPropertyId == prop.ExtendedPropertyId);
                if (updatedExtProp != null)
                {
                    // Only Value is copied from the write DTO; name, options and other read fields
                    // are left as they were.
                    prop.Value = updatedExtProp.Value;
                    prop.DbState = TrackingState.Modified;
                }
            }

            //Delete
            var epsToDelete = currList.Where(p => !newList.Select(p1 => p1.ExtendedPropertyId)
                                             .Contains(p.ExtendedPropertyId)).ToList();
            epsToDelete.ForEach(prop => prop.DbState = TrackingState.Deleted);

            //Add
            var epsToAdd = newList.Where(p => !currList.Select(p1 => p1.ExtendedPropertyId)
                                           .Contains(p.ExtendedPropertyId)).ToList();

            epsToAdd.ForEach(prop =>
            {
                currList.Add(new ReadItemExtendedPropertyDto()
                {
                    Id = Guid.NewGuid(),
                    ExtendedPropertyId = prop.ExtendedPropertyId,
                    Value = prop.Value,
                    DbState = TrackingState.Added
                });

            });

            return currList;
        }

        public static IList<ReadItemExtendedPropertyDto> UpdateItemExtendedProperties(
        this IList<ReadItemExtendedPropertyDto> currList, IList<ReadItemExtendedPropertyDto> newList, EntityDtoBase contextEntity)
        {
            var item = contextEntity as ItemDetailDto;

            //Update 
            var epsToUpdate = currList.Where(p => newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)
                                             && p.DbState != TrackingState.Deleted).ToList();
            foreach (var extPropToUpdate in epsToUpdate)
            {
                var updatedExtProp = newList.FirstOrDefault(p => p.ExtendedPropertyId == extPropToUpdate.ExtendedPropertyId);
                if (updatedExtProp != null)
                {
                    // The descriptive fields are refreshed as well as Value.
                    extPropToUpdate.Name = updatedExtProp.Name;
                    extPropToUpdate.Value = updatedExtProp.Value;
                    extPropToUpdate.IsRequired = updatedExtProp.IsRequired;
                    extPropToUpdate.IsSkuLevelProperty = updatedExtProp.IsSkuLevelProperty;
                    extPropToUpdate.DbState = TrackingState.Modified;
                    //Update Ep Options
                    var optionsToUpdate = extPropToUpdate.EpOptions.Where(p => !updatedExtProp.EpOptions.Any(p1 => p1.UserDefinedId.Equals(p.UserDefinedId)
                                                                                           && p1.Value.Equals(p.Value))).ToList();
                    optionsToUpdate.ForEach(op => op.DbState = TrackingState.Deleted);


                    var optionsToAdd = updatedExtProp.EpOptions.Where(p => !extPropToUpdate.EpOptions.Any(p1 => p1.UserDefinedId.Equals(p.UserDefinedId)
                                                                                          && p1.Value.Equals(p.Value))).ToList();
                    optionsToAdd.ForEach(op =>
                    {
                        // New options get a fresh Id and point back at the owning property's Id,
                        // not at its ExtendedPropertyId.
                        extPropToUpdate.EpOptions.Add(new EpOptionsDto()
                        {
                            DbState = TrackingState.Added,
                            Id = Guid.NewGuid(),
                            UserDefinedId = op.UserDefinedId,
                            Value = op.Value,
                            ReadItemExtendedPropertyDtoId = extPropToUpdate.Id
                        });
                    });
                }
            }

            //Delete
            var epsToDelete = currList.Where(p => !newList.Select(p1 => p1.ExtendedPropertyId)
                                             .Contains(p.ExtendedPropertyId)).ToList();
            epsToDelete.ForEach(prop => prop.DbState = TrackingState.Deleted);

            //Add
            var epsToAdd = newList.Where(p => !currList.Select(p1 => p1.ExtendedPropertyId)
                                           .Contains(p.ExtendedPropertyId)).ToList();

            epsToAdd.ForEach(prop =>
            {
                currList.Add(new ReadItemExtendedPropertyDto()
                {
                    DbState = TrackingState.Added,
                    EpOptions = prop.EpOptions,
                    DataType = prop.DataType,
                    ExtendedPropertyId = prop.ExtendedPropertyId,
                    Name = prop.Name,
                    Id = Guid.NewGuid(),
                    IsRequired = prop.IsRequired,
                    Grouping = prop.Grouping,
                    OrderNo = prop.OrderNo,
                    IsSkuLevelProperty = prop.IsSkuLevelProperty,
                    Value = prop.Value,
                    ItemDetailDtoId = contextEntity.Id
                });

            });

            return currList;
        }
    }

}
