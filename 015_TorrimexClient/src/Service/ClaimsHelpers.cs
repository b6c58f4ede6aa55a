/*
 * Checks that a permission's level holds every bit of the mode: level 5 passes mode 4 but fails
 * mode 6.
 */
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Authentication;

namespace Torrimex.Client.Service
{
    public static class ClaimsHelpers
    {
        public static bool CheckClaimHasPermission(this Permission claimValue, DataAccessMode mode)
        {
            return (claimValue.PermissionLevel & (int)mode) == (int)mode;
        }
    }
}
