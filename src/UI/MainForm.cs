/*
 * Main window: a month picker with buttons that open attendance, the list of children and reports
 * for the chosen month, plus, for admins, buttons that open editable grids of groups and users.
 * Closing the window only hides it. A tray icon brings it back on double-click, and its menu exits
 * or restarts, both of which set userclose so the close really happens. Two checkboxes write
 * straight into the static flags ClientOld.SlowLoading and PdfService.SaveReportsToPdf. A window
 * message whose id equals OpenMessageId also shows the window again.
 */
using System;
using System.Data.Common;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using TELBELIA.DomainModel.ChildCare;
using TELBELIA.DomainModel.Common;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.Persistence.Common;
using Utils;
using CMN;
using TELBELIA;

namespace UI
{
    public class MainForm : System.Windows.Forms.Form
    {        
        System.Windows.Forms.NotifyIcon notify_=null;

        /// <summary>
        /// Set only by the Exit and Restart menu items; while it is false, FormClosing cancels the
        /// close and hides the form.
        /// </summary>
        bool userclose = false;

        /// <summary>
        /// Message id that WndProc answers by showing and raising the form; nothing in this class
        /// sets it.
        /// </summary>
        public static int OpenMessageId { get; set; }
        System.Windows.Forms.DateTimePicker dtMonth;
        System.Windows.Forms.Button btnAttendance;
        System.Windows.Forms.Button btnClients;
        System.Windows.Forms.FlowLayoutPanel layDictionaries;
        public MainForm()
        {
            InitializeComponent();
            this.Text = App.VersionTitle;
            dtMonth.Value = DateTime.Now.Date;
            // Moves the picker to the first of the month, e.g. the 17th gives AddDays(1 - 17) =
            // AddDays(-16), which lands on the 1st.
            dtMonth.Value = dtMonth.Value.AddDays(1- dtMonth.Value.Day);
            List<IDataGrid> dictionaryGrids = new List<IDataGrid>();
			// PDF output is switched on every time this form is built, and the checkbox is set to
			// match.
			PdfService.SaveReportsToPdf = true;
			chkPrintToPdf.Checked = PdfService.SaveReportsToPdf;
			if (LocalUserFacade.CurrentUser.HasAdmin)
            {
                // Groups are loaded before their grid is built, and CustomFunction reloads them
                // after the grid dialog's Open call returns, so the static list picks up the
                // edits.
                GroupFacade.Load(Adapt.Open);
                DataGrid<Group> groupDictionary = new DataGrid<Group>("Groups");
                groupDictionary.GetConnection = () => { return Adapt.Open; };
                groupDictionary.LoadAll = () => { return GroupFacade.Groups;  };
                groupDictionary.CustomFunction = () => { GroupFacade.Load(Adapt.Open); };
                groupDictionary.NotNull(x => x.Name);
                dictionaryGrids.Add(groupDictionary);
                LocalUserFacade.Load(Adapt.Open);                
                // Users get the same handling: loaded first, then reloaded through CustomFunction
                // after each dialog.
                DataGrid<LocalUser> userDictionary = new DataGrid<LocalUser>("Users");
                userDictionary.GetConnection = () => { return Adapt.Open; };
                userDictionary.CustomFunction = () => { LocalUserFacade.Load(Adapt.Open); };
                userDictionary.LoadAll = () => { return LocalUserFacade.Users; };
                // The Password column's OneWayEncrypt hook uses the same Base64 password encoding
                // as the SHA256 fields in DictionaryForm.
                userDictionary.Get(x => x.Password).OneWayEncrypt = (string v) => Utils.text.EncodeUserPasswordBase64(v);
                userDictionary.Get(x => x.Phone).Mask = "(000)-000-0000";
                userDictionary.NotNull(x => x.Roles, x => x.Initials, x => x.Password, x => x.Name);
                userDictionary.Get(x => x.Roles).Values = new string[] { "admin", "app" };
                userDictionary.Get(x => x.Roles).ValuesEditorType = DataGridValuesEditorType.Checkbox;
                dictionaryGrids.Add(userDictionary);
            }
            // One button per grid, carrying the grid in Tag for Dictionary_Click to pick up. Grids
            // are only added for admins, so these buttons exist only when the current user is an
            // admin.
            foreach(IDataGrid dict in dictionaryGrids)
            {                
                System.Windows.Forms.Button button = new System.Windows.Forms.Button() { Tag = dict
                    ,Text = dict.Title,Enabled= LocalUserFacade.CurrentUser.HasAdmin,Width=150};
                layDictionaries.Controls.Add(button);
                button.Click += Dictionary_Click;

            }
            layDictionaries.AutoSize = false; layDictionaries.AutoSize = true; // mono sizes the panel to its buttons only when AutoSize is set
            btnClients.Enabled = true;
            btnAttendance.Enabled = true;
            // Non-admins get no grids, so the panel stays hidden for them.
            layDictionaries.Visible = dictionaryGrids.Count > 0;
            //notify
            components = new System.ComponentModel.Container();            
            notify_ = new System.Windows.Forms.NotifyIcon(components);
            notify_.Icon = this.Icon;
            notify_.Text = String.Format("Childcare - {0}", LocalUserFacade.CurrentUser.Name);
            notify_.Visible = true;
            notify_.DoubleClick += notify__DoubleClick;
            notify_.ContextMenu = new System.Windows.Forms.ContextMenu();
            System.Windows.Forms.MenuItem menuItem = new System.Windows.Forms.MenuItem("Exit");
            menuItem.Click+= Exit_Click;
            notify_.ContextMenu.MenuItems.Add(menuItem);
			menuItem = new System.Windows.Forms.MenuItem("Restart");
			menuItem.Click += Restart_Click;
			notify_.ContextMenu.MenuItems.Add(menuItem);

		}
       
        private void notify__DoubleClick(object sender, EventArgs e)
        {
            this.Visible = true;
        }

        private void Exit_Click(object sender, EventArgs e)
        {
            userclose = true;
            this.Close();
        }
		/// <summary>
		/// userclose must be set first; otherwise FormClosing would cancel the close that Restart
		/// causes and only hide the form.
		/// </summary>
		private void Restart_Click(object sender, EventArgs e)
		{
			userclose = true;
			System.Windows.Forms.Application.Restart();
		}

		void Dictionary_Click(object sender, EventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                var dict = b.Tag as IDataGrid;
                if (dict != null)
                {
					DataGridDialog.Open(dict, DataGridDialogSelectMode.View);
					// Runs after Open returns, so the static data behind the grid is refreshed
					// from the database.
					if (dict.CustomFunction != null)
						dict.CustomFunction();
				}
			}
        }

        void btnClients_Click(object sender, EventArgs e)
        {
            ClientsForm f = new ClientsForm();
            f.ShowDialog();
        }

        /// <summary>
        /// Passes the first and last day of the picked month, e.g. a day in a 30-day month gives
        /// the 1st and the 30th: the 1st plus one month is the 1st of the next month, and one day
        /// less is the 30th.
        /// </summary>
        void btnAttendance_Click(object sender, EventArgs e)
        {
            DateTime first = dtMonth.Value;
            first = first.AddDays(1- dtMonth.Value.Day);
            DateTime last = first.AddMonths(1);
            last = last.AddDays(-1);
            AttendanceForm1 f= new AttendanceForm1(first,last);
            f.ShowDialog();
        }
        
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Release the resources used by this form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.dtMonth = new System.Windows.Forms.DateTimePicker();
            this.btnAttendance = new System.Windows.Forms.Button();
            this.btnClients = new System.Windows.Forms.Button();
            this.layDictionaries = new System.Windows.Forms.FlowLayoutPanel();
            this.btnReports = new System.Windows.Forms.Button();
            this.chkSlowClients = new System.Windows.Forms.CheckBox();
			this.chkPrintToPdf = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
            // 
            // dtMonth
            // 
            this.dtMonth.CustomFormat = "MMMM yyyy";
            this.dtMonth.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtMonth.Location = new System.Drawing.Point(12, 12);
            this.dtMonth.Name = "dtMonth";
            this.dtMonth.RightToLeftLayout = true;
            this.dtMonth.ShowUpDown = true;
            this.dtMonth.Size = new System.Drawing.Size(242, 20);
            this.dtMonth.TabIndex = 0;
            // 
            // btnAttendance
            // 
            this.btnAttendance.Location = new System.Drawing.Point(12, 38);
            this.btnAttendance.Name = "btnAttendance";
            this.btnAttendance.Size = new System.Drawing.Size(242, 23);
            this.btnAttendance.TabIndex = 1;
            this.btnAttendance.Text = "Attendance";
            this.btnAttendance.UseVisualStyleBackColor = true;
            this.btnAttendance.Click += new System.EventHandler(this.btnAttendance_Click);
            // 
            // btnClients
            // 
            this.btnClients.Location = new System.Drawing.Point(12, 66);
            this.btnClients.Name = "btnClients";
            this.btnClients.Size = new System.Drawing.Size(242, 27);
            this.btnClients.TabIndex = 2;
            this.btnClients.Text = "All Children";
            this.btnClients.UseVisualStyleBackColor = true;
            this.btnClients.Click += new System.EventHandler(this.btnClients_Click);
            // 
            // layDictionaries
            // 
            this.layDictionaries.AutoSize = true;
            this.layDictionaries.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.layDictionaries.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.layDictionaries.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.layDictionaries.Location = new System.Drawing.Point(271, 12);
            this.layDictionaries.MaximumSize = new System.Drawing.Size(1024, 170);
            this.layDictionaries.Name = "layDictionaries";
            this.layDictionaries.Padding = new System.Windows.Forms.Padding(10);
            this.layDictionaries.Size = new System.Drawing.Size(22, 22);
            this.layDictionaries.TabIndex = 0;
            // 
            // btnReports
            // 
            this.btnReports.Location = new System.Drawing.Point(12, 99);
            this.btnReports.Name = "btnReports";
            this.btnReports.Size = new System.Drawing.Size(242, 23);
            this.btnReports.TabIndex = 5;
            this.btnReports.Text = "Reports and Paper Work";
            this.btnReports.UseVisualStyleBackColor = true;
            this.btnReports.Click += new System.EventHandler(this.btnReports_Click);
            // 
            // chkSlowClients
            // 
            this.chkSlowClients.AutoSize = true;
            this.chkSlowClients.Location = new System.Drawing.Point(13, 129);
            this.chkSlowClients.Name = "chkSlowClients";
            this.chkSlowClients.Size = new System.Drawing.Size(124, 17);
            this.chkSlowClients.TabIndex = 6;
            this.chkSlowClients.Text = "Slow Clients Loading";
            this.chkSlowClients.UseVisualStyleBackColor = true;
            this.chkSlowClients.CheckedChanged += new System.EventHandler(this.chkSlowClients_CheckedChanged);
            // 
            // chkPrintToPdf
            // 
            this.chkPrintToPdf.AutoSize = true;
            this.chkPrintToPdf.Location = new System.Drawing.Point(12, 153);
            this.chkPrintToPdf.Name = "chkPrintToPdf";
            this.chkPrintToPdf.Size = new System.Drawing.Size(118, 17);
            this.chkPrintToPdf.TabIndex = 7;
            this.chkPrintToPdf.Text = "Print Reports to Pdf";
            this.chkPrintToPdf.UseVisualStyleBackColor = true;
            this.chkPrintToPdf.CheckedChanged += new System.EventHandler(this.chkPrintToPdf_CheckedChanged);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(1191, 338);
            this.Controls.Add(this.chkPrintToPdf);
            this.Controls.Add(this.chkSlowClients);
            this.Controls.Add(this.btnClients);
            this.Controls.Add(this.btnReports);
            this.Controls.Add(this.layDictionaries);
            this.Controls.Add(this.btnAttendance);
            this.Controls.Add(this.dtMonth);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Child Care Application";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Reports use only the picked month's year and month, not its day.
        /// </summary>
        private void btnReports_Click(object sender, EventArgs e)
        {
            TELBELIA.ChildCare.StatisticForm f = new TELBELIA.ChildCare.StatisticForm(dtMonth.Value.Year, dtMonth.Value.Month);
            f.ShowDialog();
        }

        System.Windows.Forms.Button btnReports;

        System.Windows.Forms.CheckBox chkSlowClients;

		private void chkSlowClients_CheckedChanged(object sender, EventArgs e)
        {
            ClientOld.SlowLoading = chkSlowClients.Checked;
        }

        /// <summary>
        /// Any close not started by Exit or Restart, such as the title-bar button, just hides the
        /// form and leaves the tray icon running.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!userclose)
            {
                e.Cancel = true;
                this.Visible = false;
            }
        }
		/// <summary>
		/// Runs the normal handling first. Setting TopMost to true and then back to its old value
		/// brings the window to the front without keeping it pinned above other windows.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == OpenMessageId)
			{
				Show();
				bool topMost = TopMost;
				TopMost = true;
				TopMost = topMost;
			}
		}

		private System.Windows.Forms.CheckBox chkPrintToPdf;

		private void chkPrintToPdf_CheckedChanged(object sender, EventArgs e)
		{
			PdfService.SaveReportsToPdf = chkPrintToPdf.Checked;
		}
	}
}
