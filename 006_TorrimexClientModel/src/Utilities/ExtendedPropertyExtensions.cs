/*
 * Reads, writes and compares extended property values that the client DTOs store as strings, for
 * items, SKUs, places, persons, collections, templates and orders. Lookups go by id or by name
 * through FirstOrDefault, so only the first match counts, and a miss gives null, false,
 * string.Empty or default(T) instead of an exception. Typed reads pass through
 * ResolveExtPropValue, which parses the string according to the property's TemplateDataTypes value
 * and hands the parsed object to TryGetAsType for the final conversion to T. CompareExtPropValues
 * uses the same grouping of data types to compare two raw strings. Every set method edits entries
 * already in the write list, except AddOrSetExtPropValue, which can append one.
 */
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Torrimex.Client.Model.Utilities
{
    /// <summary>
    /// Every member is a static method and the class keeps no fields, so its calls share no state
    /// and can be made in any order.
    /// </summary>
    public static class ExtendedPropertyExtensions
    {
        #region Set Ext Prop Value when you know the ID
        /// <summary>
        /// Assigns the value to the first entry whose ExtendedPropertyId matches, and any later
        /// entry with the same id keeps its old value. Returns false and leaves the list untouched
        /// when no entry matches, because this overload never adds one.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteItemExtendedPropertyDto> extPropList, Guid extPropId, string value)
        {
            var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            if (itemExtProp != null)
            {
                itemExtProp.Value = value;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same find-and-assign as the item write list overload, for entity write lists; false when
        /// the id is absent.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteEntityExtendedPropertyDto> extPropList, Guid extPropId, string value)
        {
            var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            if (itemExtProp != null)
            {
                itemExtProp.Value = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// SKU write list version of the find-and-assign; a missing id gives false and adds
        /// nothing.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteSkuExtendedPropertyDto> extPropList, Guid extPropId, string value)
        {
            var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            if (itemExtProp != null)
            {
                itemExtProp.Value = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Generic write list version that only updates; AddOrSetExtPropValue below is the variant
        /// that appends when the id is missing.
        /// </summary>
        public static bool SetExtPropValue(this IList<GenericWriteExtendedPropertyDto> extPropList, Guid extPropId, string value)
        {
            var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            if (itemExtProp != null)
            {
                itemExtProp.Value = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Order-SKU version of the find-and-assign; the entry must already be in the list for the
        /// call to return true.
        /// </summary>
        public static bool SetExtPropValue(this IList<OrderSkuExtendedPropertyDto> extPropList, Guid extPropId, string value)
        {
            var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            if (itemExtProp != null)
            {
                itemExtProp.Value = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the first entry with a matching id in place. When there is none, it appends a
        /// new entry with the next OrderNo, so the property exists in the list after the call.
        /// </summary>
        public static bool AddOrSetExtPropValue(this IList<GenericWriteExtendedPropertyDto> extPropList, Guid extPropId, string value)
        {
            var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            if (itemExtProp != null)
            {
                itemExtProp.Value = value;
                return true;
            }

            // otherwise create it

            // calculate a new OrderNo for it - get the largest OrderNo that exists, and add one.
            var newOrderNo = extPropList.Count > 0 ? extPropList.Max(x => x.OrderNo) + 1 : 1;

            // The new entry goes after the current highest OrderNo. For example, OrderNos 1 and 3
            // give 4. For an empty list the Count check skips Max and uses 1.
            extPropList.Add(new GenericWriteExtendedPropertyDto
            {
                ExtendedPropertyId = extPropId,
                Value = value, 
                OrderNo = newOrderNo
            });
            // Always true, because either an existing entry was updated or a new one was appended.
            return true;
        }
        #endregion

        #region Set Ext Prop Value when you know the name and the parent
        /// <summary>
        /// Two-step lookup. The name is first resolved to an ExtendedPropertyId through the
        /// template's property definitions, then that id is set in the write list. Returns false
        /// when the name is null, empty or not defined on the template, or when the write list has
        /// no entry with that id. No entry is created.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteItemExtendedPropertyDto> extPropList, TemplateDetailDto template, string extPropName, string value)
        {
            TemplateExtendedPropertyDto tempExtProp = GetExtProp(template.TemplateExtendedPropertyList, extPropName);
            if (tempExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == tempExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The SKU's read list is used only to turn the name into an id. The value is written into
        /// the item write list, and the SKU itself is not changed.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteItemExtendedPropertyDto> extPropList, SkuDetailDto sku, string extPropName, string value)
        {
            ReadSkuExtendedPropertyDto skuExtProp = GetExtProp(sku.SkuExtendedPropertyList, extPropName);
            if (skuExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == skuExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The item's read list is matched on its Name property rather than ExtendedPropertyName,
        /// through the by-name GetExtProp overload for ReadItemExtendedPropertyDto.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteItemExtendedPropertyDto> extPropList, ItemDetailDto item, string extPropName, string value)
        {
            ReadItemExtendedPropertyDto sourceExtProp = GetExtProp(item.ItemExtendedPropertyList, extPropName);
            if (sourceExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == sourceExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same name-to-id resolution through the template as the item overload, writing into an
        /// entity write list.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteEntityExtendedPropertyDto> extPropList, TemplateDetailDto template, string extPropName, string value)
        {
            TemplateExtendedPropertyDto tempExtProp = GetExtProp(template.TemplateExtendedPropertyList, extPropName);
            if (tempExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == tempExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The parameter named template is a PlaceDetailDto. Its PlaceExtendedPropertyList supplies
        /// the mapping from name to id.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteEntityExtendedPropertyDto> extPropList, PlaceDetailDto template, string extPropName, string value)
        {
            ReadEntityExtendedPropertyDto tempExtProp = GetExtProp(template.PlaceExtendedPropertyList, extPropName);
            if (tempExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == tempExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Here the template parameter is a PersonDetailDto. Its PersonExtendedPropertyList maps
        /// the name to the id that is then set in the write list.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteEntityExtendedPropertyDto> extPropList, PersonDetailDto template, string extPropName, string value)
        {
            ReadEntityExtendedPropertyDto tempExtProp = GetExtProp(template.PersonExtendedPropertyList, extPropName);
            if (tempExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == tempExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves the name through the collection's read list, which matches on
        /// ExtendedPropertyName, before setting the value in the entity write list.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteEntityExtendedPropertyDto> extPropList, CollectionDetailDto template, string extPropName, string value)
        {
            ReadCollectionExtendedPropertyDto tempExtProp = GetExtProp(template.CollectionExtendedPropertyList, extPropName);
            if (tempExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == tempExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// SKU write list variant that resolves the name through the template's definitions.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteSkuExtendedPropertyDto> extPropList, TemplateDetailDto template, string extPropName, string value)
        {
            TemplateExtendedPropertyDto tempExtProp = GetExtProp(template.TemplateExtendedPropertyList, extPropName);
            if (tempExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == tempExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves the name through the SKU's own read list, then sets the value of the matching
        /// entry in the SKU write list.
        /// </summary>
        public static bool SetExtPropValue(this IList<WriteSkuExtendedPropertyDto> extPropList, SkuDetailDto sku, string extPropName, string value)
        {
            ReadSkuExtendedPropertyDto tempExtProp = GetExtProp(sku.SkuExtendedPropertyList, extPropName);
            if (tempExtProp != null)
            {
                var itemExtProp = extPropList.FirstOrDefault(x => x.ExtendedPropertyId == tempExtProp.ExtendedPropertyId);
                if (itemExtProp != null)
                {
                    itemExtProp.Value = value;
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Get Ext Prop Object When you know the ID
        /// <summary>
        /// Nullable-id lookup. A null id returns null without scanning the list, and otherwise the
        /// first entry with that id is returned, or null.
        /// </summary>
        public static TemplateExtendedPropertyDto GetExtProp(this IList<TemplateExtendedPropertyDto> extProps, Guid? extPropId)
        {
            if (extPropId.HasValue)
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            }
            return null;
        }
        /// <summary>
        /// A caller passing a plain Guid binds to this overload rather than the Guid? one. It
        /// returns the first match or null.
        /// </summary>
        public static TemplateExtendedPropertyDto GetExtProp(this IList<TemplateExtendedPropertyDto> extProps, Guid extPropId)
        {
            return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
        }
        /// <summary>
        /// Same null-id short-circuit as the template overload, for entity read lists.
        /// </summary>
        public static ReadEntityExtendedPropertyDto GetExtProp(this IList<ReadEntityExtendedPropertyDto> extProps, Guid? extPropId)
        {
            if (extPropId.HasValue)
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            }
            return null;
        }
        public static ReadEntityExtendedPropertyDto GetExtProp(this IList<ReadEntityExtendedPropertyDto> extProps, Guid extPropId)
        {
            return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
        }
        /// <summary>
        /// SKU read list lookup; a null id returns null and no match returns null.
        /// </summary>
        public static ReadSkuExtendedPropertyDto GetExtProp(this IList<ReadSkuExtendedPropertyDto> extProps, Guid? extPropId)
        {
            if (extPropId.HasValue)
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            }
            return null;
        }
        public static ReadSkuExtendedPropertyDto GetExtProp(this IList<ReadSkuExtendedPropertyDto> extProps, Guid extPropId)
        {
            return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
        }
        /// <summary>
        /// Item read list lookup by nullable id, with the same null handling.
        /// </summary>
        public static ReadItemExtendedPropertyDto GetExtProp(this IList<ReadItemExtendedPropertyDto> extProps, Guid? extPropId)
        {
            if (extPropId.HasValue)
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            }
            return null;
        }
        public static ReadItemExtendedPropertyDto GetExtProp(this IList<ReadItemExtendedPropertyDto> extProps, Guid extPropId)
        {
            return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
        }
        /// <summary>
        /// Collection read list lookup by nullable id. The result feeds the collection
        /// GetExtPropValue overloads, which also pass the DTO on.
        /// </summary>
        public static ReadCollectionExtendedPropertyDto GetExtProp(this IList<ReadCollectionExtendedPropertyDto> extProps, Guid? extPropId)
        {
            if (extPropId.HasValue)
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            }
            return null;
        }
        public static ReadCollectionExtendedPropertyDto GetExtProp(this IList<ReadCollectionExtendedPropertyDto> extProps, Guid extPropId)
        {
            return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
        }
        /// <summary>
        /// Generic read list lookup by nullable id.
        /// </summary>
        public static GenericReadExtendedPropertyDto GetExtProp(this IList<GenericReadExtendedPropertyDto> extProps, Guid? extPropId)
        {
            if (extPropId.HasValue)
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            }
            return null;
        }
        public static GenericReadExtendedPropertyDto GetExtProp(this IList<GenericReadExtendedPropertyDto> extProps, Guid extPropId)
        {
            return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
        }
        /// <summary>
        /// Order-SKU read list lookup by nullable id.
        /// </summary>
        public static OrderSkuExtendedPropertyDto GetExtProp(this IList<OrderSkuExtendedPropertyDto> extProps, Guid? extPropId)
        {
            if (extPropId.HasValue)
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
            }
            return null;
        }
        public static OrderSkuExtendedPropertyDto GetExtProp(this IList<OrderSkuExtendedPropertyDto> extProps, Guid extPropId)
        {
            return extProps.FirstOrDefault(x => x.ExtendedPropertyId == extPropId);
        }


        #endregion

        #region Get ExtProp By Name
        /// <summary>
        /// Name matching uses string ==, which is ordinal and case-sensitive, so "Color" does not
        /// find "color". A null or empty name returns null without scanning.
        /// </summary>
        public static TemplateExtendedPropertyDto GetExtProp(this IList<TemplateExtendedPropertyDto> extProps, string extPropName)
        {
            if (!string.IsNullOrEmpty(extPropName))
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyName == extPropName);
            }
            return null;
        }
        /// <summary>
        /// Entity read DTOs are matched on ExtendedPropertyName, with the same exact,
        /// case-sensitive comparison.
        /// </summary>
        public static ReadEntityExtendedPropertyDto GetExtProp(this IList<ReadEntityExtendedPropertyDto> extProps, string extPropName)
        {
            if (!string.IsNullOrEmpty(extPropName))
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyName == extPropName);
            }
            return null;
        }
        public static ReadSkuExtendedPropertyDto GetExtProp(this IList<ReadSkuExtendedPropertyDto> extProps, string extPropName)
        {
            if (!string.IsNullOrEmpty(extPropName))
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyName == extPropName);
            }
            return null;
        }
        /// <summary>
        /// Item read DTOs keep the property name in Name, not ExtendedPropertyName, so this
        /// overload compares that field.
        /// </summary>
        public static ReadItemExtendedPropertyDto GetExtProp(this IList<ReadItemExtendedPropertyDto> extProps, string extPropName)
        {
            if (!string.IsNullOrEmpty(extPropName))
            {
                return extProps.FirstOrDefault(x => x.Name == extPropName);
            }
            return null;
        }
        public static ReadCollectionExtendedPropertyDto GetExtProp(this IList<ReadCollectionExtendedPropertyDto> extProps, string extPropName)
        {
            if (!string.IsNullOrEmpty(extPropName))
            {
                return extProps.FirstOrDefault(x => x.ExtendedPropertyName == extPropName);
            }
            return null;
        }
        /// <summary>
        /// Generic read DTOs are matched on Name, like the item ones.
        /// </summary>
        public static GenericReadExtendedPropertyDto GetExtProp(this IList<GenericReadExtendedPropertyDto> extProps, string extPropName)
        {
            if (!string.IsNullOrEmpty(extPropName))
            {
                return extProps.FirstOrDefault(x => x.Name == extPropName);
            }
            return null;
        }
        /// <summary>
        /// Order-SKU DTOs are matched on Name as well.
        /// </summary>
        public static OrderSkuExtendedPropertyDto GetExtProp(this IList<OrderSkuExtendedPropertyDto> extProps, string extPropName)
        {
            if (!string.IsNullOrEmpty(extPropName))
            {
                return extProps.FirstOrDefault(x => x.Name == extPropName);
            }
            return null;
        }
        #endregion

        #region Get ExtProp Value When you know the ID
        /// <summary>
        /// Finds the entry by id and converts its stored string through ResolveExtPropValue using
        /// the entry's data type. A null id or a missing entry gives default(T), for example 0 for
        /// int or null for string.
        /// </summary>
        public static T GetExtPropValue<T>(this IList<ReadEntityExtendedPropertyDto> extProps, Guid? extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value);
            }
            return default(T);
        }
        /// <summary>
        /// Plain-Guid counterpart. It returns default(T) only when no entry matches, because there
        /// is no null id to short-circuit on.
        /// </summary>
        public static T GetExtPropValue<T>(this IList<ReadEntityExtendedPropertyDto> extProps, Guid extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value);
            }
            return default(T);
        }
        /// <summary>
        /// SKU read list version of the typed read by nullable id.
        /// </summary>
        public static T GetExtPropValue<T>(this IList<ReadSkuExtendedPropertyDto> extProps, Guid? extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<ReadSkuExtendedPropertyDto> extProps, Guid extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value);
            }
            return default(T);
        }
        /// <summary>
        /// Item read DTOs expose the data type as DataType rather than ExtendedPropertyDataType, so
        /// that field drives the conversion.
        /// </summary>
        public static T GetExtPropValue<T>(this IList<ReadItemExtendedPropertyDto> extProps, Guid? extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType.Value, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<ReadItemExtendedPropertyDto> extProps, Guid extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType.Value, extProp.Value);
            }
            return default(T);
        }
        /// <summary>
        /// Collection overloads also pass the DTO itself. A property whose data type is Item,
        /// Place, Person or Collection can then be returned as the linked object held on the DTO,
        /// instead of only as a parsed Guid.
        /// </summary>
        public static T GetExtPropValue<T>(this IList<ReadCollectionExtendedPropertyDto> extProps, Guid? extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value, extProp);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<ReadCollectionExtendedPropertyDto> extProps, Guid extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value, extProp);
            }
            return default(T);
        }
        /// <summary>
        /// Generic read DTOs use DataType, like the item ones, and never pass a DTO for linked
        /// objects.
        /// </summary>
        public static T GetExtPropValue<T>(this IList<GenericReadExtendedPropertyDto> extProps, Guid? extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType.Value, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<GenericReadExtendedPropertyDto> extProps, Guid extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType.Value, extProp.Value);
            }
            return default(T);
        }
        /// <summary>
        /// On order-SKU DTOs DataType is used without .Value and is passed straight to the
        /// converter.
        /// </summary>
        public static T GetExtPropValue<T>(this IList<OrderSkuExtendedPropertyDto> extProps, Guid? extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<OrderSkuExtendedPropertyDto> extProps, Guid extPropId)
        {
            var extProp = extProps.GetExtProp(extPropId);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType, extProp.Value);
            }
            return default(T);
        }
        #endregion

        #region Get ExtProp Value By Name
        /// <summary>
        /// Typed read by name. The name lookup is exact and case-sensitive, and a null, empty or
        /// unknown name gives default(T).
        /// </summary>
        public static T GetExtPropValue<T>(this IList<ReadEntityExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<ReadSkuExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<ReadItemExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType.Value, extProp.Value);
            }
            return default(T);
        }
        /// <summary>
        /// By-name read that passes the collection DTO along, so linked-object data types can
        /// resolve to the object and not just its Guid.
        /// </summary>
        public static T GetExtPropValue<T>(this IList<ReadCollectionExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value, extProp);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<GenericReadExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType.Value, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this IList<OrderSkuExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType, extProp.Value);
            }
            return default(T);
        }
        #endregion

        #region Get ExtProp Value by Name: String only
        /// <summary>
        /// Returns the raw stored string without parsing. A missing property gives string.Empty,
        /// while a found property returns its Value as stored, which can itself be null. A call
        /// without a type argument binds here, because T in the generic overloads cannot be
        /// inferred from the arguments.
        /// </summary>
        public static string GetExtPropValue(this IList<ReadEntityExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return extProp.Value;
            }
            return string.Empty;
        }
        /// <summary>
        /// SKU version of the raw string read by name.
        /// </summary>
        public static string GetExtPropValue(this IList<ReadSkuExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return extProp.Value;
            }
            return string.Empty;
        }
        /// <summary>
        /// Item version; the name is matched on Name.
        /// </summary>
        public static string GetExtPropValue(this IList<ReadItemExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return extProp.Value;
            }
            return string.Empty;
        }
        /// <summary>
        /// Collection version; the linked objects on the DTO are not consulted, only the stored
        /// string.
        /// </summary>
        public static string GetExtPropValue(this IList<ReadCollectionExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return extProp.Value;
            }
            return string.Empty;
        }
        public static string GetExtPropValue(this IList<GenericReadExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return extProp.Value;
            }
            return string.Empty;
        }
        public static string GetExtPropValue(this IList<OrderSkuExtendedPropertyDto> extProps, string extPropName)
        {
            var extProp = extProps.GetExtProp(extPropName);
            if (extProp != null)
            {
                return extProp.Value;
            }
            return string.Empty;
        }
        #endregion

        #region Get ExtProp Value when you know the extension
        /// <summary>
        /// Converts a DTO the caller already holds. An extension method can be called on a null
        /// receiver, and that case returns default(T).
        /// </summary>
        public static T GetExtPropValue<T>(this ReadEntityExtendedPropertyDto extProp)
        {
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this ReadSkuExtendedPropertyDto extProp)
        {
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this ReadItemExtendedPropertyDto extProp)
        {
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType.Value, extProp.Value);
            }
            return default(T);
        }
        /// <summary>
        /// Passes the collection DTO itself as the source of linked Item, Place, Person or
        /// Collection objects.
        /// </summary>
        public static T GetExtPropValue<T>(this ReadCollectionExtendedPropertyDto extProp)
        {
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.ExtendedPropertyDataType.Value, extProp.Value, extProp);
            }
            return default(T);
        }
        public static T GetExtPropValue<T>(this GenericReadExtendedPropertyDto extProp)
        {
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType.Value, extProp.Value);
            }
            return default(T);
        }



        /// <summary>
        /// Order-SKU DTO conversion, using DataType directly without .Value.
        /// </summary>
        public static T GetExtPropValue<T>(this OrderSkuExtendedPropertyDto extProp)
        {
            if (extProp != null)
            {
                return ResolveExtPropValue<T>(extProp.DataType, extProp.Value);
            }
            return default(T);
        }
        #endregion

        #region Resolve ExtProp Value
        /// <summary>
        /// Compares two stored strings as values of the given data type and returns true only when
        /// the comparison holds. A parse failure, an unsupported comparitor or data type, or any
        /// thrown exception yields false. doubleTolerance widens equality for Decimal only.
        /// </summary>
        public static bool CompareExtPropValues(TemplateDataTypes dataType, string leftValue, string rightValue, ComparisonType comparitor, double doubleTolerance = 0.01)
        {
            try
            {
                // The outer switch groups data types by how their strings are parsed. A data type
                // not listed here goes to default and gives false.
                switch (dataType)
                {
                    case TemplateDataTypes.String:
                    case TemplateDataTypes.SelectList:
                    case TemplateDataTypes.BatchNumber:
                    case TemplateDataTypes.SerialNumber:
                    case TemplateDataTypes.LotNumber:
                        // Text-like types compare case-insensitively under the current culture for
                        // Equal and NotEqual. Ordering comparitors reparse both strings as
                        // numbers.
                        switch (comparitor)
                        {
                            case ComparisonType.Equal:
                                // Treats null and empty as the same value. "abc" equals "ABC", and
                                // null equals "", but null does not equal "x".
                                return (leftValue != null && rightValue != null && leftValue.Equals(rightValue, StringComparison.CurrentCultureIgnoreCase)) ||
                                    (string.IsNullOrEmpty(leftValue) && string.IsNullOrEmpty(rightValue));
                            case ComparisonType.NotEqual:
                                // Examples: "" against "x" is NotEqual through the first clause,
                                // null against "x" through the second, and null against "" is not
                                // NotEqual because both sides are empty.
                                return (leftValue != null && rightValue != null && !leftValue.Equals(rightValue, StringComparison.CurrentCultureIgnoreCase)) ||
                                    (string.IsNullOrEmpty(leftValue) != string.IsNullOrEmpty(rightValue)); // exactly one of them is empty
                            case ComparisonType.LessThan:
                            case ComparisonType.LessThanOrEqual:
                            case ComparisonType.GreaterThan:
                            case ComparisonType.GreaterThanOrEqual:
                                // Recurses into the Decimal case with the default tolerance of
                                // 0.01, not the caller's doubleTolerance. "10" GreaterThan "9" is
                                // therefore numeric and true, and non-numeric text fails to parse
                                // and gives false.
                                if (!string.IsNullOrEmpty(leftValue) && !string.IsNullOrEmpty(rightValue))
                                {
                                    // try to compare them as if they were decimals
                                    return CompareExtPropValues(TemplateDataTypes.Decimal, leftValue, rightValue, comparitor);
                                }
                                // When either side is empty, control leaves both switches and
                                // reaches the final return false.
                                break;
                        }
                        break;
                    case TemplateDataTypes.Date:
                    case TemplateDataTypes.DateTime:
                    case TemplateDataTypes.ProductionDate:
                    case TemplateDataTypes.PackagingDate:
                    case TemplateDataTypes.SellByDate:
                    case TemplateDataTypes.ExpirationDate:
                        // All date-like types compare as points in time after both sides are
                        // brought to UTC.
                        DateTime valueA = DateTime.MinValue;
                        DateTime valueB = DateTime.MinValue;
                        // TryParse uses the current culture. If either string fails to parse, the
                        // result is false even for NotEqual.
                        if (DateTime.TryParse(leftValue, out valueA) && DateTime.TryParse(rightValue, out valueB))
                        {
                            // ensure that both dates are converted from "date" or "local" to "UTC" so that we can compare them accurately.
                            if (valueA.Kind == DateTimeKind.Unspecified)
                            {
                                // Date with no kind - should assume it's already utc
                                valueA = DateTime.SpecifyKind(valueA, DateTimeKind.Utc);
                            }
                            else
                            {
                                // Local or Utc values go through ToUniversalTime, so two values
                                // stored with different kinds are compared on the same clock.
                                valueA = valueA.ToUniversalTime();
                            }

                            // Same normalisation for the right-hand value. A value without a kind
                            // is stamped Utc, so its clock time is kept as it is.
                            if (valueB.Kind == DateTimeKind.Unspecified)
                            {
                                // Date with no kind - should assume it's already utc
                                valueB = DateTime.SpecifyKind(valueB, DateTimeKind.Utc);
                            }
                            else
                            {
                                valueB = valueB.ToUniversalTime();
                            }

                            switch (comparitor)
                            {
                                case ComparisonType.Equal:
                                    // DateTime.Equals compares ticks only, so the Kind set above
                                    // does not itself change the outcome; the conversion before it
                                    // does.
                                    return valueA.Equals(valueB);
                                case ComparisonType.NotEqual:
                                    return !valueA.Equals(valueB);
                                case ComparisonType.LessThan:
                                    return valueA < valueB;
                                case ComparisonType.LessThanOrEqual:
                                    return valueA <= valueB;
                                case ComparisonType.GreaterThan:
                                    return valueA > valueB;
                                case ComparisonType.GreaterThanOrEqual:
                                    return valueA >= valueB;
                            }
                        }
                        return false;
                    case TemplateDataTypes.Number:
                        int intA = 0;
                        int intB = 0;
                        // int.TryParse with the current culture accepts only whole numbers within
                        // Int32 range. "1.5" and "3000000000" both fail, so the result is false.
                        if (int.TryParse(leftValue, out intA) && int.TryParse(rightValue, out intB))
                        {
                            switch (comparitor)
                            {
                                case ComparisonType.Equal:
                                    return intA == intB;
                                case ComparisonType.NotEqual:
                                    return intA != intB;
                                case ComparisonType.LessThan:
                                    return intA < intB;
                                case ComparisonType.LessThanOrEqual:
                                    return intA <= intB;
                                case ComparisonType.GreaterThan:
                                    return intA > intB;
                                case ComparisonType.GreaterThanOrEqual:
                                    return intA >= intB;
                            }
                        }
                        return false;
                    case TemplateDataTypes.Decimal:
                        double floatA = 0;
                        double floatB = 0;
                        // Parses with the invariant culture, so "1,234.5" reads as 1234.5 on any
                        // machine. The comma is accepted only as a thousands separator, never as a
                        // decimal point.
                        if (double.TryParse(leftValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatA) && double.TryParse(rightValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatB))
                        {
                            switch (comparitor)
                            {
                                case ComparisonType.Equal:
                                    // With the default tolerance of 0.01, 1.004 and 1.0 are Equal,
                                    // and 1.02 and 1.0 are NotEqual.
                                    return Math.Abs(floatA - floatB) <= doubleTolerance;
                                case ComparisonType.NotEqual:
                                    return Math.Abs(floatA - floatB) > doubleTolerance;
                                case ComparisonType.LessThan:
                                    // The strict orderings ignore the tolerance, so 1.0 LessThan
                                    // 1.004 is true.
                                    return floatA < floatB;
                                case ComparisonType.LessThanOrEqual:
                                    // 0.995 LessThanOrEqual 0.99 is true, because the difference
                                    // of 0.005 is within the tolerance.
                                    return floatA < floatB || Math.Abs(floatA - floatB) <= doubleTolerance;
                                case ComparisonType.GreaterThan:
                                    return floatA > floatB;
                                case ComparisonType.GreaterThanOrEqual:
                                    // Mirror of LessThanOrEqual: 0.985 GreaterThanOrEqual 0.99
                                    // holds, because the difference of 0.005 is within the
                                    // tolerance.
                                    return floatA > floatB || Math.Abs(floatA - floatB) <= doubleTolerance;
                            }
                        }
                        return false;
                    case TemplateDataTypes.Bool:
                        bool boolA = false;
                        bool boolB = false;
                        // bool.TryParse accepts the words true and false in any letter case. "1"
                        // or "yes" fails to parse, and the result is false.
                        if (bool.TryParse(leftValue, out boolA) && bool.TryParse(rightValue, out boolB))
                        {
                            switch (comparitor)
                            {
                                case ComparisonType.Equal:
                                    return boolA == boolB;
                                case ComparisonType.NotEqual:
                                    return boolA != boolB;
                                // Booleans have no order, so every ordering comparitor returns
                                // false even when both strings parse.
                                case ComparisonType.LessThan:
                                case ComparisonType.LessThanOrEqual:
                                case ComparisonType.GreaterThan:
                                case ComparisonType.GreaterThanOrEqual:
                                    // Not logical to comparite using these comparitors
                                    return false;
                            }
                        }
                        return false;
                    case TemplateDataTypes.Item:
                    case TemplateDataTypes.Person:
                    case TemplateDataTypes.Place:
                    case TemplateDataTypes.Collection:
                        Guid guidA = Guid.Empty;
                        Guid guidB = Guid.Empty;
                        // Linked entities compare by Guid. Two spellings of the same Guid, such as
                        // upper and lower case hex, are Equal after parsing.
                        if (Guid.TryParse(leftValue, out guidA) && Guid.TryParse(rightValue, out guidB))
                        {
                            switch (comparitor)
                            {
                                case ComparisonType.Equal:
                                    return guidA == guidB;
                                case ComparisonType.NotEqual:
                                    return guidA != guidB;
                                case ComparisonType.LessThan:
                                case ComparisonType.LessThanOrEqual:
                                case ComparisonType.GreaterThan:
                                case ComparisonType.GreaterThanOrEqual:
                                    return false;
                            }
                        }
                        return false;
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
            }
            // Reached after a break out of the string group and after any exception swallowed by
            // the empty catch above.
            return false;
        }

        /// <summary>
        /// Turns a stored string into T according to the data type. The text is first parsed into a
        /// DateTime, int, double, bool or Guid, then TryGetAsType converts that object to T. colDto
        /// is supplied only by the collection overloads and serves as the source of linked objects.
        /// Every failure path ends in default(T).
        /// </summary>
        private static T ResolveExtPropValue<T>(TemplateDataTypes dataType, string value, ReadCollectionExtendedPropertyDto colDto = null)
        {
            // Case Values that do not require DataType Handling
            if (typeof(T) == typeof(string))
            {
                // A string request skips parsing entirely, so a Number property read as string
                // returns its stored text unchanged, for example "007" rather than "7".
                return TryGetAsType<T>(value);
            }

            switch (dataType)
            {
                case TemplateDataTypes.String:
                case TemplateDataTypes.SelectList:
                case TemplateDataTypes.BatchNumber:
                case TemplateDataTypes.SerialNumber:
                case TemplateDataTypes.LotNumber:
                    // T is not string at this point. Asking for int from a text property finds no
                    // Int32 constructor that takes a string, so TryGetAsType falls back to 0.
                    return TryGetAsType<T>(value);
                case TemplateDataTypes.Date:
                case TemplateDataTypes.DateTime:
                case TemplateDataTypes.ProductionDate:
                case TemplateDataTypes.PackagingDate:
                case TemplateDataTypes.SellByDate:
                case TemplateDataTypes.ExpirationDate:
                    try
                    {
                        DateTime val = DateTime.MinValue;
                        // The parsed DateTime is normalised to UTC in the same way as in
                        // CompareExtPropValues and handed over boxed. DateTime or DateTime? gets
                        // it back directly, and other types go through the constructor fallback in
                        // TryGetAsType.
                        if (DateTime.TryParse(value, out val))
                        {
                            if (val.Kind == DateTimeKind.Unspecified)
                            {
                                // Date with no kind - should assume it's already utc
                                val = DateTime.SpecifyKind(val, DateTimeKind.Utc);
                            }
                            else
                            {
                                val = val.ToUniversalTime();
                            }
                            return TryGetAsType<T>(val);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    break;
                case TemplateDataTypes.Number:
                    try
                    {
                        int val = 0;
                        // The value is boxed as int, which satisfies int and int?. Asking for
                        // double finds that a boxed int is not a double, and Double has no
                        // constructor taking an int, so the result is 0.
                        if (int.TryParse(value, out val))
                        {
                            return TryGetAsType<T>(val);
                        }
                    }
                    catch (Exception ex)
                    { }
                    break;
                case TemplateDataTypes.Decimal:
                    try
                    {
                        double val = 0;
                        // Parsed with the same invariant-culture rules as CompareExtPropValues and
                        // boxed as double. Reading it as int gives 0, because Int32 has no
                        // constructor taking a double.
                        if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
                        {
                            return TryGetAsType<T>(val);
                        }
                    }
                    catch (Exception ex)
                    { }
                    break;
                case TemplateDataTypes.Bool:
                    try
                    {
                        bool val = false;
                        // Only the words true and false parse. Anything else breaks out of the
                        // switch and returns default(T), which is false for bool.
                        if (bool.TryParse(value, out val))
                        {
                            return TryGetAsType<T>(val);
                        }
                    }
                    catch (Exception ex)
                    { }
                    break;
                case TemplateDataTypes.Item:
                    try
                    {
                        // For Guid or Guid?, Guid.Parse throws on null or malformed text, and the
                        // catch turns that into default(T). For any other T the linked object
                        // comes from colDto. Only the collection overloads pass colDto, so from
                        // any other caller the access throws inside the try and the method also
                        // returns default(T).
                        if (typeof(T) == typeof(Guid) || typeof(T) == typeof(Guid?))
                        {
                            Guid? val = Guid.Parse(value);
                            return TryGetAsType<T>(val);
                        }
                        else
                        {
                            // This type is entity available to collections. 
                            return TryGetAsType<T>(colDto.Item);
                        }
                    }
                    catch (Exception ex)
                    { }
                    break;
                case TemplateDataTypes.Place:
                    try
                    {
                        // Same split as the Item case: a Guid is parsed from the text, and
                        // otherwise the linked Place on colDto is returned.
                        if (typeof(T) == typeof(Guid) || typeof(T) == typeof(Guid?))
                        {
                            Guid? val = Guid.Parse(value);
                            return TryGetAsType<T>(val);
                        }
                        else
                        {
                            // This type is entity available to collections. 
                            return TryGetAsType<T>(colDto.Place);
                        }
                    }
                    catch (Exception ex)
                    { }
                    break;
                case TemplateDataTypes.Person:
                    try
                    {
                        // Same split for Person: a parsed Guid, or the Person held on colDto.
                        if (typeof(T) == typeof(Guid) || typeof(T) == typeof(Guid?))
                        {
                            Guid? val = Guid.Parse(value);
                            return TryGetAsType<T>(val);
                        }
                        else
                        {
                            // This type is entity available to collections. 
                            return TryGetAsType<T>(colDto.Person);
                        }
                    }
                    catch (Exception ex)
                    { }
                    break;
                case TemplateDataTypes.Collection:
                    try
                    {
                        // Same split for Collection: a parsed Guid, or the Collection held on
                        // colDto.
                        if (typeof(T) == typeof(Guid) || typeof(T) == typeof(Guid?))
                        {
                            Guid? val = Guid.Parse(value);
                            return TryGetAsType<T>(val);
                        }
                        else
                        {
                            // This type is entity available to collections. 
                            return TryGetAsType<T>(colDto.Collection);
                        }
                    }
                    catch (Exception ex)
                    { }
                    break;
            }
            // Reached after a failed parse, a swallowed exception or a data type not handled
            // above.
            return default(T);
        }

        /// <summary>
        /// Casts directly when the object already is a T; a boxed int satisfies both int and int?.
        /// Otherwise it tries a constructor on T that takes the object as its only argument. Any
        /// exception, such as a missing constructor or an invalid cast, gives default(T).
        /// </summary>
        private static T TryGetAsType<T>(object inputParam)
        {
            try
            {
                if (inputParam is T)
                {
                    return (T)inputParam;
                }
                else
                {
                    // For example, a DateTime requested as DateTimeOffset finds the
                    // DateTimeOffset(DateTime) constructor. An int requested as double finds no
                    // matching constructor, and the exception is caught below.
                    var val = Activator.CreateInstance(typeof(T), new object[] { inputParam });
                    return (T)val;
                }
            }
            catch (Exception ex)
            { 
                return default(T); 
            }
        }
        #endregion
    }
}
