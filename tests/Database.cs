/*
 * Builds the test database once for the "db" collection and gives the tests small helpers over it:
 * Reset to empty the tables, Exec for SQL with positional parameters, and Child, All and Load to
 * make and read children through the program's own classes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using MySqlConnector;
using Xunit;

// The test database childcare_test, made from src/db/schema.sql through the program's own config.cfg.
[CollectionDefinition("db")]
public class DbCollection : ICollectionFixture<Db> { }

/// <summary>
/// xUnit creates a single Db, through DbCollection, for every class in the "db" collection and runs
/// those classes one at a time, so they share one database and this constructor runs once for all
/// of them.
/// </summary>
public class Db
{
  public Db()
  {
    Global.Config.Path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.cfg");
    Global.Config.Reconfig();
    // The environment variable, when set, replaces the default database name.
    Global.DataBase = Environment.GetEnvironmentVariable("CHILDCARE_TEST_DB") ?? "childcare_test";
    // Connects without a database so the test database can be dropped and created again before
    // schema.sql runs.
    using (var conn = new MySqlConnection(String.Format("Server={0};User ID={1};Password={2}", Global.Server, Global.UserId, Global.Password)))
    {
      conn.Open();
      new MySqlCommand(String.Format("DROP DATABASE IF EXISTS {0}; CREATE DATABASE {0}", Global.DataBase), conn).ExecuteNonQuery();
    }
    Exec(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", "schema.sql")));
  }

  // empties the tables that the tests fill
  public static void Reset()
  {
    // localuser and group are not in this list, so their rows from schema.sql stay.
    foreach (var t in "clients operations payment_plan pays print_records ratio vacations holdinfo ingroupinfo clientvisit pickupperson sign files".Split(' '))
      Exec("delete from " + t);
  }

  public static void Exec(string sql, params object[] args)
  {
    IDbCommand cmd = CMN.DB.QueryCommand(sql, CMN.Adapt.Open);
    for (int i = 0; i < args.Length; i++)
      CMN.DB.AddParam(cmd, "p" + i, args[i]);
    cmd.ExecuteNonQuery();
  }

  // a child made through ClientOld.Create, enrolled on the day given
  public static ClientOld Child(string last, string first, DateTime enrolled)
  {
    var conn = CMN.Adapt.Open;
    string err = "";
    var c = new ClientOld(last, first);
    Assert.True(c.Create(conn, null, ref err), err);
    Assert.True(new OperationOld(OperationOld.Type.Enrolled, c.Id, enrolled).Create(conn, null, ref err), err);
    // Returns a fresh copy read from the database, not the object that was created.
    return Load(c.Id);
  }

  // a child enrolled on the day given, in a group (0: none), with the columns given set
  public static ClientOld Child(string last, string first, DateTime enrolled, uint group, string set = null, params object[] args)
  {
    var c = Child(last, first, enrolled);
    if (group > 0) Exec("insert into ingroupinfo(client,gr,date) values(@p0,@p1,@p2)", c.Id, group, enrolled);
    // The id is bound last as @pN, where N is the count of args; for example, set "schedule=@p0"
    // with one argument gets "where id=@p1".
    if (set != null) Exec("update clients set " + set + " where id=@p" + args.Length, args.Concat(new object[] { c.Id }).ToArray());
    return Load(c.Id);
  }

  public static ClientOld.List_t All()
  {
    var list = new ClientOld.List_t();
    Assert.True(ClientOld.LoadAllClients(CMN.Adapt.Open, list));
    return list;
  }

  public static ClientOld Load(uint id)
  {
    var c = new ClientOld(id);
    Assert.True(c.Load(CMN.Adapt.Open, null));
    return c;
  }
}
