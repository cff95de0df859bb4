/*
 * Lists one child's pay plans sorted by date, and adds or removes them through OperationForm.Save.
 * The constructor lays out the controls, fills the two combos and calls Fill. Fill rebuilds items_
 * and the list box together, so a list index always points at the same plan in items_. Each button
 * builds a change delegate. Run saves it and then calls Fill, so after every change the list shows
 * what client_.Plans now holds.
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
    // the child's pay plans: listed, added (a plan for a week that has one takes its place) and removed
    public class PlanForm : Form
    {
        private ClientOld client_;
        /// <summary>
        /// Kept in the same order as lbItems, so btnRemove_Click can read a plan by the list box's
        /// selected index.
        /// </summary>
        private List<PayPlanOld> items_ = new List<PayPlanOld>();

        private ListBox lbItems = new ListBox();
        private ComboBox cbType = new ComboBox();
        private NumericUpDown nuAmount = new NumericUpDown();
        private NumericUpDown nuCoAmount = new NumericUpDown();
        private ComboBox cbPayer = new ComboBox();
        private DateTimePicker dtDate = new DateTimePicker();
        private Button btnAdd = new Button();
        private Button btnRemove = new Button();
        private Button btnClose = new Button();

        public PlanForm(ClientOld client)
        {
            client_ = client;
            Text = client.FullName + ": pay plans";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(380, 320);

            Place(lbItems, "lbItems", 10, 10, 360);
            lbItems.Height = 150;
            Place(new Label { Text = "Type" }, "", 10, 170, 90);
            Place(cbType, "cbType", 100, 168, 270);
            Place(new Label { Text = "Amount" }, "", 10, 198, 90);
            Place(nuAmount, "nuAmount", 100, 196, 90);
            Place(new Label { Text = "Co-pay" }, "", 200, 198, 60);
            Place(nuCoAmount, "nuCoAmount", 270, 196, 100);
            Place(new Label { Text = "Payer" }, "", 10, 226, 90);
            Place(cbPayer, "cbPayer", 100, 224, 270);
            Place(new Label { Text = "Start week" }, "", 10, 254, 90);
            Place(dtDate, "dtDate", 100, 252, 130);
            Place(btnAdd, "btnAdd", 10, 286, 80).Text = "Add";
            Place(btnRemove, "btnRemove", 100, 286, 80).Text = "Remove";
            Place(btnClose, "btnClose", 290, 286, 80).Text = "Close";

            nuAmount.DecimalPlaces = nuCoAmount.DecimalPlaces = 2;
            nuAmount.Maximum = nuCoAmount.Maximum = 100000;
            dtDate.Format = DateTimePickerFormat.Short;
            cbType.DropDownStyle = cbPayer.DropDownStyle = ComboBoxStyle.DropDownList;
            cbType.DisplayMember = cbPayer.DisplayMember = "Name";
            cbType.Items.AddRange(PayPlanOld.Types.Values.Select(x => DictItem.Special((uint)x.Id, x.Name)).ToArray());
            // The blank first payer carries id 0, so a plan added with it gets payer id 0.
            cbPayer.Items.Add(DictItem.Special(0, ""));
            cbPayer.Items.AddRange(PayerFacade.Values.Select(x => DictItem.Special(x.Id, x.Name)).ToArray());
            // Both combos start on their first item, so btnAdd_Click finds a selection in each
            // even if the user never opens them.
            cbType.SelectedIndex = cbPayer.SelectedIndex = 0;

            btnAdd.Click += btnAdd_Click;
            btnRemove.Click += btnRemove_Click;
            // Close ends the dialog with OK, and as CancelButton it also answers the Escape key.
            btnClose.DialogResult = DialogResult.OK;
            CancelButton = btnClose;
            Fill();
        }

        private Control Place(Control c, string name, int x, int y, int width)
        {
            return OperationForm.Place(this, c, name, x, y, width);
        }

        private void Fill()
        {
            // Ordered by Date so the list reads oldest plan first. The list box is cleared and
            // refilled from the same sequence.
            items_ = client_.Plans.Values.OrderBy(x => x.Date).ToList();
            lbItems.Items.Clear();
            foreach (PayPlanOld p in items_)
                lbItems.Items.Add(DTime.ToMMddyyyy(p.Date, "/") + " " + p.FullText);
        }

        // saves the change, then the child's plans are loaded again
        private void Run(OperationForm.Change change)
        {
            OperationForm.Save(client_, change);
            Fill();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The amounts are turned from decimal into float. Only the picker's day is kept,
            // without the time of day, and that day is the key TryGetValue looks up below.
            PayPlanOld plan = new PayPlanOld((PayPlanOld.Type)((DictItem)cbType.SelectedItem).Id, client_.Id, (float)nuAmount.Value,
                dtDate.Value.Date, (float)nuCoAmount.Value, ((DictItem)cbPayer.SelectedItem).Id);
            Run(delegate(IDbConnection conn, IDbTransaction tran, ref string err)
            {
                PayPlanOld old;
                // A plan already stored under the same date is removed first, and both calls share
                // conn and tran. The && chain stops if removal fails, so Create runs only once
                // nothing is in the way. For example, if a plan exists for the chosen date, Remove
                // runs and then Create; if none exists, Create runs alone.
                return (!client_.Plans.TryGetValue(plan.Date, out old) || old.Remove(conn, tran, ref err)) && plan.Create(conn, tran, ref err);
            });
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Index -1 means nothing is selected, so there is nothing to remove.
            if (lbItems.SelectedIndex < 0) return;
            PayPlanOld plan = items_[lbItems.SelectedIndex];
            Run(delegate(IDbConnection conn, IDbTransaction tran, ref string err) { return plan.Remove(conn, tran, ref err); });
        }
    }
}
