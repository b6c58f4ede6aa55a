namespace Gs1EpcEncoder.Contract
{
    /// <summary>
    /// Global Returnable Asset Identifier.
    /// Identifies a returnable asset.
    /// Electronic shelf labels, credit card size price markets, rotable tools.
    /// </summary>
    public interface IGrai
    {
        /// <summary>
        /// 6-12 digits, interpreted as company prefix by length
        /// </summary>
        string CompanyPrefix { get; }

        /// <summary>
        /// 1-5 characters
        /// </summary>
        string AssetType { get; }

        /// <summary>
        /// 1-12 characters
        /// </summary>
        string Serial { get; }
    }
}
