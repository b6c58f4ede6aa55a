/*
 * Filter comparison operators, explicitly numbered 0 to 10, with Equal as the default value.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum ComparisonType
    {
        Equal = 0,
        NotEqual = 1,
        Contains = 2,
        NotContains = 3,
        In = 4,
        NotIn = 5,
        LessThan = 6,
        LessThanOrEqual = 7,
        GreaterThan = 8,
        GreaterThanOrEqual = 9,
        IsNull = 10
    }
}
