/*
 * Each test writes a device file whose lines read "function[:arg…] = value", points ADI_STANDIN at
 * it, and calls the NativeMethods wrappers. It checks both the bool result and the out values. A
 * value is a number, a quoted string or a hex: byte list. As PanelSelectAndLock shows, a key
 * ending in @1 is read once panel 1 is selected. Setters change what later getters return, and a
 * function with no line in the file fails with a last error. One device file serves each test, so
 * every test starts from only the lines it names.
 */
using System;
using System.IO;
using VALVINOR.Adi.Interop;
using Xunit;

namespace VALVINOR.Adi.Interop.Tests
{
    /// <summary>
    /// Calls the public NativeMethods against device files of the ADI stand-in (stubs/adi).
    /// </summary>
    public class NativeMethodsTests
    {
        /// <summary>
        /// Gives each call a new file name and returns the path, which FileUploadAndDownload uses
        /// to name a neighbouring file. ADI_STANDIN is process-wide, but xUnit runs the tests of
        /// one class one at a time, so each test reads its own file.
        /// </summary>
        private static string Device(params string[] lines)
        {
            var file = Path.Combine(Path.GetTempPath(), "adi-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, lines);
            Environment.SetEnvironmentVariable("ADI_STANDIN", file);
            return file;
        }

        [Fact]
        public void DeviceIdentityAndHardwareFirmwareFactoryValues()
        {
            Device("AdiGetDeviceType = 26", "AdiGetHardwareValue:16 = 12", "AdiGetFirmwareValue:21 = \"R1.14\"",
                "AdiGetFactoryValue:17 = hex:0102A2C4");
            // The buffer holds six bytes while the hex value gives four; the expected array shows
            // the last two stay zero.
            var settings = new byte[6];
            Assert.True(NativeMethods.AdiGetDeviceType(out DeviceType type));
            Assert.Equal(DeviceType.Ppc2200, type);
            Assert.True(NativeMethods.AdiGetHardwareValue(HardwareValue.CpuBoardType, out CpuBoardType board));
            Assert.Equal(CpuBoardType.BDW, board);
            Assert.True(NativeMethods.AdiGetFirmwareValue(FirmwareValue.BiosVersion, out string bios));
            Assert.Equal("R1.14", bios);
            Assert.True(NativeMethods.AdiGetFactoryValue(FactoryValue.Settings, settings));
            Assert.Equal(new byte[] { 1, 2, 0xA2, 0xC4, 0, 0 }, settings);
        }

        [Fact]
        public void TemperaturesVoltagesAlarmsAndFans()
        {
            // The -5 shows a negative temperature survives into the sbyte. The voltage comes back
            // as the raw 24010, unscaled.
            Device("AdiGetTemperature:0 = -5", "AdiGetVoltage:1 = 24010", "AdiGetAlarm:4 = 1", "AdiGetFanValue:0 = 30");
            Assert.True(NativeMethods.AdiGetTemperature(TemperatureValue.CpuInternal, out sbyte temperature));
            Assert.Equal(-5, temperature);
            Assert.True(NativeMethods.AdiGetVoltage(VoltageValue.DC, out int voltage));
            Assert.Equal(24010, voltage);
            Assert.True(NativeMethods.AdiGetAlarm(AlarmValue.CaseFan1, out bool alarm));
            Assert.True(alarm);
            Assert.True(NativeMethods.AdiGetFanValue(FanValue.MinimumSpeed, out byte speed));
            Assert.Equal(30, speed);
        }

        [Fact]
        public void Statistics()
        {
            Device("AdiGetStatisticsValue:0 = 412", "AdiGetStatisticsValue:1 = 8760.5");
            // One function with two out types: the uint overload reads 412 and the float overload
            // parses 8760.5.
            Assert.True(NativeMethods.AdiGetStatisticsValue(StatisticsValue.PowerOnCycles, out uint cycles));
            Assert.Equal(412u, cycles);
            Assert.True(NativeMethods.AdiGetStatisticsValue(StatisticsValue.PowerOnHours, out float hours));
            Assert.Equal(8760.5f, hours);
        }

        [Fact]
        public void PanelSelectAndLock()
        {
            // Panel 0 reads the plain AdiIsPanelLocked line. After AdiSelectPanel(1) the @1 line
            // applies, and AdiLockPanel(false, Selected) then turns the read back to unlocked.
            Device("AdiGetSelectedPanel = 0", "AdiIsPanelLocked = 0", "AdiIsPanelLocked@1 = 1");
            Assert.True(NativeMethods.AdiIsPanelLocked(out bool locked));
            Assert.False(locked);
            Assert.True(NativeMethods.AdiSelectPanel(1));
            Assert.True(NativeMethods.AdiGetSelectedPanel(out byte panel));
            Assert.Equal(1, panel);
            Assert.True(NativeMethods.AdiIsPanelLocked(out locked));
            Assert.True(locked);
            Assert.True(NativeMethods.AdiLockPanel(false, PanelLockMode.Selected));
            Assert.True(NativeMethods.AdiIsPanelLocked(out locked));
            Assert.False(locked);
        }

        [Fact]
        public void KeysAndLeds()
        {
            Device("AdiGetKeyCount = 16", "AdiGetKey:3 = 1", "AdiGetKeyMatrix = hex:08", "AdiGetLed:0:5 = 3");
            // KeyMatrixSize sizes the buffer; hex:08 fills only its first byte.
            var matrix = new byte[NativeMethods.KeyMatrixSize];
            Assert.True(NativeMethods.AdiGetKeyCount(out byte count));
            Assert.Equal(16, count);
            Assert.True(NativeMethods.AdiGetKey(3, out bool pressed));
            Assert.True(pressed);
            Assert.True(NativeMethods.AdiGetKeyMatrix(matrix));
            Assert.Equal(8, matrix[0]);
            // The two arguments fill the key's fields in call order, giving AdiGetLed:0:5.
            Assert.True(NativeMethods.AdiGetLed(0, 5, out LedState led));
            Assert.Equal(LedState.On, led);
        }

        [Fact]
        public void DisplayBrightnessSetThenGet()
        {
            Device("AdiGetDisplayBrightness = 80");
            // The getter returns the 35 written by the setter, not the 80 from the file.
            Assert.True(NativeMethods.AdiSetDisplayBrightness(35));
            Assert.True(NativeMethods.AdiGetDisplayBrightness(out byte percent));
            Assert.Equal(35, percent);
        }

        [Fact]
        public void Watchdog()
        {
            // AdiToggleWatchdog needs its own line in the file to succeed.
            Device("AdiGetWatchdogValue:1 = 60000", "AdiToggleWatchdog = 1");
            Assert.True(NativeMethods.AdiGetWatchdogValue(WatchdogValue.MaximumTime, out int time));
            Assert.Equal(60000, time);
            Assert.True(NativeMethods.AdiToggleWatchdog());
        }

        [Fact]
        public void ModuleAndPanelModuleValues()
        {
            Device("AdiGetModuleFactoryValue:5:0:0 = \"5PPC2200\"", "AdiGetModuleTemperatureValue:0:11:0 = 48.5",
                "AdiGetModuleTemperatureValue:1000:11:0 = hex:38220000000000000C0078000000020000004700",
                "AdiGetModuleFanValue:1000:8:0 = hex:342100009C010000",
                "AdiGetPanelModuleTemperatureValueEx:0:0:0:1 = 36.5, 1");
            Assert.True(NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ModelNumber, ModuleNumber.System, 0, out string model));
            Assert.Equal("5PPC2200", model);
            Assert.True(NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Temperature, ModuleNumber.Cpu, 0, out float temperature));
            Assert.Equal(48.5f, temperature);
            // The same function returns a float for Temperature and a TemperatureLog struct,
            // filled from the hex bytes, for Log; the expected array lists min's fields, then
            // max's.
            Assert.True(NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Log, ModuleNumber.Cpu, 0, out TemperatureLog log));
            Assert.Equal(new object[] { 8760u, 0u, (short)12, 120u, 2u, (short)71 },
                new object[] { log.min.logHours, log.min.alarmHours, log.min.Temp, log.max.logHours, log.max.alarmHours, log.max.Temp });
            Assert.True(NativeMethods.AdiGetModuleFanValue(ModuleFanValue.Log, ModuleNumber.Fan, 0, out FanLog fanLog));
            Assert.Equal(new[] { 8500u, 412u, 0u, 0u }, new[] { fanLog.onHours, fanLog.onCycles, fanLog.lowAlarmHours, fanLog.fatalAlarmHours });
            // The value "36.5, 1" feeds both outputs: the temperature and a state whose Ok is
            // true.
            Assert.True(NativeMethods.AdiGetPanelModuleTemperatureValueEx(ModuleTemperatureValueEx.Temperature, 0, PanelModuleNumber.Panel, 1, out float panelTemperature, out TemperatureState state));
            Assert.Equal(36.5f, panelTemperature);
            Assert.True(state.Ok);
        }

        [Fact]
        public void FileUploadAndDownload()
        {
            var device = Device("AdiUploadFile:35 = hex:53595301");
            var file = device + ".bin";
            var progress = 0;
            // The upload writes the device bytes to the file and reports progress, which ends at
            // 100.
            Assert.True(NativeMethods.AdiUploadFile(file, DeviceDataType.System, (percent, param) => progress = percent, IntPtr.Zero));
            Assert.Equal(100, progress);
            Assert.Equal(new byte[] { 0x53, 0x59, 0x53, 1 }, File.ReadAllBytes(file));
            File.WriteAllBytes(file, new byte[] { 9, 8, 7 });
            // Round trip: download new bytes as System2, delete the local file, then upload
            // System2 to get the same bytes back. A null progress callback is accepted.
            Assert.True(NativeMethods.AdiDownloadFile(file, DeviceDataType.System2, null, IntPtr.Zero));
            File.Delete(file);
            Assert.True(NativeMethods.AdiUploadFile(file, DeviceDataType.System2, null, IntPtr.Zero));
            Assert.Equal(new byte[] { 9, 8, 7 }, File.ReadAllBytes(file));
        }

        [Fact]
        public void MissingValueFailsWithNotSupported()
        {
            Device("AdiGetDeviceType = 26");
            // With no voltage line, the call returns false and the last error is 50, the value of
            // Win32ErrorCode.AdiNotSupported.
            Assert.False(NativeMethods.AdiGetVoltage(VoltageValue.Cpu, out int _));
            Assert.Equal(50, NativeMethods.AdiGetLastError());
        }

        [Fact]
        public void SetLanguageThroughKernel32()
        {
            // Writes no device file of its own and expects the call to succeed anyway.
            Assert.True(NativeMethods.AdiSetLanguage(LanguageValue.German));
        }
    }
}
