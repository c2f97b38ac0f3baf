/*
 * Runs the driver install step. ProcessArgument turns Program.Arguments into a flag and a folder,
 * starts the program's kill timer, and then runs DPInst.exe from the startup folder on that
 * folder. It waits for DPInst to exit, logs the exit code and returns it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace VersaPadSetupCustomAction
{
    public class Form1 : Form
    {
        /// <summary>
        /// Lines logged here stay in memory until the process exits, and are then appended to the
        /// .log file named after the executing assembly.
        /// </summary>
        static CustomLogger.ILogger m_logger = CustomLogger.MyLogFactory.GetInstance(CustomLogger.LoggerType.Buffered).GetLogger(System.Reflection.Assembly.GetExecutingAssembly(), typeof(Form1));

        /// <summary>
        /// Reads the program's arguments, /MUP and the folder of driver packages, and installs the packages with DPInst. Returns DPInst's exit code.
        /// </summary>
        public static int ProcessArgument()
        {
            string folder = null;
            // Every argument other than /MUP, in any case, replaces the folder, so if there are
            // several, the last one wins.
            foreach (string argument in Program.Arguments)
            {
                if (argument.Equals("/MUP", StringComparison.OrdinalIgnoreCase))
                    Program.isMUP = true;
                else
                    folder = argument;
            }

            if (string.IsNullOrEmpty(folder))
                throw new ArgumentException("No driver folder given");

            // The timer is started before DPInst, so it is already running while this thread
            // blocks in WaitForExit.
            Program.StartKillProccTimer();
            using (Process dpinst = Process.Start(Path.Combine(Application.StartupPath, "DPInst.exe"), "/PATH \"" + folder + "\""))
            {
                dpinst.WaitForExit();
                m_logger.Debug("DPInst exited with " + dpinst.ExitCode);
                return dpinst.ExitCode;
            }
        }
    }
}
