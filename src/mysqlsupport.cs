/*
 * Generic ADO.NET row loading and SQL text building. A BaseObject subclass says how to read one
 * row. LoadList and LoadOne run a command, create a T per row, call Read and then InitMembers with
 * the command's connection and transaction. IdObject keeps columns in a name-keyed dictionary and
 * reaches into nested IMembers values through dotted names. SqlMacros creates commands and writes
 * UPDATE and INSERT text with literal values inlined by SqlValue. ExecuteOnRow and InsertRow
 * return failure text, prefixed with the command text, through a ref error string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Data;
using CMN;
using System.Data.SqlClient;

public class Sql
{
  /// <summary>
  /// A false from ApplyFilter stops BaseObject.LoadList before the command runs.
  /// </summary>
  public abstract class SqlFilter
  {
    public abstract bool ApplyFilter(IDbCommand cmd);
  }

  #region Load Objects
  public static bool LoadList<T>(string query, List<T> results) where T : Sql.BaseObject<T>, new()
  {
    // Uses the shared CMN.Adapt.Open connection with no transaction.
    IDbConnection db = CMN.Adapt.Open;
    return LoadList(db, null, query, results);
  }
  public static bool LoadList<T>(IDbConnection conn, IDbTransaction tran, string query, List<T> results) where T : Sql.BaseObject<T>, new()
  {
    IDbCommand cmd = SqlMacros.QueryCommand(query, conn, tran);
    return LoadList(cmd, results);
  }

  /// <summary>
  /// Works in two phases. All rows are read into tmp and the reader is closed, and only then does
  /// initialization run, so InitMembers can issue further commands on the same connection. Rows
  /// whose Read returns false are dropped, and so are rows whose InitMembers fails. When an
  /// initializer is given, it alone decides what goes into results.
  /// </summary>
  public static bool LoadList<T>(IDbCommand cmd, List<T> results, Sql.MemberInitializer<T> initializer = null) where T : Sql.BaseObject<T>, new()
  {
    IDataReader r = null;
    try
    {
      List<T> tmp = new List<T>();
      r = cmd.ExecuteReader();
      while (r.Read())
      {
        T t = new T();
        if (t.Read(r))
        {
          tmp.Add(t);
        }
      }
      r.Close();
      if (initializer != null)
        initializer.InitList(cmd.Connection, cmd.Transaction, tmp, results);
      else
      {
        foreach (T t in tmp)
          if (t.InitMembers(cmd.Connection, cmd.Transaction))
            results.Add(t);
      }
      // results is appended to and never cleared.
      return true;
    }
    catch (Exception ex)
    {
      // The exception is swallowed and only false is returned; results may already hold items
      // added before an InitMembers call threw.
      if (r != null) r.Close();
    }
    return false;
  }
  /// <summary>
  /// Lets a caller initialize the whole list at once instead of calling InitMembers on each object.
  /// </summary>
  public abstract class MemberInitializer<T> where T : Sql.BaseObject<T>, new()
  {
    public abstract void InitList(IDbConnection conn, IDbTransaction tran, List<T> tmp, List<T> results);
  }
  /// <summary>
  /// The self-referencing constraint lets the static helpers create and return T directly.
  /// </summary>
  public abstract class BaseObject<T> where T : BaseObject<T>, new()
  {
    public class List_t : List<T> { }

    public abstract bool Read(IDataReader r);
    public abstract bool InitMembers(IDbConnection conn, IDbTransaction tran);

    public static bool LoadList(IDbCommand cmd, List_t results, Sql.MemberInitializer<T> initializer = null)
    {
      return Sql.LoadList<T>(cmd, results, initializer);
    }
    public static bool LoadList(Sql.SqlFilter filter, IDbCommand cmd, List_t results)
    {
      // A failed filter returns false and leaves results untouched.
      if (filter.ApplyFilter(cmd))
        return LoadList(cmd, results);
      else
        return false;
    }
    public static bool LoadOne(IDbCommand cmd, ref T result)
    {
      return Sql.LoadOne<T>(cmd, ref result);
    }
  }

  /// <summary>
  /// Reads only the first row. result is assigned only when both Read and InitMembers succeed;
  /// otherwise it keeps its old value and the method returns false.
  /// </summary>
  public static bool LoadOne<T>(IDbCommand cmd, ref T result) where T : BaseObject<T>, new()
  {
    try
    {
      IDataReader r = cmd.ExecuteReader();
      if (r.Read())
      {
        T t = new T();
        if (t.Read(r))
        {
          r.Close();
          if (t.InitMembers(cmd.Connection, cmd.Transaction))
          {
            result = t;
            return true;
          }
          else
            return false;
        }
      }
      r.Close();
    }
    catch (Exception ex)
    {
    }
    return false;
  }
  #endregion

  public static bool LoadOne<T>(IDbCommand cmd, T t) where T : BaseObject<T>, new()
  {
    return LoadOne(cmd, t, false);
  }

  /// <summary>
  /// Fills an existing object. NoResultAccepted decides whether an empty result set counts as
  /// success. If Read fails, t may already be partly filled.
  /// </summary>
  public static bool LoadOne<T>(IDbCommand cmd, T t, bool NoResultAccepted) where T : BaseObject<T>, new()
  {
    try
    {
      IDataReader r = cmd.ExecuteReader();
      if (r.Read())
      {
        if (t.Read(r))
        {
          r.Close();
          if (t.InitMembers(cmd.Connection, cmd.Transaction))
          {
            return true;
          }
          else
            return false;
        }
        else
        {
          r.Close();
          return false;
        }
      }
      else
      {
        r.Close();
        return NoResultAccepted;
      }
    }
    catch (Exception ex)
    {
    }
    return false;
  }

  #region Read Data From the IDataReader
  /// <summary>
  /// DBNull gives false, and only a value of exactly 1 gives true. The column must be boxed as
  /// UInt32, or the cast throws InvalidCastException.
  /// </summary>
  public static void ReadBoolUInt(IDataReader r, string field, ref bool dest)
  {
    if (r[field] == DBNull.Value)
    {
      dest = false;
    }
    else
    {
      uint val = (UInt32)r[field];
      dest = val == 1;
    }
  }
  /// <summary>
  /// The overloads without a default throw on DBNull because the cast fails. The overloads with a
  /// default use it instead.
  /// </summary>
  public static void ReadUInt(IDataReader r, string field, ref uint dest)
  {
    dest = (UInt32)r[field];
  }
  public static void ReadUInt(IDataReader r, string field, ref uint dest, uint def)
  {
    dest = (r[field] == DBNull.Value) ? def : (UInt32)r[field];
  }
  public static void ReadULong(IDataReader r, string field, ref ulong dest)
  {
    dest = (UInt64)r[field];
  }
  public static void ReadULong(IDataReader r, string field, ref ulong dest, ulong def)
  {
    dest = (r[field] == DBNull.Value) ? def : (UInt64)r[field];
  }
  public static void ReadInt(IDataReader r, string field, ref Int32 dest)
  {
    dest = (Int32)r[field];
  }
  public static void ReadInt(IDataReader r, string field, ref Int32 dest, Int32 def)
  {
    dest = (r[field] == DBNull.Value) ? def : (Int32)r[field];
  }
  public static void ReadFloat(IDataReader r, string field, ref float dest)
  {
    dest = (float)r[field];
  }
  public static void ReadFloat(IDataReader r, string field, ref float dest, float def)
  {
    dest = (r[field] == DBNull.Value) ? def : (float)r[field];
  }
  public static void ReadString(IDataReader r, string field, ref string dest)
  {
    dest = (string)r[field];
  }
  public static void ReadString(IDataReader r, string field, ref string dest, string def)
  {
    dest = (r[field] == DBNull.Value) ? def : (string)r[field];
  }
  public static void ReadDateTime(IDataReader r, string field, ref DateTime dest, DateTime def)
  {
    dest = (r[field] == DBNull.Value) ? def : (DateTime)r[field];
  }
  public static void ReadDateTime(IDataReader r, string field, ref DateTime dest)
  {
    dest = (DateTime)r[field];
  }
  /// <summary>
  /// A null column gives a null DTime instead of a default date.
  /// </summary>
  public static void ReadDTime(IDataReader r, string field, ref DTime dest)
  {
    dest = (r[field] == DBNull.Value) ? null : new DTime((DateTime)r[field]);
  }
  #endregion

  /// <summary>
  /// Starts from the format's UsedFields list, or from every reader column when that list is null,
  /// and then removes each name in UnUsedFields.
  /// </summary>
  public static List<string> FieldList(IDataReader r, DataModel.TableFormat format)
  {
    int num = r.FieldCount;
    List<string> fields = format.UsedFields; // null if all are used
    if (fields == null)
    {
      fields = new List<string>();
      for (int i = 0; i < num; i++)
      {
        fields.Add(r.GetName(i));
      }
    }
    if (format.UnUsedFields != null)
    { // Some may have to be removed from used fields
      foreach (string s in format.UnUsedFields)
      {
        fields.Remove(s);
      }
    }
    return fields;
  }

  #region Query Insert, Update, Delete
  public static bool ExecuteOnRow(string query, ref string error)
  {
    error = "";
    IDbConnection conn = CMN.Adapt.Open;
    // Runs the command in its own transaction on the shared connection and commits only when at
    // least one row was affected.
    IDbTransaction tran = CMN.DB.BeginTransaction(conn);
    IDbCommand cmd = SqlMacros.QueryCommand(query, conn, tran);
    bool res = ExecuteOnRow(cmd, ref error);
    if(res)
    {
      tran.Commit();
      return true;
    }
    else
    {
      tran.Rollback();
      return false;
    }
  }

  public static bool ExecuteOnRow(IDbCommand cmd, ref string error)
  {
    error = "";
    try
    {
      int n = cmd.ExecuteNonQuery();
      // Zero affected rows counts as failure without an exception. error then becomes the command
      // text followed by "\nerror: " and an empty message.
      if (n >= 1)
        return true;
    }
    catch (Exception ex)
    {
      error = ex.Message;
    }
    error = cmd.CommandText + "\nerror: " + error;
    return false;
  }

  public static bool InsertRow(IDbCommand cmd, ref long id, ref string error)
  {
    error = "";
    try
    {
      // Expects the command to return the new id, as InsertQuery's trailing SELECT
      // LAST_INSERT_ID() does. A result of 0 or less is a failure, and id is left as it was.
      long nid = Convert.ToInt64(cmd.ExecuteScalar());
      if (nid > 0)
      {
        id = nid;
        return true;
      }
    }
    catch (Exception ex)
    {
      error = ex.Message;
    }
    error = cmd.CommandText + "\nerror: " + error;
    return false;
  }
  #endregion

  #region personal object management
  /// <summary>
  /// Access by name, which IdObject.get and set use to step into nested values.
  /// </summary>
  public interface IMembers
  {
    object get(string member);
    void set(string member, object value);
  }

  /// <summary>
  /// Stores columns in values_ by name, and id_ is filled from the "id" column during reading.
  /// </summary>
  public abstract class IdObject<T> : BaseObject<T>, IMembers where T : BaseObject<T>, new()
  {
    protected uint id_;
    public uint Id { get { return id_; } }
    protected Dictionary<string, object> values_ = new Dictionary<string, object>();

    public IdObject(uint id)
    {
      id_ = id;
    }
    public IdObject()
    {
    }

    public bool SaveMember(string member, object newValue)
    {
      return false;
    }

    public Dictionary<string, object> DbValues { get { return values_; } }
    /// <summary>
    /// Splits at the first dot only: "a.b.c" gives "a" and "b.c", and the nested object parses
    /// "b.c" itself.
    /// </summary>
    private void parseMemberName(string member, out string first, out string last)
    {
      last = "";
      first = member;
      int index = member.IndexOf('.');
      if (index >= 0)
      {
        last = member.Substring(index + 1);
        first = member.Substring(0, index);
      }
    }

    /// <summary>
    /// To access special members defined in the derived class
    /// </summary>
    /// <param name="member"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public virtual IMembers getIMember(string member, object val)
    {
      // The base returns null, so a dotted get on a value that doesn't implement IMembers gives
      // null, and a dotted set is ignored.
      return null;
    }
    /// <summary>
    /// The value goes through Convert.ToUInt32, so a non-numeric string throws; only 1 is true.
    /// </summary>
    public bool getBool(string member)
    {
      object o = get(member);
      if (o != null)
      {
        uint n = Convert.ToUInt32(o);
        if (n == 1)
          return true;
      }
      return false;
    }
    /// <summary>
    /// A missing or null member gives def.
    /// </summary>
    public uint getUInt(string member, uint def)
    {
      object o = get(member);
      if (o == null)
        return def;
      else
        return Convert.ToUInt32(o);
    }
    public uint getUInt(string member)
    {
      return getUInt(member, 0);
    }
    public UInt64 getULong(string member, UInt64 def)
    {
      object o = get(member);
      if (o == null)
        return def;
      else
        return Convert.ToUInt64(o);
    }
    public UInt64 getULong(string member)
    {
      return getULong(member, 0);
    }
    public int getInt(string member)
    {
      return getInt(member, 0);
    }
    public int getInt(string member, int def)
    {
      object o = get(member);
      if (o == null)
        return def;
      else
        return Convert.ToInt32(o);
    }
    public float getFloat(string member)
    {
      return getFloat(member, 0);
    }
    /// <summary>
    /// Converts through double and then narrows to float, so precision can be lost.
    /// </summary>
    public float getFloat(string member, float def)
    {
      object o = get(member);
      if (o == null)
        return def;
      else
        return (float)Convert.ToDouble(o);
    }
    /// <summary>
    /// Formats with the current culture, so a float may print with a comma as its decimal
    /// separator.
    /// </summary>
    public string getString(string member)
    {
      object o = get(member);
      if (o != null)
      {
        return String.Format("{0}", o);
      }
      else
        return "";
    }
    /// <summary>
    /// Gives null for a missing member and for any value that isn't a DTime. ReadMembers turns
    /// DateTime values into DTime, so dates read from the database do match.
    /// </summary>
    public DTime getDate(string member)
    {
      return get(member) as DTime;
    }
    public bool equals(string member, object value)
    {
      if (get(member) == null && value == null)
        return true;
      else if (get(member) != null)
      {
        // Uses the stored object's Equals, so the type counts: a stored 5u compared with an int 5
        // gives false.
        return get(member).Equals(value);
      }
      else
        return false;
    }
    /// <summary>
    /// Checks the raw key without dot parsing; a key stored with a null value still counts as
    /// present.
    /// </summary>
    public bool HasMember(string member)
    {
      return values_.ContainsKey(member);
    }
    public object get(string member)
    {
      string first, last;
      parseMemberName(member, out first, out last);
      // For "a.b": "a" is looked up here, then "b" goes to the value's own get if it implements
      // IMembers, or to getIMember otherwise.
      object result = values_.ContainsKey(first) ? values_[first] : null;
      if (last.Length == 0)
      {
        return result;
      }
      else
      { // member contents required
        if (result != null)
        {
          IMembers m = null;
          if (result.GetType().GetInterface("IMembers") != null)
            m = result as IMembers;
          else
            m = getIMember(first, result);
          if (m != null)
            return m.get(last);
        }
        return null;
      }
    }

    public void set(string member, object value)
    {
      string first, last;
      parseMemberName(member, out first, out last);
      if (last.Length == 0)
        values_[first] = value;
      else
      {
        // No intermediate object is created. If "a" is missing, the base getIMember returns null
        // and the dotted set does nothing.
        object o = get(first);
        IMembers m = null;
        if (o != null && o.GetType().GetInterface("IMembers") != null)
          m = o as IMembers;
        else
          m = getIMember(first, o);
        if (m != null)
        {
          m.set(last, value);
        }
      }
    }

    /// <summary>
    /// members maps a member name to a column name. Every mapping is read, and then "id" as UInt32.
    /// A missing column or a mismatched id type throws, which is caught and turned into false after
    /// earlier members were already set.
    /// </summary>
    public bool ReadMembers(IDataReader r, Dictionary<string, string> members)
    {
      try
      {
        // all the members required are read one by one
        foreach (string m in members.Keys)
        {
          string field = members[m];
          // DBNull is stored as null, so the getters return their defaults for it.
          object val = (r[field] == DBNull.Value) ? null : r[field];
          if ((val != null) && (val.GetType() == typeof(DateTime)))
          {
            val = new DTime((DateTime)val);
          }
          set(m, val);
        }
        Sql.ReadUInt(r, "id", ref id_);

        return true;
      }
      catch (Exception ex)
      {
      }
      return false;
    }

    public bool ReadAllMembers(IDataReader r)
    {
      try
      {
        int num = r.FieldCount;
        for ( int i = 0; i < num; i++)
        {
          string m = r.GetName(i);
          object val = (r[m] == DBNull.Value) ? null : r[m];
          if ((val != null) && (val.GetType() == typeof(DateTime)))
          {
            val = new DTime((DateTime)val);
          }
          set(m, val);
          // "id" is both stored in values_ and copied into id_.
          if (m == "id")
            Sql.ReadUInt(r, "id", ref id_);
        }
        return true;
      }
      catch (Exception ex)
      {
      }
      return false;
    }

    /// <summary>
    /// Builds an identity map for ReadMembers. Dictionary.Add throws on duplicate column names,
    /// such as two "id" columns from a join.
    /// </summary>
    public Dictionary<string, string> AllMembers(IDataReader r)
    {
      Dictionary<string, string> members = new Dictionary<string, string>();
      int num = r.FieldCount;
      for (int i = 0; i < num; i++)
      {
        string m = r.GetName(i);
        members.Add(m, m);
      }
      return members;
    }
  }
  #endregion
}

public static class SqlMacros
{
  #region SQL stuff
  /// <summary>
  /// The table name goes into the SQL text as it is given.
  /// </summary>
  public static IDbCommand LoadListSelect(IDbConnection conn, IDbTransaction tran, string table)
  {
    IDbCommand cmd = conn.CreateCommand();
    cmd.CommandType = CommandType.Text;
    cmd.CommandText = String.Format("SELECT * from {0}", table);
    cmd.Transaction = tran;
    return cmd;
  }
  /// <summary>
  /// The transaction defaults to null, so a command can be created without one.
  /// </summary>
  public static IDbCommand QueryCommand(this string query, IDbConnection conn, IDbTransaction tran = null)
  {
    IDbCommand cmd = conn.CreateCommand();
    cmd.CommandType = CommandType.Text;
    cmd.CommandText = query;
    cmd.Transaction = tran;
    return cmd;
  }
  public static IDbCommand ProcedureCommand(IDbConnection conn, IDbTransaction tran, string procName)
  {
    IDbCommand cmd = conn.CreateCommand();
    cmd.CommandType = CommandType.StoredProcedure;
    cmd.CommandText = procName;
    cmd.Transaction = tran;
    return cmd;
  }
  /// <summary>
  /// These extension wrappers allow cmd.ExecuteOnRow(...) and cmd.InsertRow(...).
  /// </summary>
  public static bool ExecuteOnRow(this IDbCommand cmd, ref string error)
  {
    return Sql.ExecuteOnRow(cmd, ref error);
  }
  public static bool InsertRow(this IDbCommand cmd, ref long id, ref string error)
  {
    return Sql.InsertRow(cmd, ref id, ref error);
  }
  #endregion

  /// <summary>
  /// Writes a value as a SQL literal. Null becomes the keyword null. Strings are quoted, with
  /// backslash and quote escaped by a backslash. DTime and DateTime use DTime's formatter with "-".
  /// Anything else is formatted with InvariantCulture, so 1.5 stays "1.5".
  /// </summary>
  public static string SqlValue(object value)
  {
    string v = "";
    if (value == null)
    {
      v = "null";
    }
    else
    {
      if (value.GetType() == typeof(string))
      {
        // Backslashes are doubled before quotes are escaped, so the added escapes aren't doubled
        // again; "it's" becomes 'it\'s'.
        v = "\'" + String.Format("{0}", value).Replace("\\", "\\\\").Replace("'", "\\'") + "\'";
      }
      else if (value.GetType() == typeof(DTime))
      {
        v = String.Format("'{0}'", DTime.Toyyyy_MM_ddHHmmSS(value as DTime, "-"));
      }
      else if (value.GetType() == typeof(DateTime))
      {
        v = String.Format("'{0}'", DTime.Toyyyy_MM_ddHHmmSS(new DTime((DateTime)value), "-"));
      }
      else
      {
        v = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", value);
      }
    }
    return v;
  }

  public static string SqlValue(object value, string name, DataModel.TableFormat format)
  {
    string v = "";
    if (value == null)
    {
      v = "null";
    }
    else if (format.FieldTypes.ContainsKey(name))
    {
      // Uses the format's declared type. A declared type other than Integer, Double, String or
      // Text gives an empty string.
      switch (format.FieldTypes[name])
      {
        case DataModel.TableFormat.Type.Integer:
        case DataModel.TableFormat.Type.Double:
          v = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", value);
          break;
        case DataModel.TableFormat.Type.String:
        case DataModel.TableFormat.Type.Text:
          v = String.Format("'{0}'", String.Format("{0}", value).Replace("\\", "\\\\").Replace("'", "\\'"));
          break;
      }
    }
    else
    {
      if (value.GetType() == typeof(string))
      {
        v = String.Format("'{0}'", String.Format("{0}", value).Replace("\\", "\\\\").Replace("'", "\\'"));
      }
      else
      {
        v = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", value);
      }
    }
    return v;
  }

  /// <summary>
  /// Leaves out any field named in exclude, which may be separated by ';', ',' or spaces. Returns
  /// "" when no field is left. With values {name:"x", id:3} and exclude "id", it returns "update t
  /// set name='x' where id = 3".
  /// </summary>
  public static string UpdateQuery(this string table, Dictionary<string, object> values, uint id, string exclude)
  {
    // values: associate to each field in the db the value specified
    string query = "";
    // exclude the fields not to be updated from the query
    List<string> exl = new List<string>(exclude.Split(new char[] { ';', ',', ' ' }));
    List<string> fields = new List<string>();

    #region field value pairs
    foreach (string field in values.Keys)
    {
      if (exl.Contains(field))
        continue;
      fields.Add(field + "=" + SqlValue(values[field]));
    }
    #endregion

    // fields must be strings like field1=value1, field2=value2
    if (fields.Count > 0)
    {
      query += "update " + table + " set ";
      query += String.Join(",", fields.ToArray());
      query += " where id = " + id.ToString();
    }
    return query;
  }

  #region Insert, Update, Fetch single row
  /// <summary>
  /// fields and values are filled in the same iteration, so each column stays aligned with its
  /// literal. The appended SELECT LAST_INSERT_ID() gives InsertRow its id.
  /// </summary>
  public static string InsertQuery(this string table, Dictionary<string, object> vals,
      string exclude)
  {
    List<string> fields = new List<string>();
    List<string> values = new List<string>();
    // exclude the fields not to be updated from the query
    List<string> exl = new List<string>(exclude.Split(new char[] { ';', ',', ' ' }));
    object o;

    foreach (string m in vals.Keys)
    {
      if (exl.Contains(m))
        continue;

      fields.Add(m);
      o = vals[m];
      values.Add(SqlValue(o));
    }

    // now produce the query
    string query = String.Format("INSERT INTO {0} ({1}) VALUES({2});SELECT LAST_INSERT_ID()",
        table, String.Join(",", fields.ToArray()),
        String.Join(",", values.ToArray()));
    // If every field is excluded, the text still has empty column and value lists.
    return query;
  }
  #endregion

}
