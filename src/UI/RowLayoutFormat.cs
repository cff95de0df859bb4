using System;
using System.Collections.Generic;
using System.Xml;

namespace UI
{
	/// <summary>
	/// Ova klasa opisuje red celija u tabeli u dijalogu
	/// </summary>
	public class RowLayoutFormat
	{
		List<CellLayoutFormat> cells_ = new List<CellLayoutFormat>();
		public List<CellLayoutFormat> Cells
		{
			get { return cells_; }
		}

		/// <summary>Popunjava red podacima iz xml records u cells_ </summary>
		public bool LoadXml(XmlTextReader r)
		{
			// The reader must sit on a TR element. Nodes other than TD are skipped, and one
			// failing cell fails the whole row.
			if (r.Name.ToUpper() == "TR")
			{
				// An empty <tr/> has no end tag to wait for, so it yields a row with no cells.
				if (r.IsEmptyElement) return true;
				// Xml - read until end of element TR
				while (r.Read())
				{
					if (r.Name.ToUpper() == "TR" && r.NodeType == XmlNodeType.EndElement)
					{
						break;
					}

					string stag = r.Name.ToUpper();

					if (stag == "TD" && r.NodeType == XmlNodeType.Element)
					{
						CellLayoutFormat cell = new CellLayoutFormat();

						if (!cell.LoadXml(r))
						{
							return false;
						}

						cells_.Add(cell);
					}
				}

				return true;
			}

			return false;
		}
	}
}
