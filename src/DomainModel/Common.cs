/*
 * Holds a local user's row. HasAdmin holds only when "admin" is exactly one of the comma-separated
 * Roles, so " admin" with a space does not count.
 */
using System;

namespace TELBELIA.DomainModel.Common
{
  public class LocalUser
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public string Initials { get; set; }
    public string Password { get; set; }
    public string Phone { get; set; }
    public string Roles { get; set; }
    public bool HasAdmin
    {
      get { return Array.IndexOf((Roles ?? "").Split(','), "admin") >= 0; }
    }
  }
}
