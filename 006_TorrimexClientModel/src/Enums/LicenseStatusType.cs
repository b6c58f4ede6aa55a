/*
 * License state. Suspended is 0, so an unset value reads as suspended.
 */
namespace Torrimex.Client.Model.Enums;

public enum LicenseStatusType
{
    Suspended,
    Active
}
