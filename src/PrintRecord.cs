/*
 * Records each print of an item as a print_records row tagged with a type, the printed item's id,
 * a code and the current user. It reads those rows back for one type and item. LoadLastRecord
 * picks the row with the highest id, and UserName and PrintDate turn the stored user id and date
 * into display text.
 */
using System;
using System.Linq;
using System.Data;

using static Sql;
using CMN;
using TELBELIA.Persistence.Common;

public class PrintRecord : IdObject<PrintRecord>
{
    public static bool LoadLastRecord(IDbConnection conn, string type, uint printId, ref PrintRecord rec)
    {
        // The subquery picks the highest id for the type and item, so the last record is the last
        // one inserted. Single quotes in type are doubled before being placed in the SQL.
        string sql = string.Format("select * from print_records where id in ( select max(pr.id) from print_records pr where type = '{0}' and printId = {1})", (type ?? "").Replace("'", "''"), printId);

        return LoadOne(sql.QueryCommand(conn, null), ref rec);
    }
    public static bool LoadRecords(IDbConnection conn, string type, uint printId, List_t result)
    {
        // Cleared first so earlier contents never mix with this query's rows.
        result.Clear();
        string sql = string.Format("select * from print_records where type = '{0}' and printId = {1}", (type ?? "").Replace("'", "''"), printId);
        return LoadList(sql.QueryCommand(conn, null), result, null);
    }
    public PrintRecord()
        : base()
    {
    }
    public string Type
    {
        get
        {
            return getString("type");
        }
    }
    public string PrintCode
    {
        get
        {
            return getString("printCode");
        }
    }
    public uint PrintId
    {
        get
        {
            return getUInt("printId");
        }
    }
    public PrintRecord(string type, uint id, string code)
    {
        set("type", type);
        // An id of 0 is stored as null rather than as 0.
        if (id != 0) set("printId", id); else set("printId", null);
        if (code.Length > 0) set ("printCode", code); else set("printCode", code);
        set("userId", LocalUserFacade.CurrentUserId);
    }
    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }
    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }

    public bool Create(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool result = false;
        // Inserts only once, and the generated id is kept in id_.
        if (id_ == 0)
        {
            string sql = "print_records".InsertQuery(values_, "id date");
            long id = 0;
            result = sql.QueryCommand(conn, tran).InsertRow(ref id, ref err);
            if (result)
            {
                id_ = (uint)id;
            }
        }
        return result;
    }
    public string UserName
    {
        get
        {
            return LocalUserFacade.GetUserName((int)getUInt("userId"));
        }
    }
    public string PrintDate
    {
        get
        {
            return DTime.ToMMddyyyyHHmmSS(get("date") as DTime, "/");
        }
    }
}
