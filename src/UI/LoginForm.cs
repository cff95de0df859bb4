/*
 * A login dialog. OK passes the typed initials and password to LocalUserFacade.Login and closes
 * with DialogResult.OK only when it returns true. On a failed attempt the form stays open, shows
 * an error, clears the password and puts the focus back in it. Cancel or Escape closes it with
 * DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using TELBELIA.Persistence.Common;

namespace UI
{
    // Asks for the user's initials and password until LocalUserFacade accepts them, or Cancel.
    public class LoginForm : Form
    {
        TextBox teInitials = new TextBox() { Dock = DockStyle.Fill };
        TextBox tePassword = new TextBox() { Dock = DockStyle.Fill, UseSystemPasswordChar = true };
        Label lblError = new Label() { AutoSize = true, ForeColor = System.Drawing.Color.Red };

        public LoginForm()
        {
            Text = TELBELIA.App.VersionTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // OK has no DialogResult of its own, so pressing it leaves the form open unless
            // btnOk_Click sets one.
            Button btnOk = new Button() { Text = "OK" };
            Button btnCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOk.Click += btnOk_Click;
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            TableLayoutPanel layout = new TableLayoutPanel() { AutoSize = true, ColumnCount = 2, Padding = new Padding(10) };
            layout.Controls.Add(new Label() { Text = "Initials", AutoSize = true }, 0, 0);
            layout.Controls.Add(teInitials, 1, 0);
            layout.Controls.Add(new Label() { Text = "Password", AutoSize = true }, 0, 1);
            layout.Controls.Add(tePassword, 1, 1);
            // The error label spans both columns of the third row and stays empty until an attempt
            // fails.
            layout.Controls.Add(lblError, 0, 2);
            layout.SetColumnSpan(lblError, 2);
            layout.Controls.Add(btnOk, 0, 3);
            layout.Controls.Add(btnCancel, 1, 3);
            Controls.Add(layout);
        }

        void btnOk_Click(object sender, EventArgs e)
        {
            if (LocalUserFacade.Login(CMN.Adapt.Open, teInitials.Text, tePassword.Text))
                DialogResult = DialogResult.OK;
            else
            {
                lblError.Text = "Wrong initials or password";
                tePassword.Clear();
                tePassword.Focus();
            }
        }
    }
}
