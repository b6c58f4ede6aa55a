/*
 * Builds the named substring properties that label templates are filled from, for either a SKU or
 * an item. Each list starts with the record's extended properties and then appends a fixed set of
 * core fields whose values are read from the record. A core field is skipped when an extended
 * property already uses its name. The result can be filtered through a hidden set, or merged with
 * a second list in which entries matched by SubStringName supply the value. The three field lists
 * are built once in the constructor and only read afterwards.
 */
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class SubStringService : ISubStringService
    {
        /// <summary>
        /// Core fields appended after the extended properties in both GetSubStringList overloads,
        /// in this order.
        /// </summary>
        private readonly IList<ItemSubstring> _coreItemSubstrings;
        /// <summary>
        /// Nothing is added to this list in this class, so GetVisibleSubStringList keeps every
        /// entry.
        /// </summary>
        private readonly IList<ItemSubstring> _hiddenItemSubstrings;
        /// <summary>
        /// Core fields flagged IsReadOnly. It holds every core field except Name, Description,
        /// SkuNumber, BarcodeNumber, UnitCost, ItemCode and AssetNumber, which get IsReadOnly
        /// false.
        /// </summary>
        private readonly IList<ItemSubstring> _readonlyItemSubstrings;

        public SubStringService(ISkuRepo skuRepo)
        {
            _coreItemSubstrings = new List<ItemSubstring>()
            {
                ItemSubstring.Name,
                ItemSubstring.Description,
                ItemSubstring.SkuNumber,
                ItemSubstring.BarcodeNumber,
                ItemSubstring.UnitCost,
                ItemSubstring.ItemCode,
                ItemSubstring.TemplateName,
                ItemSubstring.CompanyPrefix,
                ItemSubstring.ItemReference,
                ItemSubstring.CustomPrefix,
                ItemSubstring.TagNumber,
                ItemSubstring.PlaceName,
                ItemSubstring.AssignedPlaceName,
                ItemSubstring.DepartmentName,
                ItemSubstring.PersonSurname,
                ItemSubstring.PersonGivenName,
                ItemSubstring.AssetNumber,
                ItemSubstring.Quantity,
                ItemSubstring.ParentItemName,
                ItemSubstring.BrandName,
                ItemSubstring.CategoryName,
                ItemSubstring.MerchandiseDepartmentName,
                ItemSubstring.ProductFamilyName,
                ItemSubstring.StyleName,
                ItemSubstring.SeasonName,
                ItemSubstring.PrimarySupplierName,
                ItemSubstring.SizeName,
                ItemSubstring.ColourName,
                ItemSubstring.Gender,
                ItemSubstring.LifecycleState,
                ItemSubstring.RetailPrice,
                ItemSubstring.SalePrice,
                ItemSubstring.MemberPrice,
                ItemSubstring.PriceEffectiveFrom,
                ItemSubstring.FirstReceivedAt,
                ItemSubstring.LastSoldAt
            };

            _hiddenItemSubstrings = new List<ItemSubstring>();

            _readonlyItemSubstrings = new List<ItemSubstring>()
            {
                ItemSubstring.TemplateName,
                ItemSubstring.CompanyPrefix,
                ItemSubstring.ItemReference,
                ItemSubstring.CustomPrefix,
                ItemSubstring.TagNumber,
                ItemSubstring.PlaceName,
                ItemSubstring.AssignedPlaceName,
                ItemSubstring.DepartmentName,
                ItemSubstring.PersonSurname,
                ItemSubstring.PersonGivenName,
                ItemSubstring.Quantity,
                ItemSubstring.ParentItemName,
                ItemSubstring.BrandName,
                ItemSubstring.CategoryName,
                ItemSubstring.MerchandiseDepartmentName,
                ItemSubstring.ProductFamilyName,
                ItemSubstring.StyleName,
                ItemSubstring.SeasonName,
                ItemSubstring.PrimarySupplierName,
                ItemSubstring.SizeName,
                ItemSubstring.ColourName,
                ItemSubstring.Gender,
                ItemSubstring.LifecycleState,
                ItemSubstring.RetailPrice,
                ItemSubstring.SalePrice,
                ItemSubstring.MemberPrice,
                ItemSubstring.PriceEffectiveFrom,
                ItemSubstring.FirstReceivedAt,
                ItemSubstring.LastSoldAt
            };
        }

        /// <summary>
        /// Extended properties come first, sorted by OrderNo, with IsReadOnly left at its default.
        /// Core fields follow in _coreItemSubstrings order, with values formatted from the SKU by
        /// GetPropertyValue using each field's format and lookup properties.
        /// </summary>
        public IList<SubstringPropertyModel> GetSubStringList(SkuDetailDto skuDetail)
        {
            var list = skuDetail.SkuExtendedPropertyList.OrderBy(p => p.OrderNo).Select(x => new SubstringPropertyModel()
            {
                EpId = x.ExtendedPropertyId,
                Name = x.ExtendedPropertyName,
                SubStringName = x.ExtendedPropertyName.AsSubstringName(),
                IsUsed = false,
                IsRequired = x.ExtendedPropertyIsRequired,
                DataType = x.ExtendedPropertyDataType,
                Value = x.Value,
                SubstringPropertyType = SubstringPropertyTypeOptions.ExtendedProperty,
                IsSkuLevelExtendedProperty = x.IsSkuLevelProperty
            }).ToList();

            foreach (var substring in _coreItemSubstrings)
            {
                // A core field is added only when no entry's Name equals it, so an extended
                // property with a matching name takes the core field's place, along with that
                // field's read-only flag and looked-up value.
                if (list.All(x => x.Name != substring))
                {
                    list.Add(new SubstringPropertyModel()
                    {
                        EpId = substring.Id,
                        DataType = substring.Type,
                        IsUsed = false,
                        Name = substring.ToString(),
                        SubStringName = substring.ToString().AsSubstringName(),
                        Value = skuDetail.GetPropertyValue(substring.Format, substring.LookupProperties.ToArray()),
                        SubstringPropertyType = SubstringPropertyTypeOptions.Core,
                        IsReadOnly = _readonlyItemSubstrings.HasItem(substring)
                    });
                }
            }

            return list;
        }
        /// <summary>
        /// Built the same way as the SKU overload, except that the item's extended properties keep
        /// their source order instead of being sorted by OrderNo.
        /// </summary>
        public IList<SubstringPropertyModel> GetSubStringList(ItemDetailDto itemDetail)
        {
            var list = itemDetail.ItemExtendedPropertyList.Select(x => new SubstringPropertyModel()
            {
                EpId = x.ExtendedPropertyId,
                Name = x.Name,
                SubStringName = x.Name.AsSubstringName(),
                IsUsed = false,
                IsRequired = x.IsRequired,
                Value = x.Value,
                DataType = x.DataType,
                SubstringPropertyType = SubstringPropertyTypeOptions.ExtendedProperty,
                IsSkuLevelExtendedProperty = x.IsSkuLevelProperty
            }).ToList();

            foreach (var substring in _coreItemSubstrings)
            {
                if (list.All(x => x.Name != substring))
                {
                    list.Add(new SubstringPropertyModel()
                    {
                        EpId = substring.Id,
                        DataType = substring.Type,
                        IsUsed = false,
                        Name = substring.ToString(),
                        SubStringName = substring.ToString().AsSubstringName(),
                        Value = itemDetail.GetPropertyValue(substring.Format, substring.LookupProperties.ToArray()),
                        SubstringPropertyType = SubstringPropertyTypeOptions.Core,
                        IsReadOnly = _readonlyItemSubstrings.HasItem(substring)
                    });
                }
            }

            return list;
        }

        /// <summary>
        /// Returns a new list without the entries whose Name is in the hidden set; the input list
        /// itself is not modified.
        /// </summary>
        public IList<SubstringPropertyModel> GetVisibleSubStringList(IList<SubstringPropertyModel> fullList)
        {
            var newList = new List<SubstringPropertyModel>();

            foreach (var substring in fullList)
            {
                if (!_hiddenItemSubstrings.Any(s => s == substring.Name))
                {
                    newList.Add(substring);
                }
            }

            return newList;
        }

        /// <summary>
        /// Instance wrapper that lets callers holding ISubStringService reach the static merge;
        /// GetPrintJob uses it to lay a row's passthrough values over the SKU substrings.
        /// </summary>
        public IList<SubstringPropertyModel> MergeSubStringList(IList<SubstringPropertyModel> primary, IList<SubstringPropertyModel> secondary)
        {
            return MergeSubStringLists(primary, secondary);
        }

        /// <summary>
        /// Starts from a copy of primary, so primary's entries keep their order at the front. Each
        /// secondary entry either overwrites the Value of the first combined entry with the same
        /// SubStringName or is appended. On a match only Value is taken; fields such as IsReadOnly
        /// stay as in primary. A null secondary returns a plain copy, while a null primary makes
        /// the List constructor throw ArgumentNullException. Example: primary [Colour=Red] and
        /// secondary [Colour=Blue, Lot=7] give [Colour=Blue, Lot=7].
        /// </summary>
        public static IList<SubstringPropertyModel> MergeSubStringLists(IList<SubstringPropertyModel> primary, IList<SubstringPropertyModel> secondary)
        {
            var combined = new List<SubstringPropertyModel>(primary);

            if (secondary != null)
            {
                foreach (var subString in secondary)
                {
                    // Only the first match is updated, so a later duplicate in primary keeps its
                    // value. An appended secondary entry can itself be matched, and overwritten,
                    // by a later secondary entry with the same name.
                    var combinedProperty = combined.FirstOrDefault(x => x.SubStringName == subString.SubStringName);
                    if (combinedProperty != null)
                    {
                        combinedProperty.Value = subString.Value;
                    }
                    else
                    {
                        combined.Add(subString);
                    }
                }
            }
            return combined;
        }

        /// <summary>
        /// Matches entries by SubStringName through the UnionOn extension instead of the overwrite
        /// loop used by MergeSubStringLists, and materializes the result into a new list.
        /// </summary>
        public static IList<SubstringPropertyModel> CombineSubStringLists(
            IList<SubstringPropertyModel> primary, IList<SubstringPropertyModel> secondary)
        {
            return primary.UnionOn(x => x.SubStringName, secondary).ToList();
        }
    }
}
