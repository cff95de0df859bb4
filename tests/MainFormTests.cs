/*
 * Drives the login form and main window through their private controls and click handlers, reached
 * by reflection, and checks the static state they leave behind: the logged-in user and the PDF and
 * slow-loading switches. That state outlives each test, so the first test clears the user before
 * it starts and the second turns slow loading back off.
 */
using System;
using System.Windows.Forms;
using TELBELIA.Persistence.Common;
using UI;
using Xunit;

// The start's login and the main window's own jobs.
[Collection("db")]
public class MainFormTests
{
  [Fact]
  public void LoginRefusesAWrongPairAndAsksAgain()
  {
    LocalUserFacade.CurrentUser = null;
    using (var login = new LoginForm())
    {
      ((TextBox)Reflect.Field(login, "teInitials")).Text = "ADM";
      ((TextBox)Reflect.Field(login, "tePassword")).Text = "wrong";
      // A refused login leaves DialogResult at None, so the form stays open for another try and no
      // user is set.
      Reflect.Call(login, "btnOk_Click", EventArgs.Empty);
      Assert.Equal(DialogResult.None, login.DialogResult);
      Assert.Null(LocalUserFacade.CurrentUser);
      ((TextBox)Reflect.Field(login, "tePassword")).Text = "admin";
      Reflect.Call(login, "btnOk_Click", EventArgs.Empty);
      Assert.Equal(DialogResult.OK, login.DialogResult);
      Assert.Equal("ADM", LocalUserFacade.CurrentUser.Initials);
    }
  }

  [Fact]
  public void CheckBoxesSetSlowLoadingAndPdfAndOnlyExitCloses()
  {
    Assert.True(LocalUserFacade.Login(CMN.Adapt.Open, "ADM", "admin"));
    var main = new MainForm();
    main.Show();
    Assert.True(PdfService.SaveReportsToPdf);
    ((CheckBox)Reflect.Field(main, "chkPrintToPdf")).Checked = false;
    ((CheckBox)Reflect.Field(main, "chkSlowClients")).Checked = true;
    Assert.False(PdfService.SaveReportsToPdf);
    Assert.True(ClientOld.SlowLoading);
    ClientOld.SlowLoading = false;
    main.Close();
    Assert.False(main.Visible);
    Assert.False(main.IsDisposed);
    Reflect.Call(main, "Exit_Click", EventArgs.Empty);
    Assert.True(main.IsDisposed);
  }
}
