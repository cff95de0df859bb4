using System;
using System.Reflection;
using System.Windows.Forms;
using CMN;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.DomainModel.Common;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.Persistence.Common;
using Utils;
using Xunit;

// The grids as MainForm (Users) and ClientForm (pick-up persons) configure them, edited in the dialog's grid.
[Collection("db")]
public class DataGridTests
{
  public DataGridTests()
  {
    Db.Reset();
    Db.Exec("delete from localuser where initials <> 'ADM'");
  }

  // what the grid does when the user leaves a cell or presses a key in it
  static void Raise(object grid, string handler, DataGridView view, EventArgs e)
  {
    grid.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { view, e });
  }

  // the user types a value in a cell of the row and leaves the cell
  static void Type(object grid, DataGridView view, int row, string column, object value)
  {
    view.Rows[row].Cells[column].Value = value;
    Raise(grid, "view_Save", view, new DataGridViewCellEventArgs(view.Columns[column].Index, row));
  }

  [Fact]
  public void PickupPersonsAreAddedEditedAndDeletedInTheDialog()
  {
    var client = Db.Child("Brown", "Amy", new DateTime(2026, 1, 5));
    DataGrid<PickupPerson> frmGrid = new DataGrid<PickupPerson>("PickupPersons",
        x => x.Name, x => x.IsParent, x => x.IsActive, x => x.ClientId);
    frmGrid.Get(x => x.IsParent).ToStringConverter = delegate(object v, string f) { return (bool) v?"parent":"guardian"; };
    frmGrid.Get(x => x.IsActive).ToStringConverter = delegate(object v, string f) { return (bool) v?"yes":"no"; };
    frmGrid.GetConnection = delegate() { return CMN.Adapt.Open; };
    frmGrid.LoadAll = delegate() { return PickupPersonFacade.GetByClient(client.Id, CMN.Adapt.Open); };
    frmGrid.NotNull(x => x.Name);
    frmGrid.Get(x=>x.ClientId).SetDefaultValue = delegate() { return client.Id; };
    var view = (DataGridView)new DataGridDialog(frmGrid, DataGridDialogSelectMode.Single, true, 500, 400).Controls[0];

    int row = view.Rows.Add();
    Type(frmGrid, view, row, "IsParent", "parent");
    Assert.Empty(PickupPersonFacade.GetByClient(client.Id, Adapt.Open));
    Type(frmGrid, view, row, "Name", "Grandma");
    Type(frmGrid, view, row, "Name", "Grandma Sue");
    var p = Assert.Single(PickupPersonFacade.GetByClient(client.Id, Adapt.Open));
    Assert.Equal("Grandma Sue", p.Name);
    Assert.True(p.IsParent);
    Assert.False(p.IsActive);

    view.Rows[row].Selected = true;
    Raise(frmGrid, "view_KeyDown", view, new KeyEventArgs(Keys.Delete));
    Assert.Empty(PickupPersonFacade.GetByClient(client.Id, Adapt.Open));
  }

  [Fact]
  public void UserAddedInTheDialogLogsInWithTheTypedPasswordAndRoles()
  {
    DataGrid<LocalUser> userDictionary = new DataGrid<LocalUser>("Users");
    userDictionary.GetConnection = () => { return Adapt.Open; };
    userDictionary.LoadAll = () => { return LocalUserFacade.Users; };
    userDictionary.Get(x => x.Password).OneWayEncrypt = (string v) => Utils.text.EncodeUserPasswordBase64(v);
    userDictionary.Get(x => x.Phone).Mask = "(000)-000-0000";
    userDictionary.NotNull(x => x.Roles, x => x.Initials, x => x.Password, x => x.Name);
    userDictionary.Get(x => x.Roles).Values = new string[] { "admin", "app" };
    userDictionary.Get(x => x.Roles).ValuesEditorType = DataGridValuesEditorType.Checkbox;
    var view = (DataGridView)new DataGridDialog(userDictionary, DataGridDialogSelectMode.View).Controls[0];

    int row = view.Rows.Add();
    Type(userDictionary, view, row, "Name", "John Doe");
    Type(userDictionary, view, row, "Initials", "JD");
    Type(userDictionary, view, row, "Password", "secret");
    Assert.False(LocalUserFacade.Login(Adapt.Open, "JD", "secret"));
    Type(userDictionary, view, row, "admin", true);
    Assert.Null(view.Rows[row].Cells["Password"].Value);
    Type(userDictionary, view, row, "Phone", "(555)-123-4567");

    Assert.True(LocalUserFacade.Login(Adapt.Open, "JD", "secret"));
    Assert.True(LocalUserFacade.CurrentUser.HasAdmin);
    Assert.Equal("(555)-123-4567", LocalUserFacade.CurrentUser.Phone);
  }
}
