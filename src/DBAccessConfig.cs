// The database access line of config.cfg: Base64 of "server;user;password".
public class DBAccessConfig
{
  public static string[] AccessString(string access)
  {
    // Every ';' splits, so a value holding ';' yields more than three parts.
    return Str.Base64Decode(access.Trim()).Split(';');
  }
}
