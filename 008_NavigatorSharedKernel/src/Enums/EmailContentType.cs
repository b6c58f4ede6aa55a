/*
 * Names two kinds of email content: registration and forgotten password.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum EmailContentType
    {
        Registration, ForgotPassword
    }
}
