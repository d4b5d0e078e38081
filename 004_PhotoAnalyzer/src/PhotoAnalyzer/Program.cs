using System;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    static class Program
    {
        /// <summary>
        /// fMain reads the project file name from the command line itself.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new fMain());
        }
    }
}
