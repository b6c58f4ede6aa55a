/*
 * Expression comparers use non-contiguous explicit values, so a member's number cannot be inferred
 * from its position.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum ExpressionComparer
    {
        Contains = 0,
        StartsWith = 1,
        EndsWith = 2,
        Equals = 13,
        GreaterThan = 15,
        GreaterThanOrEqual = 16,
        LessThan = 20,
        LessThanOrEqual = 21,
        NotEqual = 35,
        In = 36
    }
}
