namespace Torrimex.Client.Model.Enums
{
    /// <summary>
    /// Different reader modes
    /// </summary>
    public enum ReaderMode
    {
        /// <summary>
        ///     Maximum Throughput
        /// </summary>
        MaxThroughput = 0b0001,

        /// <summary>
        ///     Hybrid
        /// </summary>
        Hybrid = 0b0010,

        /// <summary>
        ///     Dense Reader Mode M=4
        /// </summary>
        DenseReaderM4 = 0b0011,

        /// <summary>
        ///     Dense Reader Mode M=8
        /// </summary>
        DenseReaderM8 = 0b0100,

        /// <summary>
        ///     Max Miller
        /// </summary>
        MaxMiller = 0b0101,
        /// <summary>
        /// The values are sequential numbers 1 to 7, not bit flags. DenseReaderM4 is 3, the same
        /// bits as MaxThroughput|Hybrid, so members must never be combined with |.
        /// </summary>
        AutoSetDenseReader = 0b0110,
        AutoSetSingleReader = 0b0111
    }

    public enum ReaderType
    {
        /// <summary>
        /// Numbering starts at 1, so 0 names no reader type.
        /// </summary>
        SpeedwayR220 = 1,
        SpeedwayR440 = 2
    }
}
