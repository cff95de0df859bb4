/*
 * Reads and writes the child-care tables through MapStorage and the shared DB helpers. Dictionary
 * tables are cached in static lists, one per entity type, loaded on first use. Visits, holds,
 * group memberships, sign records and pickup persons are queried on each call with @p0-style
 * parameters. ClientVisitFacade can gather a range of visits into a ClientVisitStorage for lookup
 * by client and day, or count them per weekday.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CMN;
using DBMapper;
using TELBELIA.DomainModel.ChildCare;

// Loading the child-care entities from their tables.
namespace TELBELIA.Persistence.ChildCare
{
  // a dictionary table named after its entity, loaded on first use
  public class DictFacade<T> where T : DictEntity, new()
  {
    /// <summary>
    /// This field is static for each closed generic type, so Race and County each keep their own
    /// list. The list stays cached until Load is called again.
    /// </summary>
    static List<T> values_ = null;
    public static void Load(IDbConnection conn)
    {
      values_ = MapStorage.Load<T>(conn, "select * from `" + typeof(T).Name.ToLower() + "` order by id");
    }
    public static List<T> Values
    {
      get
      {
        // The first read loads through Adapt.Open. Later reads return the cached list, so rows
        // added after that stay unseen until Load runs again.
        if (values_ == null) Load(Adapt.Open);
        return values_;
      }
    }
    // an empty entity when the id is not there
    public static T GetById(uint id)
    {
      // An unknown id gives a fresh entity, with Id 0 and a null Name, rather than null.
      return Values.FirstOrDefault(x => x.Id == id) ?? new T();
    }
  }
  public class RaceFacade : DictFacade<Race> { }
  public class SexFacade : DictFacade<Sex> { }
  public class CountyFacade : DictFacade<County> { }
  public class LivingArrangementFacade : DictFacade<LivingArrangement> { }
  public class PayerFacade : DictFacade<Payer> { }

  public class GroupFacade : DictFacade<Group>
  {
    public static List<Group> Groups { get { return Values; } }
    public static string FindName(uint id)
    {
      // An unknown id gives "", because the empty entity's Name is null.
      return GetById(id).Name ?? "";
    }
    public static string FindName(List<uint> ids)
    {
      // Ids {1, 5} named A and B give "A, B". An unknown id leaves an empty entry, as in "A, ".
      return String.Join(", ", ids.Select(FindName));
    }
  }

  public class PickupPersonFacade
  {
    public static List<PickupPerson> GetByClient(uint client, IDbConnection conn)
    {
      return MapStorage.Load<PickupPerson>(conn, "select * from pickupperson where clientid=@p0 order by id", client);
    }
    public static List<PickupPerson> GetActiveByClient(uint client, IDbConnection conn)
    {
      // Filters in memory after loading all of the client's persons.
      return GetByClient(client, conn).Where(x => x.IsActive).ToList();
    }
    public static IEnumerable<PickupPerson> LoadById(IDbConnection conn, uint id)
    {
      return MapStorage.Load<PickupPerson>(conn, "select * from pickupperson where id=@p0", id);
    }
    // a person for each name given; the mother and the father are parents
    public static void GenerateDefault(uint client, string mother, string father, string em1, string em2, IDbConnection conn, IDbTransaction tran)
    {
      // The order matters: the first two slots are the parents, and i < 2 below marks them as
      // such.
      string[] names = { mother, father, em1, em2 };
      for (int i = 0; i < names.Length; i++)
      {
        // Null or empty names are skipped, so a missing father still leaves both emergency
        // contacts as non-parents.
        if (String.IsNullOrEmpty(names[i])) continue;
        IDbCommand cmd = DB.QueryCommand("insert into pickupperson(clientid,name,isparent,isactive) values(@client,@name,@parent,1)", conn, tran);
        DB.AddParam(cmd, "client", client);
        DB.AddParam(cmd, "name", names[i]);
        DB.AddParam(cmd, "parent", i < 2 ? 1 : 0);
        cmd.ExecuteNonQuery();
      }
    }
  }

  // the visits of a range of dates: client -> date -> visit
  public class ClientVisitStorage
  {
    Dictionary<uint, Dictionary<DateTime, ClientVisit>> visits_ = new Dictionary<uint, Dictionary<DateTime, ClientVisit>>();
    public void Add(ClientVisit v)
    {
      if (!visits_.ContainsKey(v.ClientId)) visits_[v.ClientId] = new Dictionary<DateTime, ClientVisit>();
      // Keyed by the day with its time cut off, so a second visit on the same day replaces the
      // first.
      visits_[v.ClientId][v.Date.Date] = v;
    }
    public bool HasClient(uint client)
    {
      return visits_.ContainsKey(client);
    }
    public IEnumerable<DateTime> Dates(uint client)
    {
      // A client with no visits gives an empty sequence instead of throwing.
      return HasClient(client) ? visits_[client].Keys : Enumerable.Empty<DateTime>();
    }
    public ClientVisit Get(uint client, DateTime date)
    {
      ClientVisit v = null;
      // Gives null when the client has no visit on that day.
      if (HasClient(client)) visits_[client].TryGetValue(date.Date, out v);
      return v;
    }
  }

  public class ClientVisitFacade
  {
    public static readonly ClientVisitFacade Instance = new ClientVisitFacade();
    public List<ClientVisit> LoadById(IDbConnection conn, uint client, DateTime to)
    {
      // All of the client's visits up to and including to, oldest first, with no lower bound.
      return MapStorage.Load<ClientVisit>(conn, "select * from clientvisit where clientid=@p0 and date<=@p1 order by date", client, to);
    }
    public void Add(IDbConnection conn, ClientVisit v)
    {
      IDbCommand cmd = DB.QueryCommand("insert into clientvisit(clientid,date,afterschool) values(@client,@date,@afterschool)", conn);
      DB.AddParam(cmd, "client", v.ClientId);
      // Stored with the time cut off, to match the day keys ClientVisitStorage uses.
      DB.AddParam(cmd, "date", v.Date.Date);
      DB.AddParam(cmd, "afterschool", v.Afterschool ? 1 : 0);
      cmd.ExecuteNonQuery();
    }
    public void Remove(IDbConnection conn, ClientVisit v)
    {
      IDbCommand cmd = DB.QueryCommand("delete from clientvisit where id=@id", conn);
      DB.AddParam(cmd, "id", v.Id);
      cmd.ExecuteNonQuery();
    }
    public ClientVisitStorage Load(IDbConnection conn, DateTime from, DateTime to)
    {
      ClientVisitStorage storage = new ClientVisitStorage();
      foreach (ClientVisit v in LoadBetween(conn, from, to))
        storage.Add(v);
      return storage;
    }
    List<ClientVisit> LoadBetween(IDbConnection conn, DateTime from, DateTime to)
    {
      return MapStorage.Load<ClientVisit>(conn, "select * from clientvisit where date between @p0 and @p1", from, to);
    }
    // client -> visits on each weekday, index 0 = Monday
    public Dictionary<uint, int[]> LoadWeekdayStatistic(IDbConnection conn, DateTime from, DateTime to)
    {
      Dictionary<uint, int[]> result = new Dictionary<uint, int[]>();
      foreach (ClientVisit v in LoadBetween(conn, from, to))
      {
        if (!result.ContainsKey(v.ClientId)) result[v.ClientId] = new int[7];
        // DayOfWeek counts Sunday as 0. Adding 6 and taking mod 7 moves Monday to 0 and Sunday to
        // 6; Wednesday, 3, gives 9 % 7 = 2.
        result[v.ClientId][((int)v.Date.DayOfWeek + 6) % 7]++;
      }
      return result;
    }
  }

  public class ClientHoldFacade
  {
    public static readonly ClientHoldFacade Instance = new ClientHoldFacade();
    public bool OnHold(IDbConnection conn, uint client, DateTime date)
    {
      // A hold covers the date when it starts on or before the date and has no end or ends on or
      // after it. Only the id is selected, into DictEntity, to count the matching rows.
      return MapStorage.Load<DictEntity>(conn, "select id from holdinfo where client=@p0 and date<=@p1 and (dateto is null or dateto>=@p1)", client, date.Date).Count > 0;
    }
  }

  public class ClientGroupFacade
  {
    public static readonly ClientGroupFacade Instance = new ClientGroupFacade();
    public bool InGroup(IDbConnection conn, uint client, uint group, DateTime date)
    {
      // Membership is checked by the same dated rule as holds, for one client in one group.
      return MapStorage.Load<DictEntity>(conn, "select id from ingroupinfo where client=@p0 and gr=@p1 and date<=@p2 and (dateto is null or dateto>=@p2)", client, group, date.Date).Count > 0;
    }
  }

  public class SignFacade
  {
    public static readonly SignFacade Instance = new SignFacade();
    // type 0 = signed out (picked up), 1 = checked in; the days from and to included
    public List<Sign> LoadByClient(IDbConnection conn, DateTime from, DateTime to, uint client, int type)
    {
      // date(daterec) drops the time, so every record on the to day counts. The results come
      // oldest first.
      return MapStorage.Load<Sign>(conn, "select * from sign where clientid=@p0 and type=@p1 and date(daterec) between @p2 and @p3 order by daterec", client, type, from.Date, to.Date);
    }
  }

  public class ClientFacade
  {
    public static ClientOld GetById(uint id, IDbConnection conn)
    {
      ClientOld client = new ClientOld(id);
      // Returns null when ClientOld.Load reports failure.
      return client.Load(conn, null) ? client : null;
    }
  }
}
