using System;
using System.IO;
using System.Windows.Forms;
using OEMConfigurator;

namespace iHelp
{
    static class Program
    {
        /// <summary>
        /// The OEM settings, read from the OEM folder beside the program.
        /// </summary>
        public static OEMConfig OEM;

        [STAThread]
        static void Main()
        {
            OEM = OEMConfig.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OEM"));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmBeaconList());
        }
    }
}
