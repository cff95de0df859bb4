/*
 * Represents one dated event in a client's history, stored as a row of the operations table
 * through the IdObject base's named values. The nested Type enum is what the type column holds,
 * and Types maps each value except None to a display name. LoadList reads rows, while Save decides
 * between Update and Create by whether the object already has an id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using static Sql;
public class OperationOld : IdObject<OperationOld>
{
    static private Dictionary<Type, OType> types_;
    /// <summary>
    /// Built on first access and reused afterwards.
    /// </summary>
    static public Dictionary<Type, OType> Types
    {
        get
        {
            if (types_ == null)
            {
                types_ = new Dictionary<Type, OType>();
                types_.Add(Type.Enrolled, new OType("Enrolled", Type.Enrolled));
                types_.Add(Type.Discharged, new OType("Discharged", Type.Discharged));
                types_.Add(Type.EligibilityF, new OType("Eligibility F", Type.EligibilityF));
                types_.Add(Type.EligibilityR, new OType("Eligibility R", Type.EligibilityR));
                types_.Add(Type.EligibilityP, new OType("Eligibility P", Type.EligibilityP));
            }
            return types_;
        }
    }
    public OperationOld()
    {
    }
    public OperationOld(Type type, uint client, DateTime date)
    {
        set("type", (uint)type);
        set("client", client);
        set("date", new DTime(date));
    }
    public string TypeName
    {
        get
        {
            uint id = getUInt("type");
            // Types.ContainsKey runs first and builds the cache, so the direct types_ read after
            // it is not null. None and any value without an entry, e.g. a stored 9, give an empty
            // string.
            return Types.ContainsKey((Type)id) ? types_[(Type)id].Name : "";
        }
    }
    public Type OperationType
    {
        get
        {
            return (Type)getUInt("type");
        }
    }
    public DateTime Date
    {
        get
        {
            DTime dt = get("date") as DTime;
            // Drops the time of day, so comparisons on Date work on whole days.
            return dt.Date.Date;
        }
        set
        {
            set("date", new DTime(value));
        }
    }
    public uint Client
    {
        get
        {
            return getUInt("client");
        }
    }
    public enum Type
    {
        None,
        Enrolled,
        Discharged,
        EligibilityF,
        EligibilityR,
        EligibilityP
    }
    public class OType
    {
        Type type_;
        string name_ = "";
        public OType(string name, Type type)
        {
            name_ = name;
            type_ = type;
        }
        public string Name
        {
            get
            {
                return name_;
            }
        }
        public Type Id
        {
            get
            {
                return type_;
            }
        }
    }
    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }

    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }
    static public bool LoadList(uint client, IDbConnection conn, IDbTransaction tran, List_t result)
    {
        // Rows come back oldest first, so callers get the client's events in chronological order.
        var script = String.Format("select * from operations where client={0} order by date asc",client);
        return LoadList(SqlMacros.QueryCommand(script, conn, tran), result, null);
    }
    static public bool LoadList(IDbConnection conn, IDbTransaction tran, List_t result)
    {
        // Sorted by client and then date, so each client's events are contiguous and
        // chronological.
        var script = String.Format("select * from operations order by client asc, date asc");
        return LoadList(SqlMacros.QueryCommand(script, conn, tran), result, null);
    }
    public bool Remove(IDbConnection conn, IDbTransaction tran,ref string err)
    {
        bool ret = true;
        // An unsaved object (id 0) has no row to delete, and the method reports success without
        // touching the database.
        if (id_ != 0)
        {
            ret = ret ? Sql.ExecuteOnRow(SqlMacros.QueryCommand("delete from operations where id = " + id_, conn, tran), ref err) : ret;
        }
        return ret;
    }
    public bool Save(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        // A positive id means the row was saved before and is updated in place; id 0 inserts a new
        // row.
        return id_ > 0 ? Update(conn, tran,ref err) : Create(conn, tran,ref err);
    }
    public bool Update(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        string script = SqlMacros.UpdateQuery(
            "operations",
            values_,
            id_,
            "id");

        return Sql.ExecuteOnRow(SqlMacros.QueryCommand(script, conn, tran), ref err);
    }
    public bool Create(IDbConnection conn, IDbTransaction tran, ref string err)
    {
        bool ret = false;
        // Inserting only when id is 0 keeps one object from creating two rows; on success the
        // database-generated id is stored so later calls to Save update that row.
        if (id_ == 0)
        {
            string script = SqlMacros.InsertQuery(
                "operations",
                values_,
                "id");
            Int64 ins_id = 0;
            ret = Sql.InsertRow(SqlMacros.QueryCommand(script, conn, tran), ref ins_id, ref err);
            if (ret)
            {
                id_ = (uint)ins_id;
            }
        }
        return ret;
    }
}
