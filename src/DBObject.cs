/*
 * Succeeds without initializing any members, and reads a row by delegating to ReadAllMembers.
 */
using static Sql;
using System.Data;

public class DBObject: IdObject<DBObject>
{
    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
        return true;
    }
    public override bool Read(IDataReader r)
    {
        return ReadAllMembers(r);
    }

}
