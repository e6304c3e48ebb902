/*
 * Exercises the report library: hex dumps through a subclass that reaches ConvertToHex, the
 * closing line and footer state of the text and XML writers, the file-extension check of
 * HmiReportLib, and single report groups run against a device description file. The group tests go
 * through TextReport, which writes the device file, points ADI_STANDIN at it and returns the lines
 * of a text report. The static constructor sets MONO_REGISTRY_PATH to a fresh temporary folder
 * before any test touches the registry. Most tests work in their own GUID-named temporary folder
 * or file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VALVINOR.Hmi.Report.Library;
using Xunit;

public class ReportTests
{
    /// <summary>
    /// Gives the tests a way to call ConvertToHex of ReportGroup; the constructor is private, so no
    /// instance is made and only the static Of is used, while the overrides only satisfy the base
    /// class.
    /// </summary>
    class Hex : ReportGroup
    {
        Hex() : base(null) { }
        public override string Name { get; protected set; }
        public override void Create() { }
        public static string Of(byte[] data, bool printable) => ConvertToHex(data, printable);
    }

    /// <summary>
    /// StringSplitOptions.None keeps empty lines, so the line counts asserted below include every
    /// line the dump produced.
    /// </summary>
    static string[] Lines(string s) => s.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

    /// <summary>
    /// Rows traced: 300 bytes of 0x11 need 19 rows of 16 (the last holding 12), and 1024 − 300 =
    /// 724 are summarised; an all-fill buffer of 512 still shows 256 bytes in 16 rows and
    /// summarises the other 256; at exactly 256 nothing is left over, so the last line is the row
    /// at offset F0.
    /// </summary>
    [Theory]
    [InlineData(0xFF, 300, 1024, 19, "(remaining 724 bytes are FF)")]
    [InlineData(0x00, 300, 1024, 19, "(remaining 724 bytes are 00)")]
    [InlineData(0xFF, 0, 512, 16, "(remaining 256 bytes are FF)")]
    [InlineData(0xFF, 0, 256, 16, "0000F0 FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF")]
    public void ConvertToHexSummarisesTrailingRunBeyond256Bytes(byte fill, int data, int size, int rows, string last)
    {
        // 0x11 differs from both fill values, so the trailing run begins exactly at index data.
        var bytes = Enumerable.Range(0, size).Select(i => i < data ? (byte)0x11 : fill).ToArray();
        var lines = Lines(Hex.Of(bytes, false));
        Assert.Equal(last, lines.Last());
        // One header line comes before the rows, plus one more when the dump ends with the
        // "(remaining ...)" note.
        Assert.Equal(1 + rows + (last.StartsWith("(") ? 1 : 0), lines.Length);
    }

    [Fact]
    public void ConvertToHexPadsShortLastLine()
    {
        var bytes = Enumerable.Range(0x41, 18).Select(i => (byte)i).ToArray();
        var lines = Lines(Hex.Of(bytes, true));
        // lines[0] is the header, so the first row of bytes is lines[1]; printable adds the bytes
        // as characters after the hex.
        Assert.Equal("000000 41 42 43 44 45 46 47 48 49 4A 4B 4C 4D 4E 4F 50 ABCDEFGHIJKLMNOP", lines[1]);
        // The second row holds 2 of 16 bytes; the 14 missing bytes take three columns each, 42
        // spaces, so the characters line up under those of the first row.
        Assert.Equal("000010 51 52" + new string(' ', 42) + " QR", lines[2]);
    }

    [Theory]
    [InlineData(false, false, false, "*** Report end ***", "Completed")]
    [InlineData(true, false, false, "*** Report contains alarms ***", "Completed with alarms")]
    [InlineData(false, true, false, "*** Report contains errors ***", "Completed with errors")]
    [InlineData(true, true, false, "*** Report contains alarms and errors ***", "Completed with alarms and errors")]
    [InlineData(true, true, true, "*** Report aborted by the user ***", "Aborted by the user")]
    public void WritersCloseWithReportState(bool alarm, bool error, bool abort, string text, string xml)
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string txtFile = Path.Combine(dir, "r.txt"), xmlFile = Path.Combine(dir, "r.xml");
        // Both writers get the same calls; the text writer ends with a line naming the state, the
        // XML writer puts it in Footer/State and leaves an .xsl file beside the report.
        foreach (ReportWriter w in new ReportWriter[] { new TextReportWriter(txtFile), new XmlReportWriter(xmlFile) })
        {
            w.Create();
            w.AddNewGroup("Group", "Description");
            Item(w, "ok", ReportWriter.ErrorValue.No);
            if (alarm) Item(w, "alarm", ReportWriter.ErrorValue.SensorAlarm);
            if (error) Item(w, "error", ReportWriter.ErrorValue.Failed);
            w.CloseGroup();
            // In the last row abort comes on top of alarms and errors, and the expected texts show
            // it outranks both.
            if (abort) w.Abort();
            w.CloseReportFile();
        }
        Assert.Equal(text, File.ReadAllLines(txtFile).Last());
        Assert.Equal(xml, XDocument.Load(xmlFile).Root.Element("Footer").Element("State").Value);
        Assert.True(File.Exists(Path.ChangeExtension(xmlFile, "xsl")));
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// One item with result "1" in decimal format and the error value given.
    /// </summary>
    static void Item(ReportWriter w, string name, ReportWriter.ErrorValue e)
    {
        w.OpenNewItem(name);
        w.WriteItemResult("1", e, ReportWriter.ItemFormat.Decimal);
        w.CloseItem();
    }

    [Theory]
    [InlineData("report.doc", false)]
    [InlineData("report", false)]
    [InlineData("REPORT.XML", true)]
    public void ReportRefusesWrongExtension(string file, bool accepted)
    {
        // Record.Exception returns null when the constructor succeeds; only the .xml extension
        // passes, in any case, and a missing extension is refused like a wrong one.
        var e = Record.Exception(() => new HmiReportLib(file));
        Assert.Equal(accepted, e == null);
        if (!accepted) Assert.IsType<ArgumentException>(e);
    }

    // The report groups given, run on a device file of the test into a text report; its lines.
    static string[] TextReport(string device, params Func<ReportWriter, ReportGroup>[] groups)
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        File.WriteAllText(Path.Combine(dir, "device.txt"), device);
        // The environment variable is process-wide, so groups read the device file of the latest
        // call.
        Environment.SetEnvironmentVariable("ADI_STANDIN", Path.Combine(dir, "device.txt"));
        var file = Path.Combine(dir, "r.txt");
        using (var w = new TextReportWriter(file))
        {
            w.Create();
            // Each group is built on the writer and created in the order given.
            foreach (var group in groups)
                group(w).Create();
            w.CloseReportFile();
        }
        return File.ReadAllLines(file);
    }

    // Mono keeps its registry (HKLM) in the folder named by MONO_REGISTRY_PATH.
    static ReportTests() =>
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName);

    /// <summary>
    /// Base device description shared by the group tests; each test appends the lines it needs.
    /// </summary>
    const string Device = "AdiGetDeviceType = 26\nAdiGetHardwareValue:89 = 1\nAdiGetSelectedPanel = 0\n";

    [Theory]
    [InlineData("1", "Synchronized: Supported")]
    [InlineData("0", "Synchronized: Not supported")]
    public void HypervisorSyncReadsSupportedOrNot(string value, string line)
    {
        // Under Mono this key lands in the folder set by the static constructor.
        using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AdiDriver"))
        {
            key.SetValue("InstallLocation", "/opt/adi");
            key.SetValue("DisplayVersion", "3.10");
            key.SetValue("InstallDate", "20240318");
        }
        // Only the firmware value appended here differs between the rows, and it alone chooses the
        // line expected.
        Assert.Contains(line, TextReport(Device + "AdiGetFirmwareValue:37 = " + value + "\n", w => new ReportGroupBrDriversAndTools(w)));
    }

    // Panel 0 is linked but not local: its Panel module writes only the status group, closed
    // before the next group, as every group is.
    [Fact]
    public void LinkedPanelGetsAClosedStatusGroup()
    {
        var lines = TextReport(Device + "AdiSelectPanel:0 = 1\nAdiGetHardwareValue:13 = 1\nAdiGetHardwareValue:88 = 0\nAdiGetPanelModuleName:0:0 = \"Display unit\"\nAdiGetFanValue:0 = 30\n",
            w => new ReportGroupPanelModule(w, 0, VALVINOR.Adi.Interop.PanelModuleNumber.Panel), w => new ReportGroupFan(w));
        // Indices of the group headers, the lines starting with "--- ".
        var groups = lines.Select((line, i) => (line, i)).Where(x => x.line.StartsWith("--- ")).Select(x => x.i).ToArray();
        // The first two non-empty lines from the panel header: the header, then Status.
        Assert.Equal(new[] { "--- Panel_Display unit ---", "Status" }, lines.Skip(groups[0]).Where(x => x != "").Take(2));
        // Two headers: the panel group and the fan group.
        Assert.Equal(2, groups.Length);
        // An empty line just before the fan header marks the panel group as closed.
        Assert.Equal("", lines[groups[1] - 1]);
    }

    // The UPS tool may hold its settings open for reading only: they are still read, not taken
    // for defaults.
    [Fact]
    public void UpsSettingsAreReadWhileOpenForReadingElsewhere()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        File.WriteAllText(file, "<SettingsData><OnBatteryShutdownEnable>true</OnBatteryShutdownEnable></SettingsData>");
        SettingsData settings;
        // This handle lets others only read, so deserialising succeeds only if it opens the file
        // for reading and shares reading.
        using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            new ClassToXmlSerializer(file, typeof(SettingsData), null).DeserializeFromXml(out settings);
        Assert.True(settings.OnBatteryShutdownEnable);
    }
}
