namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Data type of an extended property; same names and numbers as the client model's copy, so
    /// new types go only at the end.
    /// </summary>
    public enum TemplateDataTypes
    {
        String,
        Date,
        DateTime,
        Number,
        Decimal,
        Bool,
        SelectList,
        Item,
        Person,
        Place,
        Collection,
        BatchNumber,
        ProductionDate,
        PackagingDate,
        SellByDate,
        ExpirationDate,
        SerialNumber,
        LotNumber
    }
}
