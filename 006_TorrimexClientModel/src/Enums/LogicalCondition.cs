namespace Torrimex.Client.Model.Enums;

public enum LogicalCondition
{
    /// <summary>
    /// And is 0, so an unset condition combines with And.
    /// </summary>
    And,
    Or,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    AND = And,
    OR = Or
}
