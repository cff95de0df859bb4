/*
 * Opens the child's card on rows made by Db, drives its controls by code or through protected
 * handlers called by reflection, and reads back the result from the database and from the card
 * itself. Controls are found by the layout key in their Tag (Field), by control name (Named) or
 * through the card's editor (NavButton). Modal dialogs opened by the card go through OnDialog,
 * which polls for the dialog while the click that opened it is still blocked. The dialog work
 * therefore runs inside that wait, and the dialog must be closed there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ChildCare;
using UI;
using Xunit;

// The child's card as the program opens it: new ClientForm(); LoadClient(id); its controls driven as a user does.
[Collection("db")]
public class ClientFormTests
{
  static readonly DateTime Today = DateTime.Today;

  public ClientFormTests()
  {
    Db.Reset();
  }

  static ClientForm Card(ClientOld c)
  {
    var form = new ClientForm();
    // A failed load fails the test here instead of showing an empty card.
    Assert.True(form.LoadClient(c.Id));
    form.Show();
    return form;
  }

  // the control of the layout cell with this member or name
  internal static Control Field(Control root, string key)
  {
    // Depth first over the whole control tree: a control's own Tag is checked before its children,
    // and the first match wins; null comes back when no cell carries the key.
    foreach (Control c in root.Controls)
    {
      var cell = c.Tag as CellLayoutFormat;
      if (cell != null && (cell.Member == key || cell.Name == key)) return c;
      var found = Field(c, key);
      if (found != null) return found;
    }
    return null;
  }

  // the card's prior/next buttons keep a child's id in their Tag: found through the card's editor
  internal static Button NavButton(ClientForm f, string name)
  {
    var editor = (ClientForm.Editor)Reflect.Field(f, "editor_");
    return editor.Template.GetButton(name);
  }

  static T Named<T>(Form f, string name) where T : Control
  {
    // Searches all descendants; when no control has that name, Find returns an empty array and the
    // index throws.
    return (T)f.Controls.Find(name, true)[0];
  }

  static void Select(ComboBox cb, string name)
  {
    // FindIndex gives -1 when no item has that name, and a SelectedIndex of -1 leaves the combo
    // with no selection.
    cb.SelectedIndex = cb.Items.Cast<DataModel.DictItem>().ToList().FindIndex(x => x.Name == name);
  }

  // a modal dialog blocks: act runs on the dialog F once the click has shown it, and closes it
  internal static void OnDialog<F>(Action open, Action<F> act) where F : Form
  {
    bool seen = false;
    Exception error = null;
    // A WinForms Timer ticks on the UI thread, so it keeps firing inside the modal dialog's
    // message loop while open() has not yet returned.
    var timer = new Timer { Interval = 50 };
    timer.Tick += delegate
    {
      var f = Application.OpenForms.OfType<F>().FirstOrDefault(x => x.Visible);
      // Polls every 50 ms until a visible F exists; the timer is stopped before act so act runs
      // only once.
      if (f == null) return;
      timer.Stop();
      seen = true;
      // On failure the dialog is closed so open() can return; the error is rethrown after the
      // assertion, outside the dialog's loop.
      try { act(f); } catch (Exception e) { error = e; f.Close(); }
    };
    timer.Start();
    // Blocks until the dialog closes, so act must close it or set its DialogResult.
    open();
    timer.Stop();
    Assert.True(seen, typeof(F).Name + " was not shown");
    if (error != null) throw error;
  }

  [Fact]
  public void TypingInAFieldAndLeavingItSavesIt()
  {
    var c = Db.Child("Brown", "Ben", Today);
    using (var form = Card(c))
    {
      var te = (TextBox)Field(form, "MotherName");
      te.Text = "Mary Brown";
      // Calls the protected OnLeave to raise Leave as if focus had moved on; the test expects the
      // typed value to be stored after that.
      typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(te, new object[] { EventArgs.Empty });
    }
    Assert.Equal("Mary Brown", Db.Load(c.Id).MotherName);
  }

  [Fact]
  public void BirthDateComesFromTheDateDialog()
  {
    var c = Db.Child("Brown", "Ben", Today);
    using (var form = Card(c))
    {
      var btn = (Button)Field(form, "DBirth");
      // Setting DialogResult on a modal dialog closes it, and that lets PerformClick return.
      OnDialog<Utils.Dialog.AskDate>(btn.PerformClick, d => { d.Date = new DTime(new DateTime(2022, 3, 15)); d.DialogResult = DialogResult.OK; });
      Assert.Equal("03/15/2022", btn.Text);
    }
    Assert.Equal("03/15/2022", Db.Load(c.Id).BirthdayInfo);
  }

  [Fact]
  public void CombosSaveTheChosenItemAndTheBlankClearsIt()
  {
    var c = Db.Child("Brown", "Ben", Today);
    using (var form = Card(c))
    {
      Select((ComboBox)Field(form, "Sex"), "Female");
      Select((ComboBox)Field(form, "Race"), "Hispanic");
      Select((ComboBox)Field(form, "County"), "Cobb");
      Select((ComboBox)Field(form, "livingType"), "Other");
      Select((ComboBox)Field(form, "County"), "");
    }
    c = Db.Load(c.Id);
    // The stored values are the unsigned ids of the chosen items; choosing the blank County after
    // Cobb leaves that column null.
    Assert.Equal(new object[] { 2u, 3u, null, 4u }, new[] { "Sex", "Race", "County", "livingType" }.Select(c.get));
  }

  [Fact]
  public void WeekdayCheckBoxesMakeTheSchedule()
  {
    var c = Db.Child("Brown", "Ben", Today);
    using (var form = Card(c))
    {
      ((CheckBox)Field(form, "Schedule.1")).Checked = true; // Monday
      ((CheckBox)Field(form, "Schedule.3")).Checked = true; // Wednesday
    }
    // Each checkbox Schedule.n sets character n of the seven-character schedule, Sunday first, so
    // Monday (1) and Wednesday (3) give '0101000'.
    Assert.Equal("0101000", Db.Load(c.Id).getString("schedule"));
  }

  [Fact]
  public void DischargeAddedFromEnrolledShowsOnTheCard()
  {
    var c = Db.Child("Brown", "Ben", Today.AddDays(-30));
    using (var form = Card(c))
    {
      // The Enrolled button opens the operation dialog; a Discharged operation added there with
      // today's date is expected to show in the card's Discharged field while the card is still
      // open.
      OnDialog<OperationForm>(((Button)Field(form, "Enrolled")).PerformClick, f =>
      {
        Select(Named<ComboBox>(f, "cbKind"), "Discharged");
        Named<DateTimePicker>(f, "dtFrom").Value = Today;
        Named<TextBox>(f, "teReason").Text = "moved away";
        Named<Button>(f, "btnAdd").PerformClick();
        f.Close();
      });
      Assert.Equal(DTime.ToMMddyyyy(Today, "/"), Field(form, "Discharged").Text);
    }
    Assert.Equal("moved away", Db.Load(c.Id).Operations.Last().getString("comment"));
  }

  [Fact]
  public void RemovedHoldLeavesTheChildsList()
  {
    var c = Db.Child("Brown", "Ben", Today);
    using (var f = new OperationForm(c, OperationForm.Type.Hold))
    {
      f.Show();
      Named<DateTimePicker>(f, "dtFrom").Value = Today;
      // The test ticks dtTo's checkbox before it gives the hold an end date four days later; the
      // hold text then shows on the same ClientOld object without a reload.
      Named<DateTimePicker>(f, "dtTo").Checked = true;
      Named<DateTimePicker>(f, "dtTo").Value = Today.AddDays(4);
      Named<Button>(f, "btnAdd").PerformClick();
      Assert.Equal(DTime.IntervalText(Today, Today.AddDays(4)), c.CurrentHoldText);
      Named<ListBox>(f, "lbItems").SelectedIndex = 0;
      Named<Button>(f, "btnRemove").PerformClick();
    }
    // Removing the hold clears both the list of the object the dialog was given and the stored
    // rows.
    Assert.Empty(c.OnHoldList);
    Assert.Empty(Db.Load(c.Id).OnHoldList);
  }

  [Fact]
  public void GroupAddWithNoGroupToChooseAddsNothing()
  {
    var c = Db.Child("Brown", "Ben", Today);
    using (var f = new OperationForm(c, OperationForm.Type.Group))
    {
      f.Show();
      // Add with no group to pick must store nothing.
      Named<ComboBox>(f, "cbKind").Items.Clear(); // as when no group is kept
      Named<Button>(f, "btnAdd").PerformClick();
    }
    Assert.Empty(Db.Load(c.Id).InGroupList);
  }

  [Fact]
  public void PlanForTheSameWeekTakesThePlaceOfTheOldOneOnTheCard()
  {
    var c = Db.Child("Brown", "Ben", Today);
    using (var form = Card(c))
    {
      // Both plans fall in the current week, so the second one takes the place of the first: the
      // card shows the latest amounts and only one plan is stored.
      OnDialog<PlanForm>(((Button)Field(form, "btnPlan")).PerformClick, f =>
      {
        Named<NumericUpDown>(f, "nuAmount").Value = 100;
        Named<Button>(f, "btnAdd").PerformClick();
        Named<NumericUpDown>(f, "nuAmount").Value = 150;
        Named<NumericUpDown>(f, "nuCoAmount").Value = 25;
        Select(Named<ComboBox>(f, "cbPayer"), "CAPS");
        Named<Button>(f, "btnAdd").PerformClick();
        f.Close();
      });
      Assert.Equal("$150 per Week, CAPS: $25", Field(form, "btnPlan").Text);
      // Today.AddDays(1 - DayOfWeek) gives this week's Monday; for example, a Thursday (4) goes
      // back 3 days, and a Sunday (0) gives the next day.
      Assert.Equal(DTime.ToMMddyyyy(Today.AddDays(1 - (int)Today.DayOfWeek), "/"), Field(form, "tePlanDate").Text);
    }
    Assert.Single(PayPlanOld.Load(c.Id));
  }

  [Fact]
  public void PickupPersonsAreMadeFromTheParentsAndShownInTheirGrid()
  {
    var c = Db.Child("Brown", "Ben", Today);
    // Three names are seeded; the expected IsParent flags are true for the mother and the father
    // and false for emname2.
    Db.Exec("update clients set MotherName='Mary', FatherName='Tom', emname2='Sue' where id=@p0", c.Id);
    var names = new List<object>();
    using (var form = Card(c))
    {
      var btn = (Button)Field(form, "PickupPerson");
      OnDialog<Utils.DataGridDialog>(btn.PerformClick, d =>
      {
        // Every row except the grid's placeholder row for new entries.
        foreach (DataGridViewRow r in ((DataGridView)d.Controls[0]).Rows)
          if (!r.IsNewRow) names.Add(r.Cells["Name"].Value);
        d.Close();
      });
      Assert.Equal("Pickup person count: 3", btn.Text);
    }
    Assert.Equal(new object[] { "Mary", "Tom", "Sue" }, names);
    var people = TELBELIA.Persistence.ChildCare.PickupPersonFacade.GetByClient(c.Id, CMN.Adapt.Open);
    Assert.Equal(new[] { true, true, false }, people.Select(x => x.IsParent));
  }

  [Fact]
  public void PhotoIsShownWhenTheCardOpens()
  {
    var c = Db.Child("Brown", "Ben", Today);
    var path = Path.GetTempFileName();
    new Bitmap(300, 450).Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
    Assert.True(ChildPicture.Save(c.Id, path));
    using (var form = Card(c))
    {
      var photo = ((TableLayoutPanel)Field(form, "tblPhoto").Controls[0]).Controls.OfType<PictureBox>().Single();
      Assert.Equal(new Size(300, 450), photo.Image.Size);
      // The 300x450 image is kept at full size and shown in a 200x300 box, which has the same 2:3
      // shape.
      Assert.Equal(new Size(200, 300), photo.Size);
      // Loading another child into the open card replaces the image in the same PictureBox.
      Assert.True(form.LoadClient(Db.Child("Adams", "Ann", Today).Id));
      Assert.Equal(new Size(200, 200), photo.Image.Size); // no photo: the empty picture
    }
  }

  [Fact]
  public void PriorAndNextButtonsGoThroughTheChildren()
  {
    var a = Db.Child("Adams", "Ann", Today);
    var b = Db.Child("Brown", "Ben", Today);
    using (var form = new ClientForm())
    {
      // AddClient builds the order the prior and next buttons walk; with Ann first and Ben last,
      // Prior is disabled on Ann and Next is disabled on Ben.
      form.AddClient(a.Id);
      form.AddClient(b.Id);
      form.LoadClient(a.Id);
      form.Show();
      Assert.False(NavButton(form, "btnPriorClient").Enabled);
      NavButton(form, "btnNextClient").PerformClick();
      Assert.Equal("Ben", Field(form, "FirstName").Text);
      Assert.True(NavButton(form, "btnPriorClient").Enabled);
      Assert.False(NavButton(form, "btnNextClient").Enabled);
    }
  }

  [Fact]
  public void InformationButtonsPreviewTheChildsPages()
  {
    var c = Db.Child("Brown", "Ben", Today);
    using (var form = Card(c))
      foreach (var name in new[] { "btnCIReport", "btnCIReport1" })
      {
        int pages = 0;
        OnDialog<PrintPreviewDialog>(((Button)Field(form, name)).PerformClick, p =>
        {
          // PreviewPrintController renders without a printer, and PrintPage is counted, so each
          // button's document is expected to be exactly one page.
          p.Document.PrintController = new PreviewPrintController();
          p.Document.PrintPage += delegate { pages++; };
          p.Document.Print();
          p.Close();
        });
        Assert.Equal(1, pages);
      }
  }
}
