/*
 * Merges an incoming list into a current list of SKU child records in place, recording the outcome
 * in each record's DbState rather than removing anything. Each method follows the same three
 * passes: copy values onto current entries whose key appears in the new list and which are not
 * already Deleted, mark current entries whose key is absent as Deleted, then append new-list
 * entries with unknown keys as Added. Extended properties are keyed by ExtendedPropertyId and
 * barcodes by Id. Each method returns the same list instance it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.Skus
{
    public static class SkuDetailExtensions
    {
        /// <summary>
        /// Example: with current ids {A, B} and new ids {B, C}, B gets the new Value and
        /// IsSkuLevelProperty, A is marked Deleted, and a fresh entry for C is appended with a new
        /// Guid Id and DbState Added.
        /// </summary>
        public static IList<ReadSkuExtendedPropertyDto> UpdateSkuExtendedProperties(
            this IList<ReadSkuExtendedPropertyDto> currList, IList<WriteSkuExtendedPropertyDto> newList)
        {
            var propsToUpdate = currList.Where(p =>
                newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)
                && p.DbState != TrackingState.Deleted).ToList();

            foreach (var prop in propsToUpdate)
            {
                // If the new list holds the same ExtendedPropertyId twice, FirstOrDefault takes
                // the first.
                var updatedProp = newList.FirstOrDefault(p => p.ExtendedPropertyId == prop.ExtendedPropertyId);
                if (updatedProp != null)
                {
                    prop.Value = updatedProp.Value;
                    prop.IsSkuLevelProperty = updatedProp.IsSkuLevelProperty;
                }
            }

            var epsToRemove = currList.Where(p =>
                newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId) == false
                ).ToList();
            // Removed entries stay in currList so the caller can act on their Deleted state.
            epsToRemove.ForEach(prop => prop.DbState = TrackingState.Deleted);

            // ToList fixes the set of additions before currList grows, so entries appended below
            // are not tested against themselves, and it supplies List.ForEach.
            var epsToAdd = newList.Where(p =>
                    currList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId) == false).ToList();

            epsToAdd.ForEach(prop => currList.Add(new ReadSkuExtendedPropertyDto()
            {
                Id = Guid.NewGuid(),
                ExtendedPropertyId = prop.ExtendedPropertyId,
                Value = prop.Value,
                IsSkuLevelProperty = prop.IsSkuLevelProperty,
                DbState = TrackingState.Added
            }));

            return currList;
        }

        /// <summary>
        /// Also carries name, required flag and options across, and ties new entries to the owning
        /// entity through SkuDetailDtoId; forreignEntity is dereferenced only when an entry is
        /// added.
        /// </summary>
        public static IList<ReadSkuExtendedPropertyDto> UpdateSkuExtendedProperties(this IList<ReadSkuExtendedPropertyDto> currList,
             IList<ReadSkuExtendedPropertyDto> newList, EntityDtoBase forreignEntity)
        {
            var propsToUpdate = currList.Where(p =>
                newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)
                && p.DbState != TrackingState.Deleted).ToList();

            foreach (var extPropToUpdate in propsToUpdate)
            {
                var updatedExtProp = newList.FirstOrDefault(p => p.ExtendedPropertyId == extPropToUpdate.ExtendedPropertyId);
                if (updatedExtProp != null)
                {
                    extPropToUpdate.ExtendedPropertyName = updatedExtProp.ExtendedPropertyName;
                    extPropToUpdate.Value = updatedExtProp.Value;
                    extPropToUpdate.ExtendedPropertyIsRequired = updatedExtProp.ExtendedPropertyIsRequired;
                    extPropToUpdate.IsSkuLevelProperty = updatedExtProp.IsSkuLevelProperty;

                    // Options are matched on the pair UserDefinedId plus Value, so an option whose
                    // Value changed counts as one removal and one addition.
                    var opToRemove = extPropToUpdate.EpOptions.Where(p =>
                        updatedExtProp.EpOptions.Any(p1 => p1.UserDefinedId.Equals(p.UserDefinedId) && p1.Value.Equals(p.Value))==false)
                        .ToList();
                    
                    opToRemove.ForEach(op => op.DbState = TrackingState.Deleted);

                    var opToAdd = updatedExtProp.EpOptions.Where(p =>
                       extPropToUpdate.EpOptions.Any(p1 => p1.UserDefinedId.Equals(p.UserDefinedId) && p1.Value.Equals(p.Value)) == false)
                        .ToList();

                    // New options get a fresh Id and point back at the current property through
                    // ReadSkuExtendedPropertyDtoId.
                    opToAdd.ForEach(op => extPropToUpdate.EpOptions.Add(new Dto.ExtendedProperties.EpOptionsDto()
                    {
                        DbState = TrackingState.Added,
                        Id = Guid.NewGuid(),
                        UserDefinedId = op.UserDefinedId,
                        Value = op.Value,
                        ReadSkuExtendedPropertyDtoId = extPropToUpdate.Id
                    }));
                }
            }

            var epsToRemove = currList.Where(p =>
               newList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId) == false
               ).ToList();
            epsToRemove.ForEach(prop => prop.DbState = TrackingState.Deleted);

            var epsToAdd = newList.Where(p =>
                    currList.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId) == false).ToList();

            epsToAdd.ForEach(prop => currList.Add(new ReadSkuExtendedPropertyDto()
            {
                DbState = TrackingState.Added,
                EpOptions = prop.EpOptions,
                ExtendedPropertyDataType = prop.ExtendedPropertyDataType,
                ExtendedPropertyId = prop.ExtendedPropertyId,
                ExtendedPropertyName = prop.ExtendedPropertyName,
                Id = Guid.NewGuid(),
                ExtendedPropertyIsRequired = prop.ExtendedPropertyIsRequired,
                Grouping = prop.Grouping,
                OrderNo = prop.OrderNo,
                IsSkuLevelProperty = prop.IsSkuLevelProperty,
                Value = prop.Value,
                SkuDetailDtoId = forreignEntity.Id
            }));

            return currList;
        }


        /// <summary>
        /// Barcodes are matched by Id, and an added barcode keeps the Id supplied in the new list
        /// instead of getting a generated one; on update only BarcodeNumber is copied.
        /// </summary>
        public static IList<SkuBarcodeDto> UpdateSkuAdditionalBarcodes(this IList<SkuBarcodeDto> currList,
            IList<SkuBarcodeDto> newList, EntityDtoBase forreignEntity)
        {
            var skuToUpdate = currList.Where(p =>
                newList.Select(p1 => p1.Id).Contains(p.Id)
                && p.DbState != TrackingState.Deleted).ToList();

            foreach (var bc in skuToUpdate)
            {
                var updatedBc = newList.FirstOrDefault(p => p.Id == bc.Id);
                if (updatedBc != null)
                {
                    bc.BarcodeNumber = updatedBc.BarcodeNumber;
                }
            }

            var epsToRemove = currList.Where(p =>
                newList.Select(p1 => p1.Id).Contains(p.Id) == false
                ).ToList();
            epsToRemove.ForEach(prop => prop.DbState = TrackingState.Deleted);

            var epsToAdd = newList.Where(p =>
                    currList.Select(p1 => p1.Id).Contains(p.Id) == false).ToList();

            epsToAdd.ForEach(prop => currList.Add(new SkuBarcodeDto()
            {
                DbState = TrackingState.Added,
                Id = prop.Id,
                BarcodeNumber = prop.BarcodeNumber
            }));

            return currList;
        }
    }
}
