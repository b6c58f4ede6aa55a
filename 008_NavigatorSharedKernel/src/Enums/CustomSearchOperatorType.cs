/*
 * Names three comparison operators: equality, greater than and less than.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum CustomSearchOperatorType
    {
        Equals,
        GreaterThan,
        LessThan
    }
}
