/*
 * Models a dictionary entry as a uint id plus a display name, with static helpers that map between
 * ids, names and positions in a WinForms combo box. Entries come from a SQL query through
 * LoadList, and each result row is passed to Read to fill the id and name. Special builds an entry
 * by hand for a value that has no row behind it. Every lookup is a linear scan, costing one pass
 * over the list or the combo items.
 */
using System;
using System.Windows.Forms;
using System.Data;
using static Sql;

namespace DataModel
{
    public class DictItem : IdObject<DictItem>
    {
        /// <summary>
        /// Returns the first entry whose Id matches, or null when none matches or the list is
        /// empty.
        /// </summary>
        public static DictItem FindItem(uint id, BaseObject<DictItem>.List_t list)
        {
            foreach (DictItem item in list)
            {
                if (item.Id == id)
                    return item;
            }

            return null;
        }

        //-------------------------------------------------------------
        public static string FindName(uint id, BaseObject<DictItem>.List_t list)
        {
            DictItem citem = FindItem(id, list);
            // A missing id gives an empty string rather than null, so the result can be shown
            // directly.
            return citem == null ? "" : citem.Name;
        }

        //-------------------------------------------------------------
        public static int IndexOf(uint id, ComboBox cob)
        {
            // k counts every combo item, not only DictItem ones, so a match is a valid
            // SelectedIndex; -1 means no match.
            int k = 0;
            foreach (object o in cob.Items)
            {
                DictItem item = o as DictItem;
                if (item != null && item.Id == id)
                    return k;
                k++;
            }
            return -1;
        }

        //-------------------------------------------------------------
        public static uint IdOf(int index, ComboBox cob)
        {
            // An index outside the items throws from the Items indexer; an item that is not a
            // DictItem maps to id 0.
            DictItem item = cob.Items[index] as DictItem;
            return item == null ? 0 : item.id_;
        }

        //-------------------------------------------------------------
        private string name_ = "";
        public string Name
        {
            get { return name_; }
            set { name_ = value; }
        }

        //-------------------------------------------------------------
        public static DictItem Special(uint id, string name)
        {
            DictItem item = new DictItem();
            item.id_ = id;
            item.name_ = name;
            return item;
        }

        //-------------------------------------------------------------
        public static bool LoadList(string query, BaseObject<DictItem>.List_t results)
        {
            // Takes a connection from CMN.Adapt.Open, turns the query text into a command on it
            // and hands off to the command overload.
            IDbConnection conn = CMN.Adapt.Open;
            return LoadList(query.QueryCommand(conn), results);
        }

        //-------------------------------------------------------------
        public override bool InitMembers(IDbConnection conn, IDbTransaction tran)
        {
            return true;
        }

        //-------------------------------------------------------------
        public override bool Read(IDataReader r)
        {
            // An exception while reading either column makes Read return false instead of
            // throwing.
            try
            {
                Sql.ReadUInt(r, "id", ref id_);
                Sql.ReadString(r, "name", ref name_);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
