/*
 * Pairs a salt with the Base64 hash made from it, as returned by
 * PasswordHelper.GetSHA512HashWithSalt; the salt is fixed once built, while Password can still be
 * reassigned.
 */
namespace Navigator.SharedKernel.GlobalHelpers
{
  public class HashWithSaltResult
  {
    /// <summary>
    /// Salt relating to the hashed password.
    /// </summary>
    public string Salt { get; }
    
    /// <summary>
    /// The hashed password.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Constructor with salt and encoded password values.
    /// </summary>
    /// <param name="salt"></param>
    /// <param name="password"></param>
    public HashWithSaltResult(string salt, string password)
    {
      Salt = salt;
      Password = password;
    }
  }
}
