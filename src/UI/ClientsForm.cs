/*
 * Shows children in a read-only grid, with radio buttons choosing which of them are listed, name
 * boxes for creating a new child, and a double-click that opens a child's card. RefreshClients is
 * the one path that fills the grid: it reloads every client, filters them into clients_ and
 * rebuilds the rows. Each row's Tag keeps its ClientOld, so a double-click can recover the id.
 * Opening a card and creating a child both end in a refresh, so the grid reflects whatever the
 * card changed.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static Sql;

namespace UI
{
    // All Children: the children by name, active, inactive or all, each opened on its card.
    public class ClientsForm : Form
    {
        DataGridView gvClients = new DataGridView();
        RadioButton rbActive = new RadioButton() { Text = "Active", Checked = true, AutoSize = true };
        RadioButton rbInActive = new RadioButton() { Text = "Inactive", AutoSize = true };
        RadioButton rbAll = new RadioButton() { Text = "All", AutoSize = true };
        TextBox teLastName = new TextBox();
        TextBox teFirstName = new TextBox();
        /// <summary>
        /// The currently filtered list, shared by the grid rows and OpenClient; it is replaced on
        /// every refresh.
        /// </summary>
        BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();

        public ClientsForm()
        {
            Text = "All Children";
            Width = 900;
            Height = 600;
            StartPosition = FormStartPosition.CenterScreen;

            gvClients.Dock = DockStyle.Fill;
            gvClients.ReadOnly = true;
            gvClients.AllowUserToAddRows = false;
            gvClients.AllowUserToDeleteRows = false;
            gvClients.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gvClients.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gvClients.Columns.Add("Name", "Name");
            gvClients.Columns.Add("Birthday", "Birthday");
            gvClients.Columns.Add("Age", "Age");
            gvClients.Columns.Add("Group", "Group");
            gvClients.Columns.Add("Plan", "Plan");
            gvClients.Columns.Add("Hold", "Hold");
            gvClients.CellDoubleClick += gvClients_CellDoubleClick;

            Button btnNew = new Button() { Text = "New child", AutoSize = true };
            btnNew.Click += btnNew_Click;
            FlowLayoutPanel top = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[] { rbActive, rbInActive, rbAll,
                new Label() { Text = "Last name", AutoSize = true }, teLastName,
                new Label() { Text = "First name", AutoSize = true }, teFirstName, btnNew });
            foreach (RadioButton rb in new RadioButton[] { rbActive, rbInActive, rbAll })
                rb.CheckedChanged += delegate(object sender, EventArgs e) { if ((sender as RadioButton).Checked) RefreshClients(); };

            Controls.Add(gvClients);
            Controls.Add(top);
            RefreshClients();
        }

        void RefreshClients()
        {
            // Every client is reloaded each time and then filtered, so switching filters also
            // picks up database changes.
            BaseObject<ClientOld>.List_t all = new BaseObject<ClientOld>.List_t();
            ClientOld.LoadAllClients(CMN.Adapt.Open, all);
            clients_.Clear();
            if (rbActive.Checked) ClientOld.FilterActive(all, clients_, DateTime.Today);
            else if (rbInActive.Checked) ClientOld.FilterInActive(all, clients_, DateTime.Today);
            else clients_.AddRange(all);

            gvClients.Rows.Clear();
            foreach (ClientOld c in clients_)
                gvClients.Rows[gvClients.Rows.Add(c.FullName, c.BirthdayInfo, c.AgeInfo, c.CurrentGroupText, c.CurrentPlanText, c.CurrentHoldText)].Tag = c;
        }

        void OpenClient(uint id)
        {
            ClientForm frm = new ClientForm();
            // The ids of all clients currently listed are handed to the card, in grid order,
            // before the chosen one is loaded.
            foreach (ClientOld c in clients_)
                frm.AddClient(c.Id);
            // The dialog is shown only when LoadClient returns true, but the form is disposed and
            // the grid refreshed either way.
            if (frm.LoadClient(id))
                frm.ShowDialog();
            frm.Dispose();
            RefreshClients();
        }

        void gvClients_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for a header double-click, which is ignored.
            if (e.RowIndex >= 0) OpenClient(((ClientOld)gvClients.Rows[e.RowIndex].Tag).Id);
        }

        void btnNew_Click(object sender, EventArgs e)
        {
            ClientOld client = new ClientOld(teLastName.Text, teFirstName.Text);
            string error = "";
            if (client.Create(CMN.Adapt.Open, null, ref error))
            {
                // If All is already checked, setting Checked again raises no CheckedChanged, so
                // the refresh is done here. Otherwise the handler refreshes when rbAll turns on.
                // Either way the new child is in clients_ before OpenClient passes its ids on.
                if (rbAll.Checked) RefreshClients();
                rbAll.Checked = true;
                OpenClient(client.Id);
            }
            else MessageBox.Show(error);
        }
    }
}
