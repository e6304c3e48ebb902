/*
 * Tests the monitoring service against files in a per-process temporary folder: the static
 * constructor redirects the settings, alarms and ADI.ini paths by reflection, points the event
 * log, device, call trace and WMI variables at files there, and writes a healthy device and disk.
 * Settings and Alarms are process-wide singletons that reload on their own thread, so file changes
 * go through SetFile, which rewrites a file until the change is observed, and WaitFor, which polls
 * for up to 10 s. Monitor tests rewrite the device or WMI file, clear the trace and event files,
 * raise every alarm flag, poll once, then read the alarms file, the call trace and the event
 * entries. The last test runs the whole service and stops it, and most tests put back the files
 * they changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using VALVINOR.Adi.Service;
using Xunit;

// The service's singletons (Settings, Alarms) and the device stand-in are per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ServiceTests
{
    /// <summary>
    /// The process id in the name keeps simultaneous test runs apart.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "service-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
    static readonly string SettingsFile = Path.Combine(Dir, "BrAdiSvcSettings.xml"), AlarmsFile = Path.Combine(Dir, "BrAdiSvcAlarms.xml");
    static readonly string Ini = Path.Combine(Dir, "ADI.ini"), Device = Path.Combine(Dir, "device.txt"), Trace = Path.Combine(Dir, "trace.txt"), Wmi = Path.Combine(Dir, "wmi.xml");
    static readonly string Events = Path.Combine(Dir, "events.txt");

    // A device with PC module Cpu (11) item 0, CMOS battery good, UPS ok, panel 0 with module Panel item 0.
    const string Healthy = @"AdiRestoreDefaultSettings = 1
AdiGetHardwareValue:89 = 1
AdiGetSelectedPanel = 0
AdiGetHardwareValue@0:12 = 1
AdiGetHardwareValue:37 = 1
AdiGetHardwareValue:31 = 1
AdiGetModuleName:11 = ""CPU""
AdiGetModuleHardwareValue:1:11:0 = 1
AdiGetModuleTemperatureValue:1:11:0 = 0
AdiGetModuleFanValue:1:11:0 = 0
AdiGetPanelModuleName:0:0 = ""Display""
AdiGetPanelModuleHardwareValue:1:0:0:0 = 1
AdiGetPanelModuleTemperatureValue:1:0:0:0 = 0
";

    // Instead of CommonApplicationData/VALVINOR/ADI, the service's files go to a folder of the test.
    static ServiceTests()
    {
        Directory.CreateDirectory(Dir);
        // The private static paths must be replaced before Settings.Instance or Alarms.Instance
        // first reads them; this static constructor runs before any test of the class.
        typeof(SettingsData).GetField("settingsFilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, SettingsFile);
        typeof(AlarmsData).GetField("alarmsFilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, AlarmsFile);
        typeof(AdiConfigData).GetField("configFilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Ini);
        Environment.SetEnvironmentVariable("EVENTLOG_STANDIN", Events);
        Environment.SetEnvironmentVariable("ADI_STANDIN", Device);
        Environment.SetEnvironmentVariable("ADI_STANDIN_TRACE", Trace);
        Environment.SetEnvironmentVariable("WMI_STANDIN", Wmi);
        // The healthy device and a disk with current value 100, threshold 10, are the baseline
        // every test returns to.
        File.WriteAllText(Device, Healthy);
        File.WriteAllText(Wmi, WmiFile(100));
    }

    // One IDE disk whose SMART attribute 5 has the current value given and threshold 10.
    static string WmiFile(byte current) =>
        "<WMI><Win32_DiskDrive DeviceID='\\\\.\\PHYSICALDRIVE0' PNPDeviceID='IDE\\DISK1' Model='Disk A' InterfaceType='IDE' />" +
        "<MSStorageDriver_FailurePredictStatus InstanceName='IDE\\Disk1_0' PredictFailure='false' />" +
        $"<MSStorageDriver_FailurePredictData InstanceName='IDE\\Disk1_0' VendorSpecific='hex:1000 053200{current:X2}{current:X2}000000000000 00' />" +
        "<MSStorageDriver_FailurePredictThresholds InstanceName='IDE\\Disk1_0' VendorSpecific='hex:1000 050A00000000000000000000' /></WMI>";

    // The watchers reload on their own thread.
    static void WaitFor(Func<bool> condition) =>
        Assert.True(SpinWait.SpinUntil(condition, 10000), "not picked up within 10 s");

    // The service's watcher may still be reading the earlier version (with FileShare.Read): the
    // write can fail, or be read half-written and never again. So it is written until it is seen;
    // a deletion is made again by creating the file first.
    static void SetFile(string path, string content, Func<bool> seen) =>
        WaitFor(() =>
        {
            try
            {
                // For a deletion the file is first written empty, so Delete has a file to remove
                // and the watcher sees a change even if the file was already gone.
                File.WriteAllText(path, content ?? "");
                if (content == null) File.Delete(path);
            }
            catch (IOException)
            {
                // A sharing violation with the watcher's read: WaitFor calls the lambda again.
                return false;
            }
            // Up to 1 s for the change to show; if it does not, the whole write is repeated.
            return SpinWait.SpinUntil(seen, 1000);
        });

    /// <summary>
    /// All flags go true so a test can see which ones a poll resets to false.
    /// </summary>
    static void RaiseAllFlags()
    {
        var alarms = Alarms.Instance;
        alarms.TemperatureAlarm = alarms.PanelTemperatureAlarm = alarms.FanAlarm = alarms.VoltageAlarm = alarms.SmartAlarm = true;
        // The file is read straight after the setters, so a changed flag is written at once, not
        // later.
        Assert.Contains("<SmartAlarm>true", File.ReadAllText(AlarmsFile));
    }

    [Theory]
    [InlineData(new[] { "-install" }, false)]   // Mono's installer finds nothing to install; no service to start
    [InlineData(new[] { "-REMOVE" }, false)]    // not registered: nothing to stop or remove
    [InlineData(new[] { "-install", "x" }, false)]
    [InlineData(new[] { "-start" }, true)]
    public void ProgramHandlesItsArguments(string[] args, bool throws)
    {
        // The entry point runs through reflection, which wraps what it throws, so the original
        // exception is the InnerException.
        var e = Record.Exception(() => typeof(BrAdiSvc).Assembly.EntryPoint.Invoke(null, new object[] { args }));
        // Only "-start" throws, and what it throws is an ArgumentException; the other rows return
        // normally.
        Assert.Equal(throws, e?.InnerException is ArgumentException);
        Assert.Equal(throws, e != null);
    }

    [Theory]
    [InlineData(null, false, 1u)]
    [InlineData("<SettingsData><MonitorEnable>true</MonitorEnable><MonitorPcFans>false</MonitorPcFans><CycleTime>7</CycleTime></SettingsData>", true, 7u)]
    [InlineData("<SettingsData><MonitorEnable>tr", false, 1u)]
    public void SettingsFollowTheFileAndFallBackToDefaults(string content, bool monitorEnable, uint cycleTime)
    {
        var settings = Settings.Instance;
        // A known state with CycleTime 9 first, so the next write is a visible change even when it
        // yields defaults.
        SetFile(SettingsFile, "<SettingsData><MonitorEnable>true</MonitorEnable><CycleTime>9</CycleTime></SettingsData>", () => settings.CycleTime == 9);
        // A missing file and truncated XML both fall back to defaults: MonitorEnable false and
        // CycleTime 1.
        SetFile(SettingsFile, content, () => settings.MonitorEnable == monitorEnable && settings.CycleTime == cycleTime);
        // MonitorPcFans is true by default and false only in the row whose file sets it false.
        Assert.Equal(content == null || cycleTime == 1, settings.MonitorPcFans);
        // PanelCycleTime is absent from every file here and stays 10.
        Assert.Equal(10u, settings.PanelCycleTime);
        // Deleting the file leaves defaults for the next test.
        SetFile(SettingsFile, null, () => !settings.MonitorEnable);
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData("[General]\nDataTransferActive=0\n", false)]
    [InlineData("[General]\nDataTransferActive=1\n", true)]
    [InlineData("[General\nDataTransferActive=1\n", false)]
    public void DataTransferActiveComesFromAdiIni(string content, bool active)
    {
        var settings = Settings.Instance;
        // A missing file and a broken section header both leave DataTransferActive false.
        SetFile(Ini, content, () => settings.DataTransferActive == active);
        // A fresh AdiConfigData reading the same file agrees with the value the watcher loaded.
        Assert.Equal(active, new AdiConfigData().DataTransferActive);
        SetFile(Ini, null, () => !settings.DataTransferActive);
    }

    [Fact]
    public void AlarmsFileIsWrittenOnlyWhenAFlagChanges()
    {
        // With every flag already true and the file deleted, setting FanAlarm true again is no
        // change and writes nothing.
        RaiseAllFlags();
        File.Delete(AlarmsFile);
        Alarms.Instance.FanAlarm = true;
        Assert.False(File.Exists(AlarmsFile));
        // MonitorEnable false: the loops reset the flags
        new AdiMonitor().ResetPcAlarms();
        new AdiMonitor().ResetPanelAlarms();
        new DiskMonitor().ResetAlarms();
        // The resets change flags, so the file is written again with none of them true.
        Assert.DoesNotContain(">true<", File.ReadAllText(AlarmsFile));
    }

    // The event log entries written since the file was deleted, without their time.
    static string[] Entries() =>
        File.Exists(Events) ? File.ReadAllLines(Events).Select(x => x.Split(new[] { '\t' }, 2)[1]).ToArray() : new string[0];

    /// <summary>
    /// Event log name and source; the entries add level, event id and message after these.
    /// </summary>
    const string App = "Application\tADI System Service\t";

    // The device line given overrides the healthy one; then the device is healthy again.
    [Theory]
    [InlineData("AdiGetModuleTemperatureValue:1:11:0 = 0", "TemperatureAlarm", null, null)]
    [InlineData("AdiGetModuleTemperatureValue:1:11:0 = 1", "TemperatureAlarm", App + "Error\t0xC0010005\tComputer CPU 0", App + "Information\t0x40010006\tComputer CPU 0")]
    [InlineData("AdiGetHardwareValue:31 = 257", "VoltageAlarm", App + "Error\t0xC001000F", App + "Information\t0x40010010")]   // UPS PowerOk and OverCurrent
    public void AdiMonitorPollsModulesBatteryUpsAndPanels(string deviceLine, string flag, string alarmEntry, string okEntry)
    {
        File.WriteAllText(Device, Healthy + deviceLine + "\n");
        File.Delete(Trace);
        File.Delete(Events);
        // With all flags true, a healthy row must bring its flag back to false and log no event.
        RaiseAllFlags();
        var monitor = new AdiMonitor();
        // One pass over PC modules, CMOS battery and panels, writing each alarm set after its
        // checks.
        void Poll()
        {
            monitor.CheckPcModules();
            monitor.CheckCmosBattery();
            monitor.WritePcAlarms();
            monitor.CheckPanelModules();
            monitor.WritePanelAlarms();
        }
        Poll();
        var calls = File.ReadAllLines(Trace);
        Assert.Contains("AdiGetModuleTemperatureValue:1:11:0", calls);
        Assert.Contains("AdiGetPanelModuleTemperatureValue:1:0:0:0", calls);
        // The last call before the first panel selection is the read of hardware value 31, so all
        // PC checks come before any panel is selected.
        Assert.Equal("AdiGetHardwareValue:31", calls.TakeWhile(x => !x.StartsWith("AdiSelectPanel")).Last());
        var written = File.ReadAllText(AlarmsFile);
        Assert.Contains("<PanelTemperatureAlarm>false", written);
        // Panel checks reset PanelTemperatureAlarm in every row, since the panel stays healthy.
        Assert.Contains($"<{flag}>{(alarmEntry != null ? "true" : "false")}", written);
        // The healthy first row logs nothing; the others log one error entry.
        Assert.Equal(new[] { alarmEntry }.Where(x => x != null), Entries());
        File.WriteAllText(Device, Healthy);
        Poll();
        Assert.Contains($"<{flag}>false", File.ReadAllText(AlarmsFile));
        // Going back to healthy adds an information entry only where an error was logged.
        Assert.Equal(new[] { alarmEntry, okEntry }.Where(x => x != null), Entries());
    }

    [Theory]
    [InlineData(100, null)]
    [InlineData(5, App + "Error\t0xC0010009\tHarddisk Disk A 5")]
    public void DiskMonitorChecksSmartThroughWmi(byte current, string entry)
    {
        // Current 100 is above threshold 10; current 5 is below it, raising SmartAlarm and logging
        // an error with the disk model.
        File.WriteAllText(Wmi, WmiFile(current));
        File.Delete(Events);
        RaiseAllFlags();
        var monitor = new DiskMonitor();
        monitor.CheckSmartValues();
        monitor.WriteAlarms();
        Assert.Contains("<SmartAlarm>" + (entry != null ? "true" : "false"), File.ReadAllText(AlarmsFile));
        Assert.Equal(new[] { entry }.Where(x => x != null), Entries());
        // The healthy disk is put back for the later tests.
        File.WriteAllText(Wmi, WmiFile(100));
    }

    /// <summary>
    /// Reaches the protected OnStart and OnStop, and reads the three private loop tasks through
    /// reflection.
    /// </summary>
    class Service : BrAdiSvc
    {
        public void Start() => OnStart(null);
        public void Halt() => OnStop();
        public System.Threading.Tasks.Task[] Loops => new[] { "adiMonitorTask", "diskMonitorTask", "adiPanelMonitorTask" }
            .Select(x => (System.Threading.Tasks.Task)typeof(BrAdiSvc).GetField(x, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this)).ToArray();
    }

    [Fact]
    public void ServiceRestoresDefaultsAndPollsUntilATransferOrStop()
    {
        // MonitorEnable true makes the loops poll the device.
        SetFile(SettingsFile, "<SettingsData><MonitorEnable>true</MonitorEnable></SettingsData>", () => Settings.Instance.MonitorEnable);
        File.Delete(Trace);
        var service = new Service();
        service.Start();
        // A second read of hardware value 37 shows that polling has come round again.
        WaitFor(() => File.Exists(Trace) && File.ReadAllLines(Trace).Count(x => x == "AdiGetHardwareValue:37") >= 2);
        // Starting the service restored the device defaults.
        Assert.Contains("AdiRestoreDefaultSettings", File.ReadAllLines(Trace));
        SetFile(Ini, "[General]\nDataTransferActive=1\n", () => Settings.Instance.DataTransferActive);
        // 300 ms lets a pass under way finish; after that the trace must not grow for 1.5 s while
        // a transfer is active.
        Thread.Sleep(300);
        var length = new FileInfo(Trace).Length;
        Thread.Sleep(1500);
        Assert.Equal(length, new FileInfo(Trace).Length);
        // The loops run until the stop, and end without a fault.
        Assert.DoesNotContain(service.Loops, x => x.IsCompleted);
        // Stopping is the only thing that ends the loops, and each one must end without a fault.
        service.Halt();
        WaitFor(() => service.Loops.All(x => x.IsCompleted));
        Assert.DoesNotContain(service.Loops, x => x.IsFaulted);
        // The ini and settings files are deleted again, leaving defaults for the next test.
        SetFile(Ini, null, () => !Settings.Instance.DataTransferActive);
        SetFile(SettingsFile, null, () => !Settings.Instance.MonitorEnable);
    }
}
