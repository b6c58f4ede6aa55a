/*
 * Names the columns an order import can carry, as string constants whose values equal their field
 * names.
 */
namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// This class does not derive from FileImportPropertyBase, so it has no Template constant, and
    /// code that refers to OrderFileImportProperty.Template will not compile.
    /// </summary>
    public sealed class OrderFileImportProperty
    {
        public const string OrderNumber = "OrderNumber";
        public const string ExternalRef = "ExternalRef";
        public const string OrderType = "OrderType";
        public const string FromPlace = "FromPlace";
        public const string ToPlace = "ToPlace";
        public const string DeliverTo = "DeliverTo";
        public const string Comments = "Comments";
        public const string Sku = "Sku";
        public const string Item = "Item";
        public const string OrderQty = "OrderQty";
        public const string PickSequence = "PickSequence";
        public const string PackSequence = "PackSequence";
        /// <summary>
        /// The constraint, action and auto-receipt names use the same plain style as the data
        /// columns, with no prefix to set them apart.
        /// </summary>
        public const string EnableOrderFromPlaceConstraint = "EnableOrderFromPlaceConstraint";
        public const string IncludeOrderFromPlaceChildren = "IncludeOrderFromPlaceChildren";
        public const string OrderReceiptConstraint = "OrderReceiptConstraint";
        public const string OrderFromPlaceAction = "OrderFromPlaceAction";
        public const string OrderQtyConstraintAction = "OrderQtyConstraintAction";
        public const string EnableCustomPropertyConstraint = "EnableCustomPropertyConstraint";
        public const string AutoReceiptOrder = "AutoReceiptOrder";
    }
}
