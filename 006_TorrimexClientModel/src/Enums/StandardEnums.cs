/*
 * Holds a closed set of permission module values and, for each import kind, the column keys of an
 * import file. For most kinds, two static lookups take the same key: GetDtoPropertyName returns
 * the name of the DTO property the column fills, and ConvertValueToPropertyType turns the column's
 * raw text into that property's type. Keys match exactly and case-sensitively. A key a class does
 * not list gives the empty string from GetDtoPropertyName and null from
 * ConvertValueToPropertyType, except in the SKU class, whose converter throws. No mutable state is
 * shared: everything here is const strings, static methods and the static module instances.
 */
using System;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Enums
{
    #region GENERIC 

    /// <summary>
    /// Type-safe enumeration. The constructor is private, so the static readonly fields below are
    /// the only instances code outside this class can reach. That is why two references to the same
    /// module compare equal with == even though Equals is not overridden.
    /// </summary>
    public sealed class PermissionModule
    {
        /// <summary>
        /// Text returned by ToString. Each instance's name equals its field name, e.g.
        /// PermissionModule.CycleCount gives "CycleCount".
        /// </summary>
        private readonly string name;
        /// <summary>
        /// Numeric code given at construction. The codes run from 1 to 35 in declaration order,
        /// with no gaps and no repeats.
        /// </summary>
        private readonly int value;
        private PermissionModule(int value, string name)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Returns the stored name instead of the type name, so concatenating or formatting a
        /// module yields text such as "Item".
        /// </summary>
        public override string ToString()
        {
            return name;
        }
        
        /// <summary>
        /// Static fields are initialised in textual order on first use of the class. A new module
        /// needs the next unused code (36) and its own name, because nothing here checks that codes
        /// or names are unique.
        /// </summary>
        public static readonly PermissionModule Item = new PermissionModule(1, "Item");
        public static readonly PermissionModule Place = new PermissionModule(2, "Place");
        public static readonly PermissionModule Collection = new PermissionModule(3, "Collection");
        public static readonly PermissionModule Person = new PermissionModule(4, "Person");
        public static readonly PermissionModule Template = new PermissionModule(5, "Template");
        public static readonly PermissionModule Sku = new PermissionModule(6, "Sku");
        public static readonly PermissionModule SkuGroup = new PermissionModule(7, "SkuGroup");
        public static readonly PermissionModule ExtendedProperty = new PermissionModule(8, "ExtendedProperty");
        public static readonly PermissionModule User = new PermissionModule(9, "User");
        public static readonly PermissionModule Organisation = new PermissionModule(10, "Organisation");
        public static readonly PermissionModule Tag = new PermissionModule(11, "Tag");
        public static readonly PermissionModule Role = new PermissionModule(12, "Role");
        public static readonly PermissionModule Inventory = new PermissionModule(13, "Inventory");
        public static readonly PermissionModule Reason = new PermissionModule(14, "Reason");
        public static readonly PermissionModule CycleCount = new PermissionModule(15, "CycleCount");
        public static readonly PermissionModule UserProfile = new PermissionModule(16, "UserProfile");
        public static readonly PermissionModule Order = new PermissionModule(17, "Order");
        public static readonly PermissionModule Agent = new PermissionModule(18, "Agent");
        public static readonly PermissionModule Portal = new PermissionModule(19, "Portal");
        public static readonly PermissionModule FileImport = new PermissionModule(20, "FileImport");
        public static readonly PermissionModule ReportPreference = new PermissionModule(21, "ReportPreference");
        public static readonly PermissionModule NotificationGroup = new PermissionModule(22, "NotificationGroup");
        public static readonly PermissionModule ReportJob = new PermissionModule(23, "ReportJob");
        public static readonly PermissionModule FileImportTemplate = new PermissionModule(24, "FileImportTemplate");
        public static readonly PermissionModule Task = new PermissionModule(25, "Task");
        public static readonly PermissionModule Alert = new PermissionModule(26, "Alert");
        public static readonly PermissionModule PrintTemplate = new PermissionModule(27, "PrintTemplate");
        public static readonly PermissionModule Administration = new PermissionModule(28, "Administration");
        public static readonly PermissionModule Departments = new PermissionModule(29, "Departments");
        public static readonly PermissionModule EventSchedules = new PermissionModule(30, "EventSchedules");
        public static readonly PermissionModule Customers = new PermissionModule(31, "Customers");
        public static readonly PermissionModule ServiceMaster = new PermissionModule(32, "ServiceMaster");
        public static readonly PermissionModule ServiceRecord = new PermissionModule(33, "ServiceRecord");
        public static readonly PermissionModule LabelTemplate = new PermissionModule(34, "LabelTemplate");
        public static readonly PermissionModule ReferenceData = new PermissionModule(35, "ReferenceData");
    }

    #endregion GENERIC

    #region FILE IMPORT PROPERTIES

    /// <summary>
    /// Holds the key shared by the import classes that derive from it. Being const, it is reached
    /// unqualified as Template inside their switch statements, and most derived classes map it,
    /// each to its own DTO property.
    /// </summary>
    public abstract class FileImportPropertyBase
    {
        /// <summary>
        /// Mapped per import kind: to "TemplateName" for SKU, person, collection and place rows, to
        /// "SkuName" for item rows, and not at all for reason rows, where it falls through to empty
        /// string and null.
        /// </summary>
        public const string Template = "Template";
    }

    /// <summary>
    /// Column keys for SKU imports. Every top-level key has an "InnerSku."-prefixed twin except
    /// UnitCost, which has none, so an inner unit cost column matches no key.
    /// </summary>
    public sealed class SkuFileImportProperty : FileImportPropertyBase
    {
        /// <summary>
        /// Top-level keys. Most map to a DTO property of the same name; GetDtoPropertyName renames
        /// only EncodingType, SkuLevelCost and the inherited Template.
        /// </summary>
        public const string Name                    = "Name";
        public const string Description             = "Description";
        public const string SkuNumber               = "SkuNumber";
        public const string BarcodeNumber           = "BarcodeNumber";
        public const string ExternalRef             = "ExternalRef";
        public const string CompanyPrefix           = "CompanyPrefix";
        public const string ItemReference           = "ItemReference";
        public const string Indicator               = "Indicator";
        public const string CustomPrefix            = "CustomPrefix";
        public const string SkuType                 = "SkuType";
        public const string EncodingType            = "EncodingType";
        public const string InnerQuantity           = "InnerQuantity";
        public const string LowerBound              = "LowerBound";
        public const string UpperBound              = "UpperBound";
        public const string ItemCode                = "ItemCode";
        public const string UnitCost                = "UnitCost";
        public const string SkuLevelCost            = "SkuLevelCost";
        public const string AutoCreate              = "AutoCreate";

        /// <summary>
        /// The prefix and dot are part of the key string itself. Matching is exact and
        /// case-sensitive, so "InnerSku.Name" matches while "innersku.name" or "InnerSku. Name"
        /// match nothing.
        /// </summary>
        public const string InnerTemplate           = "InnerSku.Template";
        public const string InnerName               = "InnerSku.Name";
        public const string InnerDescription        = "InnerSku.Description";
        public const string InnerSkuNumber          = "InnerSku.SkuNumber";
        public const string InnerBarcodeNumber      = "InnerSku.BarcodeNumber";
        public const string InnerExternalRef        = "InnerSku.ExternalRef";
        public const string InnerCompanyPrefix      = "InnerSku.CompanyPrefix";
        public const string InnerItemReference      = "InnerSku.ItemReference";
        public const string InnerIndicator          = "InnerSku.Indicator";
        public const string InnerCustomPrefix       = "InnerSku.CustomPrefix";
        public const string InnerSkuType            = "InnerSku.SkuType";
        public const string InnerEncodingType       = "InnerSku.EncodingType";
        public const string InnerInnerQuantity      = "InnerSku.InnerQuantity";
        public const string InnerLowerBound         = "InnerSku.LowerBound";
        public const string InnerUpperBound         = "InnerSku.UpperBound";
        public const string InnerItemCode           = "InnerSku.ItemCode";
        public const string InnerSkuLevelCost       = "InnerSku.SkuLevelCost";
        public const string InnerAutoCreate         = "InnerSku.AutoCreate";


        /// <summary>
        /// Maps a column key to the DTO property it fills. Most keys map to themselves. Three are
        /// renamed, plus their InnerSku twins: EncodingType becomes "SkuEncodingType", SkuLevelCost
        /// becomes "IsSkuLevelCost" and Template becomes "TemplateName". Any key not listed,
        /// including null, matches no case and yields the empty string.
        /// </summary>
        public static string GetDtoPropertyName(string propName)
        {
            // Empty string, not null, marks an unmatched key, so a check for null alone will not
            // detect one.
            var returnProp = string.Empty;
            switch (propName)
            {
                case Name:              returnProp = Name; break;
                case Description:       returnProp = Description; break;
                case SkuNumber:         returnProp = SkuNumber; break;
                case BarcodeNumber:     returnProp = BarcodeNumber; break;
                case ExternalRef:       returnProp = ExternalRef; break;
                case CompanyPrefix:     returnProp = CompanyPrefix; break;
                case ItemReference:     returnProp = ItemReference; break;
                case Indicator:         returnProp = Indicator; break;
                case CustomPrefix:      returnProp = CustomPrefix; break;
                case SkuType:           returnProp = SkuType; break;
                // The column is EncodingType but the DTO property carries the Sku prefix.
                case EncodingType:      returnProp = "SkuEncodingType"; break;
                case InnerQuantity:     returnProp = InnerQuantity; break;
                case LowerBound:        returnProp = LowerBound; break;
                case UpperBound:        returnProp = UpperBound; break;
                case ItemCode:          returnProp = ItemCode; break;
                case UnitCost:          returnProp = UnitCost; break;
                // The flag column maps to a property with an Is prefix, e.g. "SkuLevelCost" gives
                // "IsSkuLevelCost".
                case SkuLevelCost:      returnProp = "IsSkuLevelCost"; break;
                case AutoCreate:        returnProp = AutoCreate; break;
                case Template:          returnProp = "TemplateName"; break;
                case InnerName:         returnProp = InnerName; break;
                case InnerDescription:  returnProp = InnerDescription; break;
                case InnerSkuNumber:    returnProp = InnerSkuNumber; break;
                case InnerBarcodeNumber:returnProp = InnerBarcodeNumber; break;
                case InnerExternalRef:  returnProp = InnerExternalRef; break;
                case InnerCompanyPrefix:returnProp = InnerCompanyPrefix; break;
                case InnerItemReference:returnProp = InnerItemReference; break;
                case InnerIndicator:    returnProp = InnerIndicator; break;
                case InnerCustomPrefix: returnProp = InnerCustomPrefix; break;
                case InnerSkuType:      returnProp = InnerSkuType; break;
                // Inner renames keep the "InnerSku." prefix and rename only the part after the
                // dot, matching the top-level renames.
                case InnerEncodingType: returnProp = "InnerSku.SkuEncodingType"; break;
                case InnerInnerQuantity:returnProp = InnerInnerQuantity; break;
                case InnerLowerBound:   returnProp = InnerLowerBound; break;
                case InnerUpperBound:   returnProp = InnerUpperBound; break;
                case InnerItemCode:     returnProp = InnerItemCode; break;
                case InnerSkuLevelCost: returnProp = "InnerSku.IsSkuLevelCost"; break;
                case InnerAutoCreate:   returnProp = InnerAutoCreate; break;
                case InnerTemplate:     returnProp = "InnerSku.TemplateName"; break;
            }
            return returnProp;
        }

        /// <summary>
        /// Turns a column's raw text into the type of the property for the same key. Text keys pass
        /// through unchanged, SkuType and EncodingType parse to enums, the quantities go to int,
        /// the bounds and UnitCost go to decimal, and the flags go to bool. Every key this class
        /// defines has a case here. Any other key, including null, throws NotImplementedException
        /// instead of returning null as the other import classes do.
        /// </summary>
        public static object ConvertValueToPropertyType(string propName, string propValue)
        {
            // Stays null when an enum parse fails, so a bad SkuType or EncodingType value yields
            // null rather than an exception.
            object obj = null;
            switch (propName)
            {
                case Name:
                case Description:
                case ExternalRef:
                case SkuNumber:
                case Indicator:
                case BarcodeNumber:
                case CompanyPrefix:
                case ItemReference:
                case InnerName:
                case CustomPrefix:
                case ItemCode:
                case Template:
                case InnerDescription:
                case InnerExternalRef:
                case InnerSkuNumber:
                case InnerIndicator:
                case InnerBarcodeNumber:
                case InnerCompanyPrefix:
                case InnerItemReference:
                case InnerCustomPrefix:
                case InnerItemCode:
                case InnerTemplate:
                    obj = propValue;
                    break;
                case SkuType:
                case InnerSkuType:
                    // Enums.SkuType names the enum type in this namespace, while the bare name
                    // SkuType used in this class's expressions means the string constant.
                    Enums.SkuType parsedSkuType;
                    // Enum.TryParse matches member names case-sensitively and also accepts numeric
                    // strings. If it returns false, obj is left null.
                    if (Enum.TryParse(propValue, out parsedSkuType))
                        obj = parsedSkuType;
                    break;
                case EncodingType:
                case InnerEncodingType:
                    SkuEncodingType parsedEncoding;
                    if (Enum.TryParse(propValue, out parsedEncoding))
                        obj = parsedEncoding;
                    break;
                case InnerQuantity:
                case InnerInnerQuantity:
                    // Unlike the enum cases, the stored value is whatever ParserExtensions.ToInt
                    // returns, so that library's handling of empty or malformed text applies here
                    // and in the two cases below.
                    obj = ParserExtensions.ToInt(propValue);
                    break;
                case UnitCost:
                case LowerBound:
                case UpperBound:
                case InnerLowerBound:
                case InnerUpperBound:
                    // All five become decimal; only the bounds have InnerSku forms.
                    obj = ParserExtensions.ToDecimal(propValue);
                    break;
                case SkuLevelCost:
                case InnerSkuLevelCost:
                case AutoCreate:
                case InnerAutoCreate:
                    // Both the cost-level flag and the auto-create flag, at top level and inner,
                    // are converted with ParserExtensions.ToBool.
                    obj = ParserExtensions.ToBool(propValue);
                    break;
                default:
                    // Reached by any key outside the cases above, including null. The message
                    // carries the key so the unhandled column can be identified.
                    throw new NotImplementedException("SkuFileImportProperty.ConvertValueToPropertyType - property not tested: " + propName);
            }
            return obj;
        }
    }

    /// <summary>
    /// Column keys and conversions for item imports. The Person, Place and Template columns carry
    /// names that map to PersonName, PlaceName and SkuName, so an item's template column fills its
    /// SKU name.
    /// </summary>
    public sealed class ItemFileImportProperty : FileImportPropertyBase
    {
        public const string Name                = "Name";
        public const string Description         = "Description";
        public const string TagType             = "TagType";
        public const string TagNumber           = "TagNumber";
        public const string Person              = "Person";
        public const string Place               = "Place";
        public const string Multiplier          = "Multiplier";
        public const string Quantity            = "Quantity";
        public const string AssetNumber         = "AssetNumber";
        public const string UnitCost            = "UnitCost";

        /// <summary>
        /// Same contract as the SKU version: an exact key goes in, a DTO property name comes out,
        /// and any other key gives the empty string. For example, "Place" gives "PlaceName" and
        /// "Quantity" gives "Quantity".
        /// </summary>
        public static string GetDtoPropertyName(string propName)
        {
            var returnProp = string.Empty;
            switch (propName)
            {
                case Name:          returnProp = Name; break;
                case Description:   returnProp = Description; break;
                case TagType:       returnProp = TagType; break;
                case TagNumber:     returnProp = TagNumber; break;
                case Person:        returnProp = "PersonName"; break;
                case Place:         returnProp = "PlaceName"; break;
                case Template:      returnProp = "SkuName"; break;
                case Multiplier:    returnProp = Multiplier; break;
                case Quantity:      returnProp = Quantity; break;
                case AssetNumber:   returnProp = AssetNumber; break;
                case UnitCost:      returnProp = UnitCost; break;
            }
            return returnProp;
        }

        /// <summary>
        /// Text columns pass through and TagType parses to the enum. Multiplier, Quantity and
        /// UnitCost become decimal, with null or empty text giving 0. A key not listed returns null
        /// instead of throwing.
        /// </summary>
        public static object ConvertValueToPropertyType(string propName, string propValue)
        {
            object obj = null;
            switch (propName)
            {
                case Name: obj = propValue; break;
                case Description: obj = propValue; break;
                case TagType:
                    // In this declaration TagType is the enum type, and Enum.TryParse infers its
                    // generic argument from it.
                    TagType tagType;
                    if (Enum.TryParse(propValue, out tagType))
                    {
                        obj = tagType;
                    }
                    break;
                case TagNumber: obj = propValue; break;
                case Person: obj = propValue; break;
                case Place: obj = propValue; break;
                case Template: obj = propValue; break;
                case Multiplier:
                    // Convert.ToDecimal parses with the current culture, so "1,5" reads
                    // differently by locale. Text it rejects, or that overflows decimal, is caught
                    // and leaves obj null, which differs from the 0 given for empty text: "" gives
                    // 0, while "abc" gives null.
                    try
                    {
                        obj = !string.IsNullOrEmpty(propValue) ? Convert.ToDecimal(propValue) : decimal.Zero;
                    }
                    catch(Exception)  {}
                    break;
                case Quantity:
                    try
                    {
                        // Same empty-gives-zero and failure-gives-null handling as Multiplier.
                        obj = !string.IsNullOrEmpty(propValue) ? Convert.ToDecimal(propValue) : decimal.Zero;
                    }
                    catch (Exception) { }
                    break;
                case AssetNumber: obj = propValue; break;
                case UnitCost:
                    try
                    {
                        // Same handling again; the three decimal columns behave identically.
                        obj = !string.IsNullOrEmpty(propValue) ? Convert.ToDecimal(propValue) : decimal.Zero;
                    }
                    catch (Exception) { }
                    break;
            }
            // Null comes back both for unknown keys and for failed parses, so null alone does not
            // show which of the two happened.
            return obj;
        }
    }

    /// <summary>
    /// Does not derive from FileImportPropertyBase, so it has no Template constant; its converter
    /// matches "Template" as a literal instead.
    /// </summary>
    public sealed class ItemMovementFileImportProperty
    {
        public const string Item            = "Item";
        public const string ReferenceId     = "ReferenceId";
        public const string MovedOn         = "MovedOn";
        public const string TagId           = "TagId";
        public const string ReasonId        = "ReasonId";
        public const string NewPlaceName    = "NewPlaceName";
        public const string Comments        = "Comments";

        /// <summary>
        /// Identity mapping for the seven movement keys only. The item-style literal keys accepted
        /// by the converter are not mapped here and give the empty string.
        /// </summary>
        public static string GetDtoPropertyName(string propName)
        {
            var returnProp = string.Empty;
            switch (propName)
            {
                case ReferenceId:       returnProp = ReferenceId; break;
                case MovedOn:           returnProp = MovedOn; break;
                case TagId:             returnProp = TagId; break;
                case Item:              returnProp = Item; break;
                case ReasonId:          returnProp = ReasonId; break;
                case NewPlaceName:      returnProp = NewPlaceName; break;
                case Comments:          returnProp = Comments; break;
            }
            return returnProp;
        }

        /// <summary>
        /// The switch matches this class's own constants, with MovedOn parsed as a date, and also
        /// keeps the item-style literal keys. Unknown keys return null.
        /// </summary>
        public static object ConvertValueToPropertyType(string propName, string propValue)
        {
            object obj = null;
            switch (propName)
            {
                case Item:
                case ReferenceId:
                case TagId:
                case ReasonId:
                case NewPlaceName:
                case Comments:
                    obj = propValue;
                    break;
                // Null or empty text leaves obj null rather than a default date.
                // Convert.ToDateTime parses with the current culture, so a day-first string may
                // fail or be read differently under a month-first culture. Any parse exception is
                // caught, also leaving null.
                case MovedOn:
                    try
                    {
                        if (!string.IsNullOrEmpty(propValue))
                            obj = Convert.ToDateTime(propValue);
                    }
                    catch (Exception) { }
                    break;
                // These literal cases repeat ItemFileImportProperty's keys and conversions,
                // including the decimal handling. They use string literals because this class
                // defines no constants with these names.
                case "Name": obj = propValue; break;
                case "Description": obj = propValue; break;
                case "TagType":
                    TagType tagType;
                    if (Enum.TryParse(propValue, out tagType))
                    {
                        obj = tagType;
                    }
                    break;
                case "TagNumber": obj = propValue; break;
                case "Person": obj = propValue; break;
                case "Place": obj = propValue; break;
                case "Template": obj = propValue; break;
                case "Multiplier":
                    try
                    {
                        obj = !string.IsNullOrEmpty(propValue) ? Convert.ToDecimal(propValue) : decimal.Zero;
                    }
                    catch (Exception) { }
                    break;
                case "Quantity":
                    try
                    {
                        obj = !string.IsNullOrEmpty(propValue) ? Convert.ToDecimal(propValue) : decimal.Zero;
                    }
                    catch (Exception) { }
                    break;
                case "AssetNumber": obj = propValue; break;
                case "UnitCost":
                    try
                    {
                        obj = !string.IsNullOrEmpty(propValue) ? Convert.ToDecimal(propValue) : decimal.Zero;
                    }
                    catch (Exception) { }
                    break;
            }
            return obj;
        }
    }

    /// <summary>
    /// Key constants only. Unlike most import classes it has no mapping or conversion methods, and
    /// it does not derive from FileImportPropertyBase.
    /// </summary>
    public sealed class OrderFileImportProperty
    {
        public const string OrderNumber     = "OrderNumber";
        public const string ExternalRef     = "ExternalRef";
        public const string OrderType       = "OrderType";
        public const string FromPlace       = "FromPlace";
        public const string ToPlace         = "ToPlace";
        public const string DeliverTo       = "DeliverTo";
        public const string Comments        = "Comments";
        public const string SkuNumber       = "SkuNumber";
        public const string Sku             = "Sku";
        public const string Item            = "Item";
        public const string OrderQty        = "OrderQty";
        public const string PickSequence    = "PickSequence";
        public const string PackSequence    = "PackSequence";
    }
    /// <summary>
    /// Person imports. The key Name is defined, but neither method lists it, so "Name" maps to the
    /// empty string and converts to null.
    /// </summary>
    public sealed class PersonFileImportProperty : FileImportPropertyBase
    {
        public const string Name            = "Name";
        public const string GivenName       = "GivenName";
        public const string Surname         = "Surname";
        public const string Email           = "Email";
        public const string TagType         = "TagType";
        public const string TagNumber       = "TagNumber";
        public const string Place           = "Place";

        /// <summary>
        /// Template and Place are renamed to "TemplateName" and "PlaceName"; the other listed keys
        /// map to themselves.
        /// </summary>
        public static string GetDtoPropertyName(string propName)
        {
            var returnProp = string.Empty;
            switch (propName)
            {
                case GivenName:     returnProp = GivenName; break;
                case Surname:       returnProp = Surname; break;
                case TagType:       returnProp = TagType; break;
                case TagNumber:     returnProp = TagNumber; break;
                case Template:      returnProp = "TemplateName"; break;
                case Place:         returnProp = "PlaceName"; break;
                case Email:         returnProp = Email; break;
            }
            return returnProp;
        }

        /// <summary>
        /// Every accepted key passes through as text except TagType, which parses to the enum and
        /// stays null on failure.
        /// </summary>
        public static object ConvertValueToPropertyType(string propName, string propValue)
        {
            object obj = null;
            switch (propName)
            {
                case GivenName: obj = propValue; break;
                case Surname: obj = propValue; break;
                case TagType:
                    TagType tagType;
                    if (Enum.TryParse(propValue, out tagType))
                    {
                        obj = tagType;
                    }
                    break;
                case TagNumber: obj = propValue; break;
                case Template: obj = propValue; break;
                case Place: obj = propValue; break;
                case Email: obj = propValue; break;
            }
            return obj;
        }
    }

    /// <summary>
    /// Smallest import set: Name, Description and the inherited Template, which maps to
    /// "TemplateName"; every value stays text.
    /// </summary>
    public sealed class CollectionFileImportProperty : FileImportPropertyBase
    {
        public const string Name        = "Name";
        public const string Description = "Description";

        public static string GetDtoPropertyName(string propName)
        {
            var returnProp = string.Empty;
            switch (propName)
            {
                case Name:          returnProp = Name; break;
                case Description:   returnProp = Description; break;
                case Template:      returnProp = "TemplateName"; break;
            }
            return returnProp;
        }

        public static object ConvertValueToPropertyType(string propName, string propValue)
        {
            object obj = null;
            switch (propName)
            {
                case Name: obj = propValue; break;
                case Description: obj = propValue; break;
                case Template: obj = propValue; break;
            }
            return obj;
        }
    }


    /// <summary>
    /// ParentPlace and CurrentItemCount are defined as keys but have no case in either method, so
    /// they map to the empty string and convert to null.
    /// </summary>
    public sealed class PlaceFileImportProperty : FileImportPropertyBase
    {
        public const string Name                = "Name";
        public const string Description         = "Description";
        public const string PlaceCode           = "PlaceCode";
        public const string ExternalRef         = "ExternalRef";
        public const string TagType             = "TagType";
        public const string TagNumber           = "TagNumber";
        public const string ParentPlace         = "ParentPlace";
        public const string Priority            = "Priority";
        public const string ZoneColour          = "ZoneColour";
        public const string Gln                 = "Gln";
        public const string CurrentItemCount    = "CurrentItemCount";

        public static string GetDtoPropertyName(string propName)
        {
            var returnProp = string.Empty;
            switch (propName)
            {
                case Name:              returnProp = Name; break;
                case Description:       returnProp = Description; break;
                case TagType:           returnProp = TagType; break;
                case TagNumber:         returnProp = TagNumber; break;
                case Template:          returnProp = "TemplateName"; break;
                case Priority:          returnProp = Priority; break;
                case ZoneColour:        returnProp = ZoneColour; break;
                case Gln:               returnProp = Gln; break;
                case PlaceCode:         returnProp = PlaceCode; break;
                case ExternalRef:       returnProp = ExternalRef; break;

            }
            return returnProp;
        }

        public static object ConvertValueToPropertyType(string propName, string propValue)
        {
            object obj = null;
            switch (propName)
            {
                case Name: obj = propValue; break;
                case Description: obj = propValue; break;
                case TagType:
                    TagType tagType;
                    if (Enum.TryParse(propValue, out tagType))
                    {
                        obj = tagType;
                    }
                    break;
                case TagNumber: obj = propValue; break;
                case Template: obj = propValue; break;
                // Priority is the one Int32 column among these classes. Empty text gives 0. Text
                // that Convert.ToInt32 rejects, such as "1.5" or a value outside the int range, is
                // caught and leaves null.
                case Priority:
                    try
                    {
                        obj = !string.IsNullOrEmpty(propValue) ? Convert.ToInt32(propValue) : 0;
                    }
                    catch (Exception) { }
                    break;
                case ZoneColour: obj = propValue; break;
                case Gln: obj = propValue; break;
                case PlaceCode: obj = propValue; break;
                case ExternalRef: obj = propValue; break;
            }
            return obj;
        }
    }

    /// <summary>
    /// Two text keys, each mapped to itself and passed through unchanged. The inherited Template
    /// key has no case here, so it maps to the empty string and converts to null.
    /// </summary>
    public sealed class ReasonFileImportProperty : FileImportPropertyBase
    {
        public const string ReasonCode = "ReasonCode";
        public const string Description = "Description";

        public static string GetDtoPropertyName(string propName)
        {
            var returnProp = string.Empty;
            switch (propName)
            {
                case ReasonCode:    returnProp = ReasonCode; break;
                case Description:   returnProp = Description; break;
            }
            return returnProp;
        }

        public static object ConvertValueToPropertyType(string propName, string propValue)
        {
            object obj = null;
            switch (propName)
            {
                case ReasonCode: obj = propValue; break;
                case Description: obj = propValue; break;
            }
            return obj;
        }
    }

    /// <summary>
    /// Key constants only: no mapping or conversion methods and no FileImportPropertyBase base.
    /// </summary>
    public sealed class ServiceRecordFileImportProperty
    {
        public const string ServiceNumber           = "ServiceNumber";
        public const string Notes                   = "Notes";
        public const string AdjustedQty             = "AdjustedQty";
        public const string ManualQty               = "ManualQty";
        public const string CompletedOn             = "CompletedOn";
        public const string MoveItemsOnComplete     = "MoveItemsOnComplete";
        public const string Attribute1              = "Attribute1";
        public const string Attribute2              = "Attribute2";
        public const string Attribute3              = "Attribute3";
        public const string ServiceMaster           = "ServiceMaster";
        public const string ServiceMasterId         = "ServiceMasterId";
        public const string ServiceCode             = "ServiceCode";
        public const string FromPlace               = "FromPlace";
        public const string ToPlace                 = "ToPlace";
        public const string Reason                  = "Reason";
        public const string ReasonCode              = "ReasonCode";
        /// <summary>
        /// The constant is named ReasonDescription but its value is the plain "Description", the
        /// same text as the Description keys in the other classes.
        /// </summary>
        public const string ReasonDescription       = "Description";
    }


    #endregion FILE IMPORT PROPERTIES
}
