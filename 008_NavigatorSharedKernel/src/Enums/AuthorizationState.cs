/*
 * Unauthenticated is 0, so an uninitialized state reads as Unauthenticated.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum AuthorizationState
    {
        Unauthenticated = 0,
        Authenticated,
        Authorized,
        Unauthorized
    }
}
