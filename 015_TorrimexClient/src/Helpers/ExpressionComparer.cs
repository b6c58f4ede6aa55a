namespace Torrimex.Client.Helpers
{
    /// <summary>
    /// The order matters!
    /// Generates DataType.FieldName CompareType Value
    /// </summary>
    public enum ExpressionComparer
    {
        /// <summary>
        /// Values are implicit here: Contains is 0, StartsWith 1 and EndsWith 2. Any stored or sent
        /// number depends on this order.
        /// </summary>
        Contains,
        StartsWith,
        EndsWith,
        Equals = 13,
        /// <summary>
        /// GreaterThanOrEqual follows as 16, and In follows NotEqual as 36.
        /// </summary>
        GreaterThan = 15,
        GreaterThanOrEqual,
        LessThan = 20,
        LessThanOrEqual,
        NotEqual = 35,
        In
    }
}
