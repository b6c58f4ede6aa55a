namespace Torrimex.Client.Model.Enums
{
    /// <summary>
    /// Search Modes mask for the Geiger Search code - determines the search sequence between the antennas
    /// </summary>
    public enum SearchMode
    {
        /// <summary>
        ///     Searches only on one reader
        /// </summary>
        ReaderSelected = 1,

        /// <summary>
        ///     Searches only on one antenna within the reader
        /// </summary>
        SingleTarget = 2,

        /// <summary>
        ///     Searches by switching between two antennas within the reader
        /// </summary>
        DualTarget = 3,

        /// <summary>
        ///     Searches by enabling all 4 antennas in the reader
        /// </summary>
        TagFocus = 4,

        /// <summary>
        ///     Searches only on one antenna but will enable the other antennas briefly between reads to help suppress extraneous reads
        /// </summary>
        SingleTargetWithSuppression = 5
    }
}
