/*
 * Builds a hardware and system report in one of four forms, chosen by the target file's extension:
 * a text or XML report, an HTML page made by transforming the XML report with an XSL stylesheet,
 * or a zip package. The zip bundles the text report with device data, log files, event logs and
 * the output of Windows tools. HmiReportLib is the public entry point and hands every call to an
 * internal ReportGenerator, which checks the extension up front and does the work on whichever
 * thread calls it. During a run the generator updates Progress and CurrentReportGroup so that
 * another thread can poll them. The report itself comes from a fixed sequence of ReportGroup
 * objects that write through one shared ReportWriter, with a progress step and a cancellation
 * check after each group.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Xsl;
using VALVINOR.Adi.Interop;

#endregion

namespace VALVINOR.Hmi.Report.Library
{
    /// <summary>
    /// Holds one generator for one target file, so every call writes the same file again.
    /// </summary>
    public class HmiReportLib
    {
        private readonly ReportGenerator report;

        /// <summary>
        /// ReportGenerator throws ArgumentException for any extension other than .xml, .html, .htm,
        /// .txt or .zip, so a bad name fails here rather than during generation.
        /// </summary>
        public HmiReportLib(string reportFileName)
        {
            report = new ReportGenerator(reportFileName);
        }

        /// <summary>
        /// Percent done, from 0 to 100, of the current or last run; meant to be read from another
        /// thread while GenerateReportAsync runs.
        /// </summary>
        public int Progress
        {
            get { return report.Progress; }
        }

        /// <summary>
        /// Name of the section or tool step under way; empty until the first run starts a section.
        /// </summary>
        public string CurrentReportGroup
        {
            get { return report.CurrentReportGroup; }
        }

        public async Task GenerateReportAsync(CancellationToken ct)
        {
            // Runs the report on a pool thread. If ct is already cancelled, the delegate never
            // starts and the await throws TaskCanceledException. A cancellation that comes later
            // is caught inside the generator, so the task then completes normally.
            await Task.Run(() => report.GenerateReport(ct), ct);
        }

        public void GenerateReport()
        {
            // Runs synchronously on the caller's thread, and that thread's culture stays en-us
            // afterwards.
            report.GenerateReport(CancellationToken.None);
        }
    }

    internal class ReportGenerator
    {
        /// <summary>
        /// Target path; its extension chooses the output form in GenerateReport.
        /// </summary>
        private readonly string fileName;
        /// <summary>
        /// Total steps of the current run, built up by the methods that run. CreateDiagPackage sets
        /// 12 and CreateReportFile adds its own 107, giving 119 for a zip and 107 for a text, XML
        /// or HTML target.
        /// </summary>
        private int reportGenerationSteps;
        /// <summary>
        /// Steps done so far; SetProgress turns this and the total into Progress.
        /// </summary>
        private int reportGenerationStep;

        /// <summary>
        /// Written by the generating thread and read through HmiReportLib.Progress; being an int, a
        /// reader sees either the old value or the new one.
        /// </summary>
        public int Progress { get; private set; }

        /// <summary>
        /// Set before each section or tool runs, so a poller sees what is under way rather than
        /// what has finished.
        /// </summary>
        public string CurrentReportGroup { get; private set; } = string.Empty;

        public ReportGenerator(string reportFileName)
        {
            fileName = reportFileName;
            // ToLower makes the check case-insensitive, so REPORT.ZIP is accepted. A name with no
            // extension gives an empty string and is rejected.
            string fileExtension = Path.GetExtension(fileName).ToLower();
            if (fileExtension != ".xml" && fileExtension != ".html" &&
                fileExtension != ".htm" && fileExtension != ".txt" &&
                fileExtension != ".zip")
            {
                throw new ArgumentException();
            }
        }

        public void GenerateReport(CancellationToken ct)
        {
            // The report is formatted in en-us on the thread that runs it, also on the pool
            // thread of GenerateReportAsync. Each run counts its steps from zero.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");
            reportGenerationSteps = 0;
            reportGenerationStep = 0;
            // The constructor has already checked the extension, so only .xml and .txt reach the
            // default branch.
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".zip":
                    CreateDiagPackage(ct);
                    break;
                case ".html":
                case ".htm":
                    CreateHtmlFile(ct);
                    break;
                default:
                    CreateReportFile(ct);
                    break;
            }

            // Set to 100 at the end whatever the last step computed, because SetProgress
            // truncates.
            Progress = 100;
        }

        /// <summary>
        /// Builds the zip in a fresh temp folder in three stages: the text report first, then the
        /// collected files and tool output, then a zip of the whole folder. Each of the 12
        /// diagnostic steps after the report calls SetProgress.
        /// </summary>
        private void CreateDiagPackage(CancellationToken ct)
        {
            string tmpDir = String.Empty;
            string tmpReportFile;

            try
            {
                tmpReportFile = fileName;
                tmpDir = Path.Combine(Path.GetTempPath(), "HmiReport");

                // A folder left from an earlier run is removed. Stale files then cannot end up in
                // the zip, and the File.Copy calls in CopyLogFiles, which do not overwrite, find
                // no existing targets.
                if (Directory.Exists(tmpDir))
                    Directory.Delete(tmpDir, true);

                Directory.CreateDirectory(tmpDir);

                // Twelve is the number of SetProgress calls in this method. CreateReportFile adds
                // 107, so the total is 119, and the report alone moves Progress to 107 * 100 / 119
                // = 89.
                reportGenerationSteps = 12;

                tmpReportFile = Path.Combine(tmpDir, "HMI Report.txt");
                CreateReportFile(tmpReportFile, ct);

                CurrentReportGroup = Properties.Resources.ReportGeneratorStepLogFiles;
                // Each of these three calls names a file in the temp folder for one type of device
                // data.
                NativeMethods.AdiUploadFile(Path.Combine(tmpDir, "System.bin"), DeviceDataType.System, null, IntPtr.Zero);
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                CurrentReportGroup = Properties.Resources.ReportGeneratorStepLogFiles;
                NativeMethods.AdiUploadFile(Path.Combine(tmpDir, "System2.bin"), DeviceDataType.System2,
                    null, IntPtr.Zero);
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                CurrentReportGroup = Properties.Resources.ReportGeneratorStepLogFiles;
                NativeMethods.AdiUploadFile(Path.Combine(tmpDir, "System3.bin"), DeviceDataType.System3,
                    null, IntPtr.Zero);
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                CurrentReportGroup = Properties.Resources.ReportGeneratorStepLogFiles;
                CopyLogFiles(tmpDir);
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                CurrentReportGroup = Properties.Resources.ReportGeneratorStepEventLog;
                ExportEventLog(tmpDir);
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                CurrentReportGroup = Properties.Resources.ReportGeneratorStepDxDiag;
                // Paths are quoted because the temp path can contain spaces and several target
                // names do. cmd /c passes the whole string on, and the tool writes the named file
                // itself.
                RunCommandLine(@"dxdiag /dontskip /whql:off /t """ + Path.Combine(tmpDir, "DxDiag.txt") + @"""");
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                CurrentReportGroup = Properties.Resources.ReportGeneratorStepMsInfo32;
                RunCommandLine(@"msinfo32 /nfo """ + Path.Combine(tmpDir, "MsInfo32.nfo") + @"""");
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                CurrentReportGroup = Properties.Resources.ReportGeneratorStepSystemInfo;
                // systeminfo prints to standard output, so the overload that captures output into
                // a file is used.
                RunCommandLine("systeminfo", Path.Combine(tmpDir, "SystemInfo.txt"));
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                CurrentReportGroup = Properties.Resources.ReportGeneratorStepRegistry;
                // /reg:64 makes reg read the 64-bit registry view, also when it is started from a
                // 32-bit process.
                RunCommandLine(@"reg export HKLM\System\CurrentControlSet\Services """
                    + Path.Combine(tmpDir, "Registry Services.txt") + @""" /reg:64");
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                // CurrentReportGroup stays on the registry step for this export and the next.
                RunCommandLine(@"reg export HKLM\SOFTWARE\BR_Automation """
                    + Path.Combine(tmpDir, "Registry Software.txt") + @""" /reg:64");
                SetProgress(++reportGenerationStep, reportGenerationSteps);
                RunCommandLine(@"reg export HKLM\Hardware """ + Path.Combine(tmpDir, "Registry Hardware.txt")
                    + @""" /reg:64");
                SetProgress(++reportGenerationStep, reportGenerationSteps);

                // ZipFile.CreateFromDirectory throws if the destination already exists, so an
                // older package is deleted first.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                // The zip holds the temp folder's contents without the folder itself as a root
                // entry.
                ZipFile.CreateFromDirectory(tmpDir, fileName);
                SetProgress(++reportGenerationStep, reportGenerationSteps);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            finally
            {
                // Runs after success, cancellation and failure alike. If GetTempPath threw, tmpDir
                // is still empty, and Directory.Exists returns false for it.
                if (Directory.Exists(tmpDir))
                    Directory.Delete(tmpDir, true);
            }
        }

        /// <summary>
        /// Writes the XML report into the temp folder, then turns it into the HTML target using the
        /// stylesheet HMI Report.xsl from the same folder.
        /// </summary>
        private void CreateHtmlFile(CancellationToken ct)
        {
            string tmpDir = String.Empty;
            string tmpXmlFile;

            try
            {
                tmpXmlFile = fileName;
                tmpDir = Path.Combine(Path.GetTempPath(), "HmiReport");
                // Unlike CreateDiagPackage, this keeps an existing folder and its contents.
                if (!Directory.Exists(tmpDir))
                    Directory.CreateDirectory(tmpDir);

                tmpXmlFile = Path.Combine(tmpDir, "HMI Report.xml");
                CreateReportFile(tmpXmlFile, ct);
                XslCompiledTransform myXslTrans = new XslCompiledTransform();
                myXslTrans.Load(Path.Combine(tmpDir, "HMI Report.xsl"));
                // Reads the temp XML file and writes the transform's output straight to the target
                // path.
                myXslTrans.Transform(tmpXmlFile, fileName);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            finally
            {
                // The temp XML file and the stylesheet are removed along with the folder.
                if (Directory.Exists(tmpDir))
                    Directory.Delete(tmpDir, true);
            }
        }

        /// <summary>
        /// Used for .xml and .txt targets, which are written straight to the target path.
        /// </summary>
        private void CreateReportFile(CancellationToken ct)
        {
            CreateReportFile(fileName, ct);
        }

        /// <summary>
        /// Writes one report file in the format given by this method's own fileName parameter,
        /// which hides the field so the zip and HTML paths can point it at a temp file. The call
        /// order is fixed: writer Create, the section groups, the PC module groups, the panel
        /// module groups, then CloseReportFile in the finally block.
        /// </summary>
        private void CreateReportFile(string fileName, CancellationToken ct)
        {
            ReportWriter reportWriter = null;

            try
            {
                string fileExtension = Path.GetExtension(fileName).ToLower();

                // Only .xml and .txt have writers; the .html and .zip paths pass a temp .xml or
                // .txt name.
                if (fileExtension == ".xml")
                {
                    reportWriter = new XmlReportWriter(fileName);
                }
                else if (fileExtension == ".txt")
                {
                    reportWriter = new TextReportWriter(fileName);
                }
                else
                {
                    throw new ArgumentException();
                }

                // Sets the ADI library to English before any group queries it, in line with the
                // en-us thread culture.
                NativeMethods.AdiSetLanguage(LanguageValue.English);
                reportWriter.Create();

                var reportGroups = new ReportGroup[]
                {
                    new ReportGroupOs(reportWriter),
                    new ReportGroupBrDriversAndTools(reportWriter),
                    new ReportGroupGeneral(reportWriter),
                    new ReportGroupBios(reportWriter),
                    new ReportGroupCpu(reportWriter),
                    new ReportGroupMemory(reportWriter),
                    new ReportGroupStorage(reportWriter),
                    new ReportGroupFan(reportWriter),
                    new ReportGroupUps(reportWriter),
                    new ReportGroupVoltages(reportWriter),
                    new ReportGroupDvi(reportWriter),
                };

                // 16 covers the panel loop below, one step per panel number, and 80 covers
                // the module groups; with the 11 groups above, a run on its own has 107 steps. If
                // the enums gain values, the step count can pass the total and Progress can go
                // over 100.
                reportGenerationSteps += reportGroups.Length + 16 + 80;

                // Cancellation is checked only after a group finishes. A cancel therefore waits
                // for the running group, and the step just taken is already counted.
                foreach (var rg in reportGroups)
                {
                    // Set before Create so that a poller sees the group being written.
                    CurrentReportGroup = rg.Name;
                    rg.Create();
                    SetProgress(++reportGenerationStep, reportGenerationSteps);
                    ct.ThrowIfCancellationRequested();
                }

                // One group for each ModuleNumber value, whether or not the device has that
                // module.
                foreach (ModuleNumber module in Enum.GetValues(typeof(ModuleNumber)))
                {
                    var rgm = new ReportGroupPcModule(reportWriter, module);
                    CurrentReportGroup = rgm.Name;
                    rgm.Create();
                    SetProgress(++reportGenerationStep, reportGenerationSteps);
                    ct.ThrowIfCancellationRequested();
                }

                // Panel numbers 0 to 15; every panel module of every number is queried
                // whether or not it exists.
                for (byte panelNumber = 0; panelNumber < NativeMethods.MaxPanels; panelNumber++)
                {
                    // Each panel number gets one group for every PanelModuleNumber value.
                    foreach (PanelModuleNumber module in Enum.GetValues(typeof(PanelModuleNumber)))
                    {
                        var rgm = new ReportGroupPanelModule(reportWriter, panelNumber, module);
                        CurrentReportGroup = rgm.Name;
                        rgm.Create();
                        SetProgress(++reportGenerationStep, reportGenerationSteps);
                        ct.ThrowIfCancellationRequested();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Abort marks the writer before the finally block closes it, so the aborted flag
                // is already set when CloseReportFile runs. The cancellation ends here and does
                // not reach the caller.
                reportWriter.Abort();
                return;
            }
            finally
            {
                // reportWriter is still null when the extension check throws, hence the
                // null-conditional call; that ArgumentException then reaches the caller.
                reportWriter?.CloseReportFile();
            }
        }

        /// <summary>
        /// Copies whichever of six log and setup files exist into the package folder, skipping any
        /// that are missing. File.Copy does not overwrite, which holds here because
        /// CreateDiagPackage empties the folder at its start.
        /// </summary>
        private void CopyLogFiles(string destinationPath)
        {
            string filename;

            // WERUNTIME.INI is taken from the root of the Windows drive, not from the Windows
            // folder. Mono reports an empty Windows folder; the appended separator makes that the
            // root directory.
            filename = Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + Path.DirectorySeparatorChar),
                "WERUNTIME.INI");
            if (File.Exists(filename))
                File.Copy(filename, Path.Combine(destinationPath, "WERUNTIME.INI"));

            // The remaining files come from the Windows folder, and setupapi.dev.log from its INF
            // subfolder.
            filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "AdiInst.log");
            if (File.Exists(filename))
                File.Copy(filename, Path.Combine(destinationPath, "AdiInst.log"));

            filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "TouchInst.log");
            if (File.Exists(filename))
                File.Copy(filename, Path.Combine(destinationPath, "TouchInst.log"));

            filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "DPINST.log");
            if (File.Exists(filename))
                File.Copy(filename, Path.Combine(destinationPath, "DPINST.log"));

            filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "INF", "setupapi.dev.log");
            if (File.Exists(filename))
                File.Copy(filename, Path.Combine(destinationPath, "setupapi.dev.log"));

            filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "config.log");
            if (File.Exists(filename))
                File.Copy(filename, Path.Combine(destinationPath, "config.log"));
        }

        /// <summary>
        /// Dumps the Application and System event logs to two text files. Each entry is one block
        /// of the same fields, with a blank line between entries.
        /// </summary>
        private void ExportEventLog(string destinationPath)
        {
            // false means an existing file is overwritten rather than appended to.
            using (var sw = new StreamWriter(Path.Combine(destinationPath, "EventLog Application.txt"), false))
            {
                using (var el = new EventLog("Application"))
                {
                    foreach (EventLogEntry en in el.Entries)
                    {
                        sw.WriteLine("Level: " + en.EntryType);
                        // G is the general date and time pattern of the current culture, which
                        // GenerateReport set to en-us.
                        sw.WriteLine("Date and Time: " + en.TimeWritten.ToString("G"));
                        sw.WriteLine("Source: " + en.Source);
                        sw.WriteLine($"Event ID: {en.InstanceId}");
                        sw.WriteLine("Task Category: " + en.Category);
                        sw.WriteLine("Message:");
                        sw.WriteLine(en.Message);
                        sw.WriteLine();
                    }
                }
            }

            using (var sw = new StreamWriter(Path.Combine(destinationPath, "EventLog System.txt"), false))
            {
                using (var el = new EventLog("System"))
                {
                    foreach (EventLogEntry en in el.Entries)
                    {
                        sw.WriteLine("Level: " + en.EntryType);
                        sw.WriteLine("Date and Time: " + en.TimeWritten.ToString("G"));
                        sw.WriteLine("Source: " + en.Source);
                        sw.WriteLine($"Event ID: {en.InstanceId}");
                        sw.WriteLine("Task Category: " + en.Category);
                        sw.WriteLine("Message:");
                        sw.WriteLine(en.Message);
                        sw.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Runs a command through cmd /c with no window and waits for it to end. Used for tools
        /// that write their own output file, named in the command.
        /// </summary>
        private void RunCommandLine(string command)
        {
            var processInfo = new ProcessStartInfo
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                FileName = "cmd.exe",
                Arguments = "/c " + command
            };

            using var p = new Process {StartInfo = processInfo};
            p.Start();

            p.WaitForExit();
        }

        /// <summary>
        /// Runs a command through cmd /c and saves all of its standard output to outputFileName,
        /// replacing any existing file.
        /// </summary>
        private void RunCommandLine(string command, string outputFileName)
        {
            var processInfo = new ProcessStartInfo
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                FileName = "cmd.exe",
                Arguments = "/c " + command
            };
            using var p = new Process {StartInfo = processInfo};
            p.Start();

            // Output is read to the end before WaitForExit, so the child cannot block on a full
            // output pipe while this thread waits for it to exit.
            string result = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            using (var sw = new StreamWriter(outputFileName, false))
                sw.Write(result);
        }

        /// <summary>
        /// Integer percent, truncated: step 12 of 119 gives 1200 / 119 = 10. maxSteps is set before
        /// any step is taken, so it is never zero here.
        /// </summary>
        private void SetProgress(int currentStep, int maxSteps)
        {
            Progress = (currentStep * 100) / maxSteps;
        }
    }
}
