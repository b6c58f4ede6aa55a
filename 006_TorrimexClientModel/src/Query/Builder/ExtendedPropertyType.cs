using System;

namespace Torrimex.Client.Model.Query.Builder
{
    /// <summary>
    /// Close to TemplateDataTypes but with a different order, so convert by name, not by number.
    /// </summary>
    public enum ExtendedPropertyType
    {
        String,
        Date,
        DateTime,
        Number,
        Decimal,
        Bool,
        Option,
        ProductionDate,
        PackagingDate,
        SellByDate,
        ExpirationDate,
        BatchNumber,
        SerialNumber,
        LotNumber,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Int,
        Boolean
    }
}
