namespace Torrimex.Client.Model.Enums;

/// <summary>
/// The numbers differ from ComparisonType after NotEqual (Less is 2, where Contains is 2), so the
/// two don't cast into each other.
/// </summary>
public enum OrderSkuExtendedPropertyComparatorType
{
    Equal,
    NotEqual,
    Less,
    LessOrEqual,
    Greater,
    GreaterOrEqual,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    EqualTo = Equal,
    NotEqualTo = NotEqual,
    LessThan = Less,
    LessThanOrEqualTo = LessOrEqual,
    GreaterThan = Greater,
    GreaterThanOrEqualTo = GreaterOrEqual
}
