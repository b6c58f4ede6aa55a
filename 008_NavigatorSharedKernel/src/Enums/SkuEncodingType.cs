namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Same names and numbers as the client model's copy; Sgtin is 0.
    /// </summary>
    public enum SkuEncodingType
    {
        Sgtin,
        CustomPrefix,
        None,
        Grai,
    }
}
