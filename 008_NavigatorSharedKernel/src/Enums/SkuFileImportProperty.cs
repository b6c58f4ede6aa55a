/*
 * Names the columns of a SKU import in four blocks: base SKU fields, the same fields for an inner
 * SKU, merchandise attributes, and inner merchandise attributes. Each inner constant's value is
 * its outer counterpart's value with an "InnerSku." prefix. IsSkuLevel stands on its own.
 */
namespace Navigator.SharedKernel.Enums
{
    public sealed class SkuFileImportProperty : FileImportPropertyBase
    {
        public const string Name = "Name";
        public const string Description = "Description";
        public const string SkuNumber = "SkuNumber";
        public const string BarcodeNumber = "BarcodeNumber";
        public const string ExternalRef = "ExternalRef";
        public const string Indicator = "Indicator";
        public const string CompanyPrefix = "CompanyPrefix";
        public const string ItemReference = "ItemReference";
        public const string CustomPrefix = "CustomPrefix";
        public const string SkuType = "SkuType";
        public const string EncodingType = "EncodingType";
        public const string InnerQuantity = "InnerQuantity";
        public const string LowerBound = "LowerBound";
        public const string UpperBound = "UpperBound";
        public const string ItemCode = "ItemCode";
        public const string UnitCost = "UnitCost";
        public const string SkuLevelCost = "SkuLevelCost";
        public const string AutoCreate = "AutoCreate";
        public const string AdditionalBarcode = "AdditionalBarcode";

        /// <summary>
        /// The inner block starts with Template, which the outer block leaves out because it
        /// inherits Template. It then mirrors each outer constant from Name to AdditionalBarcode in
        /// the same order. For example, UnitCost is "UnitCost" and InnerUnitCost is
        /// "InnerSku.UnitCost".
        /// </summary>
        public const string InnerTemplate = "InnerSku.Template";
        public const string InnerName = "InnerSku.Name";
        public const string InnerDescription = "InnerSku.Description";
        public const string InnerSkuNumber = "InnerSku.SkuNumber";
        public const string InnerBarcodeNumber = "InnerSku.BarcodeNumber";
        public const string InnerExternalRef = "InnerSku.ExternalRef";
        public const string InnerIndicator = "InnerSku.Indicator";
        public const string InnerCompanyPrefix = "InnerSku.CompanyPrefix";
        public const string InnerItemReference = "InnerSku.ItemReference";
        public const string InnerCustomPrefix = "InnerSku.CustomPrefix";
        public const string InnerSkuType = "InnerSku.SkuType";
        public const string InnerEncodingType = "InnerSku.EncodingType";
        /// <summary>
        /// The field name doubles "Inner" because it prefixes the outer InnerQuantity, while the
        /// value carries the prefix only once, as "InnerSku.InnerQuantity".
        /// </summary>
        public const string InnerInnerQuantity = "InnerSku.InnerQuantity";
        public const string InnerLowerBound = "InnerSku.LowerBound";
        public const string InnerUpperBound = "InnerSku.UpperBound";
        public const string InnerItemCode = "InnerSku.ItemCode";
        public const string InnerUnitCost = "InnerSku.UnitCost";
        public const string InnerSkuLevelCost = "InnerSku.SkuLevelCost";
        public const string InnerAutoCreate = "InnerSku.AutoCreate";
        public const string InnerAdditionalBarcode = "InnerSku.AdditionalBarcode";

        /// <summary>
        /// These attribute columns have no counterpart in the base block above; their inner copies
        /// follow after this block.
        /// </summary>
        public const string MerchandiseDepartment = "MerchandiseDepartment";
        public const string Category = "Category";
        public const string Brand = "Brand";
        public const string Style = "Style";
        public const string Season = "Season";
        public const string PrimarySupplier = "PrimarySupplier";
        public const string Size = "Size";
        public const string Colour = "Colour";
        public const string ProductFamily = "ProductFamily";
        public const string Gender = "Gender";
        public const string RetailPrice = "RetailPrice";
        public const string SalePrice = "SalePrice";
        public const string MemberPrice = "MemberPrice";
        public const string LifecycleState = "LifecycleState";

        /// <summary>
        /// Mirrors the attribute block above, member for member and in the same order, each value
        /// prefixed with "InnerSku.".
        /// </summary>
        public const string InnerMerchandiseDepartment = "InnerSku.MerchandiseDepartment";
        public const string InnerCategory = "InnerSku.Category";
        public const string InnerBrand = "InnerSku.Brand";
        public const string InnerStyle = "InnerSku.Style";
        public const string InnerSeason = "InnerSku.Season";
        public const string InnerPrimarySupplier  = "InnerSku.PrimarySupplier";
        public const string InnerSize = "InnerSku.Size";
        public const string InnerColour = "InnerSku.Colour";
        public const string InnerProductFamily = "InnerSku.ProductFamily";
        public const string InnerGender = "InnerSku.Gender";
        public const string InnerRetailPrice = "InnerSku.RetailPrice";
        public const string InnerSalePrice = "InnerSku.SalePrice";
        public const string InnerMemberPrice = "InnerSku.MemberPrice";
        public const string InnerLifecycleState = "InnerSku.LifecycleState";

        /// <summary>
        /// This column is distinct from SkuLevelCost and has no InnerSku counterpart.
        /// </summary>
        public const string IsSkuLevel = "IsSkuLevel";
    }
}
