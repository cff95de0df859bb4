/*
 * ClientOld holds one row of the clients table plus four related collections: operations, pay
 * plans, holds and group memberships. Objects are filled in one of two ways. Load followed by
 * InitMembers queries the data for a single client. LoadAllClients uses ClientMemberInitializer,
 * which loads every related table once and hands the rows out by client id. Enrollment, activity
 * and eligibility are not stored; they are worked out each time by scanning the operation history
 * in date order. The static constructor builds the member-to-column map that Read, FieldName and
 * UpdateMember rely on. ClientExport is a separate plain record of string fields.
 */
using System.Data;
using System;
using CMN;
using static Sql;

using TELBELIA.Persistence.ChildCare;
using TELBELIA.DomainModel.ChildCare;
using System.Collections.Generic;
using System.Linq;

public class ClientOld : IdObject<ClientOld>
{

  /// <summary>
  /// One hold period for a client, from Date to DateTo. Load either filters by client or reads the
  /// whole table into the caller's list.
  /// </summary>
  public class HoldInfo : CMN.DBItem<HoldInfo>
  {
    public uint ClientId { get { return getUInt("client"); } }
    public DTime Date { get { return getDate("date"); } }
    public DTime DateTo { get { return getDate("dateto"); } }
    public static bool Load(IDbConnection conn, List_t result, uint client)
    {
      return LoadList(CMN.DB.QueryCommand("select * from " + DBTable + " where client=" + client, conn), result);
    }
    public static bool Load(IDbConnection conn, List_t result)
    {
      return LoadList(CMN.DB.QueryCommand("select * from " + DBTable, conn), result);
    }
  }
  /// <summary>
  /// One membership of a client in group Group over the range Date to DateTo, loaded the same way
  /// as HoldInfo.
  /// </summary>
  public class InGroupInfo : CMN.DBItem<InGroupInfo>
  {
    public uint ClientId { get { return getUInt("client"); } }
    public DTime Date { get { return getDate("date"); } }
    public DTime DateTo { get { return getDate("dateto"); } }
    public uint Group { get { return getUInt("gr"); } }
    public static bool Load(IDbConnection conn, List_t result, uint client)
    {
      return LoadList(CMN.DB.QueryCommand("select * from " + DBTable + " where client=" + client, conn), result);
    }
    public static bool Load(IDbConnection conn, List_t result)
    {
      return LoadList(CMN.DB.QueryCommand("select * from " + DBTable, conn), result);
    }
  }
  /// <summary>
  /// These four collections start empty and are filled only by InitMembers or
  /// ClientMemberInitializer.InitList; the constructors never touch them.
  /// </summary>
  CMN.DBItem<InGroupInfo>.List_t ingroup_ = new CMN.DBItem<InGroupInfo>.List_t();
  CMN.DBItem<HoldInfo>.List_t onhold_ = new CMN.DBItem<HoldInfo>.List_t();
  PayPlanOld.DateDict_t plans_ = new PayPlanOld.DateDict_t();
  BaseObject<OperationOld>.List_t operations_ = new BaseObject<OperationOld>.List_t();

  /// <summary>
  /// Builds memberFields before any instance or static member is used, so Read and FieldName always
  /// find the map.
  /// </summary>
  static ClientOld()
  {
    InitFieldNames();
  }

  public bool OnHold(DateTime dt)
  {
    return HoldInfoOnDate(dt) != null;
  }
  /// <summary>
  /// Returns the first hold, in list order, whose range contains dt according to DTime.IsBetween.
  /// When holds overlap, the one loaded earlier wins.
  /// </summary>
  public HoldInfo HoldInfoOnDate(DateTime dt)
  {
    foreach(HoldInfo hi in onhold_)
    {
      if(DTime.IsBetween(dt, hi.Date,hi.DateTo)) return hi;
    }
    return null;
  }
  public bool InGroup(uint group, DateTime dt)
  {
    foreach (InGroupInfo ig in ingroup_)
    {
      if(ig.Group == group)
      {
        if (DTime.IsBetween(dt, ig.Date, ig.DateTo)) return true;
      }
    }
    return false;
  }
  /// <summary>
  /// Uses an overlap test, not containment, so a membership touching any part of from..to counts.
  /// </summary>
  public bool InGroup(uint group, DateTime from, DateTime to)
  {
    foreach (InGroupInfo ig in ingroup_)
    {
      if (ig.Group == group)
      {
        if (DTime.HasIntersection(from, to, ig.Date, ig.DateTo)) return true;
      }
    }
    return false;
  }
  public bool InGroup(uint group)
  {
    return InGroup(group, DateTime.Now.Date);
  }
  /// <summary>
  /// Checks every group known to GroupFacade against today's date and builds a new list on each
  /// access.
  /// </summary>
  public List<uint> GroupsOfClient
  {
    get
    {
      List<uint> res = new List<uint>();
      foreach (var gr in GroupFacade.Groups)
      {
        if (InGroup(gr.Id)) res.Add(gr.Id);
      }
      return res;
    }
  }
  /// <summary>
  /// Sets only the id; Load must run to fill the fields, and InitMembers to fill the collections.
  /// </summary>
  public ClientOld(uint id)
  {
    id_ = id;
  }

  /// <summary>
  /// The id stays 0, which is what lets Create insert the row.
  /// </summary>
  public ClientOld(string lastName, string firstName)
  {
    LastName = lastName;
    FirstName = firstName;
  }
  public ClientOld()
  {
  }
  public PayPlanOld.DateDict_t Plans
  {
    get
    {
      return plans_;
    }
  }
  public BaseObject<OperationOld>.List_t Operations
  {
    get
    {
      return operations_;
    }
  }
  /// <summary>
  /// Buckets operations by their Date and rebuilds the dictionary on every access. Key order is not
  /// guaranteed, so callers sort the keys before walking them.
  /// </summary>
  public Dictionary<DateTime, BaseObject<OperationOld>.List_t> OperDict
  {
    get
    {
      Dictionary<DateTime, BaseObject<OperationOld>.List_t> result= new Dictionary<DateTime, BaseObject<OperationOld>.List_t>();
			foreach (OperationOld oper in operations_)
      {
        if (!result.ContainsKey(oper.Date)) result.Add(oper.Date, new BaseObject<OperationOld>.List_t());
        result[oper.Date].Add(oper);
      }
      return result;
   }
  }
  public CMN.DBItem<HoldInfo>.List_t OnHoldList
  {
    get
    {
      return onhold_;
    }

  }

  public CMN.DBItem<InGroupInfo>.List_t InGroupList
  {
    get
    {
      return ingroup_;
    }
  }
  /// <summary>
  /// Returns false without querying when the id is 0. It reads only the clients row, so the related
  /// collections need InitMembers as well.
  /// </summary>
  public bool Load(IDbConnection conn,IDbTransaction tran)
  {
    if (id_ != 0)
    {
      IDbCommand cmd = SqlMacros.QueryCommand("select * from clients where id=" + id_.ToString(), conn, tran);
      return Sql.LoadOne(cmd, this);
    }
    else
        return false;
  }
  /// <summary>
  /// A nine-character value gets dashes after the third and fifth characters, so "123456789"
  /// becomes "123-45-6789". Null and other lengths come back unchanged.
  /// </summary>
  public string SSNReport
  {
    get
    {
      string ssn = getString("SSN");
      if (ssn != null)
      {
        if (ssn.Length == 9)
        {
          string v = ssn.Substring(0, 3);
          v += "-" + ssn.Substring(3, 2);
          v += "-" + ssn.Substring(5);
          ssn = v;
        }
      }
      return ssn;
    }
  }
  public string FullName { get { return string.Format("{0}, {1}", LastName, FirstName); } }

  /// <summary>
  /// The column is written first, and the in-memory value is updated only when ExecuteOnRow
  /// succeeds, so memory never runs ahead of the database.
  /// </summary>
  public bool UpdateMember(IDbConnection conn,IDbTransaction tran,  string member, object newValue, ref string err)
  {
    // "Schedule.N" edits one character of the seven-character schedule string. Only the single
    // digit after the dot is read, and newValue must be a boxed int. Example: stored "1 10000"
    // with "Schedule.3" and 1 becomes "1010000", then "1011000".
    if (member.StartsWith("Schedule."))
    {
      int idx = Convert.ToInt32(member.Substring(9, 1));
      string s = getString("schedule").Replace(" ","0");
      // A missing or shorter schedule restarts from all zeros, so the substring at idx + 1 stays
      // in range for indexes 0 to 6.
      if (s.Length < 7) s = "0000000";
      s = s.Substring(0, idx) + ((int)newValue==1 ? "1" : "0") + s.Substring(idx + 1);
      newValue = s;
      member = "schedule";
    }
    string qset = string.Format("update clients set {0} = {1} where id = {2}", FieldName(member), SqlMacros.SqlValue(newValue), id_);

    if (Sql.ExecuteOnRow(SqlMacros.QueryCommand(qset, conn, tran), ref err))
    {
      set(member, newValue);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Runs only for a new object (id 0) and returns false for one that already has an id.
  /// </summary>
  public bool Create(IDbConnection conn, IDbTransaction tran, ref string err)
  {
    if (id_ == 0)
    {
      try
      {
        // The names are passed as parameters, and LAST_INSERT_ID in the same batch returns the
        // generated key, which InsertRow places in newId.
        string qinsert = "insert into clients(firstname,lastname) values(@firstname,@lastname);SELECT LAST_INSERT_ID();";
        long newId = 0;
        IDbCommand cmd = SqlMacros.QueryCommand(qinsert, conn, tran);
        IDbDataParameter pFirst = cmd.CreateParameter();
        pFirst.ParameterName = "@firstname";
        pFirst.Value = (object)FirstName ?? DBNull.Value;
        cmd.Parameters.Add(pFirst);
        IDbDataParameter pLast = cmd.CreateParameter();
        pLast.ParameterName = "@lastname";
        pLast.Value = (object)LastName ?? DBNull.Value;
        cmd.Parameters.Add(pLast);
        if (Sql.InsertRow(cmd, ref newId, ref err))
        {
          id_ = (uint)newId;
          return true;
        }
      }
      catch (Exception ex)
      {
        // The exception text is put in front of any message InsertRow already left in err.
        err = "Error: " + ex.Message + "\n" + err;
      }
    }
    return false;
  }

  /// <summary>
  /// Maps member names to column names. ReadMembers uses it when loading a row, and FieldName uses
  /// it to build update statements.
  /// </summary>
  static Dictionary<string,string> memberFields = null;

  static void InitFieldNames()
  {
    memberFields = new Dictionary<string, string>();

    memberFields.Add("FirstName", "firstName");
    memberFields.Add("LastName", "lastName");
    memberFields.Add("MidName", "midName");
    memberFields.Add("DBirth", "d_birth");
    memberFields.Add("Address", "address");
    memberFields.Add("City", "city");
    memberFields.Add("Room", "room");
    memberFields.Add("State", "state");

    memberFields.Add("MotherPhoneC", "MotherPhoneC");
    memberFields.Add("FatherPhoneC", "FatherPhoneC");

    memberFields.Add("MotherPhoneExtC", "MotherPhoneExtC");
    memberFields.Add("FatherPhoneExtC", "FatherPhoneExtC");
    memberFields.Add("Zip", "zip");
    memberFields.Add("County", "county");
    memberFields.Add("Sex", "sex");
    memberFields.Add("Race", "race");
    memberFields.Add("SSN", "ssn");
    memberFields.Add("Medicaid", "medicaid");
    memberFields.Add("Medicare", "medicare");
    memberFields.Add("MedicaidA", "medicaidA");
    memberFields.Add("MedicaidB", "medicaidB");
    memberFields.Add("MedicaidD", "medicaidD");
    memberFields.Add("PrivateInsurance", "privInsurance");
    memberFields.Add("Indigent", "indigent");
    memberFields.Add("PrivatePay", "privpay");
    memberFields.Add("FatherEmail", "FatherEmail");
    memberFields.Add("MotherEmail", "MotherEmail");
    memberFields.Add("EmEmail1", "EmEmail1");
    memberFields.Add("EmEmail2", "EmEmail2");

    memberFields.Add("EmName1", "emname1");
    memberFields.Add("EmPhone1H", "emphone1h");
    memberFields.Add("EmPhone1W", "emphone1w");
    memberFields.Add("EmPhoneExt1H", "emphoneext1h");
    memberFields.Add("EmPhoneExt1W", "emphoneext1w");
    memberFields.Add("EmRel1", "emrel1");
    memberFields.Add("EmName2", "emname2");
    memberFields.Add("EmPhone2H", "emphone2h");
    memberFields.Add("EmPhone2W", "emphone2w");
    memberFields.Add("EmPhoneExt2H", "emphoneext2h");
    memberFields.Add("EmPhoneExt2W", "emphoneext2w");
    memberFields.Add("EmRel2", "emrel2");
    memberFields.Add("FatherName", "FatherName");
    memberFields.Add("FatherPhoneH", "FatherPhoneH");
    memberFields.Add("FatherPhoneW", "FatherPhoneW");
    memberFields.Add("FatherPhoneExtH", "FatherPhoneExtH");
    memberFields.Add("FatherPhoneExtW", "FatherPhoneExtW");
    memberFields.Add("MotherName", "MotherName");
    memberFields.Add("MotherPhoneH", "MotherPhoneH");
    memberFields.Add("MotherPhoneW", "MotherPhoneW");
    memberFields.Add("MotherPhoneExtH", "MotherPhoneExtH");
    memberFields.Add("MotherPhoneExtW", "MotherPhoneExtW");
    memberFields.Add("allergies", "allergies");
    memberFields.Add("r_address", "r_address");
    memberFields.Add("r_city", "r_city");
    memberFields.Add("r_room", "r_room");
    memberFields.Add("r_state", "r_state");
    memberFields.Add("r_zip", "r_zip");
    memberFields.Add("r_county", "r_county");
    memberFields.Add("schedule", "schedule");
    memberFields.Add("immdate", "immdate");
    memberFields.Add("agreementdate", "agreementdate");
    memberFields.Add("livingType", "livingType");
    memberFields.Add("livingOther", "livingOther");
    memberFields.Add("code", "code");
    memberFields.Add("msg", "msg");
    memberFields.Add("note", "note");
    memberFields.Add("hospital", "hospital");
    memberFields.Add("pcp", "pcp");
    memberFields.Add("pcp_phone", "pcp_phone");
    memberFields.Add("caps", "caps");
  }

  public string Schedule { get { return getString("schedule"); } }
  /// <summary>
  /// Setting false stores null rather than 0.
  /// </summary>
  public bool IsCaps { get { return getBool("caps"); } set { if (value) set("caps", 1); else set("caps", null); } }

  public string RaceName
  {
    get
    {
      uint code = getUInt("Race");
      return RaceFacade.GetById(code).Name;
    }
  }

  public string RaceShortName
  {
    get
    {
      uint code = getUInt("Race");
      return RaceFacade.GetById(code).Abbreviation;
    }
  }
  /// <summary>
  /// Formats the first two values from DTime.AgeMonths as "a.b" and then strips ".0". For example
  /// [3,0] gives "3" and [3,4] gives "3.4".
  /// </summary>
  public string AgeInfo
  {
    get
    {
      int[] ages = DTime.AgeMonths(DateTime.Now.Date, getDate("DBirth"));
      return string.Format("{0}.{1}", ages[0], ages[1]).Replace(".0", "");
    }
  }
  public string BirthdayInfo { get { return DTime.ToMMddyyyy(getDate("DBirth"),"/"); } }
  /// <summary>
  /// Counts whole 365-day periods and ignores leap days, so 730 days gives 2. Returns 0 when no
  /// birth date is stored.
  /// </summary>
  public int AgeOnDate(DateTime dt)
  {
    DTime dtBirth = get("DBirth") as DTime;
    if (dtBirth == null) return 0;
    return (int)((dt - dtBirth.Date).TotalDays / 365);
  }
  public override IMembers getIMember(string member, object val)
  {
    return null;
  }

  /// <summary>
  /// Unknown member names map to an empty string.
  /// </summary>
  static public string FieldName(string memberName)
  {
    return memberFields.ContainsKey(memberName) ? memberFields[memberName] : "";
  }


  /// <summary>
  /// Loads every client with all related data and then filters in memory. results is cleared first
  /// and stays empty when the load fails.
  /// </summary>
  static public bool LoadActiveClients(DateTime from,DateTime to, IDbConnection conn, BaseObject<ClientOld>.List_t results)
  {
    results.Clear();
    BaseObject<ClientOld>.List_t tmp = new BaseObject<ClientOld>.List_t();
    bool bretn = LoadAllClients(conn, tmp);
    if (bretn)
    {
      FilterActive(tmp, results,from,to);
    }
    return bretn;
  }

  static public bool LoadActiveClients(DateTime day,IDbConnection conn, BaseObject<ClientOld>.List_t results)
  {
    results.Clear();
    BaseObject<ClientOld>.List_t tmp = new BaseObject<ClientOld>.List_t();
    bool bretn = LoadAllClients(conn, tmp);
    if (bretn)
    {
      FilterActive(tmp, results,day);
    }
    return bretn;
  }

  static public void FilterActive(BaseObject<ClientOld>.List_t source, BaseObject<ClientOld>.List_t results, DateTime day)
  {
    FilterActive(source, results, day, 0);
  }

  /// <summary>
  /// Tests only two days, day and day plus futureDays, not the days in between. With futureDays 0
  /// the same day is tested twice.
  /// </summary>
  static public void FilterActive(BaseObject<ClientOld>.List_t source, BaseObject<ClientOld>.List_t results, DateTime day, int futureDays)
  {
    foreach (ClientOld client in source)
    {
      if (client.IsActive(day) || client.IsActive(day.AddDays(futureDays)))
      {
        results.Add(client);
      }
    }
  }

  /// <summary>
  /// Appends to results without clearing it first.
  /// </summary>
  static public void FilterInActive(BaseObject<ClientOld>.List_t source, BaseObject<ClientOld>.List_t results, DateTime day)
  {
    foreach (ClientOld client in source)
    {
      if (!client.IsActive(day))
      {
        results.Add(client);
      }
    }
  }

  public bool IsActiveNow
  {
    get
    {
      return IsActive(DateTime.Now.Date);
    }
  }
  
  static public void FilterActive(BaseObject<ClientOld>.List_t source, BaseObject<ClientOld>.List_t results, DateTime from, DateTime to)
  {
    foreach (ClientOld client in source)
    {
      if (client.IsActive(from, to))
      {
        results.Add(client);
      }
    }
  }

  /// <summary>
  /// Ordered by last name, then first name. While SlowLoading is set, Initializer is null, so
  /// LoadList gets no bulk initializer.
  /// </summary>
  static public bool LoadAllClients(IDbConnection conn, BaseObject<ClientOld>.List_t results)
  {
    results.Clear();
    return BaseObject<ClientOld>.LoadList(SqlMacros.QueryCommand("select * from clients order by lastname,firstname", conn), results,ClientMemberInitializer.Initializer);
  }
  /// <summary>
  /// Walks every day from dt1 to dt2 inclusive, in whole-day steps from dt1's time of day, and
  /// stops at the first active day. Each step calls EnrollDates, which rebuilds OperDict. Returns
  /// false when dt1 is after dt2.
  /// </summary>
  public bool IsActive(DateTime dt1,DateTime dt2)
  {
    for (DateTime dt = dt1; dt <= dt2; dt = dt.AddDays(1))
    {
      if (IsActive(dt)) return true;
    }
    return false;
  }

  /// <summary>
  /// Active means an enrollment is found on or before dt, and the end date is either null or later
  /// than dt.
  /// </summary>
  public bool IsActive(DateTime dt)
  {
    DTime[] dts = EnrollDates(dt);
    return dts[0] != null && (dts[1]== null || dts[1].Date > dt);
  }
  public string FirstName { get { return getString("FirstName"); } set { set("FirstName", value); } }
  public string LastName { get { return getString("LastName"); } set { set("LastName", value); } }
  public string MidName { get { return getString("MidName"); } set { set("MidName", value); } }
  public string SSN { get { return getString("SSN"); } set { set("SSN", value); } }
  public uint RaceId { get { return getUInt("Race"); } set { set("Race", value); } }
  public uint SexId { get { return getUInt("Sex"); } set { set("Sex", value); } }
  /// <summary>
  /// Stored as a DTime but exposed as a date only, with no time of day.
  /// </summary>
  public DateTime? DBirth { get { var dt = getDate("DBirth"); return dt != null ? dt.Value.Date : (DateTime?)null;} set { set("DBirth", value == null ? null : new DTime(((DateTime)value))); } }
  public string Code { get { return getString("code"); } set { set("code", value); } }
  public string FatherName { get { return getString("FatherName"); } set { set("FatherName", value); } }
  public string MotherName { get { return getString("MotherName"); } set { set("MotherName", value); } }

  /// <summary>
  /// A static switch that affects every later LoadAllClients call in the process.
  /// </summary>
  static public bool SlowLoading = false;
  /// <summary>
  /// Fills the related collections for a whole batch of clients using four table-wide queries,
  /// however many clients there are. The instance is created lazily and reused.
  /// </summary>
  public class ClientMemberInitializer : MemberInitializer<ClientOld>
  {
    private static ClientMemberInitializer initializer_ = null;
    public static ClientMemberInitializer Initializer { get { if (SlowLoading) return null; return initializer_ ?? (initializer_ = new ClientMemberInitializer()); } }
    public override void InitList(IDbConnection conn,IDbTransaction tran, List<ClientOld> tmp, List<ClientOld> results)
    {
      BaseObject<OperationOld>.List_t operations = new BaseObject<OperationOld>.List_t();
      CMN.DBItem<InGroupInfo>.List_t inGroups = new CMN.DBItem<InGroupInfo>.List_t();
      CMN.DBItem<HoldInfo>.List_t holds = new CMN.DBItem<HoldInfo>.List_t();
      BaseObject<PayPlanOld>.List_t plans = new BaseObject<PayPlanOld>.List_t();

      // Each load runs only if the ones before it succeeded, so the first failure skips the rest.
      bool bretn = OperationOld.LoadList(conn,tran, operations);
      bretn = bretn ? InGroupInfo.Load(conn, inGroups) : bretn;
      bretn = bretn ? HoldInfo.Load(conn,  holds) : bretn;
      bretn = bretn ? PayPlanOld.LoadList(conn, null,  plans) : bretn;
      if (bretn)
      {
        // Groups each table by client id once, so each client gets a dictionary lookup instead of
        // a scan of every row.
        Dictionary<uint, List<OperationOld>> odict = operations.GroupBy(x => x.Client).ToDictionary(x => x.Key,x => x.ToList());
        Dictionary<uint, List<PayPlanOld>> pdict = plans.GroupBy(x => x.Client).ToDictionary(x => x.Key, x => x.ToList());
        Dictionary<uint, List<HoldInfo>> holddict = holds.GroupBy(x => x.ClientId).ToDictionary(x => x.Key, x => x.ToList());
        Dictionary<uint, List<InGroupInfo>> groupdict = inGroups.GroupBy(x => x.ClientId).ToDictionary(x => x.Key, x => x.ToList());
        // Each client's lists are cleared before being filled, and a client with no rows in a
        // table ends up with an empty collection.
        tmp.ForEach(x =>
        {
          x.operations_.Clear();
          if (odict.ContainsKey(x.Id))
            x.operations_.AddRange(odict[x.Id]);
          x.plans_.Clear();
          if (pdict.ContainsKey(x.Id))
          {
            foreach (PayPlanOld p in pdict[x.Id])
            {
              x.plans_.Add(p.Date, p);
            }
          }
          x.onhold_.Clear();
          if (holddict.ContainsKey(x.Id))
            x.onhold_.AddRange(holddict[x.Id]);
          x.ingroup_.Clear();
          if (groupdict.ContainsKey(x.Id))
            x.ingroup_.AddRange(groupdict[x.Id]);
          results.Add(x);
        });
      }
      else
      {
        // Throws instead of returning false, so the failure reaches the caller of LoadAllClients
        // as an exception.
        throw new Exception("Can't load client's data");
      }
    }
  }
	/// <summary>
	/// For living type 4 with a non-empty livingOther, the free text is added in brackets: a name
	/// "X" with text "abc" gives "X[abc]". An unknown id gives an empty name.
	/// </summary>
	public string LivingArrangementText { get {
		var id = getUInt("livingType");
		var r = LivingArrangementFacade.GetById(id);
		var result = r == null ? string.Empty : r.Name;
		if (id == 4 && getString("livingOther").Length > 0)
			result += "[" + getString("livingOther") + "]";
		return result;
	} }
	/// <summary>
	/// Returns an empty string when CountyFacade has no entry for the stored id.
	/// </summary>
	public string CountyName {get {
		  var id = getUInt("County");
		  var r = CountyFacade.GetById(id);
		 return r == null ? string.Empty : r.Name; } }
  /// <summary>
  /// Copies the reader's columns into members through the memberFields map.
  /// </summary>
  public override bool Read(IDataReader r)
  {
    return ReadMembers(r, memberFields);
  }

  public string CurrentPlanText
  {
    get 
    {
      // Takes whatever plan PayPlanOld.DateDict_t.WeekPlan returns for today, or an empty string
      // when there is none.
      PayPlanOld plan = Plans.WeekPlan(DateTime.Now.Date);
      return plan == null ? "" : plan.FullText; 
    }
  }
  public string CurrentGroupText
  {
    get
    {
      return GroupFacade.FindName(this.GroupsOfClient);

    }
  }
  public string CurrentHoldText
  {
    get
    {
        // Only a hold covering today produces text.
        HoldInfo hi = HoldInfoOnDate(DateTime.Now.Date);
      return hi == null ? "" : DTime.IntervalText(hi.Date, hi.DateTo); 
    }
  }
  public string CurrentPlanDate
  {
    get
    {
      PayPlanOld plan = Plans.WeekPlan(DateTime.Now.Date);
      return plan == null ? "" : DTime.ToMMddyyyy(plan.Date,"/");
    }
  }

  /// <summary>
  /// Returns the earliest plan date, or null when there are no plans.
  /// </summary>
  public DTime FirstPlanDate
  {
    get
    {
      List<DateTime> dates= plans_.Keys.ToList();
      dates.Sort();
      return dates.Count > 0 ? new DTime(dates[0]) : null;
    }
  }

  /// <summary>
  /// Walks operations in ascending date order. Every Enrolled operation on or before dt sets the
  /// start and clears the end, and every Discharged operation on or before dt sets the end.
  /// Example: enrolled on day 1, discharged on day 10, re-enrolled on day 20. For dt on day 15 the
  /// result is [1, 10]; for dt on day 25 it is [20, null]. Operations sharing a date are taken in
  /// list order.
  /// </summary>
  public DTime[] EnrollDates(DateTime dt)
  {
    DTime[] result = new DTime[2];

    Dictionary<DateTime, BaseObject<OperationOld>.List_t> odict = OperDict;
		List<DateTime> dates = odict.Keys.ToList(); dates.Sort();

    for (int i = 0; i < dates.Count; ++i)
    {
      foreach (OperationOld oper in odict[dates[i]])
      {
        if(oper.Date <= dt && oper.OperationType==OperationOld.Type.Enrolled)
        {
          result[1] = null;
          result[0] = new DTime(oper.Date);
        }
        if (oper.OperationType == OperationOld.Type.Discharged)
        {
          if(oper.Date <= dt)
          {
						result[1] = new DTime(oper.Date);
          }
        }
      }
    }
    return result;
  }


  /// <summary>
  /// The last eligibility-type operation dated on or before dt wins. Returns None when there is no
  /// such operation.
  /// </summary>
  public OperationOld.Type Eligibility(DateTime dt)
  {
    OperationOld.Type oet = OperationOld.Type.None;
    Dictionary<DateTime, BaseObject<OperationOld>.List_t> odict = OperDict;
    List<DateTime> dates = odict.Keys.ToList(); dates.Sort();

    for (int i = 0; i < dates.Count; ++i)
    {
      foreach (OperationOld oper in odict[dates[i]])
      {
        if (oper.Date <= dt)
        {
          switch (oper.OperationType)
          {
            case OperationOld.Type.EligibilityF:
            case OperationOld.Type.EligibilityR:
            case OperationOld.Type.EligibilityP:
              oet = oper.OperationType;
              break;
            default:
              break;
          }
        }
      }

    }
    return oet;
  }

  /// <summary>
  /// Runs the same scan as Eligibility but returns the operation itself, or null when there is
  /// none.
  /// </summary>
  public OperationOld EligibilityOperation(DateTime dt)
  {
    OperationOld oper = null;
    Dictionary<DateTime, BaseObject<OperationOld>.List_t> odict = OperDict;
    List<DateTime> dates = odict.Keys.ToList(); dates.Sort();

    for (int i = 0; i < dates.Count; ++i)
    {
      foreach (OperationOld o in odict[dates[i]])
        {
          if (o.Date <= dt)
          {
            switch (o.OperationType)
            {
              case OperationOld.Type.EligibilityF:
              case OperationOld.Type.EligibilityR:
              case OperationOld.Type.EligibilityP:
                oper = o;
                break;
              default:
                break;
            }
          }
        }

    }
    return oper;
  }

  /// <summary>
  /// Replaces plans_ with a fresh result from PayPlanOld.Load and always reports success.
  /// </summary>
  public bool LoadPlans()
  {
    plans_ = PayPlanOld.Load(Id);
    return true;

  }

  /// <summary>
  /// All four collections are cleared first, so a failed load leaves the object with empty
  /// collections or only those loaded before the failure. Plans are replaced and operations copied
  /// in only after every other load has succeeded.
  /// </summary>
  public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
  {
    plans_.Clear();
    operations_.Clear();
    ingroup_.Clear();
    onhold_.Clear();
    BaseObject<OperationOld>.List_t operations = new BaseObject<OperationOld>.List_t();
    bool bretn = OperationOld.LoadList(Id, conn, tran, operations);
    bretn = bretn ?  InGroupInfo.Load(conn, ingroup_,Id) : bretn;
    bretn = bretn ? HoldInfo.Load(conn, onhold_,Id) : bretn;
    if (bretn)
    {
      plans_ = PayPlanOld.Load(Id);
      foreach(OperationOld op in operations)
      {
        operations_.Add(op);
      }
    }
    return bretn;
  }
}


/// <summary>
/// Every field is a string, so the date of birth arrives already formatted.
/// </summary>
public class ClientExport
{
	public string Lastname { get; set; }
		public string Firstname { get; set; }
	public string Address { get; set; }
	public string City { get; set; }
	public string Zip { get; set; }
	public string Room { get; set; }
	public string State { get; set; }
	public string DOB { get; set; }
}
