/*
 * A grid column, cell and editing control that together edit text through a MaskedTextBox. The
 * cell names the control type through EditType, the grid hosts that control, and
 * InitializeEditingControl gives it the owning column's Mask and the cell's text. The control
 * hands its text back as the formatted value and marks the cell dirty on every change.
 */
using System;
using System.Windows.Forms;

namespace UI
{
	// a grid column whose cells are edited through a MaskedTextBox with the column's Mask
	public class DataGridViewMaskedTextBoxColumn : DataGridViewColumn
	{
		public string Mask { get; set; }
		public DataGridViewMaskedTextBoxColumn() : base(new DataGridViewMaskedTextBoxCell()) { }
		public override object Clone()
		{
			DataGridViewMaskedTextBoxColumn c = (DataGridViewMaskedTextBoxColumn)base.Clone();
			// Mask is copied explicitly, so a cloned column keeps its mask.
			c.Mask = Mask;
			return c;
		}
	}

	public class DataGridViewMaskedTextBoxCell : DataGridViewTextBoxCell
	{
		public override Type EditType { get { return typeof(DataGridViewMaskedTextBoxEditingControl); } }
		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle style)
		{
			MaskedTextBox box = (MaskedTextBox)DataGridView.EditingControl;
			box.Mask = ((DataGridViewMaskedTextBoxColumn)OwningColumn).Mask;
			box.Text = initialFormattedValue as string;
		}
	}

	public class DataGridViewMaskedTextBoxEditingControl : MaskedTextBox, IDataGridViewEditingControl
	{
		public DataGridView EditingControlDataGridView { get; set; }
		public int EditingControlRowIndex { get; set; }
		public bool EditingControlValueChanged { get; set; }
		public Cursor EditingPanelCursor { get { return Cursor; } }
		public bool RepositionEditingControlOnValueChange { get { return false; } }
		// nothing typed is no value
		public object EditingControlFormattedValue
		{
			// With no edit position filled, Text would still carry the mask's literals, so an
			// untouched box gives an empty string.
			get { return MaskedTextProvider.AssignedEditPositionCount == 0 ? "" : Text; }
			set { Text = value as string; }
		}
		public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) { return EditingControlFormattedValue; }
		public void ApplyCellStyleToEditingControl(DataGridViewCellStyle style) { Font = style.Font; }
		public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
		{
			// Masking with KeyCode drops the modifiers, so Shift+Left also stays with the box;
			// Left, Right, Home and End move the caret, and other keys reach the box only when the
			// grid does not want them.
			return (key & Keys.KeyCode) == Keys.Left || (key & Keys.KeyCode) == Keys.Right || (key & Keys.KeyCode) == Keys.Home || (key & Keys.KeyCode) == Keys.End || !dataGridViewWantsInputKey;
		}
		public void PrepareEditingControlForEdit(bool selectAll) { if (selectAll) SelectAll(); }
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			EditingControlValueChanged = true;
			// Tells the grid the cell changed, so its value is committed when editing ends.
			if (EditingControlDataGridView != null) EditingControlDataGridView.NotifyCurrentCellDirty(true);
		}
	}
}
