namespace Torrimex.Client.Model.Enums;

/// <summary>
/// Collection SearchCriteria options uses the And/Or operators
/// </summary>
public enum SearchCollectionType
{
    /// <summary>
    /// The And/Or order matches LogicalCondition, so both give And 0 and Or 1.
    /// </summary>
    And,
    Or
}
