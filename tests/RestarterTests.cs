/*
 * Tests the restarter executable end to end by running it under mono. One test checks that it
 * waits for a given process to end before starting a script. The other checks that it reports a
 * failure when no process id is given.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace FilterPro.Tests
{
    public class RestarterTests
    {
        private static string RunRestarter(string arguments)
        {
            string exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "FilterProDt.Restarter.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true
            };
            using (Process restarter = Process.Start(start))
            {
                // Closing input at once means any console read in the restarter sees end of input
                // instead of waiting on the test.
                restarter.StandardInput.Close();
                // Reading all output before WaitForExit keeps a full output pipe from stalling the
                // child, and the 30-second limit fails the test instead of hanging it.
                string output = restarter.StandardOutput.ReadToEnd();
                Assert.True(restarter.WaitForExit(30000));
                return output;
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartsTheProgramOnceTheOldProcessHasEnded(bool endedBeforeTheRestarter)
        {
            string marker = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (Process old = Process.Start("sleep", "1"))
            {
                // In the false case the sleep is still running, so the restarter must wait on it;
                // in the true case its id belongs to a process that has already exited.
                if (endedBeforeTheRestarter)
                {
                    old.WaitForExit();
                }
                string script = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sh");
                File.WriteAllText(script, "#!/bin/sh\ntouch " + marker + "\n");
                Process.Start("chmod", "+x " + script).WaitForExit();

                string output = RunRestarter("currentFilterProProcessID " + old.Id + " newProcessName " + script);

                Assert.True(old.HasExited);
                Assert.Contains("Restarting FilterPro Desktop.", output);
                // Polls up to 50 times at 100 ms, about 5 seconds, because the script may finish
                // after the restarter exits.
                for (int i = 0; i < 50 && !File.Exists(marker); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                Assert.True(File.Exists(marker));
            }
        }

        [Fact]
        public void WithoutAProcessIdItReportsTheFailure()
        {
            string output = RunRestarter("newProcessName true");

            Assert.Contains("Failed to start FilterPro Desktop.", output);
        }
    }
}
