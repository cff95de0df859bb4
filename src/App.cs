using System;
using System.Windows.Forms;
using TELBELIA.Persistence.Common;

namespace TELBELIA
{
    // The start: reads config.cfg and settings.xml, logs the user in and runs the main window.
    public static class App
    {
        public static string VersionTitle
        {
            get { return String.Format("Child Care Application {0}", Application.ProductVersion); }
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Global.Config.Reconfig();
            Company.Init();
            if (new UI.LoginForm().ShowDialog() == DialogResult.OK)
                Application.Run(new UI.MainForm());
        }
    }
}
