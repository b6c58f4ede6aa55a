/*
 * Merges an incoming list of extended properties into a collection's current list, matching
 * entries by ExtendedPropertyId and recording each change in DbState. Each overload updates
 * matched entries that are not already Deleted. It then marks current entries whose id is absent
 * from the incoming list as Deleted, and appends incoming ids not yet present as Added entries
 * with fresh Ids. The current list is changed in place and the same instance is returned. The
 * first overload takes read DTOs with full metadata and options; the second takes write DTOs and
 * carries only values.
 */
using Torrimex.Client.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Collections
{
    public static class CollectionDetailExtensions
    {
        /// <summary>
        /// A current entry already marked Deleted whose id comes back is neither updated, removed
        /// again nor re-added, so it stays Deleted.
        /// </summary>
        public static IList<ReadCollectionExtendedPropertyDto> UpdateCollectionExtendedProperties(this IList<ReadCollectionExtendedPropertyDto> currProps, IList<ReadCollectionExtendedPropertyDto> newProps)
        {
            //update the existing properties
            var propsToUpdate = currProps
                .Where(p => newProps.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId) && p.DbState != TrackingState.Deleted)
                .ToList();

            foreach (var extPropToUpdate in propsToUpdate)
            {
                // If the incoming list holds the same id twice, the first entry wins.
                var updatedExtProp = newProps.FirstOrDefault(p => p.ExtendedPropertyId == extPropToUpdate.ExtendedPropertyId);
                if (updatedExtProp != null)
                {
                    extPropToUpdate.ExtendedPropertyName = updatedExtProp.ExtendedPropertyName;
                    extPropToUpdate.Value = updatedExtProp.Value;
                    extPropToUpdate.TemplateExtendedPropertyIsRequired = updatedExtProp.TemplateExtendedPropertyIsRequired;
                    extPropToUpdate.Item = updatedExtProp.Item;
                    extPropToUpdate.Place = updatedExtProp.Place;
                    extPropToUpdate.Person = updatedExtProp.Person;
                    extPropToUpdate.Collection = updatedExtProp.Collection;
                    // The entry is marked Modified even when every copied value is unchanged.
                    extPropToUpdate.DbState = TrackingState.Modified;

                    //update the options for the drop down if they are different
                    var optionsToDelete = extPropToUpdate.EpOptions
                        .Where(p => !updatedExtProp.EpOptions.Any(p1 => p1.UserDefinedId.Equals(p.UserDefinedId) && p1.Value.Equals(p.Value)))
                        .ToList();

                    // Options are matched on the pair of UserDefinedId and Value, so a changed
                    // value counts as a removal plus an addition: current (2, "Blue") against
                    // incoming (2, "Navy") marks the old option Deleted and adds a new one.
                    // Deleted options stay in the list and are only flagged.
                    optionsToDelete.ForEach(op => op.DbState = TrackingState.Deleted);

                    var optionsToAdd = updatedExtProp.EpOptions
                        .Where(p => !extPropToUpdate.EpOptions.Any(p1 => p1.UserDefinedId.Equals(p.UserDefinedId) && p1.Value.Equals(p.Value)))
                        .ToList();

                    // Options added here get a fresh Id and point at the existing property's Id.
                    optionsToAdd.ForEach(op => extPropToUpdate.EpOptions.Add(new Dto.ExtendedProperties.EpOptionsDto
                    {
                        DbState = TrackingState.Added,
                        Id = Guid.NewGuid(),
                        UserDefinedId = op.UserDefinedId,
                        Value = op.Value,
                        ReadEntityExtendedPropertyDtoId = extPropToUpdate.Id
                    }));
                }
            }

            //delete the missing properties
            var removed = currProps.Where(p => !newProps.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)).ToList();
            // Removal also flags any referenced item, person, place or collection summary as
            // Deleted; entries already Deleted are flagged again.
            removed.ForEach(prop => {
                prop.DbState = TrackingState.Deleted;
                //delete the sub item if applicable
                if (prop.Item != null) { prop.Item.DbState = TrackingState.Deleted; }
                if (prop.Person != null) { prop.Person.DbState = TrackingState.Deleted; }
                if (prop.Place != null) { prop.Place.DbState = TrackingState.Deleted; }
                if (prop.Collection != null) { prop.Collection.DbState = TrackingState.Deleted; }
            });

            //add the new properties
            var added = newProps
                .Where(p => !currProps.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId))
                .ToList();
            // A new property gets a fresh Id, and its options and referenced summaries are marked
            // Added, with the options pointing at the new Id. The
            // option list and summary objects are shared with the incoming entry, so these DbState
            // changes show on it too.
            added.ForEach(prop => {
                var newProp = new ReadCollectionExtendedPropertyDto
                {
                    DbState = TrackingState.Added,
                    EpOptions = prop.EpOptions,
                    ExtendedPropertyDataType = prop.ExtendedPropertyDataType,
                    ExtendedPropertyDescription = prop.ExtendedPropertyDescription,
                    ExtendedPropertyId = prop.ExtendedPropertyId,
                    ExtendedPropertyName = prop.ExtendedPropertyName,
                    Id = Guid.NewGuid(),
                    TemplateExtendedPropertyIsRequired = prop.TemplateExtendedPropertyIsRequired,
                    Grouping = prop.Grouping,
                    OrderNo = prop.OrderNo,
                    TemplateType = prop.TemplateType,
                    Value = prop.Value,
                    Collection = prop.Collection,
                    Item = prop.Item,
                    Person = prop.Person,
                    Place = prop.Place,
                };
                //update the sub item if applicable
                if (newProp.Item != null) { newProp.Item.DbState = TrackingState.Added; }
                    if (newProp.Person != null) { newProp.Person.DbState = TrackingState.Added; }
                    if (newProp.Place != null) { newProp.Place.DbState = TrackingState.Added; }
                    if (newProp.Collection != null) { newProp.Collection.DbState = TrackingState.Added; }

                foreach (var op in newProp.EpOptions)
                {
                    op.DbState = TrackingState.Added;
                    op.ReadEntityExtendedPropertyDtoId = newProp.Id;
                }

                // The added list was materialised before this loop, so appending to currProps here
                // doesn't change which entries are added.
                currProps.Add(newProp);
            });

            return currProps;
        }

        /// <summary>
        /// Merges write DTOs, which carry only an id and a value, into the current list with the
        /// same update, delete and add steps.
        /// </summary>
        public static IList<ReadCollectionExtendedPropertyDto> UpdateCollectionExtendedProperties(this IList<ReadCollectionExtendedPropertyDto> currProps, IList<WriteEntityExtendedPropertyDto> newProps)
        {
            var propsToUpdate = currProps
                .Where(p => newProps.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId) && p.DbState != TrackingState.Deleted)
                .ToList();

            foreach (var prop in propsToUpdate)
            {
                var updatedExtProp = newProps.FirstOrDefault(p => p.ExtendedPropertyId == prop.ExtendedPropertyId);
                // Only a changed Value counts; an entry with an unchanged value keeps its DbState
                // and its referenced summaries.
                if (updatedExtProp != null && prop.Value != updatedExtProp.Value)
                {
                    //update the property value
                    prop.Value = updatedExtProp.Value;
                    prop.DbState = TrackingState.Modified;
                    //delete the referenced data to be looked up again
                    prop.Item = null;
                    prop.Person = null;
                    prop.Place = null;
                    prop.Collection = null;
                }
            }


            //delete the missing properties
            var removed = currProps.Where(p => !newProps.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId)).ToList();
            // Unlike the first overload, the referenced summaries of a removed entry are not
            // flagged.
            removed.ForEach(prop => {
                    prop.DbState = TrackingState.Deleted;
                });

            //add the new properties
            var added = newProps
                .Where(p => !currProps.Select(p1 => p1.ExtendedPropertyId).Contains(p.ExtendedPropertyId))
                .ToList();
            added.ForEach(prop => {
                // The new entry holds only Id, ExtendedPropertyId, Value and DbState; name, data
                // type, options and references are not set here.
                var newProp = new ReadCollectionExtendedPropertyDto
                {
                    Id = Guid.NewGuid(),
                    ExtendedPropertyId = prop.ExtendedPropertyId,
                    Value = prop.Value,
                    DbState = TrackingState.Added
                };

                currProps.Add(newProp);
            });

            return currProps;
        }
    }
}
