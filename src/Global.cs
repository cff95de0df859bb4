/*
 * Holds process-wide static state: database connection settings, display colours, and helpers for
 * logging, colour parsing, hashing and number conversion. Config.Reconfig fills the colours and
 * the Server, UserId, Password and DataBase fields from a key=value file, and other code such as
 * Company.Init reads DataBase afterwards, so Reconfig has to run first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Globalization;
using SD = System.Drawing;
using System.Windows.Forms;
using System.Timers;
using System.Collections.Generic;
using System.Security.Cryptography;

public class Global
{
    public static System.Timers.Timer timer = null;
    public static string DataBase = null;

    public static string Server = null;
    public static string UserId = null;
    public static string Password = null;
    static int ExitCount = 30;

    public static void Log(string text)
    {
        // Each entry is a timestamp line, then the text, then a blank line, appended to a fixed
        // file.
        File.AppendAllText(@"c:\daycare_log.txt", DTime.ToMMddyyyyHHmmSS(DTime.Now,"/")+ "\n" + text+"\n\n");
    }

    public static Color ColorFromString(string color)
    {
        // A value starting with '#' is parsed as an HTML hex colour, e.g. "#FF0000"; anything else
        // is looked up as a named colour such as "Red".
        if (color.StartsWith("#"))
            return ColorTranslator.FromHtml(color);

        return Color.FromName(color);

    }

    /// <summary>
    /// Set once when the class is initialised; reading it does not give the current time.
    /// </summary>
    public static DateTime CurrentDate = DateTime.Now;
    private static void OnExitTimer()
    {
    }

    public class Config
    {
        public static string Path = "";

        public static Color VisitedBGColor = Color.Green;
        public static Color PlannedBGColor = Color.Yellow;
        public static Color CanceledBGColor = Color.LightGray;

        public static Color VisitedFColor = Color.Red;
        public static Color PlannedFColor = Color.Black;
        public static Color CanceledFColor = Color.Black;
        public static void SaveCustomSettings()
        {
            if (Path == null || Path.Length == 0)
                Path = "config.cfg";

            if (File.Exists(Path))
            {
                List<string> lines = new List<string>(File.ReadAllLines(Path));
                File.WriteAllLines(Path, lines.ToArray());
            }
        }


        /// <summary>
        /// Reads one key=value setting per line. Keys are matched case-insensitively but not
        /// trimmed, so "database = x" is ignored. Lines without '=' are skipped, unknown keys are
        /// ignored, and settings absent from the file keep their current values.
        /// </summary>
        public static void Reconfig()
        {
            if (Path == null || Path.Length == 0)
                Path = "config.cfg";

            if (File.Exists(Path))
            {
                var all_lines = File.ReadAllLines(Path);

                foreach(string line in all_lines)
                {
                    // Only words[1] is used as the value, so anything after a second '=' is
                    // dropped for every key except access.
                    var words = line.Split('=');
                    if (words.Length < 2) continue;
                    switch (words[0].ToLower())
                    {
                        case "visitedbgcolor":
                            VisitedBGColor = ColorFromString(words[1]);
                            break;
                        case "plannedbgcolor":
                            PlannedBGColor = ColorFromString(words[1]);
                            break;
                        case "canceledbgcolor":
                            CanceledBGColor = ColorFromString(words[1]);
                            break;
                        case "visitedfcolor":
                            VisitedFColor = ColorFromString(words[1]);
                            break;
                        case "plannedfcolor":
                            PlannedFColor = ColorFromString(words[1]);
                            break;
                        case "canceledfcolor":
                            CanceledFColor = ColorFromString(words[1]);
                            break;
                        case "access":
                            // Takes everything after the first '=' so the access string may itself
                            // contain '='; e.g. "access=ab=c" gives "ab=c" where words[1] would
                            // give only "ab".
                            var access_s = line.Substring(words[0].Length + 1);
                            var access_l = DBAccessConfig.AccessString(access_s);
                            // Any result other than exactly three parts leaves Server, UserId and
                            // Password unchanged.
                            if (access_l.Length == 3)
                            {
                                Server = access_l[0];
                                UserId = access_l[1];
                                Password = access_l[2];
                            }
                            break;
                        case "database":
                            DataBase = words[1];
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hashes the UTF-16 bytes of the input with SHA-256 and returns the 32-byte digest
    /// reinterpreted as a 16-character UTF-16 string, not as hex text.
    /// </summary>
    public static string Sha256Encode(string v)
    {
        var crypt = new SHA256Managed();
        byte[] buff = crypt.ComputeHash(System.Text.Encoding.Unicode.GetBytes(v));
        v = System.Text.Encoding.Unicode.GetString(buff);
        return v;
    }

    public static System.Drawing.Rectangle Screen
    {
        get
        {
            return System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point(100,100));
        }
    }
    /// <summary>
    /// A fresh NumberFormatInfo uses '.' as its decimal separator whatever the thread culture, so
    /// the conversions below do not depend on regional settings.
    /// </summary>
    public static NumberFormatInfo nfi = new NumberFormatInfo();
    public static bool UseRealStates = true;
    public static double ToDouble(string s)
    {
        // Null or empty gives 0. Both '.' and ',' become the decimal separator, so "1,5" and "1.5"
        // both give 1.5, but "1,000.5" turns into "1.000.5" and Convert throws FormatException.
        if (s == null || s.Length == 0) return 0;
        s = s.Replace(".", nfi.NumberDecimalSeparator);
        s = s.Replace(",", nfi.NumberDecimalSeparator);
        return Convert.ToDouble(s, nfi);
    }
    public static float ToSingle(string s)
    {
        s = s.Replace(".", nfi.NumberDecimalSeparator);
        s = s.Replace(",", nfi.NumberDecimalSeparator);
        return Convert.ToSingle(s, nfi);
    }
    public static string FromDouble(double v)
    {
        return Convert.ToString(v,nfi);
    }

}
