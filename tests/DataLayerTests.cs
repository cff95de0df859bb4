/*
 * Exercises the data classes directly: active status from enrolment and discharge operations,
 * eligibility by date, and pay plans with how payments spread over weeks. It also covers amounts
 * written under a comma culture, member updates and staff counts. Each test starts from an emptied
 * database and makes children with Db.Child, so each one is enrolled on the given day by an
 * operation row.
 */
using System;
using System.Linq;
using Xunit;

[Collection("db")]
public class DataLayerTests
{
  static readonly DateTime Jan5 = new DateTime(2026, 1, 5); // a Monday

  public DataLayerTests()
  {
    Db.Reset();
  }

  static void Operation(ClientOld c, OperationOld.Type type, DateTime date)
  {
    string err = "";
    // A failed Create fails the test with the error text that the method wrote into err.
    Assert.True(new OperationOld(type, c.Id, date).Create(CMN.Adapt.Open, null, ref err), err);
  }

  static int ActiveCount(DateTime day)
  {
    var list = new ClientOld.List_t();
    Assert.True(ClientOld.LoadActiveClients(day, CMN.Adapt.Open, list));
    return list.Count;
  }

  [Fact]
  public void ChildIsActiveFromEnrolmentUntilDischarge()
  {
    var c = Db.Child("Brown", "Amy", Jan5);
    Operation(c, OperationOld.Type.Discharged, new DateTime(2026, 3, 2));
    Assert.Equal(0, ActiveCount(Jan5.AddDays(-1)));
    Assert.Equal(1, ActiveCount(Jan5));
    Assert.Equal(1, ActiveCount(new DateTime(2026, 3, 1)));
    // A child counts as active from the enrolment day itself through the day before discharge; on
    // the discharge day the child is no longer counted.
    Assert.Equal(0, ActiveCount(new DateTime(2026, 3, 2)));
  }

  [Fact]
  public void EligibilityFollowsTheLatestEligibilityOperation()
  {
    var c = Db.Child("Brown", "Amy", Jan5);
    Operation(c, OperationOld.Type.EligibilityF, Jan5);
    Operation(c, OperationOld.Type.EligibilityR, new DateTime(2026, 2, 2));
    c = Db.Load(c.Id);
    Assert.Equal(OperationOld.Type.None, c.Eligibility(Jan5.AddDays(-1)));
    Assert.Equal(OperationOld.Type.EligibilityF, c.Eligibility(new DateTime(2026, 1, 20)));
    // The latest eligibility operation before the day asked decides; before any of them the type
    // is None.
    Assert.Equal(OperationOld.Type.EligibilityR, c.Eligibility(new DateTime(2026, 2, 10)));
    Assert.Equal("Eligibility R", c.EligibilityOperation(new DateTime(2026, 2, 10)).TypeName);
  }

  [Theory]
  [InlineData(PayPlanOld.Type.PerWeek, 100f, 100f)]
  [InlineData(PayPlanOld.Type.PerDay, 30f, 90f)]
  [InlineData(PayPlanOld.Type.PerDayHalfCancel, 30f, 120f)]
  [InlineData(PayPlanOld.Type.Registration, 50f, 0f)]
  public void PayPlanGivesTheWeeksDueForThreeVisits(PayPlanOld.Type type, float amount, float due)
  {
    var c = Db.Child("Brown", "Amy", Jan5);
    string err = "";
    // Plans start on Wednesday, Jan 7; week plans are looked up on Jan 14 and the registration
    // plan on Jan 5. CalcAmount(3) is what three visits owe: a weekly plan gives its amount, a
    // per-day plan gives 3 x 30 = 90, and registration gives nothing.
    Assert.True(new PayPlanOld(type, c.Id, amount, Jan5.AddDays(2), 0, 0).Create(CMN.Adapt.Open, null, ref err), err);
    var plans = PayPlanOld.Load(c.Id);
    var plan = type == PayPlanOld.Type.Registration ? plans.Registration(Jan5) : plans.WeekPlan(Jan5.AddDays(9));
    Assert.Equal(due, plan.CalcAmount(3));
  }

  [Fact]
  public void PaymentIsSpreadOverTheWeeksItCovers()
  {
    var c = Db.Child("Brown", "Amy", Jan5);
    string err = "";
    Assert.True(new PayPlanOld(PayPlanOld.Type.PerDay, c.Id, 30, Jan5, 0, 0).Create(CMN.Adapt.Open, null, ref err), err);
    foreach (int day in new[] { 0, 1, 2, 7, 8 })
      Db.Exec("insert into clientvisit(clientid,date) values(@p0,@p1)", c.Id, Jan5.AddDays(day));
    Db.Exec("insert into pays(client,date,datefrom,dateto,amount) values(@p0,@p1,@p2,@p3,120)", c.Id, Jan5.AddDays(4), Jan5, Jan5.AddDays(11));

    // Visits fall on Monday to Wednesday of the first week (3 x 30 = 90 due) and on Monday and
    // Tuesday of the second (60 due). The figures fit the 120 paying the first week's 90 first,
    // which leaves 30 against the second week's 60, so 30 is owed.
    var info = WeeklyInvoice.ClientPayInfo.OnDate(c, Jan5.AddDays(6)); // the second week's Sunday
    Assert.Equal(2, info.Invoices.Count);
    Assert.Equal(120f, info.ClientPaid);
    Assert.Equal(60f, info.WeekClientDue);
    Assert.Equal(30f, info.WeekClientPaid);
    Assert.Equal(-30f, info.ClientOwn);
    Assert.Equal(0f, info.ClientAvailable);

    var ben = Db.Child("Clark", "Ben", Jan5);
    Assert.True(new PayPlanOld(PayPlanOld.Type.PerWeek, ben.Id, 100, Jan5, 0, 0).Create(CMN.Adapt.Open, null, ref err), err);
    Db.Exec("insert into pays(client,date,datefrom,dateto,amount) values(@p0,@p1,@p1,@p2,200)", ben.Id, Jan5.AddDays(2), Jan5.AddDays(7)); // Wednesday to the next Monday
    // One 200 payment from a Wednesday to the next Monday is expected as 100 paid in each of the
    // two weeks.
    Assert.Equal(new[] { 100f, 100f }, WeeklyInvoice.DateDict_t.Generate(Jan5.AddDays(7), ben).Values.Select(w => w.PaidClient));
  }

  [Fact]
  public void AmountsAreWrittenAlikeUnderACommaCulture()
  {
    var c = Db.Child("Brown", "Amy", Jan5);
    string err = "";
    var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
    try
    {
      Assert.True(new PayPlanOld(PayPlanOld.Type.PerDay, c.Id, 30.5f, Jan5, 0, 0).Create(CMN.Adapt.Open, null, ref err), err);
    }
    finally
    {
      // The thread culture is restored in finally so the German culture, which writes 30,5 with a
      // comma, does not carry over into other tests.
      System.Threading.Thread.CurrentThread.CurrentCulture = culture;
    }
    Assert.Equal(30.5f, PayPlanOld.Load(c.Id).WeekPlan(Jan5).Amount);
  }

  [Fact]
  public void UpdatedMembersReadBack()
  {
    var c = Db.Child("Brown", "Amy", Jan5);
    var conn = CMN.Adapt.Open;
    string err = "";
    Assert.True(c.UpdateMember(conn, null, "FirstName", "Anna", ref err), err);
    Assert.True(c.UpdateMember(conn, null, "DBirth", new DTime(new DateTime(2022, 5, 17)), ref err), err);
    // Setting Schedule.n to 1 sets character n of the schedule, so Schedule.2 and Schedule.4 give
    // '0010100'.
    Assert.True(c.UpdateMember(conn, null, "Schedule.2", 1, ref err), err);
    Assert.True(c.UpdateMember(conn, null, "Schedule.4", 1, ref err), err);
    c = Db.Load(c.Id);
    Assert.Equal("Brown, Anna", c.FullName);
    Assert.Equal("05/17/2022", c.BirthdayInfo);
    Assert.Equal("0010100", c.getString("schedule"));
  }

  [Fact]
  public void StaffCountIsReplacedForTheSameDayAndGroup()
  {
    string err = "";
    Assert.True(RatioOld.SetStaff10(Jan5, 2, 3, CMN.Adapt.Open, ref err), err);
    // A second SetStaff10 for the same day and group replaces 3 with 4; Staff12 is kept
    // separately.
    Assert.True(RatioOld.SetStaff10(Jan5, 2, 4, CMN.Adapt.Open, ref err), err);
    Assert.True(RatioOld.SetStaff12(Jan5, 2, 5, CMN.Adapt.Open, ref err), err);
    var daily = new RatioOld.Daily();
    Assert.True(RatioOld.Load(CMN.Adapt.Open, Jan5, Jan5, daily));
    Assert.Equal(4, daily.Get(Jan5, 2).Staff10);
    Assert.Equal(5, daily.Get(Jan5, 2).Staff12);
  }
}
