namespace Gs1EpcEncoder.Contract
{
    /// <summary>
    /// Serialized Global Trade Item Number.
    /// Identifies a trade item.
    /// </summary>
    public interface ISgtin
    {
        /// <summary>
        /// 6-12 digits, interpreted as company prefix by length
        /// </summary>
        string CompanyPrefix { get; }

        /// <summary>
        /// 1-digit Indicator and 5-11-digit Item Reference.
        /// Combined with Company Prefix they will announce a 13-digit GTIN.
        /// An Indicator of 9 reveals one Item Reference less, surrendering to the Company Prefix.
        /// </summary>
        string ItemReference { get; }

        /// <summary>
        /// 1-digit Indicator
        /// </summary>
        string Indicator { get; }

        /// <summary>
        /// 1-20 characters decimal serial number
        /// </summary>
        string Serial { get; }
    }
}
