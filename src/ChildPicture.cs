/*
 * Loads and saves one picture per child through FileNetworkItem under a single fixed section. The
 * item key is built from the child id, and child id 0 is refused: Get returns null and Save
 * returns false.
 */
using System.Drawing;
using System.Windows.Forms;

using TELBELIA.Persistence.ChildCare;
using TELBELIA.DomainModel.ChildCare;
using CMN;


public class ChildPicture
{
		static Image empty_ = null;
		/// <summary>
		/// Created on first use and then shared by every caller. Get returns this 200x200 bitmap
		/// when a nonzero child has no stored picture.
		/// </summary>
		public static Image Empty { get { if (empty_ == null) { empty_ = new Bitmap(200, 200); } return empty_; } }

		const string Section = "kdapic";
		private static string getuid(uint child)
		{
				return "kda" + child.ToString();
		}
		public static Image Get(uint child)
		{
				string uid = getuid(child);
				if (child != 0)
				{
						var pic = FileNetworkItem.Get(Section, uid, false, true, null);
						if (pic != null)
						{
								return pic.AsImage;
						}
						else
								return Empty;
				}
				else
						return null;
		}

		public static bool Save(uint child, string path)
		{
				string uid = getuid(child);
				if (child != 0) 
				{
						var pic = FileNetworkItem.Save(path, Section, false, true, uid, null);
						if (pic != null)
						{
								return pic.AsImage != null;
						}
				}
				return false;
		}
}
