/*
 * Drives the attendance grid through its private handlers, called by reflection with a column
 * index of day minus one, and reads back what reached the database: visits from cell clicks, staff
 * counts from cell edits, and day colours from stored visits and holds. Each test starts from an
 * emptied database holding one child, Amy, enrolled in August, put in group 4 and given the
 * schedule '0111110'.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Persistence.ChildCare;
using UI;
using Xunit;

// UI.AttendanceForm1 for November 2026 (the 1st a Sunday): a column per day, so day d is column d-1.
[Collection("db")]
public class AttendanceFormTests
{
  static readonly DateTime Nov1 = new DateTime(2026, 11, 1);
  static readonly DateTime Nov30 = new DateTime(2026, 11, 30);
  ClientOld amy;

  public AttendanceFormTests()
  {
    Db.Reset();
    amy = Db.Child("Brown", "Amy", new DateTime(2026, 8, 3));
    Db.Exec("insert into ingroupinfo(client,gr,date) values(@p0,4,@p1)", amy.Id, new DateTime(2026, 8, 3));
    // Character n of the schedule is weekday n counting from Sunday, as the card's weekday test
    // shows, so '0111110' plans Monday to Friday: day 4, a Wednesday, is expected to show as
    // planned, and day 7, a Saturday, to have no colour.
    Db.Exec("update clients set schedule='0111110' where id=@p0", amy.Id);
  }

  static void Call(AttendanceForm1 f, string handler, int day, int row)
  {
    Reflect.Call(f, handler, new DataGridViewCellEventArgs(day - 1, row));
  }

  ClientVisit Visit(int day)
  {
    // Reads the whole month's visits fresh from the database and picks Amy's on that day; the test
    // expects null when she has none, as after the second click.
    return ClientVisitFacade.Instance.Load(CMN.Adapt.Open, Nov1, Nov30).Get(amy.Id, new DateTime(2026, 11, day));
  }

  [Fact]
  public void ClickOnADayAddsTheVisitAndAgainRemovesIt()
  {
    var f = new AttendanceForm1(Nov1, Nov30);
    Call(f, "gvDays_CellClick", 3, 0);
    Assert.False(Visit(3).Afterschool);
    Call(f, "gvDays_CellClick", 3, 0);
    Assert.Null(Visit(3));

    ((CheckBox)Reflect.Field(f, "chkAfterschool")).Checked = true;
    Call(f, "gvDays_CellClick", 4, 0);
    Assert.True(Visit(4).Afterschool);
    // Column 3 is day 4, and row 0 is Amy, the only child.
    Assert.Equal("A", ((DataGridView)Reflect.Field(f, "gvDays"))[3, 0].Value);
  }

  [Fact]
  public void StaffCountsOfTheChosenGroupAreSaved()
  {
    var f = new AttendanceForm1(Nov1, Nov30);
    var cb = (ComboBox)Reflect.Field(f, "cbGroup");
    // Staff counts are kept per group, so group 4 is chosen before editing; the edits on rows 1
    // and 2 of column 4 come back as Staff10 and Staff12 of day 5.
    cb.SelectedItem = cb.Items.Cast<Group>().First(g => g.Id == 4);
    var grid = (DataGridView)Reflect.Field(f, "gvDays");
    grid[4, 1].Value = "3";
    Call(f, "gvDays_CellEndEdit", 5, 1);
    grid[4, 2].Value = "2";
    Call(f, "gvDays_CellEndEdit", 5, 2);

    var ratios = new RatioOld.Daily();
    Assert.True(RatioOld.Load(CMN.Adapt.Open, Nov1, Nov30, ratios));
    var r = ratios.Get(new DateTime(2026, 11, 5), 4);
    Assert.Equal(new[] { 3, 2 }, new[] { r.Staff10, r.Staff12 });
  }

  [Fact]
  public void DayColoursShowVisitHoldAndSchedule()
  {
    Db.Exec("insert into holdinfo(client,date,dateto) values(@p0,@p1,@p2)", amy.Id, new DateTime(2026, 11, 10), new DateTime(2026, 11, 12));
    Db.Exec("insert into clientvisit(clientid,date) values(@p0,@p1)", amy.Id, new DateTime(2026, 11, 3));
    var grid = (DataGridView)Reflect.Field(new AttendanceForm1(Nov1, Nov30), "gvDays");
    Func<int, Color> back = day => grid[day - 1, 0].Style.BackColor;
    Assert.Equal(Global.Config.VisitedBGColor, back(3));
    Assert.Equal(Global.Config.PlannedBGColor, back(4));
    Assert.Equal(Global.Config.CanceledBGColor, back(10));
    Assert.Equal(Color.Empty, back(7));
  }
}
