/*
 * Starts the importer by enabling visual styles and running the import form on the single-threaded
 * apartment thread.
 */
using System;
using System.Windows.Forms;

namespace LegacyMissionImporter
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
