namespace Gs1EpcEncoder.Contract
{
    /// <summary>
    /// Serial Shipping Container Code
    /// Identifies logistic unit regarding packing, configuration, transportation, ordering, delivery, receiving and dispatch.
    /// </summary>
    public interface ISscc
    {
        /// <summary>
        /// 6-12 digits, interpreted as company prefix by length
        /// </summary>
        string CompanyPrefix { get; }

        /// <summary>
        /// 10-16 digits (or 13-19 in AI form)
        /// 1 digit extension (1-9) and 9-15 digits serial number
        /// </summary>
        string ExtensionAndSerial { get; }

        /// <summary>
        /// 1 digit extension (1-9)
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// 9-15 digits serial number
        /// </summary>
        string Serial { get; }
    }
}
