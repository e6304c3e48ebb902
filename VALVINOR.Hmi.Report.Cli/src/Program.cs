/*
 * Command-line entry point that picks an output file name, generates a report with HmiReportLib on
 * a background task, and shows its progress on one console line until the task finishes. With a
 * single argument, that argument is the file name once its extension passes a check. Otherwise a
 * unique .txt name is built in the current directory, titled from the device's model number and
 * settings version when the interop library can read them. The exit code is 0 on success and 1 on
 * a bad extension or any exception.
 */
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Cli.Properties;
using VALVINOR.Hmi.Report.Library;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Hmi.Report.Cli
{
    internal class Program
    {
        /// <summary>
        /// Blanks the current console row and returns to its column 0. Writing a full window width
        /// of spaces moves the cursor to the next row, so it steps back up one; the progress loop
        /// relies on this to overwrite its own line.
        /// </summary>
        private static void ClearLine()
        {
            Console.SetCursorPosition(0, Console.CursorTop);
            Console.Write(new string(' ', Console.WindowWidth));
            Console.SetCursorPosition(0, Console.CursorTop - 1);
        }

        private static int Main(string[] args)
        {
            try
            {
                Console.WriteLine(string.Format("{0} V{1}", Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title, Assembly.GetExecutingAssembly().GetName().Version));
                Console.WriteLine();

                string fileName;

                if (args.Length == 1)
                {
                    // The extension is compared in lower case, so "Report.XML" is accepted; a name
                    // with no extension, such as "out", becomes "out.txt".
                    string extension = Path.GetExtension(args[0]).ToLower(CultureInfo.CurrentCulture);
                    if (string.IsNullOrEmpty(extension))
                    {
                        fileName = Path.ChangeExtension(args[0], ".txt");
                    }
                    else
                    {
                        if (extension != ".xml" && extension != ".txt" && extension != ".html" && extension != ".htm" && extension != ".zip")
                        {
                            Console.WriteLine(Resource.ErrorWrongFileExtension);
                            return 1;
                        }
                        fileName = args[0];
                    }
                }
                else
                {
                    string title = "HMI Report";
                    string path = Environment.CurrentDirectory;
                    try
                    {
                        // The title changes only if both factory values are read; otherwise, or
                        // when the DLL is missing, "HMI Report" stays.
                        if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ModelNumber, ModuleNumber.System, 0, out string name) &&
                            NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.SettingsVersion, ModuleNumber.System, 0, out string version))
                        {
                            title = $"{name}_{version}";
                        }
                    }
                    catch (DllNotFoundException)
                    {
                        //AdiInt.dll is not installed
                    }
                    path = Path.Combine(path, $"{title}.txt");
                    int i = 0;
                    // A counter is added until the name is free: if "HMI Report.txt" exists, the
                    // next try is "HMI Report_0.txt", then "HMI Report_1.txt".
                    while (File.Exists(path))
                    {
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
                        path = path.Replace(fileNameWithoutExtension, $"{title}_{i}");
                        i++;
                    }

                    fileName = path;
                }

                Console.WriteLine($"Create report \"{fileName}\"...");
                HmiReportLib report = new HmiReportLib(fileName);
                // The report runs on the thread pool while this thread polls Progress and
                // CurrentReportGroup every 250 ms.
                Task task = Task.Run(() => report.GenerateReport());
                while (!task.IsCompleted)
                {
                    ClearLine();
                    Console.Write($"{report.Progress}% - Scanning \"{report.CurrentReportGroup}\"...");
                    Thread.Sleep(250);
                }

                ClearLine();
                // A failure of the report task is rethrown here, so it reaches the catch below.
                task.GetAwaiter().GetResult();
                Console.WriteLine($"{report.Progress}%");
                Console.WriteLine(Resource.ReportCreated);

                return 0;
            }
            catch (Exception ex)
            {
                // Any failure, including one rethrown from the report task, prints only its
                // message and gives exit code 1.
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
