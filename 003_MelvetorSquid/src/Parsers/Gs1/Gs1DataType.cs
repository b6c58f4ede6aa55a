namespace Melvetor.Squid.Parsers.Gs1
{
    /// <summary>
    /// GS1 Data Types
    /// </summary>
    public enum Gs1DataType
    {
        /// <summary>
        /// Numeric only
        /// </summary>
        Numeric,
        /// <summary>
        /// May contain alpha characters
        /// </summary>
        Alphanumeric
    }
}
