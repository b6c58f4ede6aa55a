/*
 * Authentication event kinds are numbered from 0 in declaration order. Inserting a member mid-list
 * would shift every later value.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum AuthenticationEventType
    {
        UserCreated = 0,
        UserDeleted,
        AgentCreated,
        AgentDeleted,
        FailedLogin,
        SuccessfulLogin,
        SsoLogin,
        Logout,
        LoginRefresh,
        PasswordChange,
        ApiKeyChanged
    }
}
