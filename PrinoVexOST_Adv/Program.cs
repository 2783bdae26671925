/*
 * Entry point: on a single-threaded apartment thread it configures log4net, sets up visual styles
 * and text rendering, and runs the main window until it closes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using log4net;

namespace RalvoVik
{
    internal static class Program
    {
        private static ILog m_objLogFile = LogManager.GetLogger("Program");

        /// <summary>
        /// Configures log4net from App.config, then shows the main window.
        /// </summary>
        [STAThread]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Main()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
            }
            catch (Exception Ex)
            {
                // Anything that reaches this catch is only logged, and Main then returns.
                m_objLogFile.Error("Program ->Main", Ex);
            }
        }
    }
}
