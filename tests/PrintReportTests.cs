/*
 * Builds rows in the test database, loads each report with PreloadData, reads the private fields
 * holding the rows and totals it built, and prints it through a preview controller so the page
 * images can be counted and checked for dark pixels. The constructor resets the database before
 * every test, so each test starts empty. Several tests then add dozens of children and reload the
 * same report to push it onto a second page. Dates relative to today keep the expiry checks valid
 * on whatever day the tests run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Reports;
using RepTable;
using TELBELIA.Persistence.ChildCare;
using Xunit;

// PrintReport's reports (RepTable pages) printed through a preview controller: their rows from the data put in,
// their page counts, and the rules they rest on.
[Collection("db")]
public class PrintReportTests
{
  static readonly DateTime Aug3 = new DateTime(2026, 8, 3);  // a Monday
  static readonly DateTime Nov1 = new DateTime(2026, 11, 1); // a Sunday
  /// <summary>
  /// Reports that judge expiry against the current day need dates relative to it; Past lies four
  /// months back.
  /// </summary>
  static readonly DateTime Today = DateTime.Today;
  static readonly DateTime Past = Today.AddMonths(-4);

  public PrintReportTests()
  {
    Db.Reset();
  }

  static void Op(ClientOld c, int type, DateTime date, string comment = null)
  {
    // The tests treat a type 2 row as a discharge, and the discharge report shows its comment as
    // the reason.
    Db.Exec("insert into operations(client,type,date,comment) values(@p0,@p1,@p2,@p3)", c.Id, type, date, comment);
  }

  static List<List<string>> Records(PrintReport r)
  {
    // records_ holds the cell texts each report built, one inner list per table row.
    return (List<List<string>>)Reflect.Field(r, "records_");
  }

  static List<string> Names(PrintReport r)
  {
    return ((IEnumerable<ClientOld>)Reflect.Field(r, "clients_")).Select(c => c.FullName).ToList();
  }

  // prints the report as the preview does; returns its pages
  static Image[] Print(PrintReport r)
  {
    var doc = (PrintDocument)Reflect.Field(r, "doc_");
    var pc = new PreviewPrintController();
    // The preview controller renders each page to an image instead of sending it to a printer, so
    // the tests need no printer and the page count is the length of the returned array.
    doc.PrintController = pc;
    doc.Print();
    return pc.GetPreviewPageInfo().Select(p => p.Image).ToArray();
  }

  static int Ink(Image image)
  {
    var bmp = new Bitmap(image);
    int n = 0;
    // Samples every third pixel in each direction and counts those below half brightness; a blank
    // white page gives 0.
    for (int y = 0; y < bmp.Height; y += 3)
      for (int x = 0; x < bmp.Width; x += 3)
        if (bmp.GetPixel(x, y).GetBrightness() < 0.5f) n++;
    return n;
  }

  static DateTimePicker Day(DateTime d)
  {
    var p = new DateTimePicker();
    p.Value = d;
    return p;
  }

  static ListBox Chosen(params ClientOld[] clients)
  {
    var lb = new ListBox();
    // SetClientDepend takes the chosen children as the items of a list box.
    foreach (var c in clients) lb.Items.Add(c);
    return lb;
  }

  [Fact]
  public void AttendanceCountsVisitsByDayAndGoesOnToMorePages()
  {
    var amy = Db.Child("Brown", "Amy", Aug3, 4, "schedule='0111110'");
    var dan = Db.Child("Evans", "Dan", Aug3, 2);
    // Amy visits on the 2nd, 3rd and 16th and Dan on the 2nd and 9th, so the day counts below are
    // 2 for the 2nd, 1 each for the 3rd, 9th and 16th, 0 for the 4th, and 5 in all.
    foreach (int d in new[] { 2, 3, 16 }) Db.Exec("insert into clientvisit(clientid,date) values(@p0,@p1)", amy.Id, new DateTime(2026, 11, d));
    foreach (int d in new[] { 2, 9 }) Db.Exec("insert into clientvisit(clientid,date) values(@p0,@p1)", dan.Id, new DateTime(2026, 11, d));
    var visits = ClientVisitFacade.Instance.Load(CMN.Adapt.Open, Nov1, new DateTime(2026, 11, 30));

    var r = new AttendanceReport(null, 2026, 11, Db.All(), visits);
    Assert.Single(Print(r));
    var days = (Dictionary<int, int>)Reflect.Field(r, "daycounts");
    Assert.Equal(2, days[2]);
    Assert.Equal(1, days[9]);
    Assert.Equal(5, days.Values.Sum());
    Assert.Equal(new[] { 1, 1, 0 }, new[] { days[3], days[16], days[4] });

    // Passing a group narrows the clients to that group; only Amy was given 4 as the last number
    // to Db.Child.
    var preK = new AttendanceReport(GroupFacade.GetById(4), 2026, 11, Db.All(), visits);
    Assert.Equal(new[] { "Brown, Amy" }, Names(preK));

    // Forty more children make 42, too many for one page, so printing runs to two pages and
    // currentClient stands at 42 when it ends.
    for (int i = 0; i < 40; i++) Db.Child("Kid" + i.ToString("00"), "Test", Aug3, 4);
    r = new AttendanceReport(null, 2026, 11, Db.All(), visits);
    Assert.Equal(2, Print(r).Length);
    Assert.Equal(42, (int)Reflect.Field(r, "currentClient"));
  }

  [Fact]
  public void CheckInListsThePreKChildrenOfTheWeek()
  {
    Db.Child("Brown", "Amy", Aug3, 4);
    Db.Child("Clark", "Ben", Aug3, 2);
    // Cara's date is 1 December, after the chosen day of 18 November, and Ben was given group 2,
    // so only Amy is listed.
    Db.Child("Davis", "Cara", new DateTime(2026, 12, 1), 4);
    var r = new CheckInReport();
    r.Filter.SetTimeDepend(ReportFilter.TimeDepend.Day, Day(new DateTime(2026, 11, 18)));
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    Assert.Equal(new[] { "Brown, Amy" }, Names(r));
    Assert.Single(Print(r));
  }

  [Fact]
  public void EmergencyInformationIsOnePageOfTheChildsCard()
  {
    var amy = Db.Child("Brown", "Amy", Past, 4, "MotherName='Mary Brown', sex=2, race=1, county=1, livingType=1");
    var pages = Print(new ClientEmergencyInformation(amy));
    Assert.Single(pages);
    // More than 500 sampled dark pixels shows the card's content was drawn, not just an empty
    // page.
    Assert.True(Ink(pages[0]) > 500);
  }

  [Fact]
  public void PhoneListHasTwoLinesForEachActiveChild()
  {
    Db.Child("Brown", "Amy", Aug3, 4, "MotherName='Mary Brown', MotherPhoneH='(404)555-0101', FatherName='John Brown', FatherPhoneC='(404)555-0103', emname1='Ann Smith', emrel1='aunt', emphone1h='(404)555-0104'");
    Db.Child("Clark", "Ben", new DateTime(2026, 12, 1), 2);
    var r = new ClientsPhoneList();
    r.Filter.SetTimeDepend(ReportFilter.TimeDepend.Day, Day(new DateTime(2026, 11, 18)));
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    Assert.Single(Print(r));
    // Ben's date falls after the chosen day, so only Amy appears. She takes two rows: the first
    // with her name, mother and father, the second with an empty name cell, the first emergency
    // contact and single spaces where no further contact is filled in.
    var rows = Records(r);
    Assert.Equal(2, rows.Count);
    Assert.Equal(new[] { "Brown, Amy", "Mary Brown (mother)", "(404)555-0101", "John Brown (father)", "(404)555-0103" }, rows[0]);
    Assert.Equal(new[] { "", "Ann Smith (aunt)", "(404)555-0104", " ", " " }, rows[1]);
  }

  [Fact]
  public void ClientsScheduleListsTheActiveChildrenOverPages()
  {
    for (int i = 0; i < 45; i++) Db.Child("Kid" + i.ToString("00"), "Test", Aug3, 4);
    var r = new ClientsSchedule();
    r.Filter.SetTimeDepend(ReportFilter.TimeDepend.Day, Day(new DateTime(2026, 11, 18)));
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    Assert.Equal(45, Names(r).Count);
    Assert.Equal(2, Print(r).Length);
  }

  [Fact]
  public void DischargeReportListsTheDischargesOfThePeriodWithTheirReason()
  {
    var cara = Db.Child("Davis", "Cara", Aug3, 4, "medicaid='MC-3'");
    Op(cara, 2, new DateTime(2026, 11, 20), "Moved to another city");
    var finn = Db.Child("Hill", "Finn", Aug3, 1);
    Op(finn, 2, new DateTime(2026, 6, 30), "Finished the year");
    Db.Child("Brown", "Amy", Aug3, 4);
    var r = new DischargeReport();
    // Finn's June discharge falls outside 1–30 November and Amy has none, so only Cara's row
    // remains.
    r.Filter.SetTimeDepend(Day(Nov1), Day(new DateTime(2026, 11, 30)));
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    // Unlike the other reports, this one keeps database rows read by column name rather than
    // ClientOld objects.
    var rows = (IList<DBObject>)Reflect.Field(r, "clients_");
    Assert.Single(rows);
    Assert.Equal("Davis", rows[0].getString("lastname"));
    Assert.Equal("Cara", rows[0].getString("firstname"));
    Assert.Equal("Moved to another city", rows[0].getString("reason"));
    Assert.Equal("11/20/2026", DTime.ToMMddyyyy(rows[0].getDate("dcdate"), "/"));
    Assert.Single(Print(r));

    // Thirty more discharges in the period make 31 rows; calling PreloadData again on the same
    // report reloads them, and they need two pages.
    for (int i = 0; i < 30; i++) Op(Db.Child("Kid" + i.ToString("00"), "Test", Aug3, 4), 2, new DateTime(2026, 11, 2));
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    Assert.Equal(2, Print(r).Length);
  }

  [Fact]
  public void EligibilityChecksListOldFreeAndExpiringEligibility()
  {
    Op(Db.Child("Brown", "Amy", Past, 4), 3, Today.AddDays(-60));   // F, older than 40 days
    Op(Db.Child("Clark", "Ben", Past, 2), 4, Today.AddDays(-370));  // R, expired
    Op(Db.Child("Evans", "Dan", Past, 2), 5, Today.AddDays(-10));   // P, valid
    Db.Child("Garcia", "Eva", Past, 3);                             // none
    var free = new FreeEligibilityCheck();
    Assert.True(free.PreloadData(CMN.Adapt.Open));
    // Only Amy is listed, with a row number, her name and the date padded by a space on each side.
    Assert.Equal(new[] { "1", "Brown, Amy", " " + DTime.ToMMddyyyy(Today.AddDays(-60), "/") + " " }, Records(free).Single());
    Assert.Single(Print(free));

    var expired = new ExpiredEligibilityCheck();
    Assert.True(expired.PreloadData(CMN.Adapt.Open));
    var rows = Records(expired);
    Assert.Equal(new[] { "Clark, Ben", "Garcia, Eva" }, rows.Select(x => x[1]));
    // Ben's date, 370 days back, plus 365 gives the date 5 days ago shown beside his R.
    Assert.Equal(new[] { "R", " " + DTime.ToMMddyyyy(Today.AddDays(-5), "/") + " " }, rows[0].Skip(2));
    Assert.Equal("NONE", rows[1][2]);
    Assert.Single(Print(expired));
  }

  [Fact]
  public void ImmunizationAndAgreementReportsListWhatRunsOutAndGoOnToMorePages()
  {
    // Db.Child also accepts extra set clauses with their own @p parameters, here the immunization
    // and agreement dates.
    Db.Child("Brown", "Amy", Past, 4, "immdate=@p0, agreementdate=@p1", Today.AddDays(7), Today.AddDays(300));
    Db.Child("Clark", "Ben", Past, 2, "immdate=@p0", Today.AddDays(200));
    var imm = new ImmunizationReport();
    Assert.True(imm.PreloadData(CMN.Adapt.Open));
    // Amy's immunization date 7 days ahead is listed and Ben's 200 days ahead is not. The
    // agreement report lists Ben, who has no agreement date, with an empty date cell, and leaves
    // out Amy, whose date is 300 days ahead.
    Assert.Equal(new[] { "1", "Brown, Amy", " " + DTime.ToMMddyyyy(Today.AddDays(7), "/") + " " }, Records(imm).Single());
    var agree = new ParentalAgreementReport();
    Assert.True(agree.PreloadData(CMN.Adapt.Open));
    Assert.Equal(new[] { "1", "Clark, Ben", "  " }, Records(agree).Single());

    // The new children have no immunization date and are all listed, so Amy plus 60 gives 61 rows
    // over two pages.
    for (int i = 0; i < 60; i++) Db.Child("Kid" + i.ToString("00"), "Test", Past, 4);
    Assert.True(imm.PreloadData(CMN.Adapt.Open));
    Assert.Equal(61, Records(imm).Count);
    Assert.Equal(2, Print(imm).Length);
  }

  [Fact]
  public void PaymentReportFindsEachWeeksInvoiceByItsSunday()
  {
    var ben = Db.Child("Clark", "Ben", Aug3, 2);
    // Ben's plan has amount 150 and coamount 50, and the two payments of 100 and 50 both cover the
    // week starting Sunday 1 November.
    Db.Exec("insert into payment_plan(client,type,amount,coamount,payer,date) values(@p0,1,150,50,1,@p1)", ben.Id, Nov1.AddDays(1));
    Db.Exec("insert into pays(client,date,datefrom,dateto,amount,payer) values(@p0,@p1,@p1,@p2,100,0)", ben.Id, Nov1, Nov1.AddDays(6));
    Db.Exec("insert into pays(client,date,datefrom,dateto,amount,payer) values(@p0,@p1,@p1,@p2,50,1)", ben.Id, Nov1, Nov1.AddDays(6));
    var amy = Db.Child("Brown", "Amy", Aug3, 4);

    // Generate keys each week's invoice by that week's Sunday, so the week of 1 November is found
    // under Nov1 itself.
    var invoices = WeeklyInvoice.DateDict_t.Generate(Nov1.AddDays(14), ben);
    Assert.All(invoices.Keys, k => Assert.Equal(DayOfWeek.Sunday, k.DayOfWeek));
    Assert.True(invoices.ContainsKey(Nov1));

    var r = new PaymentReport();
    // Wednesday 4 to Saturday 14 November reaches into the weeks starting Sunday 1 and Sunday 8
    // November.
    r.Filter.SetTimeDepend(Day(Nov1.AddDays(3)), Day(Nov1.AddDays(13)));
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    // Amy is listed although she has no plan and no payments.
    Assert.Equal(new[] { "Brown, Amy", "Clark, Ben" }, Names(r));
    Assert.Single(Print(r));
    Assert.Equal(400.0, (double)Reflect.Field(r, "totalNeed")); // two weeks of 150 + 50
    // The 150 paid is the 100 + 50 for the week of 1 November; the second week has nothing paid.
    Assert.Equal(150.0, (double)Reflect.Field(r, "totalPaid"));
    r.Filter.SetTimeDepend(Day(Nov1.AddDays(1)), Day(Nov1.AddDays(6))); // one week, Monday to Saturday
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    // As in the first check, totalNeed is read only after printing; one week gives 150 + 50 = 200.
    Print(r);
    Assert.Equal(200.0, (double)Reflect.Field(r, "totalNeed"));

    var fp = new FlowLayoutPanel();
    var cb = new CheckBox();
    // The filter reads a checked box's uint Tag; checking 4 leaves only Amy.
    cb.Tag = (uint)4;
    cb.Checked = true;
    fp.Controls.Add(cb);
    r = new PaymentReport();
    r.Filter.SetGroupDepend(fp);
    r.Filter.SetTimeDepend(Day(Nov1), Day(Nov1.AddDays(14)));
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    Assert.Equal(new[] { "Brown, Amy" }, Names(r));
  }

  [Fact]
  public void RosterMarksTheEligibilityAndTakesTwentyFiveChildrenAPage()
  {
    Op(Db.Child("Brown", "Amy", Aug3, 4, "d_birth=@p0", new DateTime(2021, 5, 17)), 3, Aug3);
    Op(Db.Child("Clark", "Ben", Aug3, 2), 4, Aug3);
    Op(Db.Child("Davis", "Dan", new DateTime(2026, 9, 1), 2), 2, new DateTime(2026, 10, 15)); // enrolled and gone inside the year
    var r = new RosterForm();
    var month = new DateTimePicker();
    month.Value = new DateTime(2026, 11, 18);
    r.Filter.SetTimeDepend(ReportFilter.TimeDepend.Month, month);
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    Assert.Single(Print(r));
    var rows = Records(r);
    // A row holds the name, the birth date, two blank cells, the enrollment date, an empty end
    // date, and a V in the cell for Amy's type 3 operation. Ben's V, for type 4, falls one cell
    // later.
    Assert.Equal(new[] { "Brown, Amy", "05/17/2021", " ", " ", "08/03/2026", "", "V", " ", " " }, rows[0]);
    Assert.Equal(new[] { " ", "V", " " }, rows[1].Skip(6));
    Assert.Equal(new[] { "Davis, Dan", "09/01/2026", "10/15/2026" }, new[] { rows[2][0], rows[2][4], rows[2][5] });

    for (int i = 0; i < 28; i++) Db.Child("Kid" + i.ToString("00"), "Test", Aug3, 4);
    // Twenty-eight more children bring the roster to 31 rows, which print on two pages.
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    Assert.Equal(2, Print(r).Length);
    Assert.Equal(31, Records(r).Count);
  }

  [Fact]
  public void ScheduleChangesAndServiceAgreementsPrintAPageForEachChosenChild()
  {
    var amy = Db.Child("Brown", "Amy", Aug3, 4);
    var ben = Db.Child("Clark", "Ben", Aug3, 2);
    var changes = new ScheduleChanges();
    changes.Filter.SetClientDepend(Chosen(amy, ben));
    Assert.True(changes.PreloadData(CMN.Adapt.Open));
    Assert.Equal(2, Print(changes).Length);

    var english = new ServiceAgreement();
    english.Filter.SetClientDepend(Chosen(amy, ben));
    english.Filter.SetTimeDepend(ReportFilter.TimeDepend.Day, Day(Nov1));
    Assert.True(english.PreloadData(CMN.Adapt.Open));
    var pages = Print(english);
    Assert.Equal(2, pages.Length);
    Assert.True(Ink(pages[1]) > 500);

    // The true flag gives the variant that the form lists as Russian; for one chosen child it
    // prints one page.
    var russian = new ServiceAgreement(true);
    russian.Filter.SetClientDepend(Chosen(amy));
    russian.Filter.SetTimeDepend(ReportFilter.TimeDepend.Day, Day(Nov1));
    Assert.True(russian.PreloadData(CMN.Adapt.Open));
    Assert.Single(Print(russian));
  }

  [Fact]
  public void PdfPageIsDrawnOnThePageImageNotOnThePrinter()
  {
    Db.Child("Brown", "Amy", Past, 4, "immdate=@p0", Today);
    var r = new ImmunizationReport();
    Assert.True(r.PreloadData(CMN.Adapt.Open));
    var printer = new Bitmap(850, 1100);
    Graphics.FromImage(printer).Clear(Color.White);
    var image = new Bitmap(850, 1100);
    image.SetResolution(100, 100);
    var g = Graphics.FromImage(image);
    g.Clear(Color.White);
    g.PageUnit = GraphicsUnit.Inch;
    // The page rectangle is a half-inch margin on an 8.5 × 11 inch sheet, matching the 850 × 1100
    // image at 100 dpi. currentPage_ is set to 1 by hand, since no print run sets it here.
    typeof(PrintReport).GetField("page", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(r, new RectangleF(0.5f, 0.5f, 7.5f, 10f));
    typeof(PrintReport).GetField("currentPage_", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(r, 1);
    var e = new PrintPageEventArgs(Graphics.FromImage(printer), new Rectangle(50, 50, 750, 1000), new Rectangle(0, 0, 850, 1100), new PageSettings());
    r.PrintPage(e, g);
    Assert.True(Ink(image) > 100);
    Assert.Equal(0, Ink(printer));
    // One immunization row fits a single page, so no further page is asked for.
    Assert.False(e.HasMorePages);
  }

  [Fact]
  public void ReportXmlReadsADeclarationEmptyElementsAndStylesWithABlankPart()
  {
    string path = System.IO.Path.GetTempFileName();
    // The style ends with a semicolon followed by a blank part, and the empty text element must
    // give an empty text child.
    System.IO.File.WriteAllText(path, "<?xml version=\"1.0\"?>\n<report style=\"fontSize:12; \"><text/><text>Total</text></report>");
    var report = new Element("");
    Assert.True(report.LoadXML(path, new ReportData()));
    Assert.Equal(12f, report.FontSize);
    Assert.Equal(new[] { "", "Total" }, report.Children.Select(c => ((LineString)c).Text));
  }

  [Fact]
  public void TableSharesTheWidthLeftAndHeightensRowsToTheirText()
  {
    var g = Graphics.FromImage(new Bitmap(10, 10));
    g.PageUnit = GraphicsUnit.Inch;
    var t = new RepTable.Table();
    t.Location = new PointF(0.5f, 0.5f);
    t.Width = 6f;
    t.margin = 0;
    var grid = t.AddTable(0, 3, 1);
    grid.Add(0, 0, "A rather long name", "fontFamily:Arial;fontSize:10");
    grid.Add(1, 0, "x", "");
    grid.Add(2, 0, "y", "");
    grid.Columns[0].AdjustWidthByCell(0, g);
    float w0 = grid.Columns[0].Width;
    Assert.InRange(w0, 1f, 2f);
    grid.Add(0, 1, "A", "");
    grid.Columns[0].AdjustWidthByCell(1, g); // never narrows
    Assert.Equal(w0, grid.Columns[0].Width);
    // The other two columns split what is left of the 6-inch width evenly; with w0 = 1.5, each
    // would be 2.25.
    Assert.Equal((6f - w0) / 2, grid.Columns[1].Width, 3);
    grid.Add(0, 2, "spans all three", "");
    grid.GetCell(0, 2).ColSpan = 3;
    // A cell spanning three columns covers the cells to its right, so GetCell returns null for
    // them.
    Assert.Null(grid.GetCell(1, 2));
    grid.Rows[0].Height = 0.3f;

    var row = t.AddObjectRow(0, t.Rows.Count, new object[] { "Name:", "fontSize:12", true, "", "Yes", "" }, g, true);
    Assert.True(row.Columns[0].Width > 0.4f && row.Columns[2].Width < 0.6f);
    t.AddRowSpace(0.25f);
    t.Add(0, "para " + string.Join(" ", Enumerable.Repeat("word", 200)), "fontSize:10");
    Assert.True(t.Rows[3].Height > 3 * grid.Rows[1].Height); // wrapped onto several lines

    RectangleF bounds;
    t.Print(g, out bounds);
    Assert.Equal(6f, bounds.Width, 3);
    Assert.Equal(t.Rows.Sum(x => x.Height), bounds.Height, 3);
    // The outer row that holds the nested grid grows to the sum of the grid's row heights, the
    // first of which was set to 0.3.
    Assert.Equal(0.3f + grid.Rows[1].Height + grid.Rows[2].Height, t.Rows[0].Height, 3);
  }

  [Fact]
  public void TableDrawsBackgroundsBordersAndTextInInches()
  {
    var bmp = new Bitmap(400, 200);
    bmp.SetResolution(100, 100);
    var g = Graphics.FromImage(bmp);
    g.Clear(Color.White);
    g.PageUnit = GraphicsUnit.Inch;
    var t = new RepTable.Table();
    t.Location = new PointF(0.5f, 0.5f);
    t.Width = 3f;
    t.Add(0, 0, " ", "cellBackColor:pink");
    t.Add(1, 0, "WWWW", "fontFamily:Arial;fontSize:14;fontStyle:bold");
    t.GetCell(1, 0).outerBorderWidth = 0.02f;
    // The 3-inch width gives two equal columns, from 0.5 to 2.0 and from 2.0 to 3.5 inches, and
    // row 0 runs from 0.5 to 1.0 inch; at 100 dpi, one inch is 100 pixels.
    t.Rows[0].Height = 0.5f;
    var r = new RectangleF();
    t.Print(g, ref r);
    Assert.Equal(Color.Pink.ToArgb(), bmp.GetPixel(100, 75).ToArgb()); // (1.0in, 0.75in)
    // After rounding, the border may fall on either side of pixel 200, so both pixels are checked.
    Assert.True(bmp.GetPixel(200, 75).GetBrightness() < 0.5f || bmp.GetPixel(201, 75).GetBrightness() < 0.5f); // left border at 2.0in
    int ink = 0;
    for (int x = 205; x < 345; x++) for (int y = 52; y < 98; y++) if (bmp.GetPixel(x, y).GetBrightness() < 0.5f) ink++;
    Assert.True(ink > 300); // the text sits inside its cell
    Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(100, 150).ToArgb());
  }
}
