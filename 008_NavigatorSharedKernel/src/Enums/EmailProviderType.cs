/*
 * Smtp is 0, which makes it the default, and SendGrid is 1.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum EmailProviderType
    {
        Smtp = 0,
        SendGrid
    }
}
