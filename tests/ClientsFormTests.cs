/*
 * Checks the All Children list: its status radio buttons, a sort as from the Name header, and the
 * cards it opens by double-click or from its New button. Private fields and handlers are reached
 * through reflection.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using UI;
using Xunit;

// All Children as MainForm opens it: new ClientsForm(), its filters, a child opened on its card, a new child.
[Collection("db")]
public class ClientsFormTests
{
  public ClientsFormTests()
  {
    Db.Reset();
  }

  static string[] Names(ClientsForm f)
  {
    // Gives the first column's text of each row in the order the grid shows it, so a sort changes
    // the result.
    return ((DataGridView)Reflect.Field(f, "gvClients")).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
  }

  [Fact]
  public void FiltersListTheChildrenByStatusAndADoubleClickOpensTheCard()
  {
    var active = Db.Child("Adams", "Amy", DateTime.Today.AddDays(-10));
    var gone = Db.Child("Brown", "Ben", DateTime.Today.AddDays(-10));
    string err = "";
    // Both children were enrolled ten days ago; discharging Ben yesterday makes him the only
    // inactive child, and the default view leaves him out.
    Assert.True(new OperationOld(OperationOld.Type.Discharged, gone.Id, DateTime.Today.AddDays(-1)).Create(CMN.Adapt.Open, null, ref err), err);
    using (var form = new ClientsForm())
    {
      Assert.Equal(new[] { "Adams, Amy" }, Names(form));
      ((RadioButton)Reflect.Field(form, "rbInActive")).Checked = true;
      Assert.Equal(new[] { "Brown, Ben" }, Names(form));
      ((RadioButton)Reflect.Field(form, "rbAll")).Checked = true;
      Assert.Equal(new[] { "Adams, Amy", "Brown, Ben" }, Names(form));

      var grid = (DataGridView)Reflect.Field(form, "gvClients");
      grid.Sort(grid.Columns[0], System.ComponentModel.ListSortDirection.Descending); // as a click on the Name header does
      Assert.Equal(new[] { "Brown, Ben", "Adams, Amy" }, Names(form));
      // Row 0 is Ben after the descending sort; the card's prior button is expected to carry Amy's
      // id in its Tag.
      ClientFormTests.OnDialog<ClientForm>(() => Reflect.Call(form, "gvClients_CellDoubleClick", new DataGridViewCellEventArgs(0, 0)), card =>
      {
        Assert.Equal(gone.Id, ((ClientForm.Editor)Reflect.Field(card, "editor_")).Current.Id);
        Assert.Equal(active.Id, Convert.ToUInt32(ClientFormTests.NavButton(card, "btnPriorClient").Tag));
        card.Close();
      });
    }
  }

  [Fact]
  public void ANewChildIsSavedListedAndReachedFromTheCardWhenAllIsChosenBefore()
  {
    var amy = Db.Child("Adams", "Amy", DateTime.Today.AddDays(-10));
    using (var form = new ClientsForm())
    {
      ((RadioButton)Reflect.Field(form, "rbAll")).Checked = true;
      ((TextBox)Reflect.Field(form, "teLastName")).Text = "Cole";
      ((TextBox)Reflect.Field(form, "teFirstName")).Text = "Cara";
      // With All chosen first, the names typed in the filter boxes are expected to become the new
      // child, Cole, Cara, both in the list and in the database.
      ClientFormTests.OnDialog<ClientForm>(() => Reflect.Call(form, "btnNew_Click", EventArgs.Empty), card =>
      {
        Assert.Equal(amy.Id, Convert.ToUInt32(ClientFormTests.NavButton(card, "btnPriorClient").Tag));
        card.Close();
      });
      Assert.Equal(new[] { "Adams, Amy", "Cole, Cara" }, Names(form));
    }
    // Amy is the only other child, so the single child who is not her is the one the New button
    // created.
    Assert.Equal("Cole, Cara", Db.All().Single(c => c.Id != amy.Id).FullName);
  }
}
