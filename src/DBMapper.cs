/*
 * Runs a query with positional parameters and turns each returned row into a new object of T. Each
 * public writable property whose name matches a column name, ignoring case, is set from that
 * column. GetPropertyValue reads a property by name through reflection and gives null when there
 * is no such property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

// Maps the columns of a row to the properties of the same name (case aside).
namespace DBMapper
{
  public class MapStorage
  {
    public static object GetPropertyValue(object obj, string name)
    {
      PropertyInfo p = obj.GetType().GetProperty(name);
      return p == null ? null : p.GetValue(obj, null);
    }

    // the query's @p0, @p1, ... take the args in order
    public static List<T> Load<T>(IDbConnection conn, string query, params object[] args) where T : new()
    {
      IDbCommand cmd = CMN.DB.Select(query, conn);
      for (int i = 0; i < args.Length; i++)
        CMN.DB.AddParam(cmd, "p" + i, args[i]);
      List<T> result = new List<T>();
      using (IDataReader r = cmd.ExecuteReader())
      {
        while (r.Read())
        {
          T t = new T();
          for (int i = 0; i < r.FieldCount; i++)
          {
            // Columns with no matching property, read-only properties and NULL values are skipped,
            // leaving those properties at their defaults.
            PropertyInfo p = typeof(T).GetProperty(r.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (p != null && p.CanWrite && !r.IsDBNull(i))
            {
              Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
              object v = r.GetValue(i);
              // A bool takes any non-zero number as true, so 1 and 2 both give true. Other types
              // go through Convert.ChangeType on the type inside a nullable, which throws when the
              // value does not convert.
              p.SetValue(t, type == typeof(bool) ? Convert.ToInt32(v) != 0 : Convert.ChangeType(v, type), null);
            }
          }
          result.Add(t);
        }
      }
      return result;
    }
  }
}
