/*
 * Edits grid dialogs cell by cell, raising the grid's protected handlers by reflection, and checks
 * each step in the database. It covers a child's pick-up persons opened from the card, and the
 * groups and users that MainForm opens for the administrator. Rows reach the database while the
 * dialog is still open, which the tests check inside OnDialog.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CMN;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.Persistence.Common;
using UI;
using Utils;
using Xunit;

// The grids that MainForm (Groups, Users) and ClientForm (pick-up persons) open, edited in the dialog's grid.
[Collection("db")]
public class DataGridTests
{
  public DataGridTests()
  {
    Db.Reset();
    // Db.Reset leaves users and groups alone; these deletes keep only ADM and groups 1 to 6, and
    // the backticks quote group, a reserved word in MySQL.
    Db.Exec("delete from localuser where initials <> 'ADM'");
    Db.Exec("delete from `group` where id > 6");
  }

  static DataGridView View(DataGridDialog d)
  {
    return (DataGridView)d.Controls[0];
  }

  // the user types a value in a cell of the row and leaves the cell
  static void Type(DataGridView view, int row, string column, object value)
  {
    view.Rows[row].Cells[column].Value = value;
    // OnCellEndEdit raises CellEndEdit, as leaving the cell would.
    typeof(DataGridView).GetMethod("OnCellEndEdit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new DataGridViewCellEventArgs(view.Columns[column].Index, row) });
  }

  [Fact]
  public void PickupPersonsAreAddedEditedAndDeletedInTheDialog()
  {
    var client = Db.Child("Brown", "Amy", new DateTime(2026, 1, 5));
    Db.Exec("insert into pickupperson(clientid,name,isparent,isactive) values(@p0,'Mary',1,1)", client.Id);
    using (var card = new ClientForm())
    {
      card.LoadClient(client.Id);
      card.Show();
      var btn = (Button)ClientFormTests.Field(card, "PickupPerson");
      ClientFormTests.OnDialog<DataGridDialog>(btn.PerformClick, d =>
      {
        var view = View(d);
        int row = view.Rows.Add();
        Type(view, row, "IsParent", "guardian");
        // A row with only IsParent typed is not stored yet; once Name is typed it is, and a second
        // Name edit updates that row instead of adding one.
        Assert.Single(PickupPersonFacade.GetByClient(client.Id, Adapt.Open));
        Type(view, row, "Name", "Grandma");
        Type(view, row, "Name", "Grandma Sue");
        Assert.Equal(new[] { "Mary", "Grandma Sue" }, PickupPersonFacade.GetByClient(client.Id, Adapt.Open).Select(p => p.Name));

        view.Rows[0].Selected = true;
        // A Delete key press with row 0 selected removes Mary; 'guardian' is expected back as
        // IsParent false.
        typeof(DataGridView).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new KeyEventArgs(Keys.Delete) });
        d.Close();
      });
    }
    var p = Assert.Single(PickupPersonFacade.GetByClient(client.Id, Adapt.Open));
    Assert.Equal(new object[] { "Grandma Sue", false, client.Id }, new object[] { p.Name, p.IsParent, p.ClientId });
  }

  [Fact]
  public void AdministratorAddsAGroupAndAUserWhoLogsInWithTheTypedPasswordAndRoles()
  {
    Assert.True(LocalUserFacade.Login(Adapt.Open, "ADM", "admin"));
    using (var main = new MainForm())
    {
      main.Show();
      var buttons = main.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().ToList();
      // The administrator's main form is expected to show exactly the Groups and Users buttons.
      Assert.Equal(new[] { "Groups", "Users" }, buttons.Select(b => b.Text));
      ClientFormTests.OnDialog<DataGridDialog>(buttons[0].PerformClick, d =>
      {
        Type(View(d), View(d).Rows.Add(), "Name", "Summer Camp");
        d.Close();
      });
      // The newest group has the highest id.
      Assert.Equal("Summer Camp", GroupFacade.FindName(GroupFacade.Groups.Max(g => g.Id)));
      ClientFormTests.OnDialog<DataGridDialog>(buttons[1].PerformClick, d =>
      {
        var view = View(d);
        int row = view.Rows.Add();
        Type(view, row, "Name", "John Doe");
        Type(view, row, "Initials", "JD");
        Type(view, row, "Password", "secret");
        // Name, initials and password are not enough to log in; once the app role is set, the
        // login works and the Password cell is emptied.
        Assert.False(LocalUserFacade.Login(Adapt.Open, "JD", "secret"));
        Type(view, row, "app", true);
        Assert.Null(view.Rows[row].Cells["Password"].Value);
        Type(view, row, "Phone", "(555)-123-4567");
        d.Close();
      });
    }
    Assert.True(LocalUserFacade.Login(Adapt.Open, "JD", "secret"));
    Assert.Equal("(555)-123-4567", LocalUserFacade.CurrentUser.Phone);
    // Login sets LocalUserFacade.CurrentUser, so the MainForm built next is this user's and has no
    // admin buttons.
    Assert.False(LocalUserFacade.CurrentUser.HasAdmin);
    using (var main = new MainForm())
      Assert.Empty(main.Controls.OfType<FlowLayoutPanel>().Single().Controls);
  }
}
