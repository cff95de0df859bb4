using System;
using System.Collections.Generic;
using System.Xml;

namespace UI
{
	/// <summary>
	/// Klasa opisuje formu tabele u dijalogu
	/// Klasa sadrzi listu row-layout objekata
	/// </summary>
	public class TableLayoutFormat
	{
		List<RowLayoutFormat> rows_ = new List<RowLayoutFormat>();
		public List<RowLayoutFormat> Rows
		{
			get { return rows_; }
		}

		/// <summary>Popunjava tabelu podacima iz xml records u rows_ </summary>
		public bool LoadXml(XmlTextReader r)
		{
			// The reader must sit on a TABLE element. Rows are read until the matching end tag,
			// and a row that fails to load fails the whole table.
			if (r.Name.ToUpper() == "TABLE")
			{
				// Xml - read until end of element TABLE
				while (r.Read() )
				{
					if (r.Name.ToUpper() == "TABLE" && r.NodeType == XmlNodeType.EndElement)
					{
						break;
					}

					string stag = r.Name.ToUpper();

					if (stag == "TR"  && r.NodeType == XmlNodeType.Element)
					{
						RowLayoutFormat row = new RowLayoutFormat();

						if (!row.LoadXml(r))
						{
							return false;
						}

						rows_.Add(row);
					}
				}

				return true;
			}

			return false;
		}

	}
}
