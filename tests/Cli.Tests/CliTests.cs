/*
 * Each test starts HmiReportCli.exe in a child mono process whose working directory is a fresh
 * folder under the temp path. The device file goes to the child through ADI_STANDIN and the WMI
 * XML through WMI_STANDIN. The test then checks the exit code, standard output and the files left
 * in that folder. Repo and SampleDevice are computed once per class, while dir and wmi are per
 * instance; xUnit builds a new instance for every test, so each test has its own folder. Tests
 * that need other input write a filtered copy of a sample into dir and pass that path instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace VALVINOR.Hmi.Report.Cli.Tests
{
    /// <summary>
    /// Runs the built HmiReportCli.exe under Mono as its users do, on the sample device and WMI
    /// files of stubs/, and reads what it wrote.
    /// </summary>
    public class CliTests
    {
        private static readonly string Repo = FindRepo();
        private static readonly string SampleDevice = Path.Combine(Repo, "stubs", "adi", "sample-device.txt");
        /// <summary>
        /// A unique folder per test: it serves as the child's working directory, TMPDIR and
        /// event-log root, so relative report names and temporary files all land here.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cli-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Not readonly, because WithoutIdeOrScsiDiskTheXmlReportHasNoStorageGroup points it at a
        /// modified copy; Run reads it only when called.
        /// </summary>
        private string wmi = Path.Combine(Repo, "stubs", "wmi", "sample-wmi.xml");

        /// <summary>
        /// Climbs from the test output directory, one parent at a time, until it reaches the folder
        /// holding VALVINOR.slnx.
        /// </summary>
        private static string FindRepo()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "VALVINOR.slnx")))
                d = d.Parent;
            return d.FullName;
        }

        /// <summary>
        /// Arguments are joined with single spaces and not quoted, so each must be free of spaces.
        /// Only standard output is captured.
        /// </summary>
        private int Run(string device, out string output, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HmiReportCli.exe") + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true
            };
            // Makes Mono match file paths without regard to case and accept backslashes as
            // separators.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["ADI_STANDIN"] = device;
            psi.EnvironmentVariables["WMI_STANDIN"] = wmi;
            // Puts stubs first on the Unix-style, colon-separated search path, so a program the
            // CLI starts by name is looked up there first.
            psi.EnvironmentVariables["PATH"] = Path.Combine(Repo, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            // Mono's local event-log store keeps logs as files under this folder; the diagnostic
            // test writes its entry into the same folder.
            psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(dir, "eventlog");
            psi.EnvironmentVariables["TMPDIR"] = dir;
            using (var p = Process.Start(psi))
            {
                // Reads all output before waiting, so the child cannot block on a full pipe while
                // the test waits for it to exit.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// The last case gives no extension and expects the text report, report.txt.
        /// </summary>
        [Theory]
        [InlineData("report.txt", "report.txt")]
        [InlineData("report.xml", "report.xml")]
        [InlineData("report.html", "report.html")]
        [InlineData("report.htm", "report.htm")]
        [InlineData("report", "report.txt")]
        public void EachReportKindHoldsTheValuesOfEveryGroup(string argument, string written)
        {
            Assert.Equal(0, Run(SampleDevice, out string output, argument));
            Assert.StartsWith("HMI Report CLI V1.0.0.0", output);
            Assert.Contains("Report created.", output);
            string report = File.ReadAllText(Path.Combine(dir, written));
            // One value of each group: OS, general, BIOS, CPU (with its module type), memory,
            // storage, fan, UPS, voltages, DVI, a PC module and a panel module.
            foreach (var value in new[] { "10.0.19044", "Line 3 operator keys", "R1.14", "Intel(R) Atom(TM) x6425E CPU @ 2.00GHz", "BDW",
                "7.88", "S4VSNX0N123456", "3100", "24.100", "24.05", "1280x800", "D4A60181234", "D4A60199012" })
                Assert.Contains(value, report);
            // The USB disk stands once, in the OS group's hardware list: the storage group's WHERE
            // clause leaves it out.
            Assert.Single(report.Split(new[] { "4C530001230517115093" }, StringSplitOptions.None).Skip(1));
            // An XML report needs report.xsl written beside it to carry its stylesheet.
            if (written.EndsWith(".xml"))
                Assert.Contains("xsl:stylesheet", File.ReadAllText(Path.Combine(dir, "report.xsl")));
        }

        [Fact]
        public void WithoutIdeOrScsiDiskTheXmlReportHasNoStorageGroup()
        {
            // Removes every Win32_DiskDrive instance from a copy of the sample; the panel group
            // still appearing shows the rest of the report was written.
            var noDisks = XDocument.Load(wmi);
            noDisks.Descendants("Win32_DiskDrive").Remove();
            wmi = Path.Combine(dir, "wmi.xml");
            noDisks.Save(wmi);
            Assert.Equal(0, Run(SampleDevice, out _, "report.xml"));
            var groups = XDocument.Load(Path.Combine(dir, "report.xml")).Root.Elements("Group").Select(g => g.Element("GroupName").Value);
            Assert.DoesNotContain("Storage", groups);
            Assert.Contains("Panel_Display unit", groups);
        }

        /// <summary>
        /// In the second case the subdirectory does not exist, so writing fails; the output names
        /// the path and no file is left.
        /// </summary>
        [Theory]
        [InlineData("report.doc", "Wrong file extension")]
        [InlineData("missing/report.txt", "missing/report.txt")]   // the report cannot be written
        public void WrongExtensionOrAFailedReportEndsWithOne(string argument, string message)
        {
            Assert.Equal(1, Run(SampleDevice, out string output, argument));
            Assert.Contains(message, output);
            Assert.DoesNotContain("Report created.", output);
            Assert.False(File.Exists(Path.Combine(dir, argument)));
        }

        [Fact]
        public void WithoutArgumentTheFileIsNamedAfterTheDevice()
        {
            // The second run does not overwrite the first file; it adds _0 to the name.
            Run(SampleDevice, out _);
            Run(SampleDevice, out _);
            Assert.True(File.Exists(Path.Combine(dir, "5PPC2200.215E-00_1.07.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "5PPC2200.215E-00_1.07_0.txt")));

            string nameless = Path.Combine(dir, "nameless.txt");
            // Dropping the AdiGetModuleFactoryValue:5:0:0 line makes the CLI fall back to the name
            // HMI Report.
            File.WriteAllLines(nameless, File.ReadAllLines(SampleDevice).Where(l => !l.StartsWith("AdiGetModuleFactoryValue:5:0:0")));
            Run(nameless, out _);
            Assert.True(File.Exists(Path.Combine(dir, "HMI Report.txt")));
        }

        [Fact]
        public void ADeviceWithoutDataLeavesNoTemporaryFile()
        {
            string device = Path.Combine(dir, "no-data.txt");
            // Without any AdiUploadFile line, the run still exits 0 and leaves no *.tmp file in
            // dir, which is the child's TMPDIR.
            File.WriteAllLines(device, File.ReadAllLines(SampleDevice).Where(l => !l.StartsWith("AdiUploadFile:")));
            Assert.Equal(0, Run(device, out _, "report.txt"));
            Assert.Empty(Directory.GetFiles(dir, "*.tmp"));
        }

        [Fact]
        public void DiagnosticPackageHoldsReportDeviceFilesEventLogsAndSystemInfo()
        {
            var eventLog = Path.Combine(dir, "eventlog");
            Directory.CreateDirectory(Path.Combine(eventLog, "Application"));
            Directory.CreateDirectory(Path.Combine(eventLog, "System"));
            // Set in this process as well, so EventLog.WriteEntry stores its entry where the child
            // will look; the Application and System folders are created before the write.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
            EventLog.WriteEntry("CliTests", "Panel 0 disconnected", EventLogEntryType.Warning, 4711);

            Assert.Equal(0, Run(SampleDevice, out _, "diag.zip"));
            using (var zip = ZipFile.OpenRead(Path.Combine(dir, "diag.zip")))
            {
                // GetEntry returns null for an absent name, so a missing entry fails here with a
                // NullReferenceException rather than an assertion message.
                string Text(string name) => new StreamReader(zip.GetEntry(name).Open()).ReadToEnd();
                byte[] Bytes(string name) { var m = new MemoryStream(); zip.GetEntry(name).Open().CopyTo(m); return m.ToArray(); }
                Assert.Contains("5PPC2200.215E-00", Text("HMI Report.txt"));
                Assert.Equal(new byte[] { 0x53, 0x59, 0x53, 1, 0, 0, 0, 0, 0xA2, 0xC4, 0, 0 }, Bytes("System.bin"));
                Assert.Equal(new byte[] { 0x53, 0x59, 0x53, 2, 0, 0, 0, 0 }, Bytes("System2.bin"));
                Assert.Equal(new byte[] { 0x53, 0x59, 0x53, 3, 0, 0, 0, 0 }, Bytes("System3.bin"));
                string application = Text("EventLog Application.txt");
                Assert.Contains("Level: Warning", application);
                Assert.Contains("Source: CliTests", application);
                Assert.Contains("Event ID: 4711", application);
                Assert.Contains("Panel 0 disconnected", application);
                Assert.NotNull(zip.GetEntry("EventLog System.txt"));
                Assert.Contains("systeminfo", Text("SystemInfo.txt"));
            }
            // No HmiReport directory may remain in dir once the package is written.
            Assert.False(Directory.Exists(Path.Combine(dir, "HmiReport")));
        }
    }
}
