namespace Gs1EpcEncoder.RFID
{
    /// <summary>
    /// EPC URI type
    /// </summary>
    public enum EpcUriType
    {
        /// <summary>
        /// Unknown URI form
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// EPC ID URI
        /// </summary>
        Id = 1,

        /// <summary>
        /// EPC Tag URI
        /// </summary>
        Tag = 2,
    }
}
