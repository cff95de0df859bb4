/*
 * Reads and writes staff counts per day and per group in the ratio table. SetStaff10 and
 * SetStaff12 each upsert one column for a date and group inside their own transaction. Load reads
 * a date range and files each row into a Daily map, keyed first by calendar day and then by group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CMN;

public class RatioOld : CMN.DBItem<RatioOld>
{
  /// <summary>
  /// A two-level map from day to group to row; adding a second row for the same day and group
  /// replaces the first.
  /// </summary>
  public class Daily : Dictionary<DateTime, Dictionary<uint, RatioOld>>
  {
    public void Add(RatioOld r)
    {
      if (!ContainsKey(r.Date))
        this[r.Date] = new Dictionary<uint, RatioOld>();
      this[r.Date][r.GroupId] = r;
    }
    public RatioOld Get(DateTime date, uint group)
    {
      // Both keys are checked, so a missing day or a missing group gives null instead of a
      // KeyNotFoundException.
      if (ContainsKey(date) && this[date].ContainsKey(group))
        return this[date][group];
      return null;
    }
  }

  static bool SetStaff(DateTime dt, uint group, Int32 value, IDbConnection conn,
      string field, ref string err)
  {
    // The upsert changes only the named column, so setting staff10 keeps any staff12 already
    // stored for that date and group. The column name is formatted into the text because it can't
    // be passed as a parameter, and only the two wrappers below supply it.
    string query = "insert into ratio(date,{0},gr) values(@date,@value,@gr) on duplicate key update {0}=@value";
    query = String.Format(query, field);
    IDbTransaction tran = DB.BeginTransaction(conn);
    IDbCommand cmd = DB.QueryCommand(query, conn, tran);
    DB.AddParam(cmd, "date", dt);
    DB.AddParam(cmd, "gr", group);
    DB.AddParam(cmd, "value", value);
    bool res = DB.ExecuteOnRow(cmd, ref err);

    // The transaction is committed only when the execution reports success; otherwise it is rolled
    // back.
    if (res)
    {
      tran.Commit();
    }
    else
    {
      tran.Rollback();
    }
    return res;
  }

  public static bool SetStaff10(DateTime dt, uint group, Int32 value,
      IDbConnection conn, ref string err)
  {
    return SetStaff(dt, group, value, conn, "staff10", ref err);
  }
  public static bool SetStaff12(DateTime dt, uint group, Int32 value,
      IDbConnection conn, ref string err)
  {
    return SetStaff(dt, group, value, conn, "staff12", ref err);
  }

  public Int32 Staff10 { get { return getInt("staff10"); } }
  public Int32 Staff12 { get { return getInt("staff12"); } }
  public uint GroupId { get { return getUInt("gr"); } }
  /// <summary>
  /// Cutting off the time of day makes rows from the same day share one key in Daily.
  /// </summary>
  public DateTime Date { get { return getDate("date").Date; } }
  public static bool Load(IDbConnection conn, DateTime from, DateTime to, Daily result)
  {
    // "between" includes both ends, so a from and to on the same date still match rows of that
    // date.
    string query = "select * from ratio where date between @dfrom and @dto";
    IDbCommand cmd = DB.Select(query, conn);
    DB.AddParam(cmd, "dfrom", from);
    DB.AddParam(cmd, "dto", to);

    List_t list = new List_t();
    bool stat = LoadList(cmd, list);
    // Rows are merged into result, and entries already there stay unless a row has the same day
    // and group; if the load fails, result is not touched.
    if (stat)
      foreach (RatioOld r in list)
      {
        result.Add(r);
      }
    return stat;
  }
}
