/*
 * Lists one kind of record for a client (group memberships, holds, or enrolment or eligibility
 * operations) and lets the user add one or remove the selected one. The constructor shows only the
 * controls the chosen Type needs and fills cbKind, then calls Fill. Fill rebuilds items_ and
 * lbItems together, so a list index maps to its record. Both buttons go through Run, which passes
 * a Change delegate to Save. The delegate runs inside one transaction that is committed on success
 * or rolled back with its error shown. Then the client's members are reloaded and Fill redraws the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DataModel;
using TELBELIA.Persistence.ChildCare;

namespace ChildCare
{
    // the child's enrolments and discharges, eligibilities, groups or holds: listed, added and removed
    public class OperationForm : Form
    {
        /// <summary>
        /// Chooses which of the client's lists is shown and what Add creates.
        /// </summary>
        public enum Type { Group, Hold, Enroll, Eligibility }

        /// <summary>
        /// Returning false, with err set, makes Save roll back and show err.
        /// </summary>
        internal delegate bool Change(IDbConnection conn, IDbTransaction tran, ref string err);

        private ClientOld client_;
        private Type type_;
        /// <summary>
        /// Parallel to lbItems.Items, index for index; Add is the only place either grows.
        /// </summary>
        private List<object> items_ = new List<object>();

        private ListBox lbItems = new ListBox();
        private ComboBox cbKind = new ComboBox();
        private DateTimePicker dtFrom = new DateTimePicker();
        private DateTimePicker dtTo = new DateTimePicker();
        private TextBox teReason = new TextBox();
        private Button btnAdd = new Button();
        private Button btnRemove = new Button();
        private Button btnClose = new Button();

        public OperationForm(ClientOld client, Type type)
        {
            client_ = client;
            type_ = type;
            Text = client.FullName + ": " + type;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(380, 290);

            Place(lbItems, "lbItems", 10, 10, 360);
            lbItems.Height = 150;
            // Holds have no kind, so the label and combo are hidden; btnAdd_Click accepts a null
            // kind only for Hold.
            Place(new Label { Text = type == Type.Group ? "Group" : "Operation" }, "", 10, 170, 90).Visible = type != Type.Hold;
            Place(cbKind, "cbKind", 100, 168, 270).Visible = type != Type.Hold;
            Place(new Label { Text = type == Type.Group || type == Type.Hold ? "From" : "Date" }, "", 10, 198, 90);
            Place(dtFrom, "dtFrom", 100, 196, 120);
            Place(new Label { Text = "To" }, "", 228, 198, 25).Visible = type == Type.Group || type == Type.Hold;
            Place(dtTo, "dtTo", 255, 196, 115).Visible = type == Type.Group || type == Type.Hold;
            Place(new Label { Text = "Reason" }, "", 10, 226, 90).Visible = type == Type.Enroll;
            Place(teReason, "teReason", 100, 224, 270).Visible = type == Type.Enroll;
            Place(btnAdd, "btnAdd", 10, 256, 80).Text = "Add";
            Place(btnRemove, "btnRemove", 100, 256, 80).Text = "Remove";
            Place(btnClose, "btnClose", 290, 256, 80).Text = "Close";

            dtFrom.Format = dtTo.Format = DateTimePickerFormat.Short;
            // An unchecked end date means an open-ended period, stored by AddPeriod as a null
            // dateto.
            dtTo.ShowCheckBox = true;
            dtTo.Checked = false;
            cbKind.DropDownStyle = ComboBoxStyle.DropDownList;
            cbKind.DisplayMember = "Name";
            // For groups, the item Id is a group id; otherwise it is an OperationOld.Type cast to
            // uint, so kind.Id means different things depending on type_.
            if (type == Type.Group)
                cbKind.Items.AddRange(GroupFacade.Groups.Select(x => DictItem.Special(x.Id, x.Name)).ToArray());
            else
            {
                OperationOld.Type[] kinds = type == Type.Enroll
                    ? new[] { OperationOld.Type.Enrolled, OperationOld.Type.Discharged }
                    : new[] { OperationOld.Type.EligibilityF, OperationOld.Type.EligibilityR, OperationOld.Type.EligibilityP };
                cbKind.Items.AddRange(kinds.Select(x => DictItem.Special((uint)x, OperationOld.Types[x].Name)).ToArray());
            }
            // The first entry is preselected so Add has a kind unless the list is empty.
            if (cbKind.Items.Count > 0) cbKind.SelectedIndex = 0;

            btnAdd.Click += btnAdd_Click;
            btnRemove.Click += btnRemove_Click;
            btnClose.DialogResult = DialogResult.OK;
            // Close returns OK, and Esc triggers it as the cancel button.
            CancelButton = btnClose;
            Fill();
        }

        /// <summary>
        /// Only position and width are set; the control keeps its current height.
        /// </summary>
        internal static Control Place(Form form, Control c, string name, int x, int y, int width)
        {
            c.Name = name;
            c.SetBounds(x, y, width, c.Height);
            form.Controls.Add(c);
            return c;
        }

        private Control Place(Control c, string name, int x, int y, int width)
        {
            return Place(this, c, name, x, y, width);
        }

        private void Fill()
        {
            items_.Clear();
            lbItems.Items.Clear();
            if (type_ == Type.Group)
            {
                // Ordered by the date part of each period's start.
                foreach (ClientOld.InGroupInfo g in client_.InGroupList.OrderBy(x => x.Date.Date))
                    Add(g, GroupFacade.FindName(g.Group) + ": " + DTime.IntervalText(g.Date, g.DateTo));
            }
            else if (type_ == Type.Hold)
            {
                foreach (ClientOld.HoldInfo h in client_.OnHoldList.OrderBy(x => x.Date.Date))
                    Add(h, DTime.IntervalText(h.Date, h.DateTo));
            }
            else
            {
                foreach (OperationOld o in client_.Operations)
                    if (cbKind.Items.Cast<DictItem>().Any(x => x.Id == (uint)o.OperationType))
                        Add(o, DTime.ToMMddyyyy(o.Date, "/") + " " + o.TypeName + " " + o.getString("comment"));
            }
        }

        private void Add(object item, string text)
        {
            items_.Add(item);
            lbItems.Items.Add(text);
        }

        private void Run(Change change)
        {
            Save(client_, change);
            // Fill also runs after a rollback, showing the lists Save has just reloaded.
            Fill();
        }

        // saves the change, then the child's lists are loaded again
        internal static void Save(ClientOld client, Change change)
        {
            IDbConnection conn = CMN.Adapt.Open;
            IDbTransaction tran = CMN.DB.BeginTransaction(conn);
            string err = "";
            if (change(conn, tran, ref err))
                tran.Commit();
            else
            {
                tran.Rollback();
                MessageBox.Show(err);
            }
            // Runs after either commit or rollback, with no transaction, so the client's lists are
            // reread from the database whatever the outcome.
            client.InitMembers(conn, null);
        }

        /// <summary>
        /// Sets the shared period fields (client, start date, optional end date) on a hold or group
        /// record and saves it in the caller's transaction.
        /// </summary>
        private bool AddPeriod<T>(T item, IDbConnection conn, IDbTransaction tran, ref string err) where T : CMN.DBItem<T>, new()
        {
            item.set("client", client_.Id);
            item.set("date", new DTime(dtFrom.Value.Date));
            item.set("dateto", dtTo.Checked ? new DTime(dtTo.Value.Date) : null);
            return item.Save(conn, tran, ref err);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            DictItem kind = cbKind.SelectedItem as DictItem;
            // Without a selected kind nothing is added, except for holds, which need none.
            if (kind == null && type_ != Type.Hold) return;
            Run(delegate(IDbConnection conn, IDbTransaction tran, ref string err)
            {
                if (type_ == Type.Hold) return AddPeriod(new ClientOld.HoldInfo(), conn, tran, ref err);
                if (type_ == Type.Group)
                {
                    ClientOld.InGroupInfo g = new ClientOld.InGroupInfo();
                    g.set("gr", kind.Id);
                    return AddPeriod(g, conn, tran, ref err);
                }
                // An operation takes only dtFrom's date; dtTo is hidden and unused for these
                // types.
                OperationOld op = new OperationOld((OperationOld.Type)kind.Id, client_.Id, dtFrom.Value.Date);
                // The reason is stored as the comment only for a discharge; for an enrolment the
                // text box is ignored.
                if (op.OperationType == OperationOld.Type.Discharged) op.set("comment", teReason.Text);
                return op.Create(conn, tran, ref err);
            });
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (lbItems.SelectedIndex < 0) return;
            // The list index maps straight to items_ because Fill adds to both together.
            object item = items_[lbItems.SelectedIndex];
            Run(delegate(IDbConnection conn, IDbTransaction tran, ref string err)
            {
                if (item is OperationOld) return ((OperationOld)item).Remove(conn, tran, ref err);
                if (item is ClientOld.HoldInfo) return ((ClientOld.HoldInfo)item).Remove(conn, tran, ref err);
                // Anything that is neither an operation nor a hold is cast as a group membership,
                // matching the three kinds Fill adds.
                return ((ClientOld.InGroupInfo)item).Remove(conn, tran, ref err);
            });
        }
    }
}
