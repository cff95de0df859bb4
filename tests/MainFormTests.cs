using System;
using System.Reflection;
using System.Windows.Forms;
using TELBELIA.Persistence.Common;
using UI;
using Xunit;

// The start's login and the main window's own jobs.
[Collection("db")]
public class MainFormTests
{
  static T Private<T>(object o, string name)
  {
    return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
  }

  static void Invoke(object o, string handler)
  {
    o.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
  }

  [Fact]
  public void LoginRefusesAWrongPairAndAsksAgain()
  {
    LocalUserFacade.CurrentUser = null;
    using (var login = new LoginForm())
    {
      Private<TextBox>(login, "teInitials").Text = "ADM";
      Private<TextBox>(login, "tePassword").Text = "wrong";
      Invoke(login, "btnOk_Click");
      Assert.Equal(DialogResult.None, login.DialogResult);
      Assert.Null(LocalUserFacade.CurrentUser);
      Private<TextBox>(login, "tePassword").Text = "admin";
      Invoke(login, "btnOk_Click");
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
    Private<CheckBox>(main, "chkPrintToPdf").Checked = false;
    Private<CheckBox>(main, "chkSlowClients").Checked = true;
    Assert.False(PdfService.SaveReportsToPdf);
    Assert.True(ClientOld.SlowLoading);
    ClientOld.SlowLoading = false;
    main.Close();
    Assert.False(main.Visible);
    Assert.False(main.IsDisposed);
    Invoke(main, "Exit_Click");
    Assert.True(main.IsDisposed);
  }
}
