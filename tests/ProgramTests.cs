/*
 * Starts the built SetupCustomAction.exe under mono with the given arguments, usually against a
 * temporary folder holding two empty .inf files. The tests check its exit code and the log file it
 * leaves beside itself. Each Start deletes that log first, so every assertion reads only the run
 * just made.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SetupCustomAction.Tests
{
    /// <summary>
    /// Runs the built program as an installer does. The tests share its log file, so they run one at a time.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The path climbs four folders up from the test output folder, then down into the
        /// program's Debug net48 build.
        /// </summary>
        static readonly string m_exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48/SetupCustomAction.exe"));
        static readonly string m_log = Path.ChangeExtension(m_exe, ".log");

        static string DriverFolder()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "a.inf"), "");
            File.WriteAllText(Path.Combine(folder, "b.inf"), "");
            return folder;
        }

        static Process Start(bool display, params string[] arguments)
        {
            File.Delete(m_log);
            // Input is redirected so a test can close it. DPInst reads one line, or the end of
            // input, before it installs.
            ProcessStartInfo info = new ProcessStartInfo("mono", m_exe + " " + string.Join(" ", arguments)) { RedirectStandardInput = true };
            // Without DISPLAY the process has no X display to open windows on.
            if (!display)
                info.Environment.Remove("DISPLAY");
            return Process.Start(info);
        }

        [Fact]
        public void MupReturnsDPInstResultAndLogsTheRun()
        {
            string folder = DriverFolder();
            Process program = Start(false, "/MUP", folder);
            program.StandardInput.Close();
            program.WaitForExit();

            // Two .inf files make DPInst exit with 2, and with /MUP the program returns that code.
            Assert.Equal(2, program.ExitCode);
            string log = File.ReadAllText(m_log);
            Assert.Contains(m_exe + " /MUP " + folder, log);
            Assert.Contains("-FINISHED-", log);
        }

        [Fact]
        public void WithoutMupSuccessIsReported()
        {
            Process program = Start(false, DriverFolder());
            program.StandardInput.Close();
            program.WaitForExit();

            Assert.Equal(0, program.ExitCode);
        }

        [Fact]
        public void NoFolderShowsTheErrorAndFails()
        {
            Process program = Start(true);
            // Return is pressed through xdotool once a second until the program exits, answering
            // the window it shows.
            while (!program.WaitForExit(1000))
            {
                Process.Start("xdotool", "key Return").WaitForExit();
            }

            Assert.Equal(255, program.ExitCode);
            Assert.Matches("ERROR .*No driver folder given", File.ReadAllText(m_log));
        }

        [Fact]
        public void HungInstallIsKilledAndTheProgramStillFinishes()
        {
            // A copy of sleep named Devcon gives a long-running process with that name.
            string devcon = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Devcon");
            File.Copy("/bin/sleep", devcon);
            // Input is never closed here, so DPInst never gets its line and hangs.
            Process program = Start(false, DriverFolder());
            Thread.Sleep(10000);
            Process leftOver = Process.Start(devcon, "300");
            Thread.Sleep(28000);
            // At about 38 seconds Devcon must still be alive. The program must then kill both
            // Devcon and DPInst and finish within two minutes.
            Assert.False(leftOver.HasExited);

            Assert.True(program.WaitForExit(120000));
            Assert.Equal(0, program.ExitCode);
            Assert.True(leftOver.HasExited);
            string log = File.ReadAllText(m_log);
            Assert.Contains("Killed Devcon", log);
            Assert.Contains("Killed DPInst", log);
        }
    }
}
