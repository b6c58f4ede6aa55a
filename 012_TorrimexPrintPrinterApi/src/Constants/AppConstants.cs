/*
 * Holds fixed strings used as substring, property and search field names, grouped by area. Because
 * they are const, their values are compiled into every assembly that uses them, so changing a
 * value means rebuilding those assemblies too.
 */
namespace Torrimex.Print.PrinterApi.Constants
{
    public static class AppConstants
    {
        public const string ItemExtendedPropertyPrefix = "ItemExtProp";
    }

    /// <summary>
    /// TemplateServiceBase compares sanitised template substring names with InternalJobName to mark
    /// that substring as internal and to remove it before lists are combined.
    /// </summary>
    public static class InternalSubstringProperties
    {
        public const string InternalJobName = "InternalJobName";
    }

    /// <summary>
    /// Item field names are written without spaces; the Name value equals
    /// ItemSearchProperties.Name, so both resolve to the same string.
    /// </summary>
    public static class ItemSubstringProperties
    {
        public const string Name = "Name";
        public const string Description = "Description";
        public const string SkuNumber = "SkuNumber";
        public const string UnitCost = "UnitCost";
        public const string SerialNumber = "SerialNumber";
        public const string BarcodeNumber = "BarcodeNumber";
        public const string ItemCode = "ItemCode";
        public const string TemplateName = "TemplateName";
        public const string CompanyPrefix = "CompanyPrefix";
        public const string ItemReference = "ItemReference";
        public const string CustomPrefix = "CustomPrefix";
        public const string BrandName = "BrandName";
        public const string CategoryName = "CategoryName";
        public const string MerchandiseDepartmentName = "MerchandiseDepartmentName";
        public const string ProductFamilyName = "ProductFamilyName";
        public const string StyleName = "StyleName";
        public const string SeasonName = "SeasonName";
        public const string PrimarySupplierName = "PrimarySupplierName";
        public const string SizeName = "SizeName";
        public const string ColourName = "ColourName";
        public const string Gender = "Gender";
        public const string LifecycleState = "LifecycleState";
        public const string RetailPrice = "RetailPrice";
        public const string SalePrice = "SalePrice";
        public const string MemberPrice = "MemberPrice";
        public const string PriceEffectiveFrom = "PriceEffectiveFrom";
        public const string FirstReceivedAt = "FirstReceivedAt";
        public const string LastSoldAt = "LastSoldAt";
        public const string PlaceName = "PlaceName";
        public const string AssignedPlaceName = "AssignedPlaceName";
        public const string DepartmentName = "DepartmentName";
        public const string PersonSurname = "PersonSurname";
        public const string PersonGivenName = "PersonGivenName";
        public const string AssetNumber = "AssetNumber";
        public const string Quantity = "Quantity";
        public const string ParentItemName = "ParentItemName";
    }

    /// <summary>
    /// TagNumberName and TagNumberSubstringName differ only by a space, so they are two distinct
    /// strings for the tag number, one spaced and one not.
    /// </summary>
    public static class CoreSubstringProperties
    {
        public const string TagCount = "Tag Count";
        public const string TagNumberName = "Tag Number";
        public const string TagNumberSubstringName = "TagNumber";
    }

    /// <summary>
    /// Unlike the item names, these order names contain spaces, so an exact comparison never
    /// matches them against the unspaced item names.
    /// </summary>
    public static class OrderSubstringProperties
    {
        public const string OrderNumber = "Order Number";
        public const string ToPlace = "To Place";
        public const string FromPlace = "From Place";
        public const string DeliverTo = "Deliver To";
        public const string Channel = "Channel";
        public const string ExpectedArrivalDate = "Expected Arrival Date";
        public const string DateOrdered = "Date Ordered";
        public const string DispatchedOn = "Dispatched On";
        public const string ReceivedOn = "Received On";
        public const string UnitPriceSnapshot = "Unit Price Snapshot";
        public const string UnitCostSnapshot = "Unit Cost Snapshot";
        public const string LineDiscount = "Line Discount";
    }

    /// <summary>
    /// Most search labels are spaced words and differ from the item names (Asset Number against
    /// AssetNumber, Department against DepartmentName). SkuNumber and SkuId are unspaced, SkuNumber
    /// equals ItemSubstringProperties.SkuNumber, and TagNumber equals
    /// CoreSubstringProperties.TagNumberName.
    /// </summary>
    public static class ItemSearchProperties
    {
        public const string Name = "Name";
        public const string TagNumber = "Tag Number";
        public const string Person = "Person";
        public const string Place = "Place";
        public const string SkuName = "Sku Name";
        public const string AssetNumber = "Asset Number";
        public const string DepartmentName = "Department";
        public const string ParentItemName = "Parent Name";
        public const string SkuBarcodeNumber = "Sku Barcode";
        public const string SkuNumber = "SkuNumber";
        public const string SkuId = "SkuId";
        public const string State = "State";
    }
}
