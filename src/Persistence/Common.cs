/*
 * Caches the local user list in a static field, loaded on first use, and keeps the logged-in user
 * for the whole program. Login reloads the list from the given connection and compares the
 * Base64-encoded password with the stored one.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CMN;
using DBMapper;
using TELBELIA.DomainModel.Common;

namespace TELBELIA.Persistence.Common
{
  public class LocalUserFacade
  {
    static List<LocalUser> users_ = null;
    public static LocalUser CurrentUser = null;
    public static int CurrentUserId { get { return CurrentUser == null ? 0 : CurrentUser.Id; } }
    public static void Load(IDbConnection conn)
    {
      users_ = MapStorage.Load<LocalUser>(conn, "select * from localuser order by name");
    }
    public static List<LocalUser> Users
    {
      get
      {
        if (users_ == null) Load(Adapt.Open);
        return users_;
      }
    }
    public static string GetUserName(int id)
    {
      LocalUser user = Users.FirstOrDefault(x => x.Id == id);
      return user == null ? "" : user.Name;
    }
    // the user of these initials and password becomes the current user
    public static bool Login(IDbConnection conn, string initials, string password)
    {
      // Reloading here means users_ is filled before the lookup below, whatever Users had cached.
      Load(conn);
      string encoded = Utils.text.EncodeUserPasswordBase64(password);
      // The initials and the encoded password must both match exactly. With no match, CurrentUser
      // becomes null and any previous user is logged out.
      CurrentUser = users_.FirstOrDefault(x => x.Initials == initials && x.Password == encoded);
      return CurrentUser != null;
    }
  }
}
