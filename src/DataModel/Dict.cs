/*
 * Declares a class with a private map from uint ids to DictItem entries and six static lookups
 * from uint ids to display strings. Every lookup getter returns null and nothing here fills the
 * map, so a caller must test a lookup for null before indexing or enumerating it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static Sql;

namespace DataModel
{
    public class Dict
    {
        //============================================================
        private Dictionary<uint, DictItem> items_ = new Dictionary<uint, DictItem>();

        /// <summary>
        /// Static, so callers reach it without creating a Dict instance.
        /// </summary>
        public static Dictionary<uint, String> Transports
        {
            get
            {
                return null;
            }
        }

        public static Dictionary<uint, String> Locations
        {
            get
            {
                return null;
            }
        }

        public static Dictionary<uint, string> Counties
        {
            get
            {
                return null;
            }
        }

        public static Dictionary<uint, string> SexTypes
        {
            get
            {
                return null;
            }
        }

        public static Dictionary<uint, string> Races
        {
            get
            { return null;
            }
        }

        public static Dictionary<uint, string> MaritalTypes
        {
            get
            {
                return null;
            }
        }
    }
}
