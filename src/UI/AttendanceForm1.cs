/*
 * The clients and visits for first to last are loaded once in the constructor, and the grid gets
 * one 32-pixel column per day, so column n always stands for first plus n days. Choosing a group
 * refills the grid through Fill, and setting SelectedIndex after subscribing does the first fill.
 * A click on a client row writes a visit through ClientVisitFacade, reloads the period's visits
 * and repaints only that cell. Staff counts typed into the staff rows are saved when editing ends.
 * Print hands the in-memory clients and visits to AttendanceReport.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Persistence.ChildCare;
using Reports;
using CMN;

namespace UI
{
    // The month's attendance: a row per child active in the month, a column per day. A click on a day
    // adds the visit (an after-school one while "After school" is checked) or removes it.
    // With a group chosen, its staff counts at 10 and at 12 are the last two rows.
    public class AttendanceForm1 : Form
    {
        DateTime first_, last_;
        /// <summary>
        /// Loaded once for the form's life; a group change only filters these.
        /// </summary>
        ClientOld.List_t clients_ = new ClientOld.List_t();
        /// <summary>
        /// Replaced by a full reload after every click, so it matches what the facade stored.
        /// </summary>
        ClientVisitStorage visits_;
        DataGridView gvDays = new DataGridView();
        ComboBox cbGroup = new ComboBox();
        CheckBox chkAfterschool = new CheckBox();
        Button btnPrint = new Button();

        public AttendanceForm1(DateTime first, DateTime last)
        {
            first_ = first;
            last_ = last;
            Text = "Attendance, " + DataModel.Months.MonthNames[first.Month - 1] + " " + first.Year;
            Size = new Size(1280, 700);
            ClientOld.LoadActiveClients(first, last, Adapt.Open, clients_);
            visits_ = ClientVisitFacade.Instance.Load(Adapt.Open, first, last);

            cbGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            cbGroup.DisplayMember = "Name";
            cbGroup.Items.Add(new Group { Name = "All Groups" });
            foreach (Group g in GroupFacade.Groups)
                cbGroup.Items.Add(g);
            chkAfterschool.Text = "After school";
            btnPrint.Text = "Print";
            btnPrint.Click += btnPrint_Click;
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[] { cbGroup, chkAfterschool, btnPrint });

            gvDays.Dock = DockStyle.Fill;
            gvDays.AllowUserToAddRows = false;
            gvDays.AllowUserToDeleteRows = false;
            gvDays.RowHeadersWidth = 200;
            for (DateTime d = first; d <= last; d = d.AddDays(1))
            {
                DataGridViewColumn col = gvDays.Columns[gvDays.Columns.Add(d.Day.ToString(), d.Day.ToString())];
                col.Width = 32;
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            gvDays.CellClick += gvDays_CellClick;
            gvDays.CellEndEdit += gvDays_CellEndEdit;
            Controls.Add(gvDays);
            Controls.Add(top);
            cbGroup.SelectedIndexChanged += delegate { Fill(); };
            // Going from no selection to 0 raises SelectedIndexChanged, which fills the grid for
            // the first entry.
            cbGroup.SelectedIndex = 0;
        }

        Group SelectedGroup { get { return (Group)cbGroup.SelectedItem; } }

        void Fill()
        {
            gvDays.Rows.Clear();
            foreach (ClientOld c in clients_)
            {
                // A selected group with Id 0, as the first entry, shows every client, and Fill
                // then returns before adding staff rows.
                if (SelectedGroup.Id != 0 && !c.InGroup(SelectedGroup.Id, first_, last_)) continue;
                DataGridViewRow row = gvDays.Rows[gvDays.Rows.Add()];
                row.HeaderCell.Value = c.FullName;
                row.Tag = c;
                // Read-only, so a click toggles a visit instead of starting an edit; only the
                // staff rows can be edited.
                row.ReadOnly = true;
                foreach (DataGridViewCell cell in row.Cells)
                    ShowDay(cell);
            }
            if (SelectedGroup.Id == 0) return;
            RatioOld.Daily ratios = new RatioOld.Daily();
            RatioOld.Load(Adapt.Open, first_, last_, ratios);
            foreach (int hour in new int[] { 10, 12 })
            {
                DataGridViewRow row = gvDays.Rows[gvDays.Rows.Add()];
                row.HeaderCell.Value = "Staff at " + hour;
                // The hour as Tag makes CellClick skip the row and tells CellEndEdit which count
                // to save.
                row.Tag = hour;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    RatioOld r = ratios.Get(first_.AddDays(cell.ColumnIndex), SelectedGroup.Id);
                    // A day without a ratio record shows empty, and TrimStart also turns a count
                    // of 0 into an empty cell.
                    cell.Value = r == null ? "" : (hour == 10 ? r.Staff10 : r.Staff12).ToString().TrimStart('0');
                }
            }
        }

        // a visit in the Visited colours, else a day on hold in the Canceled ones, else a weekday of the schedule in the Planned ones
        void ShowDay(DataGridViewCell cell)
        {
            ClientOld c = (ClientOld)cell.OwningRow.Tag;
            DateTime d = first_.AddDays(cell.ColumnIndex);
            ClientVisit v = visits_.Get(c.Id, d);
            string sched = c.getString("schedule");
            // A marks an after-school visit and X any other visit.
            cell.Value = v == null ? "" : v.Afterschool ? "A" : "X";
            Color[] colors = v != null ? new Color[] { Global.Config.VisitedBGColor, Global.Config.VisitedFColor }
                : c.OnHold(d) ? new Color[] { Global.Config.CanceledBGColor, Global.Config.CanceledFColor }
                : sched.Length == 7 && sched[(int)d.DayOfWeek] == '1' ? new Color[] { Global.Config.PlannedBGColor, Global.Config.PlannedFColor }
                : new Color[] { Color.Empty, Color.Empty };
            // The selection colours match the normal ones, so a selected cell still shows its
            // state.
            cell.Style.BackColor = cell.Style.SelectionBackColor = colors[0];
            cell.Style.ForeColor = cell.Style.SelectionForeColor = colors[1];
        }

        void gvDays_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on row or column headers come with index -1.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            DataGridViewCell cell = gvDays[e.ColumnIndex, e.RowIndex];
            ClientOld c = cell.OwningRow.Tag as ClientOld;
            // Staff rows carry an int Tag and are handled by editing instead.
            if (c == null) return;
            DateTime d = first_.AddDays(e.ColumnIndex);
            ClientVisit v = visits_.Get(c.Id, d);
            if (v == null)
                ClientVisitFacade.Instance.Add(Adapt.Open, new ClientVisit { ClientId = c.Id, Date = d, Afterschool = chkAfterschool.Checked });
            else
                ClientVisitFacade.Instance.Remove(Adapt.Open, v);
            // The whole period is reloaded, not patched, and only the clicked cell is repainted.
            visits_ = ClientVisitFacade.Instance.Load(Adapt.Open, first_, last_);
            ShowDay(cell);
        }

        // a staff count typed in: saved for the day and the chosen group
        void gvDays_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Only staff rows get here, because client rows are read-only.
            DataGridViewCell cell = gvDays[e.ColumnIndex, e.RowIndex];
            DateTime d = first_.AddDays(e.ColumnIndex);
            int value;
            // Text that is not a number is saved as 0, since TryParse then sets value to 0.
            int.TryParse(Convert.ToString(cell.Value), out value);
            string err = "";
            bool ok = (int)cell.OwningRow.Tag == 10
                ? RatioOld.SetStaff10(d, SelectedGroup.Id, value, Adapt.Open, ref err)
                : RatioOld.SetStaff12(d, SelectedGroup.Id, value, Adapt.Open, ref err);
            if (!ok) MessageBox.Show(err);
        }

        // the month's attendance report for the chosen group; with "After school" checked, the after-school visits
        void btnPrint_Click(object sender, EventArgs e)
        {
            new AttendanceReport(SelectedGroup, first_.Year, first_.Month, clients_, visits_, chkAfterschool.Checked).Preview();
        }
    }
}
