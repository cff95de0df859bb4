/*
 * Opens the report form and sets its list, pickers, combo box and group checkboxes as a user
 * would. It then asks the form for the report it would build and checks the filter that report
 * received or the table it creates. The constructor resets the database, and the children come
 * from another test class's helper.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Reports;
using TELBELIA.ChildCare;
using TELBELIA.Report.PrintService.Common;
using Xunit;

// "Reports and Paper Work": the report picked on the list gets the inputs chosen on the form.
[Collection("db")]
public class StatisticFormTests
{
  static readonly DateTime Jan6 = new DateTime(2026, 1, 6); // a Tuesday

  public StatisticFormTests()
  {
    Db.Reset();
  }

  static T Get<T>(Form f, string name) where T : Control
  {
    // The search includes nested controls, so controls inside panels are found; an unknown name
    // throws on the empty result.
    return (T)f.Controls.Find(name, true)[0];
  }

  static void Select(StatisticForm f, string report)
  {
    var list = Get<ListBox>(f, "lbReports");
    // An unknown report name gives index -1, which clears the selection.
    list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(x => x.ToString() == report);
  }

  [Fact]
  public void ServiceAgreementGetsTheChosenChildrenAndDay()
  {
    DocumentReportTests.Child("Brown", "Amy", 4);
    DocumentReportTests.Child("Clark", "Ben", 1);
    var f = new StatisticForm(2026, 1);
    f.Show(); // a button clicks on a shown form
    Select(f, "Service Agreement (Russian)");
    Get<ComboBox>(f, "cbClients").SelectedIndex = 1;
    Get<Button>(f, "btnAdd").PerformClick();
    Get<DateTimePicker>(f, "dtDay").Value = Jan6;
    var r = (ServiceAgreement)f.CreateReport();
    Assert.Equal(new[] { "Clark, Ben" }, r.Filter.SelectedClients.Select(c => c.FullName));
    Assert.Equal(Jan6, r.Filter.Day.Date);
    // A day-based report gets no month.
    Assert.Null(r.Filter.Month);
    f.Close();
  }

  [Fact]
  public void MonthlyPickupWithNoChildChosenAsksForOneAndMakesNoReport()
  {
    var f = new StatisticForm(2026, 1);
    Select(f, "Monthly Pickup Report");
    // With no child chosen, preview opens some dialog other than the print preview, and
    // CreateReport gives null.
    ClientFormTests.OnDialog<Form>(() => Reflect.Call(f, "btnPreview_Click", EventArgs.Empty), m =>
    {
      Assert.IsNotType<PrintPreviewDialog>(m);
      m.Close();
    });
    Assert.Null(f.CreateReport());
  }

  [Fact]
  public void PreKSignInSheetShowsTheWeekOfTheDay()
  {
    var amy = DocumentReportTests.Child("Brown", "Amy", 4);
    DocumentReportTests.Child("Clark", "Ben", 1);
    Db.Exec("insert into sign(clientid,type,daterec,signature) values(@p0,1,'2026-01-05 08:05:00','')", amy.Id);
    Db.Exec("insert into sign(clientid,type,daterec,signature) values(@p0,0,'2026-01-05 17:05:00','')", amy.Id);
    var f = new StatisticForm(2026, 1);
    Get<DateTimePicker>(f, "dtDay").Value = Jan6;
    Select(f, "NEW! Check In/Out (PRE-KEY)");
    var r = (SignInReport)f.CreateReport();
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    r.Create();
    var t = (Table)r.Pages[0].Table.GetItem(0, 1);
    Assert.Equal("January 5 2026", t.GetItem(2, 0).Text);
    // Ben is not listed. The week of Tuesday 6 January is headed Monday 5 January, and Amy's two
    // sign records for that day are joined by a newline.
    Assert.Equal(3, t.Rows.Count);
    Assert.Equal("Amy\nBrown", t.GetItem(1, 2).Text);
    Assert.Equal("8:05:00\n17:05:00", t.GetItem(2, 2).Text);
  }

  [Fact]
  public void AttendanceIsBuiltForTheMonthAndCheckedGroup()
  {
    var amy = DocumentReportTests.Child("Brown", "Amy", 4);
    var ben = DocumentReportTests.Child("Clark", "Ben", 1);
    Db.Exec("insert into clientvisit(clientid,date) values(@p0,'2026-02-03')", amy.Id);
    Db.Exec("insert into clientvisit(clientid,date) values(@p0,'2026-02-03')", ben.Id);
    var f = new StatisticForm(2026, 1);
    Get<DateTimePicker>(f, "dtMonth").Value = new DateTime(2026, 2, 10);
    Get<FlowLayoutPanel>(f, "layGroups").Controls.Cast<CheckBox>().First(x => (uint)x.Tag == 4).Checked = true;
    Select(f, "Attendance");
    var r = (AttendanceReportNEW)f.CreateReport();
    r.Create();
    var t = (Table)r.Pages[0].Table.GetItem(0, 1);
    // Only Amy, in the checked group 4, sits among the three rows. With the day columns starting
    // two columns in, 3 February is column 5 and column 30 holds 28, February's last day in 2026.
    Assert.Equal(1 + 1 + 1, t.Rows.Count);
    Assert.Equal("Brown", t.GetItem(1, 1).Text);
    Assert.Equal("X", t.GetItem(2 + 3, 1).Text);
    Assert.Equal("28", t.GetItem(2 + 28, 0).Text);
  }
}
