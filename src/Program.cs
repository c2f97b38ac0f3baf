using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace VersaPadSetupCustomAction
{
    internal static class Program
    {
        public static string[] Arguments;
        public static DateTime RunTime = DateTime.Now;
        public static System.Threading.Timer TimerKillProc;

        static CustomLogger.ILogger m_logger = CustomLogger.MyLogFactory.GetInstance(CustomLogger.LoggerType.Buffered).GetLogger(System.Reflection.Assembly.GetExecutingAssembly(), typeof(Program));

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] arguments)
        {
            try
            {
                Arguments = arguments;
                m_logger.Debug(Environment.CommandLine);

                // Created with no due time, so it never fires until StartKillProccTimer arms it;
                // later code relies on this field being non-null.
                TimerKillProc = new System.Threading.Timer(KillProccTimerCallBack);

                int ret = Form1.ProcessArgument();
                m_logger.Debug("------------------------------FINISHED------------------------------");
                // The argument handler's result is returned only when isMUP is set; otherwise
                // success is reported whatever it returned.
                if(!isMUP)
                    return 0;
                else
                    return ret;
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                System.Windows.Forms.MessageBox.Show("An error has occurred while installing drivers. Error : " + ex.Message);
                
                try
                {
                    // Guarded because disposing must not replace the original error's exit code of
                    // -1.
                    TimerKillProc.Dispose();
                }
                catch (Exception) { }

                return -1;
            }
        }

        /// <summary>
        /// Utility call that must be called before every install of drivers. Starts a timer that fires every 15 seconds and terminates left over DPInst and Devcon instances, which can cause serious issues during the install of the package.
        /// </summary>
        public static void StartKillProccTimer()
        {
            // Both due time and period are 15000 ms, so the first check runs 15 seconds after
            // arming and repeats until the timer is disposed.
            TimerKillProc.Change(1000 * 15, 1000 * 15);
        }

        /// <summary>
        /// Pertaining to windows drivers some driver installations will hang. This is a function to prevent that by kill a running installation after some time has passed. The driver will often be installed so this is a way to ensure the driver has finished installating.
        /// </summary>
        private static void KillProccTimerCallBack(object objState)
        {
            try
            {
                // GetProcessesByName matches the process name without the ".exe" extension.
                Process[] processes = Process.GetProcessesByName("DPInst");
                // Age is measured from each DPInst's own start, so only one that has run for over a
                // minute is killed.
                for (int j = 0; j < processes.Length; j++)
                {
                    if ((DateTime.Now - processes[j].StartTime).TotalSeconds > 60)
                    {
                        processes[j].Kill();
                        m_logger.Debug("Killed DPInst");
                    }
                }

                processes = Process.GetProcessesByName("Devcon");
                // Devcon gets a shorter grace period than DPInst: 30 seconds of process age
                // instead of 60.
                for (int j = 0; j < processes.Length; j++)
                {
                    if ((DateTime.Now - processes[j].StartTime).TotalSeconds > 30)
                    {
                        processes[j].Kill();
                        m_logger.Debug("Killed Devcon");
                    }
                }
            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                // Runs on a thread-pool thread, so an exception is shown here rather than reaching
                // Main's handler; a failed Kill also skips the remaining processes this tick. The
                // runtime's abort of this thread as the program exits is left alone, not shown.
                MessageBox.Show(ex.StackTrace);
            }
        }

        public static bool isMUP = false;

        private static void test()
        {
            uint classLength = 0;
            uint valueCount = 0;
            uint subKeyCount = 0;
            uint unused = 0;
            UIntPtr hKey = UIntPtr.Zero;
            System.Text.StringBuilder lpQueryClass = new System.Text.StringBuilder();
            int result = 0;

            if (result == (int)RetCode.ERROR_SUCCESS)
            {
                string data = "1234";
                IntPtr dataP = System.Runtime.InteropServices.Marshal.AllocHGlobal(data.Length);
                System.Runtime.InteropServices.Marshal.Copy(System.Text.Encoding.ASCII.GetBytes(data), 0, dataP, data.Length);
                result = RegistryInterop.RegSetValueEx(hKey, "Border Motion Enable", 0, Microsoft.Win32.RegistryValueKind.String, dataP, data.Length);
                result = RegistryInterop.RegQueryInfoKey(hKey, out lpQueryClass, ref classLength, new IntPtr(), out subKeyCount, out unused, out unused, out valueCount, out unused, out unused, out unused, new IntPtr());
                System.Runtime.InteropServices.Marshal.FreeHGlobal(dataP);
            }

            RegistryInterop.RegCloseKey(hKey);
        }
    }
}
