namespace Torrimex.Client.Model.Enums
{
    public enum ComparisonType
    {
        /// <summary>
        /// The values 0 to 10 follow declaration order, with IsNull last at 10.
        /// </summary>
        Equal,
        NotEqual,
        Contains,
        NotContains,
        In,
        NotIn,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        IsNull
    }
}
