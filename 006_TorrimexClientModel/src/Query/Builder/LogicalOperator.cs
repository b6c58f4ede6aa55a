/*
 * Query connectives, including members that open and close a group.
 */
namespace Torrimex.Client.Model.Query.Builder
{
    public enum LogicalOperator
    {
        And,
        Or,
        Not,
        OpenGroup,
        CloseGroup,
    }
}
