using System;
using System.Linq;
using System.Windows.Forms;

namespace CyraRel
{
    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
            // The flags may appear anywhere in args and match case-insensitively.
            bool autoStart = args.Any(arg => string.Equals(arg, appGlobalConfiguration.PARAM_SYSTEM_START, StringComparison.OrdinalIgnoreCase));
            bool updated = args.Any(arg => string.Equals(arg, appGlobalConfiguration.PARAM_UPDATED, StringComparison.OrdinalIgnoreCase));

            Application.EnableVisualStyles();
            // Must run before the first window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(autoStart, updated));
        }
    }
}
