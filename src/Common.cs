/*
 * Keeps one shared database connection and builds the commands and parameters the data classes run
 * through it. Adapt builds its connection string from Global's settings and reopens the connection
 * whenever it is asked for one that is not open. DB passes query building and row execution on to
 * SqlMacros and Sql, and gives each parameter an @ prefix. DBItem saves a row by update or insert,
 * depending on whether it already has an id. FileNetworkItem stores and reads file bytes in the
 * files table by section and uid, over the shared connection.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using MySqlConnector;

// The connection to the centre's MariaDB database and the helpers the data classes share.
namespace CMN
{
  public class Adapt
  {
    static IDbConnection conn_ = null;
    public static string ConnectionString
    {
      get
      {
        // IgnoreCommandTransaction is a MySqlConnector option that makes a command ignore its
        // Transaction property, so commands built with or without tran both run on the open
        // connection.
        return String.Format("Server={0};User ID={1};Password={2};Database={3};IgnoreCommandTransaction=true",
          Global.Server, Global.UserId, Global.Password, Global.DataBase);
      }
    }
    // one connection for the whole program, opened again when it was closed or broken
    public static IDbConnection Open
    {
      get
      {
        // A closed or broken connection is disposed and replaced, so callers get an open one. If
        // Open throws, conn_ keeps the new unopened object, and the next call replaces it again.
        if (conn_ == null || conn_.State != ConnectionState.Open)
        {
          if (conn_ != null) conn_.Dispose();
          conn_ = new MySqlConnection(ConnectionString);
          conn_.Open();
        }
        return conn_;
      }
    }
  }

  public class DB
  {
    public static IDbTransaction BeginTransaction(IDbConnection conn)
    {
      return conn.BeginTransaction();
    }
    public static IDbCommand QueryCommand(string query, IDbConnection conn, IDbTransaction tran = null)
    {
      return SqlMacros.QueryCommand(query, conn, tran);
    }
    public static IDbCommand Select(string query, IDbConnection conn)
    {
      return SqlMacros.QueryCommand(query, conn, null);
    }
    public static void AddParam(IDbCommand cmd, string name, object value)
    {
      IDbDataParameter p = cmd.CreateParameter();
      p.ParameterName = "@" + name;
      // A C# null is sent as DBNull.Value, the ADO.NET marker for SQL NULL.
      p.Value = value ?? DBNull.Value;
      cmd.Parameters.Add(p);
    }
    public static bool ExecuteOnRow(IDbCommand cmd, ref string err)
    {
      return Sql.ExecuteOnRow(cmd, ref err);
    }
  }

  // A row of the table named after the class (DBTable), read whole.
  public abstract class DBItem<T> : Sql.IdObject<T> where T : DBItem<T>, new()
  {
    static string table_ = null;
    public static string DBTable
    {
      // With no name set, the table is the class name in lower case, so a class Child maps to
      // child. The static field belongs to each closed generic type, so each T keeps its own name.
      get { return table_ ?? typeof(T).Name.ToLower(); }
      set { table_ = value; }
    }
    public override bool Read(IDataReader r)
    {
      return ReadAllMembers(r);
    }
    public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
    {
      return true;
    }
    public bool Save(IDbConnection conn, IDbTransaction tran, ref string err)
    {
      // An id above zero means the row already exists and is updated by id. Otherwise the row is
      // inserted, and the new id from Sql.InsertRow is stored only when the insert succeeds.
      if (id_ > 0)
        return Sql.ExecuteOnRow(DB.QueryCommand(DBTable.UpdateQuery(values_, id_, "id"), conn, tran), ref err);
      long id = 0;
      bool ret = Sql.InsertRow(DB.QueryCommand(DBTable.InsertQuery(values_, "id"), conn, tran), ref id, ref err);
      if (ret) id_ = (uint)id;
      return ret;
    }
    public bool Remove(IDbConnection conn, IDbTransaction tran, ref string err)
    {
      return Sql.ExecuteOnRow(DB.QueryCommand("delete from " + DBTable + " where id=" + id_, conn, tran), ref err);
    }
  }

  // A file kept in the database, so that every desk sees it.
  public class FileNetworkItem
  {
    byte[] data_;
    public FileNetworkItem(byte[] data)
    {
      data_ = data;
    }
    public Image AsImage
    {
      // Decodes the bytes into a new Image on each read, or gives null when no bytes are held.
      get { return data_ == null ? null : Image.FromStream(new MemoryStream(data_)); }
    }
    public static FileNetworkItem Get(string section, string uid, bool b1, bool b2, object o)
    {
      IDbCommand cmd = DB.Select("select data from files where section=@section and uid=@uid", Adapt.Open);
      DB.AddParam(cmd, "section", section);
      DB.AddParam(cmd, "uid", uid);
      // ExecuteScalar gives null when no row matches, and the as-cast gives null for a non-byte
      // value, so either case returns null.
      byte[] data = cmd.ExecuteScalar() as byte[];
      return data == null ? null : new FileNetworkItem(data);
    }
    public static FileNetworkItem Save(string path, string section, bool b1, bool b2, string uid, object o)
    {
      byte[] data = File.ReadAllBytes(path);
      string err = "";
      // When the insert hits an existing unique key, only data is overwritten, so saving the same
      // key again replaces the file's bytes.
      IDbCommand cmd = DB.QueryCommand("insert into files(section,uid,data) values(@section,@uid,@data) on duplicate key update data=@data", Adapt.Open);
      DB.AddParam(cmd, "section", section);
      DB.AddParam(cmd, "uid", uid);
      DB.AddParam(cmd, "data", data);
      // Returns an item holding the bytes read from path only when ExecuteOnRow reports success,
      // otherwise null. File.ReadAllBytes throws when the path cannot be read.
      return DB.ExecuteOnRow(cmd, ref err) ? new FileNetworkItem(data) : null;
    }
  }
}
