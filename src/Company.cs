/*
 * Loads the facility's contact details from settings.xml into the static fields below, which
 * otherwise keep their built-in defaults. Init picks the Company element whose id equals
 * Global.DataBase, so the database name must be set before Init runs.
 */
using System.IO;
using System.Xml;

public class Company
{
	public static string Name = "Sample Learning Center";
    public static string Phone = "(555)555-0100";
    public static string Fax = "(555)555-0101";
    public static string Address = "100 Main Street";
    public static string City = "Springfield";
    public static string State= "GA";
    public static string Zip = "00000";
    public static string Facility = "childcare";
    public static string TransportManager = "";
    public static string TransportManagerPhone = "";

    /// <summary>
    /// Reads the whole file and parses it as an XML fragment, so several top-level Company elements
    /// are allowed. Each matching element overwrites every field, so with duplicate ids the last
    /// one wins, and any attribute it lacks sets its field to null. While Global.DataBase is null,
    /// an element with no id attribute matches.
    /// </summary>
    public static void Init()
    {
        var path = "settings.xml";
        if (File.Exists(path))
        {
            var all_lines = File.ReadAllText(path);
            XmlTextReader reader = new XmlTextReader(all_lines, XmlNodeType.Element, null);
            reader.DtdProcessing = DtdProcessing.Ignore;
            reader.XmlResolver = null;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Company")
                {
                    var id = reader.GetAttribute("id");
                    if (id == Global.DataBase)
                    {
                        Facility = id;
                        Name = reader.GetAttribute("name");
                        Phone = reader.GetAttribute("phone");
                        Fax = reader.GetAttribute("fax");
                        Address = reader.GetAttribute("address");
                        City = reader.GetAttribute("city");
                        State = reader.GetAttribute("state");
                        Zip = reader.GetAttribute("zip");
                        TransportManager = reader.GetAttribute("transport_manager");
                        TransportManagerPhone = reader.GetAttribute("transport_manager_phone");
                    }
                }
            }
        }
    }
}
