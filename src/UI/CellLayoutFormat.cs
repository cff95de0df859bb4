/*
 * Holds one dialog-layout cell read from an XML TD element. Its attributes fill the string and int
 * fields, and a TABLE inside it is parsed into Table by TableLayoutFormat.LoadXml. LoadXml expects
 * the reader on the TD start tag and reads on until a TD end tag or the end of input.
 */
using System;
using System.Xml;

namespace UI
{
	/// <summary>
	/// Ova klasa opisuje celiju tabele u dijalogu (element TD); ugnjezdena TABLE je Table
	/// </summary>
	public class CellLayoutFormat
	{
		public string Member = "";
		public string Type = "";
		public string Text = "";
		public string Name = "";
		public string Align = "";
		public string Style = "";
		public string Mask = "";
		public string Key = "";
		public string Items = "";
		public string Autosize = "";
		public int Length = 0;
		public int Width = 0;
		public int Height = 0;
		public int ColSpan = 1;
		public int RowSpan = 1;
		public TableLayoutFormat Table = null;

		/// <summary>Popunjava celiju atributima elementa TD i ugnjezdenom tabelom</summary>
		public bool LoadXml(XmlTextReader r)
		{
			// Any other element returns false before the reader is moved.
			if (r.Name.ToUpper() != "TD")
			{
				return false;
			}

			// Read before moving onto the attributes, because it describes the element itself; an
			// empty TD skips the content loop.
			bool empty = r.IsEmptyElement;

			// Element names are compared in upper case and attribute names in lower case, so both
			// match in any case; unknown attributes are ignored.
			while (r.MoveToNextAttribute())
			{
				switch (r.Name.ToLower())
				{
					case "member": Member = r.Value; break;
					case "type": Type = r.Value; break;
					case "text": Text = r.Value; break;
					case "name": Name = r.Value; break;
					case "align": Align = r.Value; break;
					case "style": Style = r.Value; break;
					case "mask": Mask = r.Value; break;
					case "key": Key = r.Value; break;
					case "items": Items = r.Value; break;
					case "autosize": Autosize = r.Value; break;
					// A value that is not an integer throws from Convert.ToInt32.
					case "length": Length = Convert.ToInt32(r.Value); break;
					case "width": Width = Convert.ToInt32(r.Value); break;
					case "height": Height = Convert.ToInt32(r.Value); break;
					case "colspan": ColSpan = Convert.ToInt32(r.Value); break;
					case "rowspan": RowSpan = Convert.ToInt32(r.Value); break;
				}
			}

			// Xml - read until end of element TD
			while (!empty && r.Read())
			{
				if (r.Name.ToUpper() == "TD" && r.NodeType == XmlNodeType.EndElement)
				{
					break;
				}

				if (r.Name.ToUpper() == "TABLE" && r.NodeType == XmlNodeType.Element)
				{
					// A later TABLE in the same TD replaces an earlier one.
					Table = new TableLayoutFormat();

					if (!Table.LoadXml(r))
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
