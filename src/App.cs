using System;
using System.Runtime.InteropServices;
using System.Threading;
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

        [DllImport("user32")]
        static extern int RegisterWindowMessage(string message);
        [DllImport("user32")]
        static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [STAThread]
        static void Main()
        {
            // on Windows one program runs: a second start shows the running one's window (MainForm.WndProc)
            Mutex running = null;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                UI.MainForm.OpenMessageId = RegisterWindowMessage("ChildCare.Open");
                running = new Mutex(false, "ChildCare.Running");
                if (!running.WaitOne(3000)) // a Restart's old process lets go of it as it ends
                {
                    PostMessage((IntPtr)0xffff, UI.MainForm.OpenMessageId, IntPtr.Zero, IntPtr.Zero); // HWND_BROADCAST
                    return;
                }
            }
            Application.EnableVisualStyles();
            Global.Config.Reconfig();
            Company.Init();
            if (new UI.LoginForm().ShowDialog() == DialogResult.OK)
                Application.Run(new UI.MainForm());
            if (running != null)
                running.ReleaseMutex();
        }
    }
}
