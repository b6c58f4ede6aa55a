namespace Torrimex.Client.Model.Enums;

public enum SkuEncodingType
{
    /// <summary>
    /// Sgtin is 0 and None is 2, so an unset encoding reads as Sgtin, not None.
    /// </summary>
    Sgtin,
    CustomPrefix,
    None,
    Grai,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    Custom = CustomPrefix,
    UssCustomer = CustomPrefix,
    UssGtin = Sgtin,
    Barcode = 4
}
