// StatisticForm (MainForm "Reports and Paper Work"): the reports and paperwork, each with the inputs it reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CMN;
using Reports;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.Report.PrintService.Common;

namespace TELBELIA.ChildCare
{
    /// <summary>
    /// Lists the reports on the left. Picking one enables only the input boxes it reads, and
    /// Preview builds it from those inputs, then shows or exports it.
    /// </summary>
    public class StatisticForm : Form
    {
        /// <summary>
        /// Bit flags, combined with |. Each bit enables one group box and adds one part to the
        /// ReportFilter. For example, Month | Groups is 2 + 8 = 10.
        /// </summary>
        [Flags]
        public enum Inputs { None = 0, Day = 1, Month = 2, Interval = 4, Groups = 8, Children = 16 }

        // a report on the list: the inputs it reads and how it is made from them
        public class Entry
        {
            public string Name;
            public Inputs Inputs;
            /// <summary>
            /// Builds the report from the filter. It may return null, which btnPreview_Click treats
            /// as no child being chosen.
            /// </summary>
            public Func<ReportFilter, object> Make;
            public override string ToString() { return Name; }
        }

        ListBox lbReports = new ListBox();
        GroupBox gbDay = new GroupBox(), gbMonth = new GroupBox(), gbInterval = new GroupBox(), gbGroups = new GroupBox(), gbChildren = new GroupBox();
        DateTimePicker dtDay = new DateTimePicker(), dtMonth = new DateTimePicker(), dtFrom = new DateTimePicker(), dtTo = new DateTimePicker();
        FlowLayoutPanel layGroups = new FlowLayoutPanel();
        ComboBox cbClients = new ComboBox();
        ListBox lbClients = new ListBox();

        /// <summary>
        /// year and month set the starting value of every date picker and the span over which
        /// children are offered in cbClients.
        /// </summary>
        public StatisticForm(int year, int month)
        {
            DateTime first = new DateTime(year, month, 1);
            Text = "Reports and Paper Work";
            Name = "StatisticForm";
            ClientSize = new System.Drawing.Size(620, 420);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            Place(this, lbReports, "lbReports", 12, 12, 260, 396);
            Place(this, gbDay, "gbDay", 285, 12, 323, 50).Text = "Day";
            Place(gbDay, dtDay, "dtDay", 10, 20, 200, 20).Value = first;
            Place(this, gbMonth, "gbMonth", 285, 67, 323, 50).Text = "Month";
            Place(gbMonth, dtMonth, "dtMonth", 10, 20, 200, 20).Value = first;
            dtDay.Format = dtFrom.Format = dtTo.Format = DateTimePickerFormat.Short;
            dtMonth.Format = DateTimePickerFormat.Custom;
            dtMonth.CustomFormat = "MMMM yyyy";
            Place(this, gbInterval, "gbInterval", 285, 122, 323, 50).Text = "From - To";
            Place(gbInterval, dtFrom, "dtFrom", 10, 20, 145, 20).Value = first;
            // The last day of the month is first plus one month minus one day, so month 4 gives
            // the 1st to the 30th.
            Place(gbInterval, dtTo, "dtTo", 168, 20, 145, 20).Value = first.AddMonths(1).AddDays(-1);
            Place(this, gbGroups, "gbGroups", 285, 177, 323, 80).Text = "Groups";
            Place(gbGroups, layGroups, "layGroups", 5, 15, 313, 60);
            // Each check box keeps its group's Id in Tag, next to the shown name.
            foreach (Group g in GroupFacade.Groups)
                layGroups.Controls.Add(new CheckBox() { Text = g.Name, Tag = g.Id, AutoSize = true });
            Place(this, gbChildren, "gbChildren", 285, 262, 323, 115).Text = "Children";
            Place(gbChildren, cbClients, "cbClients", 10, 20, 220, 21).DropDownStyle = ComboBoxStyle.DropDownList;
            Place(gbChildren, lbClients, "lbClients", 10, 48, 220, 60);
            cbClients.DisplayMember = lbClients.DisplayMember = "FullName";
            ClientOld.List_t active = new ClientOld.List_t();
            // Only children active somewhere in the month are offered in the Children box.
            ClientOld.LoadActiveClients(first, first.AddMonths(1).AddDays(-1), Adapt.Open, active);
            cbClients.Items.AddRange(active.ToArray());
            Place(gbChildren, new Button(), "btnAdd", 238, 19, 75, 23).Text = "Add";
            // Copies the combo's choice into the list. With nothing chosen, the click does
            // nothing.
            gbChildren.Controls["btnAdd"].Click += delegate { if (cbClients.SelectedItem != null) lbClients.Items.Add(cbClients.SelectedItem); };
            Place(gbChildren, new Button(), "btnRemove", 238, 48, 75, 23).Text = "Remove";
            gbChildren.Controls["btnRemove"].Click += delegate { lbClients.Items.Remove(lbClients.SelectedItem); };
            Place(this, new Button(), "btnPreview", 533, 385, 75, 23).Text = "Preview";
            Controls["btnPreview"].Click += btnPreview_Click;

            // Entries are listed in the order they are added, so Attendance sits at index 0.
            Add("Attendance", Inputs.Month | Inputs.Groups, f => Attendance(f.Month.Date, FirstGroup(f)));
            Add("Ratio Report", Inputs.Interval, f => Ratio(f.DateFrom.Date, f.DateTo.Date));
            Add("Daily Report", Inputs.Month, f => new DailyReport(f.Month.Date, Adapt.Open));
            Add("Receipt", Inputs.Day, f => new ReceiptForm(f.Day.Date, Adapt.Open));
            Add("Client Schedule Report", Inputs.Day | Inputs.Interval | Inputs.Groups, f =>
            {
                ClientScheduleReport r = new ClientScheduleReport(FirstGroup(f), AllClients(), f.Day.Date);
                r.Preload(Adapt.Open, f.DateFrom.Date, f.DateTo.Date);
                return r;
            });
            Add("Summary Balance Report", Inputs.Interval, f => new SummaryBalanceReport(AllClients(), f.DateFrom.Date, f.DateTo.Date));
            // Only the first listed child is used. With none listed, the maker returns null and
            // Preview asks for a child.
            Add("Monthly Pickup Report", Inputs.Month | Inputs.Children, f => f.SelectedClients.Count == 0 ? null : new MonthlyPickupReport(Adapt.Open, f.Month.Date, f.SelectedClients[0].Id, true));
            Add("Monthly DropOff Report", Inputs.Month | Inputs.Children, f => f.SelectedClients.Count == 0 ? null : new MonthlyDropOffReport(Adapt.Open, f.Month.Date, f.SelectedClients[0].Id, true));
            // These reports carry their own filter: CreateReport hands them the ReportFilter after
            // they are made.
            Add(Inputs.Day, () => new SignInReport(SignInReportType.PreK));
            Add(Inputs.Day, () => new SignInReport(SignInReportType.Caps));
            Add(Inputs.Children, () => new ScheduleChanges());
            Add(Inputs.None, () => new ImmunizationReport());
            Add(Inputs.Groups | Inputs.Interval, () => new PaymentReport());
            Add(Inputs.Day, () => new ClientsPhoneList());
            Add(Inputs.Children | Inputs.Day, () => new ServiceAgreement(false));
            Add(Inputs.Children | Inputs.Day, () => new ServiceAgreement(true));
            Add(Inputs.None, () => new ParentalAgreementReport());
            Add(Inputs.Interval, () => new DischargeReport());
            Add(Inputs.Month, () => new RosterForm());
            Add(Inputs.None, () => new FreeEligibilityCheck());
            Add(Inputs.None, () => new ExpiredEligibilityCheck());
            Add(Inputs.Day, () => new ClientsSchedule());
            // The handler is attached before index 0 is set, so the box states for the first entry
            // are applied at once.
            lbReports.SelectedIndexChanged += lbReports_SelectedIndexChanged;
            lbReports.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the control as its own type, so callers can chain .Text, .Value or
        /// .DropDownStyle.
        /// </summary>
        static T Place<T>(Control parent, T c, string name, int x, int y, int w, int h) where T : Control
        {
            c.Name = name;
            c.SetBounds(x, y, w, h);
            parent.Controls.Add(c);
            return c;
        }

        void Add(string name, Inputs inputs, Func<ReportFilter, object> make)
        {
            lbReports.Items.Add(new Entry() { Name = name, Inputs = inputs, Make = make });
        }

        void Add(Inputs inputs, Func<IReportWithFilter> make)
        {
            // make runs once here only to read the report's Name for the list. It runs again each
            // time the entry is made, so every preview gets a new report.
            Add(make().Name, inputs, f => make());
        }

        void lbReports_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each group box is enabled exactly when the entry's flags hold its bit.
            Inputs inputs = ((Entry)lbReports.SelectedItem).Inputs;
            gbDay.Enabled = (inputs & Inputs.Day) != 0;
            gbMonth.Enabled = (inputs & Inputs.Month) != 0;
            gbInterval.Enabled = (inputs & Inputs.Interval) != 0;
            gbGroups.Enabled = (inputs & Inputs.Groups) != 0;
            gbChildren.Enabled = (inputs & Inputs.Children) != 0;
        }

        // the selected report, handed the inputs it reads
        public object CreateReport()
        {
            // Only the boxes named by the entry's flags are copied into the filter. For example,
            // Attendance (Month | Groups) gets dtMonth and the checked groups, while the Day and
            // interval pickers are left out.
            Entry entry = (Entry)lbReports.SelectedItem;
            ReportFilter filter = new ReportFilter();
            if ((entry.Inputs & Inputs.Day) != 0) filter.SetTimeDepend(ReportFilter.TimeDepend.Day, dtDay);
            if ((entry.Inputs & Inputs.Month) != 0) filter.SetTimeDepend(ReportFilter.TimeDepend.Month, dtMonth);
            if ((entry.Inputs & Inputs.Interval) != 0) filter.SetTimeDepend(dtFrom, dtTo);
            if ((entry.Inputs & Inputs.Groups) != 0) filter.SetGroupDepend(layGroups);
            if ((entry.Inputs & Inputs.Children) != 0) filter.SetClientDepend(lbClients);
            object report = entry.Make(filter);
            IReportWithFilter filtered = report as IReportWithFilter;
            // Reports made through the IReportWithFilter overload also receive the whole filter
            // here.
            if (filtered != null) filtered.Filter = filter;
            return report;
        }

        void btnPreview_Click(object sender, EventArgs e)
        {
            object report = CreateReport();
            IReportWithFilter filtered = report as IReportWithFilter;
            // There are three paths. A null report asks for a child. A report without the filter
            // interface is cast to Document, so every such maker has to return a Document. A
            // filtered report is shown only after PreloadData(Adapt.Open) returns true; otherwise
            // nothing happens.
            if (report == null)
                MessageBox.Show("Choose a child for this report.");
            else if (filtered == null)
                ((Document)report).Preview();
            else if (filtered.PreloadData(Adapt.Open))
            {
                // When IsExternalExport is set, the report goes out through Export instead of the
                // preview window.
                if (filtered.IsExternalExport) filtered.Export();
                else filtered.Preview();
            }
        }

        static ClientOld.List_t AllClients()
        {
            // Loads every stored child, not only those active in the chosen span.
            ClientOld.List_t clients = new ClientOld.List_t();
            ClientOld.LoadAllClients(Adapt.Open, clients);
            return clients;
        }

        static Group FirstGroup(ReportFilter f)
        {
            // Only the first checked group is used. With no group checked this gives null, which
            // Attendance treats as all groups.
            return f.Groups.Length > 0 ? GroupFacade.GetById(f.Groups[0]) : null;
        }

        // the month's grid of the children active in it (and in the group, if one is checked)
        static AttendanceReportNEW Attendance(DateTime first, Group group)
        {
            // Last day of the month, derived the same way as in the constructor.
            DateTime last = first.AddMonths(1).AddDays(-1);
            ClientOld.List_t active = new ClientOld.List_t();
            ClientOld.LoadActiveClients(first, last, Adapt.Open, active);
            AttendanceReportNEW report = new AttendanceReportNEW();
            // With a group, a child is kept only if InGroup holds for it within first..last.
            // Visits are loaded for the same span.
            report.Init(group, first.Year, first.Month, active.Where(c => group == null || c.InGroup(group.Id, first, last)).ToList(),
                ClientVisitFacade.Instance.Load(Adapt.Open, first, last));
            return report;
        }

        static RatioReport Ratio(DateTime from, DateTime to)
        {
            // Daily ratios, visits and all children are loaded for from..to and handed to the
            // report together.
            RatioOld.Daily ratios = new RatioOld.Daily();
            RatioOld.Load(Adapt.Open, from, to, ratios);
            return new RatioReport(from, to, ratios, ClientVisitFacade.Instance.Load(Adapt.Open, from, to), AllClients());
        }
    }
}
