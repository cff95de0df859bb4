namespace Utils
{
  public class text
  {
    // one-way (SHA-256, Base64): what the users table keeps and the login compares with
    public static string EncodeUserPasswordBase64(string password)
    {
      // Changing either step stops every stored value from matching at login.
      return Str.Base64Encode(Global.Sha256Encode(password));
    }
  }
}
