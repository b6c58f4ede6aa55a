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
        IsNull,

        /// <summary>
        /// The names below are appended after IsNull so the stored values 0 to 10 stay fixed.
        /// </summary>
        Equals,
        EqualTo,
        NotEquals,
        NotEqualTo,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo,
        Between,
        ContainedIn,
        NotContainedIn,
        DoesNotContain,
        ContainsAll,
        ContainsOne,
        NullValue,
        IsOneOf,
        IsNotOneOf,
        IsBefore,
        IsEarlierThan,
        IsLaterThan,
        IsOnOrAfter
    }
}
