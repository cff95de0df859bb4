using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

// A table of entities edited in a grid: a column per property, each row saved to the entity's table
// (named after the class, columns after the properties) as it is added, edited or deleted.
namespace Utils
{
  public enum DataGridDialogSelectMode { View, Single }
  public enum DataGridValuesEditorType { Checkbox }

  public interface IDataGrid
  {
    string Title { get; }
    Action CustomFunction { get; }
    void Bind(DataGridView view);
  }

  public class DataGridColumn
  {
    public PropertyInfo Property;
    public string Caption;
    public string Mask;
    public bool NotNull;
    // the values chosen among these are kept joined by ','; the only editor: a check box each
    public string[] Values;
    public DataGridValuesEditorType ValuesEditorType;
    public Func<string, string> OneWayEncrypt;
    // a bool shown and chosen as the text it gives for true and false
    public Func<object, string, string> ToStringConverter;
    public Func<object> SetDefaultValue;
  }

  public class DataGrid<T> : IDataGrid where T : class, new()
  {
    List<DataGridColumn> columns_ = new List<DataGridColumn>();
    public string Title { get; set; }
    public Func<IDbConnection> GetConnection { get; set; }
    public Func<IEnumerable<T>> LoadAll { get; set; }
    public Action CustomFunction { get; set; }

    // the columns given, or every property but the Id
    public DataGrid(string title, params Expression<Func<T, object>>[] columns)
    {
      Title = title;
      IEnumerable<PropertyInfo> props = columns.Length > 0 ? columns.Select(Property) : typeof(T).GetProperties().Where(p => p.CanWrite && p.Name != "Id");
      foreach (PropertyInfo p in props)
        columns_.Add(new DataGridColumn { Property = p, Caption = p.Name });
    }
    static PropertyInfo Property(Expression<Func<T, object>> e)
    {
      UnaryExpression u = e.Body as UnaryExpression;
      return (PropertyInfo)((MemberExpression)(u == null ? e.Body : u.Operand)).Member;
    }
    public DataGridColumn Get(Expression<Func<T, object>> e)
    {
      string name = Property(e).Name;
      return columns_.First(c => c.Property.Name == name);
    }
    public void NotNull(params Expression<Func<T, object>>[] columns)
    {
      foreach (Expression<Func<T, object>> e in columns)
        Get(e).NotNull = true;
    }

    public void Bind(DataGridView view)
    {
      foreach (DataGridColumn c in columns_)
      {
        string title = c.Caption + (c.NotNull ? "*" : "");
        Type type = c.Property.PropertyType;
        if (c.Values != null)
        {
          foreach (string v in c.Values)
            view.Columns.Add(new DataGridViewCheckBoxColumn { Name = v, HeaderText = title + " " + v, Tag = c });
          continue;
        }
        DataGridViewColumn col;
        if (type == typeof(bool) && c.ToStringConverter != null)
        {
          col = new DataGridViewComboBoxColumn();
          ((DataGridViewComboBoxColumn)col).Items.AddRange(c.ToStringConverter(true, c.Property.Name), c.ToStringConverter(false, c.Property.Name));
        }
        else if (type == typeof(bool))
          col = new DataGridViewCheckBoxColumn();
        else if (c.Mask != null)
          col = new UI.DataGridViewMaskedTextBoxColumn { Mask = c.Mask };
        else
          col = new DataGridViewTextBoxColumn();
        col.Name = c.Property.Name;
        col.HeaderText = title;
        col.Tag = c;
        view.Columns.Add(col);
      }
      foreach (T item in LoadAll())
      {
        DataGridViewRow row = view.Rows[view.Rows.Add()];
        row.Tag = item;
        Write(row, item);
      }
      view.CellEndEdit += view_Save;
      view.RowLeave += (s, e) => { if (view.Rows[e.RowIndex].Tag == null) view_Save(s, e); };
      view.KeyDown += view_KeyDown;
    }

    // the item's values into the row's cells; a one-way encrypted value is not shown
    void Write(DataGridViewRow row, T item)
    {
      foreach (DataGridViewCell cell in row.Cells)
      {
        DataGridColumn c = (DataGridColumn)cell.OwningColumn.Tag;
        object v = c.Property.GetValue(item, null);
        cell.Value = c.Values != null ? (v as string ?? "").Split(',').Contains(cell.OwningColumn.Name) : c.OneWayEncrypt != null ? null : c.ToStringConverter != null ? c.ToStringConverter(v, c.Property.Name) : v;
      }
    }

    // the row's cells into the item; false, and the item untouched, while a NotNull column is empty
    bool Read(DataGridViewRow row, T item)
    {
      Dictionary<DataGridColumn, object> values = new Dictionary<DataGridColumn, object>();
      foreach (DataGridColumn c in columns_)
      {
        List<DataGridViewCell> cells = row.Cells.Cast<DataGridViewCell>().Where(x => x.OwningColumn.Tag == c).ToList();
        object v = c.Values != null ? String.Join(",", cells.Where(x => true.Equals(x.Value)).Select(x => x.OwningColumn.Name)) : cells[0].Value;
        if (c.ToStringConverter != null)
          v = c.ToStringConverter(true, c.Property.Name).Equals(v);
        if (v == null || v.ToString() == "")
          v = c.OneWayEncrypt != null ? c.Property.GetValue(item, null) : c.SetDefaultValue != null ? c.SetDefaultValue() : null;
        else if (c.OneWayEncrypt != null)
          v = c.OneWayEncrypt(v.ToString());
        if (c.NotNull && (v == null || v.ToString() == ""))
          return false;
        values[c] = v == null ? null : Convert.ChangeType(v, Nullable.GetUnderlyingType(c.Property.PropertyType) ?? c.Property.PropertyType);
      }
      foreach (KeyValuePair<DataGridColumn, object> cv in values)
        cv.Key.Property.SetValue(item, cv.Value, null);
      return true;
    }

    // a new row is inserted once its NotNull columns are filled, a saved one updated; on a cell's
    // end of edit, and a new row on leaving it too (mono shows a new row's first cell only then)
    void view_Save(object sender, DataGridViewCellEventArgs e)
    {
      DataGridViewRow row = ((DataGridView)sender).Rows[e.RowIndex];
      T item = row.Tag as T ?? new T();
      try
      {
        if (row.IsNewRow || !Read(row, item))
          return;
        PropertyInfo id = typeof(T).GetProperty("Id");
        IEnumerable<string> names = columns_.Select(c => c.Property.Name.ToLower());
        string query = row.Tag == null
          ? String.Format("insert into `{0}` ({1}) values ({2});select last_insert_id()", typeof(T).Name.ToLower(), String.Join(",", names), String.Join(",", names.Select(n => "@" + n)))
          : String.Format("update `{0}` set {1} where id=@id", typeof(T).Name.ToLower(), String.Join(",", names.Select(n => n + "=@" + n)));
        IDbCommand cmd = CMN.DB.QueryCommand(query, GetConnection());
        foreach (DataGridColumn c in columns_)
          CMN.DB.AddParam(cmd, c.Property.Name.ToLower(), c.Property.GetValue(item, null));
        CMN.DB.AddParam(cmd, "id", id.GetValue(item, null));
        if (row.Tag == null)
          id.SetValue(item, Convert.ChangeType(cmd.ExecuteScalar(), id.PropertyType), null);
        else
          cmd.ExecuteNonQuery();
        row.Tag = item;
        Write(row, item);
      }
      catch (Exception ex) { MessageBox.Show(ex.Message); }
    }

    // the Delete key removes the selected rows; mono removes them without raising UserDeletingRow
    void view_KeyDown(object sender, KeyEventArgs e)
    {
      DataGridView view = (DataGridView)sender;
      if (e.KeyCode != Keys.Delete || !view.AllowUserToDeleteRows)
        return;
      try
      {
        foreach (DataGridViewRow row in view.SelectedRows)
        {
          if (!(row.Tag is T))
            continue;
          IDbCommand cmd = CMN.DB.QueryCommand(String.Format("delete from `{0}` where id=@id", typeof(T).Name.ToLower()), GetConnection());
          CMN.DB.AddParam(cmd, "id", typeof(T).GetProperty("Id").GetValue(row.Tag, null));
          cmd.ExecuteNonQuery();
        }
      }
      catch (Exception ex) { MessageBox.Show(ex.Message); }
    }
  }

  // the grid's rows in a dialog; Single: whole rows are selected, one at a time
  public class DataGridDialog : Form
  {
    DataGridView view_ = new DataGridView();
    public DataGridDialog(IDataGrid grid, DataGridDialogSelectMode mode, bool editable = true, int width = 600, int height = 400)
    {
      Text = grid.Title;
      Size = new Size(width, height);
      StartPosition = FormStartPosition.CenterParent;
      view_.Dock = DockStyle.Fill;
      view_.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
      view_.ReadOnly = !editable;
      view_.AllowUserToAddRows = view_.AllowUserToDeleteRows = editable;
      if (mode == DataGridDialogSelectMode.Single)
      {
        view_.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        view_.MultiSelect = false;
      }
      Controls.Add(view_);
      grid.Bind(view_);
      // the cell being typed in and its row are saved when the dialog closes
      FormClosing += delegate { view_.CurrentCell = null; };
    }
    public static void Open(IDataGrid grid, DataGridDialogSelectMode mode, bool editable = true, int width = 600, int height = 400)
    {
      using (DataGridDialog dialog = new DataGridDialog(grid, mode, editable, width, height))
        dialog.ShowDialog();
    }
  }
}
