/*
 * Enforces a single running instance through a named mutex created as owned at startup. If another
 * process already created it, a warning is shown and Main returns; otherwise the main form runs
 * with the command-line arguments.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace _151_MFC_Emulator
{
    static class Program
    {
        /// <summary>
        /// Kept in a static field so the mutex stays referenced while the application runs.
        /// </summary>
        private static Mutex mAppCS = null;
        private const string mAppCsName = "MFC.151.Emulator.Instance";

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool aloneInstance;
            mAppCS = new Mutex(true, mAppCsName, out aloneInstance);

            if (!aloneInstance)
            {
                MessageBox.Show(Messages.AppAlreadyRunning, Constants.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new mainForm(args));
        }
    }
}
