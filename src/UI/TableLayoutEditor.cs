/*
 * Binds an object of type T to a screen built from an XML layout. LoadTemplate parses the markup
 * into format_. CreateLayout then wires UI.Table's read, write and click events to the editor,
 * builds the controls into a TableLayoutPanel, and indexes the resulting cells with Collect. So
 * LoadTemplate must come before CreateLayout. Reads go through Value to the GetField delegate, and
 * edits go through Save to SaveField, always for the object in Current. Fill asks the table to
 * reread members, and FieldManager.Fill rereads a single one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DataModel;
using UI;

namespace TELBELIA.Utility
{
    // a field of the layout: its cell, filled again through the layout's table
    public class FieldManager
    {
        private UI.Table table_;
        /// <summary>
        /// The parsed cell; its Type, Member and Name decide how Collect files it.
        /// </summary>
        public CellLayoutFormat Cell { get; private set; }

        public FieldManager(UI.Table table, CellLayoutFormat cell)
        {
            table_ = table;
            Cell = cell;
        }

        public void Fill()
        {
            // Only this cell's member is read again. A cell without a member does nothing.
            if (Cell.Member.Length > 0) table_.FillMembers(Cell.Member);
        }
    }

    // a nested table of the layout; Layout is the panel holding its cells
    public class TableFieldManager : FieldManager
    {
        /// <summary>
        /// The inner panel holding the nested cells, which Collect takes as the cell control's
        /// first child.
        /// </summary>
        public TableLayoutPanel Layout { get; private set; }

        public TableFieldManager(UI.Table table, CellLayoutFormat cell, TableLayoutPanel layout) : base(table, cell)
        {
            Layout = layout;
        }
    }

    // the fields and buttons of a layout by their names
    public class LayoutTemplate
    {
        private UI.Table table_;
        /// <summary>
        /// Filled by TableLayoutEditor.Collect; a later cell with the same name replaces an earlier
        /// one.
        /// </summary>
        internal Dictionary<string, FieldManager> named_ = new Dictionary<string, FieldManager>();

        public LayoutTemplate(UI.Table table)
        {
            table_ = table;
        }

        public FieldManager GetField(string name)
        {
            return named_.ContainsKey(name) ? named_[name] : null;
        }

        public Button GetButton(string name)
        {
            return table_.get(name) as Button;
        }

        public void Click(string name, EventHandler handler)
        {
            // The name must belong to a Button, or the null from GetButton makes this line throw.
            GetButton(name).Click += handler;
        }
    }

    // joins an object of T to a UI.Table layout: the layout's get, set and click events go to the delegates;
    // a combo's Items name a list property of the editor
    public class TableLayoutEditor<T>
    {
        public delegate void SaveFieldDelegate(T item, object value, FieldManager field);
        public delegate object GetFieldDelegate(T item, string name, FieldManager field);
        public delegate void ButtonClickDelegate(T item, string name, FieldManager field);

        public SaveFieldDelegate SaveField;
        public GetFieldDelegate GetField;
        public ButtonClickDelegate ButtonClick;
        /// <summary>
        /// The object being edited. While it is null, fields read as null and edits are not saved.
        /// </summary>
        public T Current;

        private UI.Table table_ = new UI.Table();
        private TableLayoutFormat format_ = new TableLayoutFormat();
        /// <summary>
        /// Keyed by member, holding the first cell met for each member.
        /// </summary>
        private Dictionary<string, FieldManager> members_ = new Dictionary<string, FieldManager>();

        public LayoutTemplate Template { get; private set; }

        public TableLayoutEditor()
        {
            Template = new LayoutTemplate(table_);
        }

        public bool LoadTemplate(string xml)
        {
            XmlTextReader r = new XmlTextReader(new StringReader(xml));
            // Skips everything before the first element named TABLE, in any letter case, and hands
            // the reader to format_ from that point.
            while (r.Read() && r.Name.ToUpper() != "TABLE") { }
            return format_.LoadXml(r);
        }

        public bool CreateLayout(TableLayoutPanel layout)
        {
            // Reads are routed to Value and edits to Save. A date edit also refills the whole
            // layout, so every shown member is read again.
            table_.GetLookupValues = Lookup;
            table_.GetValueMember += delegate(object s, UI.Table.GetValueArgs e) { e.Value = Value(e.Member); };
            table_.GetDateMember += delegate(object s, UI.Table.GetDateArgs e) { e.date = Value(e.Member) as DTime; };
            table_.SetValueMember += delegate(object s, UI.Table.SetValueArgs e) { Save(e.Member, e.NewValue); };
            table_.SetDateMember += delegate(object s, UI.Table.SetDateArgs e) { Save(e.Member, e.NewValue); Fill(); };
            table_.ClickButtonMember += delegate(object s, UI.Table.ClickButtonArgs e)
            {
                // Looks up the clicked member in members_, where Collect registers every cell that
                // has a member.
                if (ButtonClick != null) ButtonClick(Current, e.Member, members_[e.Member]);
            };

            // Collect walks the controls Make placed in layout and reads the CellLayoutFormat in
            // each Tag.
            if (!table_.Make(format_, layout)) return false;
            Collect(layout);
            return true;
        }

        public void Fill()
        {
            table_.FillMembers();
        }

        public void Fill(FieldManager[] fields)
        {
            foreach (FieldManager f in fields) f.Fill();
        }

        // what UI.Table shows: a date as DTime
        private object Value(string member)
        {
            // Returns null when there is no delegate, no Current, or the member belongs to no
            // collected cell.
            if (GetField == null || Current == null || !members_.ContainsKey(member)) return null;
            object value = GetField(Current, member, members_[member]);
            // A DateTime is wrapped in DTime, the type the date handlers read. Anything else
            // passes through unchanged.
            return value is DateTime ? new DTime((DateTime)value) : value;
        }

        private void Save(string member, object value)
        {
            FieldManager field = members_[member];
            // In a combo, a value that converts to 0 is saved as null; for example, choosing an
            // item with Id 0 sends null to SaveField.
            if (field.Cell.Type == "combo" && Convert.ToUInt32(value) == 0) value = null;
            if (SaveField != null && Current != null) SaveField(Current, value, field);
        }

        private List<DictItem> Lookup(string name)
        {
            // The name is a public property of the editor's runtime type, which must yield
            // KeyValuePair<object, string>. Entries with a null key are dropped, and the rest
            // become DictItems with the key converted to uint.
            IEnumerable<KeyValuePair<object, string>> list = GetType().GetProperty(name).GetValue(this, null) as IEnumerable<KeyValuePair<object, string>>;
            return list.Where(x => x.Key != null).Select(x => DictItem.Special(Convert.ToUInt32(x.Key), x.Value)).ToList();
        }

        private void Collect(Control parent)
        {
            // Walks every control depth-first, so cells inside nested tables are found too.
            foreach (Control c in parent.Controls)
            {
                CellLayoutFormat cell = c.Tag as CellLayoutFormat;
                if (cell != null)
                {
                    // A table cell's first child control is its inner TableLayoutPanel.
                    FieldManager field = cell.Type == "table" ? new TableFieldManager(table_, cell, (TableLayoutPanel)c.Controls[0]) : new FieldManager(table_, cell);
                    if (cell.Member.Length > 0 && !members_.ContainsKey(cell.Member)) members_.Add(cell.Member, field);
                    if (cell.Name.Length > 0) Template.named_[cell.Name] = field;
                }
                Collect(c);
            }
        }
    }
}
