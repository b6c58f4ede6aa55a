namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Same names and numbers as the client model's copy.
    /// </summary>
    public enum TagType
    {
        PassiveRfid = 0,
        ActiveRfid = 1,
        Barcode = 2,
        Bluetooth = 3
    }
}
