/*
 * Provides a user name and password for login as read-only properties.
 */
namespace Torrimex.Client.Model.Dto.Authentication;

public interface ILoginCredentialsProvider
{
    public string UserName { get; }
    public string Password { get; }
}
