/*
 * Defines a fixed, closed set of named item fields as static instances of a sealed class with
 * private constructors. Each instance has a name, a template data type, a Guid derived from a
 * small integer, a lookup list that starts with the name, and an optional format string. Instances
 * compare by name, both with one another and with plain strings. HasItem instead compares by the
 * derived Guid. The constructors only run through the static fields, so the set cannot grow at run
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Print.PrinterApi.Model
{
    // ReSharper disable once ArrangeTypeModifiers
    public sealed class ItemSubstring
    {
        /// <summary>
        /// name drives ToString, Equals, GetHashCode and the string operators.
        /// </summary>
        private readonly string name;
        /// <summary>
        /// id comes from ToGuid on the constructor's integer, so each distinct integer below gives
        /// a distinct Guid.
        /// </summary>
        private readonly Guid id;
        private readonly TemplateDataTypes dataType;

        /// <summary>
        /// Year-first to the second, with a literal T between date and time and no time zone part.
        /// </summary>
        public const string DateFormat = "yyyy-MM-ddTHH:mm:ss";
        /// <summary>
        /// Fixed two decimals; for example, 12.5 formats as "12.50".
        /// </summary>
        public const string PriceFormat = "0.00";

        public TemplateDataTypes Type => dataType;

        public Guid Id => id;

        /// <summary>
        /// Always holds the name as its first entry, followed by any extra lookup strings from the
        /// params constructor.
        /// </summary>
        public List<string> LookupProperties { get; private set; }

        /// <summary>
        /// Stays null except on instances built through Formatted.
        /// </summary>
        public string Format { get; private set; }

        /// <summary>
        /// Seeds LookupProperties with the name, so the list is never empty.
        /// </summary>
        private ItemSubstring(int value, string name, TemplateDataTypes dataType)
        {
            this.name = name;
            this.id = value.ToGuid();
            this.dataType = dataType;

            LookupProperties = new List<string> { name };
        }

        /// <summary>
        /// Uses the three-argument constructor, then sets Format through the initializer, because
        /// Format has a private setter.
        /// </summary>
        private static ItemSubstring Formatted(int value, string name, TemplateDataTypes dataType, string format)
        {
            return new ItemSubstring(value, name, dataType)
            {
                Format = format
            };
        }

        /// <summary>
        /// A params array called with no extras arrives empty rather than null; the Any check still
        /// guards against an explicit null array.
        /// </summary>
        private ItemSubstring(int value, string name, TemplateDataTypes dataType, params string[] lookupProperties)
            : this(value, name, dataType)
        {
            if (lookupProperties != null && lookupProperties.Any())
            {
                LookupProperties.AddRange(lookupProperties);
            }
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// An ItemSubstring is equal to another with the same name, or to a plain string holding
        /// its name; for example, Name.Equals("Name") is true.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ItemSubstring;
            return (object)other != null ? name.Equals(other.name) : name.Equals(obj);
        }

        /// <summary>
        /// Returns the name's hash, so an instance and its name string hash alike, which matches
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        /// <summary>
        /// These four operators compare the name with a string in either order; comparing two
        /// ItemSubstring instances falls back to reference equality.
        /// </summary>
        public static bool operator ==(ItemSubstring obj1, string obj2)
        {
            return obj1.name.Equals(obj2);
        }

        public static bool operator !=(ItemSubstring obj1, string obj2)
        {
            return !obj1.name.Equals(obj2);
        }

        public static bool operator ==(string obj2, ItemSubstring obj1)
        {
            return obj1.name.Equals(obj2);
        }

        public static bool operator !=(string obj2, ItemSubstring obj1)
        {
            return !obj1.name.Equals(obj2);
        }

        /// <summary>
        /// The integers 1 to 37 are unique, so each entry gets its own Guid; a reused integer would
        /// make HasItem treat two entries as the same.
        /// </summary>
        public static readonly ItemSubstring Name = new ItemSubstring(1, "Name", TemplateDataTypes.Text);
        public static readonly ItemSubstring Description = new ItemSubstring(2, "Description", TemplateDataTypes.Text);
        public static readonly ItemSubstring SkuNumber = new ItemSubstring(3, "SkuNumber", TemplateDataTypes.Text);
        public static readonly ItemSubstring UnitCost = new ItemSubstring(4, "UnitCost", TemplateDataTypes.Integer);
        public static readonly ItemSubstring SerialNumber = new ItemSubstring(5, "SerialNumber", TemplateDataTypes.Barcode);
        /// <summary>
        /// Extra lookup strings are appended after the name, so this list is ["BarcodeNumber",
        /// "SkuBarcodeNumber"].
        /// </summary>
        public static readonly ItemSubstring BarcodeNumber = new ItemSubstring(6, "BarcodeNumber", TemplateDataTypes.Text, "SkuBarcodeNumber");
        public static readonly ItemSubstring ItemCode = new ItemSubstring(7, "ItemCode", TemplateDataTypes.Text);
        public static readonly ItemSubstring TemplateName = new ItemSubstring(8, "TemplateName", TemplateDataTypes.Text);
        public static readonly ItemSubstring CompanyPrefix = new ItemSubstring(9, "CompanyPrefix", TemplateDataTypes.Text);
        public static readonly ItemSubstring ItemReference = new ItemSubstring(10, "ItemReference", TemplateDataTypes.Text);
        public static readonly ItemSubstring CustomPrefix = new ItemSubstring(11, "CustomPrefix", TemplateDataTypes.Text);

        //Extended properties
        public static readonly ItemSubstring TagNumber = new ItemSubstring(12, "Tag Number", TemplateDataTypes.Text, "TagNumber");
        public static readonly ItemSubstring PlaceName = new ItemSubstring(13, "PlaceName", TemplateDataTypes.Text);
        public static readonly ItemSubstring AssignedPlaceName = new ItemSubstring(14, "AssignedPlaceName", TemplateDataTypes.Text);
        public static readonly ItemSubstring DepartmentName = new ItemSubstring(15, "DepartmentName", TemplateDataTypes.Text);
        /// <summary>
        /// This entry and the next store their extra lookup entries verbatim as text; this class
        /// does not evaluate them.
        /// </summary>
        public static readonly ItemSubstring PersonSurname = new ItemSubstring(16, "PersonSurname", TemplateDataTypes.Text, "(PersonName + \" \").Split(' ')[1]");
        public static readonly ItemSubstring PersonGivenName = new ItemSubstring(17, "PersonGivenName", TemplateDataTypes.Text, "(PersonName + \" \").Split(' ')[0]");
        public static readonly ItemSubstring AssetNumber = new ItemSubstring(18, "AssetNumber", TemplateDataTypes.Text);
        public static readonly ItemSubstring Quantity = new ItemSubstring(19, "Quantity", TemplateDataTypes.Number);
        public static readonly ItemSubstring ParentItemName = new ItemSubstring(20, "ParentItemName", TemplateDataTypes.Text);

        //Dashboard properties

        public static readonly ItemSubstring BrandName = new ItemSubstring(21, "BrandName", TemplateDataTypes.Text);
        public static readonly ItemSubstring CategoryName = new ItemSubstring(22, "CategoryName", TemplateDataTypes.Text);
        public static readonly ItemSubstring MerchandiseDepartmentName = new ItemSubstring(23, "MerchandiseDepartmentName", TemplateDataTypes.Text);
        public static readonly ItemSubstring ProductFamilyName = new ItemSubstring(24, "ProductFamilyName", TemplateDataTypes.Text);
        public static readonly ItemSubstring StyleName = new ItemSubstring(25, "StyleName", TemplateDataTypes.Text);
        public static readonly ItemSubstring SeasonName = new ItemSubstring(26, "SeasonName", TemplateDataTypes.Text);
        public static readonly ItemSubstring PrimarySupplierName = new ItemSubstring(27, "PrimarySupplierName", TemplateDataTypes.Text);
        public static readonly ItemSubstring SizeName = new ItemSubstring(28, "SizeName", TemplateDataTypes.Text);
        public static readonly ItemSubstring ColourName = new ItemSubstring(29, "ColourName", TemplateDataTypes.Text);
        public static readonly ItemSubstring Gender = new ItemSubstring(30, "Gender", TemplateDataTypes.Text);
        public static readonly ItemSubstring LifecycleState = new ItemSubstring(31, "LifecycleState", TemplateDataTypes.Text);

        //Pricing properties
        public static readonly ItemSubstring RetailPrice = ItemSubstring.Formatted(32, "RetailPrice", TemplateDataTypes.Integer, ItemSubstring.PriceFormat);
        /// <summary>
        /// Formatted entries use the Integer type with PriceFormat for prices, and the Date type
        /// with DateFormat for dates.
        /// </summary>
        public static readonly ItemSubstring SalePrice = ItemSubstring.Formatted(33, "SalePrice", TemplateDataTypes.Integer, ItemSubstring.PriceFormat);
        public static readonly ItemSubstring MemberPrice = ItemSubstring.Formatted(34, "MemberPrice", TemplateDataTypes.Integer, ItemSubstring.PriceFormat);
        public static readonly ItemSubstring PriceEffectiveFrom = ItemSubstring.Formatted(35, "PriceEffectiveFrom", TemplateDataTypes.Date, ItemSubstring.DateFormat);

        //Item properties
        public static readonly ItemSubstring FirstReceivedAt = ItemSubstring.Formatted(36, "FirstReceivedAt", TemplateDataTypes.Date, ItemSubstring.DateFormat);
        /// <summary>
        /// The last entry uses integer 37, so a new entry needs an integer not already used above.
        /// </summary>
        public static readonly ItemSubstring LastSoldAt = ItemSubstring.Formatted(37, "LastSoldAt", TemplateDataTypes.Date, ItemSubstring.DateFormat);
    }

    /// <summary>
    /// Turns a non-negative int into a Guid whose trailing hex digits are the int's decimal digits.
    /// </summary>
    public static class GuidExtensions
    {
        /// <summary>
        /// It keeps the zero Guid's text and overwrites its tail with the number, so 12 gives
        /// 00000000-0000-0000-0000-000000000012.
        /// </summary>
        public static Guid ToGuid(this int number)
        {
            var zeroString = Guid.Empty.ToString();
            var conString = number.ToString();

            // The zero Guid text has 36 characters; for "12" this keeps the first 34 and then
            // appends the two digits.
            zeroString = zeroString.Substring(0, (zeroString.Length - conString.Length));

            zeroString += conString;

            return Guid.Parse(zeroString);
        }
    }

    public static class ItemSubstringExtensions
    {

        /// <summary>
        /// Matching is by Id, not by name.
        /// </summary>
        public static bool HasItem(this IEnumerable<ItemSubstring> list, ItemSubstring itemSubstring)
        {
            return list.Any(item => item.Id == itemSubstring.Id);
        }
    }
}
