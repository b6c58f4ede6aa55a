/*
 * Names the columns of a service record import, with the service master and reason columns listed
 * after the record's own fields.
 */
namespace Navigator.SharedKernel.Enums
{
    public sealed class ServiceRecordFileImportProperty : FileImportPropertyBase
    {
        public const string ServiceNumber = "ServiceNumber";
        public const string Notes = "Notes";
        public const string RequestedQty = "RequestedQty";
        public const string AdjustedQty = "AdjustedQty";
        public const string ManualQty = "ManualQty";
        public const string CompletedOn = "CompletedOn";
        public const string MoveItemsOnComplete = "MoveItemsOnComplete";
        public const string Attribute1 = "Attribute1";
        public const string Attribute2 = "Attribute2";
        public const string Attribute3 = "Attribute3";

        public const string ServiceMaster = "ServiceMaster";

        public const string ServiceMasterId = "ServiceMasterId";
        public const string ServiceCode = "ServiceCode";
        public const string FromPlace = "FromPlace";
        public const string ToPlace = "ToPlace";
        public const string Reason = "Reason";
        public const string ReasonCode = "ReasonCode";
        /// <summary>
        /// The value is "Description", not "ReasonDescription", so it equals the Description
        /// constants of the collection, item, place and SKU classes.
        /// </summary>
        public const string ReasonDescription = "Description";
    }
}
