/*
 * Shows one child-care client in a window whose fields come from a layout template, with reads,
 * saves and button clicks routed through the Editor delegates. The constructor builds the layout
 * and wires those delegates, and LoadClient loads a ClientOld and calls Fill to populate every
 * field. Fill raises blockSignals so that values written while populating are not saved back.
 * Navigation uses the id list given to AddClient: Fill stores the neighbouring ids in the Tags of
 * the prior and next buttons. Each saved field change runs in its own transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELBELIA.Persistence.ChildCare;
using DBMapper;
using Utils;
using ChildCare;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Utility;
using Reports;

namespace UI
{
    public partial class ClientForm : Form
    {
        public class Editor : TableLayoutEditor<ClientOld> 
        {
            /// <summary>
            /// Each lookup list starts with a null key and empty text, so a field can show no
            /// choice. Union also drops repeated pairs, because KeyValuePair compares by key and
            /// value.
            /// </summary>
            public List<KeyValuePair<object, string>> Races 
            { 
                get 
                {
                    return new List<KeyValuePair<object, string>> { new KeyValuePair<object, string>(null, "") }.Union(
                       RaceFacade.Values.Select(x => new KeyValuePair<object, string>(x.Id, x.Name)).ToList()
                       ).ToList();        
                } 
            }
            public List<KeyValuePair<object, string>> Genders 
            {
                get 
                {
                    return new List<KeyValuePair<object, string>> { new KeyValuePair<object,string>(null,"") }.Union(
                       SexFacade.Values.Select(x => new KeyValuePair<object, string>(x.Id, x.Name)).ToList()
                       ).ToList();        
                } 
            }
            public List<KeyValuePair<object, string>> LivingArrangements 
            {
                get 
                {
                    return new List<KeyValuePair<object, string>> { new KeyValuePair<object,string>(null,"") }.Union(
                       LivingArrangementFacade.Values.Select(x => new KeyValuePair<object, string>(x.Id, x.Name)).ToList()
                       ).ToList(); 
                } 
            }
            public List<KeyValuePair<object, string>> Counties 
            {
                get 
                {
                    return new List<KeyValuePair<object, string>> { new KeyValuePair<object, string>(null, "") }.Union(
                       CountyFacade.Values.Select(x => new KeyValuePair<object, string>(x.Id, x.Name)).ToList()
                       ).ToList();
                }
            }
        }

        /// <summary>
        /// Built with the form but not used by the code below.
        /// </summary>
        private ToolTip tt = new ToolTip();

        private ClientOld client = null;
        private Editor editor_= new Editor();
        /// <summary>
        /// Ordered ids for prior/next navigation; only Fill reads it, to set the Tags of the
        /// navigation buttons.
        /// </summary>
        private List<uint> clients_ = new List<uint>();
        private DateTime dt_ = DateTime.Now.Date;

        /// <summary>
        /// Set only at the end of the constructor, so LoadClient refuses to load before the layout
        /// and delegates are in place.
        /// </summary>
        private bool ok = false;
        /// <summary>
        /// True while Fill runs, so SaveClientField ignores the change events raised by filling
        /// controls.
        /// </summary>
        private bool blockSignals = false;

        public void AddClient(uint id)
        {
            clients_.Add(id);
        }

        private void SaveClientField(ClientOld client, object value, FieldManager field)
        {
            // Fields with no bound member, and writes made during Fill, are never saved.
            if (field.Cell.Member.Length > 0 && !blockSignals)
            {
                IDbConnection conn = CMN.Adapt.Open;
                IDbTransaction tran = CMN.DB.BeginTransaction(conn);
                string error = "";

                // Booleans are stored as 1 or 0 before the update.
                if (value != null && value.GetType() == typeof(bool)) value = (bool)value ? 1 : 0;
                if (client.UpdateMember(conn, tran, field.Cell.Member, value, ref error))
                    tran.Commit();
                else
                {
                    // On failure the transaction is rolled back and the error text from
                    // UpdateMember is shown; nothing is retried.
                    tran.Rollback();
                    MessageBox.Show(error);
                }
            }
        }

        private object GetClientField(ClientOld client, string name, FieldManager field)
        {
            if (name == "Enrolled")
            {
                // Takes the first date from today's enrolment; if it is null, it tries one month
                // ahead, so a client who starts next month still shows a date.
                DTime dtime = client.EnrollDates(DateTime.Today).First();
                if (dtime == null) 
                    dtime = client.EnrollDates(DateTime.Today.AddMonths(1)).First();
                return dtime == null ? (DateTime?)null : dtime.Value.Date;
            }
            else if (name == "PickupPerson") 
            {
                int cnt = PickupPersonFacade.GetActiveByClient(client.Id, CMN.Adapt.Open).Count;
                return String.Format("Pickup person count: {0}", cnt);
            }

            else if (name == "Discharged") 
            {
                // The same lookup as Enrolled, but it takes the second entry as the discharge
                // date, again falling back to one month ahead.
                DTime dtime = client.EnrollDates(DateTime.Now.Date)[1];
                if (dtime == null)
                    dtime = client.EnrollDates(DateTime.Now.Date.AddMonths(1))[1];
                return dtime == null ? (DateTime?)null : dtime.Value.Date;     
            }

            else if (name == "Eligibility") return client.Eligibility(DateTime.Now.Date).ToString().Replace("Eligibility","");
            else if (name == "Plan.FullText") return client.CurrentPlanText; 
            else if (name == "Group.FullText") return client.CurrentGroupText;
            else if (name == "Hold") return client.CurrentHoldText;
            else if (name == "Plan.Date") return client.CurrentPlanDate;
            else if (name.StartsWith("Schedule."))
            {
                // Reads the single digit after "Schedule." as a day index. The stored string is
                // left-padded with '0' to 7 characters: for "101", "Schedule.4" reads
                // "0000101"[4], which is '1', so it returns true.
                int i = Convert.ToInt32(name.Substring(9, 1));
                string s = client.getString("schedule");
                if (s.Length < 7) s = new String('0', 7 - s.Length) + s;
                return s.Substring(i, 1) == "1" ? true : false;
            }
            else if (client.HasMember(name))
            {
                // DTime values are unwrapped to their Value so the control gets a plain date.
                // Names that are not members fall through to MapStorage.
                object obj = client.get(name);
                return obj != null && obj.GetType() == typeof(DTime) ? (obj as DTime).Value : obj;
            }
            else return MapStorage.GetPropertyValue(client, name);
        }

        /// <summary>
        /// Opens the operation dialog modally, then refills the whole editor, because a group,
        /// hold, enrolment or eligibility change can affect several displayed fields.
        /// </summary>
        private void EditOperation(ClientOld client, OperationForm.Type type, FieldManager field) 
        {
            OperationForm frm = new OperationForm(client, type);
            frm.ShowDialog();
            editor_.Fill();
        }

        private void ClickClientField(ClientOld client, string name, FieldManager field)
        {
            if (name == "Plan.FullText")
            {
                PlanForm frm = new PlanForm(client);
                frm.ShowDialog();
                // After the plan dialog closes, only the plan button and the plan date field are
                // refilled.
                editor_.Fill(new FieldManager[] { editor_.Template.GetField("btnPlan"), editor_.Template.GetField("tePlanDate") });
            }
            else if (name == "Group.FullText") EditOperation(client, OperationForm.Type.Group, field);
            else if (name == "Hold") EditOperation(client, OperationForm.Type.Hold, field);
            else if (name == "Enrolled") EditOperation(client, OperationForm.Type.Enroll, field);
            else if (name == "Discharged") EditOperation(client, OperationForm.Type.Enroll, field);
            else if (name == "Eligibility") EditOperation(client, OperationForm.Type.Eligibility, field);
            else if (name == "PickupPerson")
            {
                // Checks all pickup persons for the client, active or not. Defaults are generated
                // only when the client has none at all.
                List<PickupPerson> list = PickupPersonFacade.GetByClient(client.Id, CMN.Adapt.Open);
                if (!list.Any())
                {
                    IDbConnection conn = CMN.Adapt.Open;
                    IDbTransaction tran = CMN.DB.BeginTransaction(conn);
                    try
                    {
                        // Default pickup persons are built from the mother, father and two
                        // emergency-contact names in one transaction, which is rolled back if any
                        // step throws.
                        PickupPersonFacade.GenerateDefault(client.Id, client.getString("MotherName"), client.getString("FatherName"), client.getString("EmName1"), client.getString("EmName2"), conn, tran);
                        tran.Commit();
                    }
                    catch (Exception e)
                    {
                        tran.Rollback();
                        MessageBox.Show(e.Message);
                    }
                }

                // The grid edits the Name, IsParent, IsActive and ClientId columns of this
                // client's pickup persons, reloading them through LoadAll.
                DataGrid<PickupPerson> frmGrid = new DataGrid<PickupPerson>("PickupPersons",
                    x => x.Name, x => x.IsParent, x => x.IsActive, x => x.ClientId
                );

                frmGrid.Get(x => x.IsParent).Caption = "Parent/Guardian";
                frmGrid.Get(x => x.IsActive).Caption = "Permited to pickup";

                frmGrid.Get(x => x.IsParent).ToStringConverter = delegate(object v, string f) { return (bool) v?"parent":"guardian"; };
                frmGrid.Get(x => x.IsActive).ToStringConverter = delegate(object v, string f) { return (bool) v?"yes":"no"; };

                frmGrid.GetConnection = delegate() { return CMN.Adapt.Open; };
                frmGrid.LoadAll = delegate() { return PickupPersonFacade.GetByClient(client.Id, CMN.Adapt.Open); };

                frmGrid.NotNull(x => x.Name);

                // New rows are given this client's id, so added pickup persons belong to the open
                // client.
                frmGrid.Get(x=>x.ClientId).SetDefaultValue = delegate() { return client.Id; };

                DataGridDialog.Open(frmGrid, DataGridDialogSelectMode.Single, true, 500, 400);
                // Refilling the field updates the "Pickup person count" text, which counts only
                // active persons.
                field.Fill();
            }

        }

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel layoutTable;
        private OpenFileDialog dlgFile;
        private PictureBox photo = null;

        public ClientForm()
        {
            InitializeComponent();
            // Order matters: the template must be loaded and laid out before its buttons and
            // fields can be looked up below.
            editor_.LoadTemplate(Resource.ClientFormLayout);
            editor_.CreateLayout(layoutTable);
            editor_.SaveField = SaveClientField;
            editor_.GetField = GetClientField;
            editor_.ButtonClick = ClickClientField;

            // Both navigation buttons share one handler; the client id each one moves to is
            // carried in its Tag, which Fill sets.
            Button btnPriorClient = editor_.Template.GetButton("btnPriorClient");
            Button btnNextClient = editor_.Template.GetButton("btnNextClient");
            btnPriorClient.Click += btnChangeClient_Click;
            btnNextClient.Click += btnChangeClient_Click;

            editor_.Template.Click("btnCIReport", btnCIPrint_Click);
            editor_.Template.Click("btnCIReport1", btnCIPrint1_Click);

            // The photo box is created only when the template has a tblPhoto table, so every later
            // use of photo checks for null.
            TableFieldManager tblPhoto = editor_.Template.GetField("tblPhoto") as TableFieldManager;
            if (tblPhoto != null)
            {
                photo = new PictureBox();
                photo.SizeMode = PictureBoxSizeMode.StretchImage;
                tblPhoto.Layout.Controls.Add(photo,0,0);
                photo.DoubleClick += new EventHandler(photo_DoubleClick);
            }

            ok = true;
        }

        public bool LoadClient(uint id)
        {
            if (ok)
            {
                client = new ClientOld(id);
                IDbConnection conn = CMN.Adapt.Open;
                // Fill runs only if Load succeeds, thanks to the short-circuit &&.
                return client.Load(conn, null) && Fill(client);
            }
            else return false;
        }

        private void btnCIPrint_Click(object sender, EventArgs e)
        {
            if (client != null)
            {
                Reports.ChildInformationReport report = new Reports.ChildInformationReport(client);
                report.Preview();
            }
        }

        private void btnCIPrint1_Click(object sender, EventArgs e)
        {
            if (client != null)
            {
                ChildInformationReport1 report = new ChildInformationReport1(client);
                report.Preview();
            }
        }

        private void btnChangeClient_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.Tag != null)
            {
                // The Tag holds a uint id taken from clients_ by Fill.
                uint id = Convert.ToUInt32(btn.Tag);
                LoadClient(id);
            }
        }

        private void ResetPhoto()
        {
            if (photo != null)
            {
                // With no client, or an id of 0, the photo is hidden.
                if (client == null || client.Id == 0) photo.Visible = false;
                else
                {
                    photo.Visible = true;
                    photo.Width = 200; 
                    photo.Image = ChildPicture.Get(client.Id);
                    if (photo.Image != null)
                    {
                        // The width is fixed at 200 and the height keeps the aspect ratio: an
                        // 800×600 image gives 200*600/800 = 150.
                        photo.Height = photo.Width * photo.Image.Height / photo.Image.Width;
                    }
                }
            }

        }

        private void photo_DoubleClick(object sender, EventArgs e)
        {
            if (photo != null && client != null)
            {
                dlgFile.Filter = "JPEG Images | *.jpg";
                dlgFile.RestoreDirectory = true;
                if (dlgFile.ShowDialog() == DialogResult.OK)
                {
                    // The current image is cleared, the chosen JPEG is saved for this client, and
                    // ResetPhoto reloads and resizes it.
                    photo.Image = null;
                    string fname = dlgFile.FileName;
                    ChildPicture.Save(client.Id, fname);
                    ResetPhoto();
                }
            }
        }

        private bool Fill(ClientOld client)
        {
            blockSignals = true;
            editor_.Current = client;
            editor_.Fill();

            Button btnPriorClient = editor_.Template.GetButton("btnPriorClient");
            Button btnNextClient = editor_.Template.GetButton("btnNextClient");
            // Both buttons start disabled, so a client at either end of the list cannot move past
            // it.
            btnPriorClient.Enabled = false;
            btnNextClient.Enabled = false;

            if (clients_.Count > 0)
            {
                // For clients_ [5, 7, 9] and client 7, ind is 1, so prior gets Tag 5 and next gets
                // Tag 9. A client not in the list gives -1, which enables only next, pointing at
                // the first id.
                int ind = clients_.IndexOf(client.Id);
                if (ind > 0)
                {
                    btnPriorClient.Enabled = true;
                    btnPriorClient.Tag = clients_[ind - 1];
                }

                if (ind < clients_.Count - 1)
                {
                    btnNextClient.Enabled = true;
                    btnNextClient.Tag = clients_[ind + 1];
                }
            }

            ResetPhoto();

            // Saving is enabled again only after every field and the photo have been filled.
            blockSignals = false;
            return true;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only when called from Dispose rather than from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.layoutTable = new System.Windows.Forms.TableLayoutPanel();
            this.dlgFile = new System.Windows.Forms.OpenFileDialog(); 
            this.SuspendLayout();
            // 
            // layoutTable
            // 
            this.layoutTable.AutoSize = true;
            this.layoutTable.ColumnCount = 1;
            this.layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layoutTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutTable.Location = new System.Drawing.Point(0, 0);
            this.layoutTable.Name = "layoutTable";
            this.layoutTable.RowCount = 1;
            this.layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layoutTable.Size = new System.Drawing.Size(120, 0);
            this.layoutTable.TabIndex = 0;
            // 
            // dlgFile
            // 
            this.dlgFile.FileName = "openFileDialog1";
            // 
            // ClientForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(120, 0);
            this.Controls.Add(this.layoutTable);
            this.Name = "ClientForm";
            this.Text = "ClientForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
