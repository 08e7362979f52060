/*
 * Drives the console program through its Main by feeding typed commands as standard input. The
 * tests cover designing, editing, saving and reopening a filter, errors that are printed and
 * logged while the loop goes on, and the graph command's response listing.
 */
using System;
using System.IO;
using System.Linq;
using Common;
using Xunit;

namespace FilterPro.Tests
{
    /// <summary>
    /// Tests in one xUnit collection don't run in parallel, which matters because RunStart swaps
    /// the process-wide Console.In.
    /// </summary>
    [Collection("Console")]
    public class StartTests
    {
        /// <summary>
        /// Runs the program's Main on a script and returns what it printed.
        /// </summary>
        public static string RunStart(params string[] script)
        {
            TextReader input = Console.In;
            try
            {
                Console.SetIn(new StringReader(string.Join("\n", script)));
                return Designs.Printed(() => FilterProDT.Program.Main(new string[0]));
            }
            finally
            {
                // Restoring the old reader even when Main throws keeps later tests from reading
                // this script.
                Console.SetIn(input);
            }
        }

        [Fact]
        public void ATypedSessionDesignsEditsSavesAndOpens()
        {
            string file = Path.GetTempFileName();

            // Four poles give two stages, so each command that shows the design prints three
            // lines: heading, stage 1 and stage 2. 'gain 0' prints one error line, and after
            // 'quit' the final 'show' never runs.
            string[] printed = RunStart("type lowpass", "response butterworth", "topology SallenKey", "gain 4", "frequency 1k", "poles 4",
                "design", "show", "part 1 R1 20k", "gain 0", "rtol E24", "save " + file, "open " + file, "quit", "show")
                .Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Equal("Lowpass, Sallen Key, Butterworth, 4 poles", printed[0]);
            // Gain 4 split over two stages gives each stage gain 2.
            Assert.StartsWith("Stage 1: gain 2, 1 kHz, Q 0.54: R1 ", printed[1]);
            Assert.Equal(printed[0], printed[3]);
            Assert.Equal(printed[1], printed[4]);
            Assert.StartsWith("Stage 1: gain 2, 1 kHz, Q 0.54: R1 20KΩ ", printed[7]);
            Assert.Equal("Error: The value is out of range.", printed[9]);
            Assert.Equal("Stage 1: gain 2, 1 kHz, Q 0.54: R1 33KΩ R2 15KΩ C1 10nF C2 5.39nF R3 2.4KΩ R4 2.4KΩ OpAmp", printed[11]);
            Assert.Equal("Saved " + file, printed[13]);
            // The reopened file prints the same three lines as the design printed after rtol.
            Assert.Equal(printed.Skip(10).Take(3), printed.Skip(14).Take(3));
            // Splitting text that ends in a newline leaves an empty last element, so 17 lines give
            // a length of 18.
            Assert.Equal(17, printed.Length - 1);
        }

        [Fact]
        public void ErrorsArePrintedAndLoggedAndTheLoopGoesOn()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // With this setting Mono's local event log keeps each entry as a file under this
            // folder, in an Application subfolder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
            try
            {
                string printed = RunStart("topology nothing", "show");

                Assert.Contains("Error: ", printed);
                Assert.EndsWith("No design is open." + Environment.NewLine, printed);
                string entry = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "Application")).Single());
                Assert.Contains("Command failed: topology nothing", entry);
                Assert.Contains("System.ArgumentException", entry);

                EventLogWriter.WriteToELog("header only");
                // A second entry adds a second file beside the one from the failed command.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "Application")).Length);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }

        [Fact]
        public void GraphPrintsTheOpenDesignsResponseInRisingOrder()
        {
            string[] printed = RunStart("type lowpass", "response butterworth", "topology SallenKey", "gain 4", "frequency 1k", "poles 4",
                "design", "graph 1 1k").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            // Empty entries are removed, so the three design lines come first. At 1 Hz and 10 Hz
            // the gain is the passband 12.04 dB, that is 20·log10(4) for gain 4. At the 1 kHz
            // corner it has fallen about 3 dB to 9.03 dB.
            Assert.Equal("1 Hz: 12.04 dB, 415.9 µs", printed[3]);
            Assert.Equal("10 Hz: 12.04 dB, 415.9 µs", printed[4]);
            Assert.Equal("1 kHz: 9.03 dB, 588.2 µs", printed.Last());
            Assert.Equal(3 + 202, printed.Length);
        }
    }
}
