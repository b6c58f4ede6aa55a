namespace Torrimex.Client.Model.Enums;

/// <summary>
/// Determines which reasons can be displayed
/// </summary>
public enum ReasonScope
{
    /// <summary>
    /// Item is 0, so an unset scope reads as Item.
    /// </summary>
    Item,
    Person,
    Task,
    Service,
    TaskSchedule
}
