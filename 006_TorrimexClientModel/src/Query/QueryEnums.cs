/*
 * Sort directions and comparison operators for query conditions. Ascending is an alias of Asc's
 * value 0, and comparisons run from Equals 0 to NA 20, with Equals, Equal and EqualTo kept as
 * separate values.
 */
namespace Torrimex.Client.Model.Query
{
    public enum OrderOperator
    {
        Asc,
        Desc,
        Ascending = Asc
    }

    public enum ComparisonOperator
    {
        Equals,
        NotEquals,
        Contains,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual,
        ContainedIn,
        StartsWith,
        StartOf,
        EndsWith,
        EndOf,
        ContainsWord,
        Equal,
        EqualTo,
        ContainsAll,
        ContainsAny,
        ContainsOne,
        DoesNotContain,
        Like,
        NA
    }
}
