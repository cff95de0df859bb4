/*
 * A modal dialog for picking one date. The Date setter shows a null date as today, and the getter
 * returns the picked day without its time, or null after Empty. OK and Empty both close with
 * DialogResult.OK, so a caller tells them apart only by Date being null. Cancel and Escape close
 * with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;

namespace Utils.Dialog
{
    // asks for a date; with UseEmpty the date may be cleared (Date null)
    public class AskDate : Form
    {
        private DateTimePicker picker = new DateTimePicker();
        private Button btnOk = new Button();
        private Button btnCancel = new Button();
        private Button btnEmpty = new Button();
        /// <summary>
        /// Set by the Empty button and cleared only by the Date setter, so it stays set if the
        /// dialog is shown again without setting Date.
        /// </summary>
        private bool empty = false;

        public bool UseEmpty = false;

        public DTime Date
        {
            get { return empty ? null : new DTime(picker.Value.Date); }
            set { empty = false; picker.Value = value == null ? DateTime.Today : value.Date.Date; }
        }

        public AskDate()
        {
            Text = "Date";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(250, 70);

            picker.Format = DateTimePickerFormat.Short;
            picker.SetBounds(10, 10, 230, 20);
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.SetBounds(10, 40, 70, 23);
            btnEmpty.Text = "Empty";
            btnEmpty.DialogResult = DialogResult.OK;
            btnEmpty.SetBounds(90, 40, 70, 23);
            btnEmpty.Click += delegate { empty = true; };
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(170, 40, 70, 23);

            Controls.AddRange(new Control[] { picker, btnOk, btnEmpty, btnCancel });
            // UseEmpty is read when the form loads, so it has to be set before the dialog is
            // shown.
            Load += delegate { btnEmpty.Visible = UseEmpty; };
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }
    }
}
