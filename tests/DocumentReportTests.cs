/*
 * Puts payments, visits, staff counts, signatures and photos into the test database, builds
 * reports on them, and reads the text, images and check marks of the pages produced. After Create,
 * each report's Pages hold a Table of rows whose cells may be tables themselves, and GetItem takes
 * the column first and the row second. Cells flattens a page, and After finds the value written
 * next to a label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.Report.PrintService.Common;
using Reports;
using Xunit;

// The reports built on the document engine, from data put in the test database.
[Collection("db")]
public class DocumentReportTests
{
  static readonly DateTime Jan5 = new DateTime(2026, 1, 5); // a Monday

  public DocumentReportTests()
  {
    Db.Reset();
  }

  internal static ClientOld Child(string last, string first, uint group)
  {
    // Every child is enrolled on 1 December 2025, before all the dates the reports cover.
    return Db.Child(last, first, new DateTime(2025, 12, 1), group);
  }

  static void Pay(ClientOld c, string date, float amount, string cheque, string direct, int card, int caps, int credit)
  {
    // Each payment covers Sunday, Jan 4, to Saturday, Jan 10, whatever day it was paid on, with
    // payer 0.
    Db.Exec("insert into pays(client,date,datefrom,dateto,amount,cheque,direct,card,caps,credit,payer) values(@p0,@p1,'2026-01-04','2026-01-10',@p2,@p3,@p4,@p5,@p6,@p7,0)",
      c.Id, DateTime.Parse(date), amount, cheque, direct, card, caps, credit);
  }

  static void Visit(ClientOld c, DateTime day)
  {
    Db.Exec("insert into clientvisit(clientid,date,afterschool) values(@p0,@p1,0)", c.Id, day);
  }

  static string Signature()
  {
    // A drawn line stored as a base64 PNG gives the sign rows a real image to read back.
    var bmp = new Bitmap(120, 40);
    using (var g = Graphics.FromImage(bmp)) g.DrawLine(Pens.Navy, 5, 30, 115, 10);
    var ms = new MemoryStream();
    bmp.Save(ms, ImageFormat.Png);
    return Convert.ToBase64String(ms.ToArray());
  }

  // the cells of a page in reading order, nested tables included
  static List<Item> Cells(Table t)
  {
    var res = new List<Item>();
    foreach (var row in t.Rows)
      foreach (var item in row.Cells)
      {
        // Empty cells are skipped, and a nested table's cells take its place in the order.
        if (item == null) continue;
        if (item is Table) res.AddRange(Cells((Table)item));
        else res.Add(item);
      }
    return res;
  }

  static List<string> Texts(Document d, int page)
  {
    var res = new List<string>();
    foreach (var item in Cells(d.Pages[page].Table)) res.Add(item.Text);
    return res;
  }

  // the text after a cell's text, on the same row of its table
  static string After(Document d, string text)
  {
    var texts = Texts(d, 0);
    // Returns the cell after the first one that has that text.
    return texts[texts.IndexOf(text) + 1];
  }

  [Fact]
  public void DailyReportTotalsTheMonthsPaymentsByKind()
  {
    var amy = Child("Brown", "Amy", 4);
    Pay(amy, "2026-01-05", 120, "1001", "", 0, 0, 0);
    Pay(amy, "2026-01-05", 100, "", "", 0, 0, 0);
    Pay(amy, "2026-01-06", 80, "", "", 1, 0, 0);
    Pay(amy, "2026-01-12", 60, "", "", 0, 1, 0);
    var report = new DailyReport(Jan5, CMN.Adapt.Open);
    report.Create();
    Assert.Single(report.Pages);
    var tb = (Table)report.Pages[0].Table.GetItem(0, 0);
    // The table has a header row, one row per day of January and a total row, so row n is day n.
    Assert.Equal(1 + 31 + 1, tb.Rows.Count);
    // By the data, the payment with a cheque number falls in column 1, the plain one in column 3,
    // the card one in column 4 and the caps one in column 6; the total row sums those columns.
    Assert.Equal("$120", tb.GetItem(1, 5).Text);
    Assert.Equal("$100", tb.GetItem(3, 5).Text);
    Assert.Equal("$80", tb.GetItem(4, 6).Text);
    Assert.Equal("$60", tb.GetItem(6, 12).Text);
    Assert.Equal(new[] { "Total:", "$120", "", "$100", "$80", "", "$60" }, Texts(report, 0).GetRange(Texts(report, 0).Count - 7, 7).ToArray());
  }

  [Fact]
  public void ReceiptFormGivesAReceiptForEachPaymentOfTheDay()
  {
    var amy = Child("Brown", "Amy", 4);
    var ben = Child("Clark", "Ben", 1);
    Pay(amy, "2026-01-05", 120, "1001", "", 0, 0, 0);
    Pay(ben, "2026-01-05", 100, "", "", 0, 0, 0);
    Pay(ben, "2026-01-06", 90, "", "", 0, 0, 0);
    var report = new ReceiptForm(Jan5, CMN.Adapt.Open);
    report.Create();
    // Only the payments made on Jan 5 get receipts, Amy's by cheque and Ben's $100; Ben's $90 from
    // Jan 6 gets none.
    Assert.Single(report.Pages);
    var texts = Texts(report, 0);
    Assert.Equal(2, texts.FindAll(x => x == "RECEIPT FOR CHILD CARE SERVICES").Count);
    Assert.Contains("Brown, Amy", texts);
    Assert.Contains("Check #1001", texts);
    Assert.Contains("Clark, Ben", texts);
    Assert.Contains("$100", texts);
    Assert.DoesNotContain("$90", texts);
    // The period comes from the payment's datefrom and dateto.
    Assert.Contains("from 01/04/2026 to 01/10/2026", texts);
  }

  [Fact]
  public void RatioReportCountsChildrenAndStaffPerGroup()
  {
    var amy = Child("Brown", "Amy", 4);
    var ben = Child("Clark", "Ben", 1);
    var dan = Child("Evans", "Dan", 6);
    Visit(amy, Jan5);
    Visit(ben, Jan5);
    Visit(dan, Jan5);
    Visit(amy, Jan5.AddDays(1));
    string err = "";
    Assert.True(RatioOld.SetStaff10(Jan5, 4, 2, CMN.Adapt.Open, ref err), err);
    Assert.True(RatioOld.SetStaff12(Jan5, 4, 3, CMN.Adapt.Open, ref err), err);
    var ratios = new RatioOld.Daily();
    // Staff counts are set for group 4 only: 2 in Staff10 and 3 in Staff12.
    RatioOld.Load(CMN.Adapt.Open, Jan5, Jan5.AddDays(5), ratios);
    var visits = ClientVisitFacade.Instance.Load(CMN.Adapt.Open, Jan5, Jan5.AddDays(5));
    var report = new RatioReport(Jan5, Jan5.AddDays(5), ratios, visits, Db.All());
    report.Create();
    Assert.True(report.Landscape);
    var at10 = (Table)report.Pages[0].Table.GetItem(0, 1);
    var at12 = (Table)report.Pages[0].Table.GetItem(0, 2);
    // rows from 3: a group's children, then its staff; columns from 2: the days
    Assert.Equal("Infants", at10.GetItem(0, 3).Text);
    // Columns 2 and 3 are Jan 5 and Jan 6. Pre-K is group 4: its staff row 10 holds the 2 and 3
    // set for group 4, and its children row 9 counts Amy on both days.
    Assert.Equal("1+1", at10.GetItem(2, 3).Text);
    Assert.Equal("Pre-K", at10.GetItem(0, 9).Text);
    Assert.Equal("1", at10.GetItem(2, 9).Text);
    Assert.Equal("1", at10.GetItem(3, 9).Text);
    Assert.Equal("2", at10.GetItem(2, 10).Text);
    Assert.Equal("3", at12.GetItem(2, 10).Text);
  }

  [Fact]
  public void ClientScheduleReportCountsVisitsByWeekday()
  {
    var amy = Child("Brown", "Amy", 4);
    Db.Exec("update clients set schedule='0100000' where id=@p0", amy.Id);
    Visit(amy, Jan5);
    Visit(amy, Jan5.AddDays(7));
    Visit(amy, Jan5.AddDays(2));
    var report = new ClientScheduleReport(null, Db.All(), Jan5);
    // Amy is planned for Monday only and visits on two Mondays and a Wednesday.
    report.Preload(CMN.Adapt.Open, Jan5, Jan5.AddDays(11)); // two Mondays, one Saturday
    report.Create();
    var t = report.Pages[0].Table;
    Assert.Equal("Brown, Amy", t.GetItem(0, 1).Text);
    // Monday's cell holds the visit count and an X for the planned day; Tuesday shows 0 and
    // Wednesday 1.
    Assert.Equal("2\nX", t.GetItem(2, 1).Text);
    Assert.Equal("0", t.GetItem(3, 1).Text);
    Assert.Equal("1", t.GetItem(4, 1).Text);
    Assert.Equal("Average", t.GetItem(0, 2).Text);
    Assert.Equal("1", t.GetItem(2, 2).Text);

    var beforeAnyone = new ClientScheduleReport(null, Db.All(), Jan5.AddYears(-1));
    beforeAnyone.Preload(CMN.Adapt.Open, Jan5, Jan5.AddDays(11));
    beforeAnyone.Create();
    // A date a year earlier, before anyone's enrolment, gives no pages.
    Assert.Empty(beforeAnyone.Pages);
  }

  [Fact]
  public void SummaryBalanceReportListsTheWeeksDueAndPaid()
  {
    var amy = Child("Brown", "Amy", 4);
    // A weekly plan of 150, starting on the enrolment day.
    Db.Exec("insert into payment_plan(client,type,amount,coamount,payer,date) values(@p0,@p1,150,0,0,'2025-12-01')", amy.Id, (int)PayPlanOld.Type.PerWeek);
    Visit(amy, Jan5);
    Pay(amy, "2026-01-05", 120, "1001", "", 0, 0, 0);
    var report = new SummaryBalanceReport(Db.All(), new DateTime(2026, 1, 4), new DateTime(2026, 1, 10));
    report.Create();
    Assert.Single(report.Pages);
    var t = (Table)report.Pages[0].Table.GetItem(0, 2);
    Assert.Equal("Period", t.GetItem(0, 0).Text);
    Assert.Equal("01/04/2026", t.GetItem(0, 1).Text);
    Assert.Equal("$150", t.GetItem(3, 1).Text);
    Assert.Equal("$120", t.GetItem(4, 1).Text);
    Assert.Equal("120", t.GetItem(5, 1).Text);
    Assert.Equal("Total", t.GetItem(0, 2).Text);
    // $150 is due against $120 paid, which also shows as 120 in column 5; the total row's balance
    // is 120 - 150 = -30.
    Assert.Equal("-30", t.GetItem(9, 2).Text);

    Db.Exec("insert into pays(client,date,datefrom,dateto,amount,payer) values(@p0,'2026-01-05','2026-01-04','2026-01-17',200,0)", amy.Id); // two weeks
    // The 200 payment covers two weeks; the cash column is expected to show 150 in the first week
    // and 50 in the second, and 150 + 50 = 200 in total.
    report = new SummaryBalanceReport(Db.All(), new DateTime(2026, 1, 4), new DateTime(2026, 1, 17));
    report.Create();
    t = (Table)report.Pages[0].Table.GetItem(0, 2);
    Assert.Equal(new[] { "150", "50", "200" }, new[] { t.GetItem(7, 1).Text, t.GetItem(7, 2).Text, t.GetItem(7, 3).Text }); // Cash: each week's part
  }

  static void Signs(ClientOld c, int type)
  {
    // A parent pick-up person is added first so the Jan 5 sign can point at them; the Jan 6 sign
    // has no signature and no person.
    Db.Exec("insert into pickupperson(clientid,name,isparent,isactive) values(@p0,'Mary Brown',1,1)", c.Id);
    var person = PickupPersonFacade.GetByClient(c.Id, CMN.Adapt.Open)[0];
    Db.Exec("insert into sign(clientid,type,daterec,signature,pickuppersonid) values(@p0,@p1,'2026-01-05 17:05:00',@p2,@p3)", c.Id, type, Signature(), person.Id);
    Db.Exec("insert into sign(clientid,type,daterec,signature,pickuppersonid) values(@p0,@p1,'2026-01-06 17:10:00','',null)", c.Id, type);
  }

  [Fact]
  public void MonthlyPickupReportShowsWhoSignedOutWithTheSignature()
  {
    var amy = Child("Brown", "Amy", 4);
    Signs(amy, 0);
    var report = new MonthlyPickupReport(CMN.Adapt.Open, Jan5, amy.Id, true);
    report.Create();
    Assert.Single(report.Pages);
    Assert.True(report.Landscape);
    Assert.Equal("Pickup information for Brown Amy on January 2026", Texts(report, 0)[0]);
    var t = (Table)report.Pages[0].Table.GetItem(0, 1);
    // There is one row per sign from row 1: day, weekday, time, person and 'Parent'. Column 5
    // holds the signature image, which is null where the signature was empty.
    Assert.Equal(new[] { "5", "Monday", "17:05:00", "Mary Brown", "Parent" }, new[] { t.GetItem(0, 1).Text, t.GetItem(1, 1).Text, t.GetItem(2, 1).Text, t.GetItem(3, 1).Text, t.GetItem(4, 1).Text });
    Assert.NotNull(((Img)t.GetItem(5, 1)).Image);
    Assert.Equal("6", t.GetItem(0, 2).Text);
    Assert.Null(((Img)t.GetItem(5, 2)).Image);
  }

  [Fact]
  public void MonthlyDropOffReportShowsTheCheckIns()
  {
    var amy = Child("Brown", "Amy", 4);
    Signs(amy, 1);
    // Type 1 rows feed the drop-off report, as type 0 rows feed the pickup report.
    var report = new MonthlyDropOffReport(CMN.Adapt.Open, Jan5, amy.Id, false);
    report.Create();
    Assert.Equal("Drop off information for Brown Amy on January 2026", Texts(report, 0)[0]);
    var t = (Table)report.Pages[0].Table.GetItem(0, 1);
    Assert.Equal("Sign In", t.GetItem(2, 0).Text);
    Assert.Equal(5, t.Columns.Count);
    Assert.Equal("17:05:00", t.GetItem(2, 1).Text);
    Assert.Equal("Mary Brown", t.GetItem(3, 1).Text);
    // The Jan 6 sign still gets a row with its time, even though it has no person.
    Assert.Equal("17:10:00", t.GetItem(2, 2).Text);
  }

  [Fact]
  public void ChildInformationReportShowsTheCardWithThePhoto()
  {
    var amy = Child("Brown", "Amy", 4);
    Db.Exec("update clients set sex=2, allergies='Peanuts', d_birth='2021-03-14' where id=@p0", amy.Id);
    string path = Path.GetTempFileName();
    new Bitmap(30, 40).Save(path, ImageFormat.Png);
    Assert.True(ChildPicture.Save(amy.Id, path));
    // Sex, allergies and birth date are set directly in the table; the photo is 30 x 40 pixels.
    var report = new ChildInformationReport(ClientFacade.GetById(amy.Id, CMN.Adapt.Open));
    report.Create();
    Assert.Single(report.Pages);
    var photo = (Img)Cells(report.Pages[0].Table).Find(x => x is Img);
    // The photo keeps its 40-pixel height in the report.
    Assert.Equal(40, photo.Image.Height);
    Assert.Equal("Brown, Amy", After(report, "CLIENT'S NAME:"));
    Assert.Equal("03/14/2021", After(report, "DATE OF BIRTH:"));
    Assert.Equal("Peanuts", After(report, "ALLERGIES:"));
    var female = Cells(report.Pages[0].Table).FindAll(x => x.Check != null);
    // The first two check cells are expected to be unticked and then ticked for the sex value set
    // above.
    Assert.Equal(new bool?[] { false, true }, new[] { female[0].Check, female[1].Check });
  }

  [Fact]
  public void ChildInformationReportPrintsForAChildWithoutPhoto()
  {
    var amy = Child("Brown", "Amy", 4); // the empty picture: a Bitmap without resolution under mono
    // The test passes as long as Print does not throw.
    new ChildInformationReport(ClientFacade.GetById(amy.Id, CMN.Adapt.Open)).Print();
  }

  [Fact]
  public void EmergencyInformationShowsNAForWhatIsNotKnown()
  {
    var amy = Child("Brown", "Amy", 4);
    Db.Exec("update clients set FatherName='John Brown', hospital='' where id=@p0", amy.Id);
    var report = new ChildInformationReport1(ClientFacade.GetById(amy.Id, CMN.Adapt.Open));
    report.Create();
    Assert.Equal("EMERGENCY INFORMATION", Texts(report, 0)[0]);
    Assert.Equal("Brown, Amy", After(report, "Child's Name:"));
    Assert.Equal("John Brown", After(report, "Father's Name:"));
    // The hospital was set to an empty string, which is printed as N/A.
    Assert.Equal("N/A", After(report, "Hospital Preference:"));
  }

  [Fact]
  public void PdfServiceWritesAPagePerImage()
  {
    string path = Path.Combine(Path.GetTempPath(), "doc-report-test.pdf");
    var pages = new List<Image> { new Bitmap(170, 220), new Bitmap(220, 170) };
    foreach (Bitmap page in pages) page.SetResolution(20, 20); // 8.5 x 11 inches: 612 x 792 points
    PdfService.Save(pages, path, 72);
    string pdf = File.ReadAllText(path);
    Assert.StartsWith("%PDF", pdf);
    // /Count 2 is the page count in the PDF's page tree, one page for each image, and 612 is the
    // page width in points.
    Assert.Contains("/Count 2", pdf);
    Assert.Contains("612", pdf);
  }
}
