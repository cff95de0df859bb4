/*
 * Shows one database table in an editable grid and writes each cell edit straight back to that
 * table. RefreshDictionary runs LoadQuery, has MakeColumns build columns from the reader and the
 * TableFormat, then fills the rows. The id field's value goes into each row header rather than
 * into a column. That header value decides what later actions do: an edit on a row with a header
 * becomes an UPDATE, an edit on a row without one becomes an INSERT whose new id is then written
 * into the header, and deleting a row with a header issues a DELETE. The format and the grid are
 * both set up by the constructor that takes a TableFormat.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

using System.Collections.Generic;

using System.Drawing.Design;

namespace UI
{
	public class DictionaryForm : Form
	{
		/// <summary>
		/// Table description given to the constructor; while it is null, RefreshDictionary loads
		/// nothing and returns false.
		/// </summary>
		private DataModel.TableFormat format_ = null;
		private DataGridView gvTable;
		private TableLayoutPanel layout_;
		/// <summary>
		/// Name of the id field found by MakeColumns; while it is empty, rows get no header value,
		/// so every edit takes the insert path.
		/// </summary>
		private string rowHeaderField = "";
		public DataModel.TableFormat Format { get { return format_; } }
		public string RowHeaderField { get { return rowHeaderField; } }
		/// <summary>
		/// The field labelled id becomes rowHeaderField instead of a column; if several fields
		/// carry that label, the last one wins. NOT NULL fields get '*' after their title, masked
		/// fields get a masked text box column, and hidden fields still get a column that is not
		/// shown.
		/// </summary>
		public virtual void MakeColumns(IDataReader r, DataModel.TableFormat format)
		{
			gvTable.Columns.Clear();
			List<string> list = Sql.FieldList(r, format);
			foreach (string name in list)
			{
				bool id = format_.ContainFieldLabel(name, "id");
				// With no title, the field shows under its own name, e.g. a field "phone" without
				// a title gets the header "phone".
				string title = (format.FieldTitle(name) == null ? name : format.FieldTitle(name));
				if (format_.IsNotNull(name))
					title += '*';
				if (!id)
				{
					if (format.FieldMasks.ContainsKey(name))
					{
						DataGridViewMaskedTextBoxColumn ct = new DataGridViewMaskedTextBoxColumn();
						ct.Name = name;
						ct.HeaderText = title;
						ct.Mask = format.FieldMasks[name];
						gvTable.Columns.Add(ct);
					}	else
					gvTable.Columns.Add(name, title);
					// Hidden columns are still real grid columns, so their values are loaded and
					// included in every INSERT.
					if (format.ContainFieldLabel(name, "hidden"))
					{
						gvTable.Columns[name].Visible = false;
					}
				}
				else
				{
					rowHeaderField = name;
				}
			}

			gvTable.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
			for (int i = 0; i < gvTable.ColumnCount; i++)
				gvTable.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		}
		public virtual bool RefreshDictionary()
		{
			if (Format != null)
			{
				IDbConnection conn = CMN.Adapt.Open;
				IDataReader r = null;
                try
                {
					IDbCommand c = conn.CreateCommand();
					c.CommandType = CommandType.Text;
					c.CommandText = LoadQuery(Format);
					r = c.ExecuteReader();
					MakeColumns(r, Format);
					while (r.Read())
					{
						// Rows.Add returns the new row's index, which the cell loop below uses.
						int row = gvTable.Rows.Add();


						if (rowHeaderField.Length > 0)
						{
							gvTable.Rows[row].HeaderCell.Value = string.Format("{0}", r[rowHeaderField]);
						}
						for (int col = 0; col < gvTable.ColumnCount; col++)
						{
							// In SHA256-labelled fields the text is drawn in the grid's background
							// colour, so the stored value does not show.
							if (format_.ContainFieldLabel(gvTable.Columns[col].Name, "SHA256"))
							{
								gvTable.Rows[row].Cells[col].Style.ForeColor = gvTable.DefaultCellStyle.BackColor;
							}
							// Cells are read from the reader by column name, so every grid column
							// must be a field of the query result.
							gvTable.Rows[row].Cells[col].Value = r[gvTable.Columns[col].Name];
						}
					}
					r.Close();
					return true;
				}
				catch (Exception e) { if (r != null) r.Close(); MessageBox.Show(e.Message); }
			}
			return false;
		}

		public DictionaryForm()
		{ }
		public DictionaryForm(DataModel.TableFormat format)
		{
			InitializeComponent();
			format_ = format;
			gvTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.Text = format.Title;
		}

		/// <summary>
		/// Example: table t, field name, id field id and id 5 give "update t set name=&lt;value&gt;
		/// where id=&lt;5&gt;", where each value is rendered by SqlMacros.SqlValue using the
		/// field's format.
		/// </summary>
		protected virtual string UpdateCellQuery(int col, int row, object value, string valName, object id)
		{
			return string.Format("update {0} set {1}={2} where {3}={4}", Format.Name, valName, SqlMacros.SqlValue(value, valName, Format), rowHeaderField, SqlMacros.SqlValue(id, rowHeaderField, Format));
		}
		protected virtual string DeleteRowQuery(object id)
		{
			return string.Format("delete from {0} where {1}={2}", Format.Name, rowHeaderField, SqlMacros.SqlValue(id, rowHeaderField, Format));
		}
		protected virtual string LoadQuery(DataModel.TableFormat format)
		{
			return string.Format("select * from {0}", format.Name);
		}

		public TableLayoutPanel TableLayout { get { return layout_; } }
		/// <summary>
		/// A string for a SHA256 field that starts with "--" counts as new plain text: "--abc"
		/// becomes the encoding of "abc", while "abc" is returned unchanged. A non-string value
		/// casts to null, so the original value is returned.
		/// </summary>
		object Sha256Encode(object value, string name)
		{
			string s = "";
			try
            {
                s = value as string;
                if (format_.ContainFieldLabel(name, "SHA256") && s.StartsWith("--"))
                {
                    s = s.Substring(2);
                    s = Utils.text.EncodeUserPasswordBase64(s);
                }
            }
			catch (Exception e) { }
			return s ?? value;
		}
		/// <summary>
		/// Lists every grid column with its encoded value and appends SELECT LAST_INSERT_ID(), so
		/// the same command returns the new key; the id field is not a column, so its value is not
		/// sent.
		/// </summary>
		protected virtual string InsertCellQuery(int row)
		{
			List<string> names = new List<string>();
			List<string> values = new List<string>();
			for (int col = 0; col < gvTable.ColumnCount; col++)
			{
				names.Add(gvTable.Columns[col].Name);
				values.Add(SqlMacros.SqlValue(Sha256Encode(gvTable.Rows[row].Cells[col].Value, gvTable.Columns[col].Name), gvTable.Columns[col].Name, Format));
			}
			return String.Format("INSERT INTO {0} ({1}) VALUES({2});SELECT LAST_INSERT_ID()", Format.Name, String.Join(",",names.ToArray()), String.Join(",",values.ToArray()));
		}
		/// <summary>
		/// Commits only when the returned key is positive and stores it in id. A key of zero or
		/// less, or an exception, rolls back and returns false, with error set to the query
		/// followed by the message.
		/// </summary>
		bool Insert(string query, ref Int64 id, ref string error)
		{
			error = "";
			IDbConnection conn = CMN.Adapt.Open;
			IDbTransaction tr = CMN.DB.BeginTransaction(conn);
			try
			{
				IDbCommand c = conn.CreateCommand();
				c.CommandText = query;
				c.CommandType = CommandType.Text;
				c.Transaction = tr;
				Int64 curr_id = System.Convert.ToInt64(c.ExecuteScalar());
				if (curr_id > 0)
				{
					tr.Commit();
					id = curr_id;
					return true;
				}
				
			}
			catch (Exception e) { error = e.Message; }
			tr.Rollback();
			error = query + "\nerror: " + error;
			return false;

		}
        protected System.Windows.Forms.DataGridView Grid { get { return gvTable; } }
		/// <summary>
		/// Value saved when editing begins; it is put back into the cell when the UPDATE fails.
		/// </summary>
		private object editedValue = null;
		/// <summary>
		/// A new row is inserted only once CheckNotNull passes, so it stays unsaved until every
		/// required cell is filled. The returned id then goes into the header, which turns later
		/// edits on that row into updates.
		/// </summary>
		private void gvTable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			int col = e.ColumnIndex;
			int row = e.RowIndex;
			object val = gvTable.Rows[row].Cells[col].Value;
			string name = gvTable.Columns[col].Name;
			object id = gvTable.Rows[row].HeaderCell.Value;
			if (id != null)
			{ //update 
				string query = UpdateCellQuery(col, row, Sha256Encode(val, name), name, id);
				string error = "";
                if (!Sql.ExecuteOnRow(query, ref error))
                {
                    MessageBox.Show(error);
                    gvTable.Rows[row].Cells[col].Value = editedValue;
                }
            }
		else
		{//insert
			 if (CheckNotNull(row))
			{
				string query = InsertCellQuery(row);
				string error = "";
				long newId = 0;
				// On failure the header stays empty, so the next edit on the row tries the insert
				// again.
				if (!Insert(query, ref newId, ref error)) { MessageBox.Show(error); return; }
				gvTable.Rows[row].HeaderCell.Value = string.Format("{0}",newId);
			}
		  }
		}
		/// <summary>
		/// Only a null cell counts as missing; any other value, such as an empty string, passes.
		/// </summary>
		protected virtual bool CheckNotNull(int row)
		{
			for (int i = 0; i < gvTable.ColumnCount; i++)
			{
				object val = gvTable.Rows[row].Cells[i].Value;
				if (val == null && format_.IsNotNull(gvTable.Columns[i].Name))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Hook for subclasses to fill defaults; it runs before each edit on a row that has no id
		/// yet.
		/// </summary>
		public virtual void InitValues(int row) { }
		private void gvTable_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			int col = e.ColumnIndex;
			int row = e.RowIndex;
			editedValue = gvTable.Rows[row].Cells[col].Value;
			object id = gvTable.Rows[row].HeaderCell.Value;
			if (id == null) { InitValues(row); }
		}
		/// <summary>
		/// Rows without an id were never stored, so they are removed with no query; otherwise the
		/// grid removal is cancelled if the user answers No or the DELETE fails.
		/// </summary>
		private void gvTable_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			object id = e.Row.HeaderCell.Value;
			if (id != null)
			{
				if (MessageBox.Show(string.Format("Do you want delete record №{0}?",id), "Delete", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					string query = DeleteRowQuery(id);
					string error = "";
					if (!Sql.ExecuteOnRow(query, ref error))
					{
						MessageBox.Show(error);
						e.Cancel = true;
					}
				}
				else
				{
					e.Cancel = true;
				}
			}
		}
		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places the grid in a one-cell layout and wires its begin-edit, end-edit and deleting-row
		/// events to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.gvTable = new System.Windows.Forms.DataGridView();
            this.layout_ = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.gvTable)).BeginInit();
            this.layout_.SuspendLayout();
            this.SuspendLayout();
            // 
            // gvTable
            // 
            this.gvTable.AllowUserToResizeColumns = false;
            this.gvTable.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.gvTable.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.gvTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvTable.Location = new System.Drawing.Point(3, 3);
            this.gvTable.MultiSelect = false;
            this.gvTable.Name = "gvTable";
            this.gvTable.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gvTable.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.gvTable.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.gvTable.ShowEditingIcon = false;
            this.gvTable.Size = new System.Drawing.Size(669, 260);
            this.gvTable.TabIndex = 0;
            this.gvTable.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.gvTable_CellBeginEdit);
            this.gvTable.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvTable_CellEndEdit);
            this.gvTable.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.gvTable_UserDeletingRow);
            // 
            // layout_
            // 
            this.layout_.AutoSize = true;
            this.layout_.ColumnCount = 1;
            this.layout_.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layout_.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layout_.Controls.Add(this.gvTable, 0, 0);
            this.layout_.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layout_.Location = new System.Drawing.Point(0, 0);
            this.layout_.Name = "layout_";
            this.layout_.RowCount = 1;
            this.layout_.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layout_.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layout_.Size = new System.Drawing.Size(675, 266);
            this.layout_.TabIndex = 1;
            // 
            // DictionaryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(675, 266);
            this.Controls.Add(this.layout_);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Name = "DictionaryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DictionaryForm";
            ((System.ComponentModel.ISupportInitialize)(this.gvTable)).EndInit();
            this.layout_.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}
