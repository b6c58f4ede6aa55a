namespace Torrimex.Client.Model.Enums;

/// <summary>
/// The implicit values 0 to 4 run from User through PortalRule, so new modules go after PortalRule
/// to keep existing numbers.
/// </summary>
public enum LicenseModuleType
{
    /// <summary>
    /// License manages the Users in a Organisation
    /// </summary>
    User,
    /// <summary>
    /// License manages the Persons in a Organisation
    /// </summary>
    Person,
    /// <summary>
    /// License manages the Items in a Organisation
    /// </summary>
    Item,
    /// <summary>
    /// License manages the Places in a Organisation
    /// </summary>
    Place,
    /// <summary>
    /// License manages the Portal Rules in a Organisation
    /// </summary>
    PortalRule
}
