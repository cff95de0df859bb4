/*
 * Describes one table's layout: a name and a title, which fields are used and unused, and
 * per-field metadata keyed by field name. Titles, labels and the not-null set are reached through
 * methods. Masks, lengths and value types are exposed as the live dictionaries, so callers edit
 * them in place. Lookups use the default string comparison, so field names must match exactly,
 * including case.
 */
using System;
using System.Collections.Generic;

namespace DataModel
{
    public class TableFormat
    {
        //---------------------------------------------------
        private string name_ = "";
        private string title_ = "";
        /// <summary>
        /// Both field lists stay null until assigned through UsedFields and UnUsedFields, so
        /// readers must allow for null.
        /// </summary>
        private List<string> usedFields_ = null;
        private List<string> unUsedFields_ = null;
        private Dictionary<string, string> masks_ = new Dictionary<string, string>();
        private Dictionary<string, string> titles_ = new Dictionary<string, string>();
        /// <summary>
        /// Each field has its own list of labels; AddFieldLabel does not check for repeats, so the
        /// same label can appear twice.
        /// </summary>
        private Dictionary<string, List<string>> labels_ = new Dictionary<string, List<string>>();

        private Dictionary<string, uint> lengths_ = new Dictionary<string, uint>();

        public enum Type { Unknown, Integer, String, Text, DateTime, Boolean, Double };

        private Dictionary<string, Type> types_ = new Dictionary<string, Type>();

        /// <summary>
        /// Kept as a list with a Contains check on add, so each name appears at most once.
        /// </summary>
        private List<string> notnull_ = new List<string>();

        //---------------------------------------------------
        public TableFormat(string name, string title)
        {
            name_ = name;
            title_ = title;
        }

        //---------------------------------------------------
        public string Name
        {
            get { return name_; }
            set { name_ = value; }
        }

        //---------------------------------------------------
        public string Title
        {
            get { return title_; }
            set { title_ = value; }
        }

        //---------------------------------------------------
        public List<string> UsedFields
        {
            get { return usedFields_; }
            set { usedFields_ = value; }
        }

        //---------------------------------------------------
        public List<string> UnUsedFields
        {
            get { return unUsedFields_; }
            set { unUsedFields_ = value; }
        }

        //---------------------------------------------------
        public Dictionary<string, string> FieldMasks { get { return masks_; } }

        //---------------------------------------------------
        public void SetFieldTitle(string name, string title) 
        {
            // Setting a title again for the same name replaces the old one.
            titles_[name] = title;
        }

        //---------------------------------------------------
        public string FieldTitle(string name)
        {
            // Returns null, not an empty string, for a field that has no title.
            return titles_.ContainsKey(name) ? titles_[name] : null;
        }

        //---------------------------------------------------
        public bool ContainFieldLabel(string name, string label)
        {
            return labels_.ContainsKey(name) && labels_[name].Contains(label);
        }

        //---------------------------------------------------
        public List<string> FieldLabels(string name)
        {
            // Returns the stored list itself, so changes to it change the format; null means the
            // field has no labels yet.
            return labels_.ContainsKey(name) ? labels_[name] : null;
        }

        //---------------------------------------------------
        public void AddFieldLabel(string name, string label)
        {
            // Creates the list on first use of a field name so the add below always has a list to
            // append to.
            if (!labels_.ContainsKey(name)) labels_[name] = new List<string>();
            labels_[name].Add(label);
        }

        //---------------------------------------------------
        public Dictionary<string, uint> FieldLengths { get { return lengths_; } }

        //---------------------------------------------------
        public Dictionary<string, Type> FieldTypes { get { return types_; } }

        //---------------------------------------------------
        public void SetNotNullField(string name) { if (!notnull_.Contains(name)) notnull_.Add(name); }

        //---------------------------------------------------
        public bool IsNotNull(string name) { return notnull_.Contains(name); }
    }
}
