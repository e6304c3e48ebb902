/*
 * Builds the UPS section of a diagnostic report from the ADI driver and the registry. Create first
 * passes three guards: a device type must be reported, the UPS status must be readable and not one
 * of its two not-available values, and the UPS communication state must be readable and not in
 * alarm. Only after that does it open the group, so a machine without a working UPS gets no UPS
 * section at all. It then fills categories in a fixed order (status flags, the device's user
 * settings file, the UPS service registry settings, battery temperature, current, voltage and
 * on-battery statistics) and closes the group. Every item follows the writer's sequence of open,
 * write one result, close, and a failed driver read becomes a Failed item carrying the Win32 error
 * text.
 */
namespace VALVINOR.Hmi.Report.Lib
{
  using System;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Runtime.InteropServices;
  using VALVINOR.Adi.Interop;
  using Microsoft.Win32;
  using Properties;

  internal class ReportGroupUps : ReportGroup
  {
    public override string Name { get; protected set; } = Resources.ReportGroupUpsGroupName;

    public ReportGroupUps(ReportWriter report)
      : base(report)
    {
    }

    public override void Create()
    {
      UpsStatus upsStatus;
      DeviceType deviceType;

      // Only the device-type query sits inside the try. A DllNotFoundException there means the
      // driver library could not be loaded, and the group is skipped without output. The later
      // native calls in this class are not wrapped.
      try
      {
        // Only create report group if we are running on Automation 07/09/08
        if (!NativeMethods.AdiGetDeviceType(out deviceType) || deviceType == DeviceType.None)
        {
          return;
        }
      }
      catch (DllNotFoundException)
      {
        // Ignore dependency exception if AdiDevice driver is not available.
        return;
      }

      // Check if upsStatus is available
      if (!NativeMethods.AdiGetHardwareValue(HardwareValue.UpsStatus, out upsStatus) || upsStatus == UpsStatus.NotAvailableAlwaysLost ||
        upsStatus == UpsStatus.NotAvailableButBattActive)
      {
        // Returning here, before AddNewGroup, means a failed read or either not-available status
        // leaves no empty group behind.
        return;
      }

      // Check if no connection to ups
      SensorCommErrorState commStatus;
      // A failed read of the communication state is treated the same as an alarm state, and the
      // whole group is skipped.
      if (!NativeMethods.AdiGetHardwareValue(HardwareValue.UpsCommState, out commStatus) || commStatus == SensorCommErrorState.AlarmState)
      {
        return;
      }

      // Create report group
      report.AddNewGroup(Resources.ReportGroupUpsGroupName, Resources.ReportGroupUpsGroupDescription, Resources.ReportGroupUpsCategoryStatus);

      // Create status
      this.Status();

      // Create user settings
      report.AddNewCategory(Resources.ReportGroupUpsCategoryUserSettings);
      // Status wrote into the category given as the third argument of AddNewGroup. UserSettings
      // and each method after it write into the category opened just before the call, so a
      // category call and its method must stay paired and in this order.
      this.UserSettings();

      // Create system settings
      report.AddNewCategory(Resources.ReportGroupUpsCategorySystemSettings);
      this.SystemSettings();

      // Create temperatures
      report.AddNewCategory(Resources.ReportGroupUpsCategoryTemperatures);
      this.Temperatures();

      // Create currents
      report.AddNewCategory(Resources.ReportGroupUpsCategoryCurrents);
      this.Currents();

      // Create voltages
      report.AddNewCategory(Resources.ReportGroupUpsCategoryVoltages);
      this.Voltages();

      // Create statistics
      report.AddNewCategory(Resources.ReportGroupUpsCategoryStatistics);
      this.Statistics();

      // Close report group
      report.CloseGroup();
    }

    /// <summary>
    /// Reads the UPS status again and writes nine Yes/No items, one per flag. For most flags a set
    /// bit is marked as a sensor alarm. OK is inverted, so its absence is the alarm, and
    /// UsersetFail carries no alarm either way. For example, a status with only OnBatt set gives
    /// Power OK No (alarm), On battery Yes (alarm) and No for the other seven. If the read fails, a
    /// single status item shows the Win32 error text instead.
    /// </summary>
    public void Status()
    {
      UpsStatus upsStatus;
      if (NativeMethods.AdiGetHardwareValue(HardwareValue.UpsStatus, out upsStatus))
      {
        // Power badge
        report.OpenNewItem(Resources.ReportGroupUpsItemPowerOkName);
        if (upsStatus.HasFlag(UpsStatus.OK))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Battery enabled
        report.OpenNewItem(Resources.ReportGroupUpsItemOnBatName);
        if (upsStatus.HasFlag(UpsStatus.OnBatt))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Low Battery
        report.OpenNewItem(Resources.ReportGroupUpsItemLowBatName);
        if (upsStatus.HasFlag(UpsStatus.LowBatt))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Battery failure  
        report.OpenNewItem(Resources.ReportGroupUpsItemBatFailName);
        if (upsStatus.HasFlag(UpsStatus.BatFail))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Battery set lost  
        report.OpenNewItem(Resources.ReportGroupUpsItemBatSetFailName);
        if (upsStatus.HasFlag(UpsStatus.BatSetFail))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Battery polarity reversed      
        report.OpenNewItem(Resources.ReportGroupUpsItemBatPolRevName);
        if (upsStatus.HasFlag(UpsStatus.BatRev))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Battery shut-off set lost 
        report.OpenNewItem(Resources.ReportGroupUpsItemFsetFailName);
        if (upsStatus.HasFlag(UpsStatus.FsetFail))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Setting file failure 
        report.OpenNewItem(Resources.ReportGroupUpsItemUsersetFailName);
        // Unlike the other failure flags, a set UsersetFail is not marked as an alarm.
        // UserSettings uses the same flag to report the settings file as not supported.
        if (upsStatus.HasFlag(UpsStatus.UsersetFail))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Over current failure 
        report.OpenNewItem(Resources.ReportGroupUpsItemOverCurrentAlarmName);
        if (upsStatus.HasFlag(UpsStatus.OverCurrentAlarm))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        // Over temperature failure 
        report.OpenNewItem(Resources.ReportGroupUpsItemBatTempAlarmName);
        if (upsStatus.HasFlag(UpsStatus.TemperatureAlarm))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();
      }
      else
      {
        // Error read status
        report.OpenNewItem(Resources.ReportGroupUpsItemStatusName);
        // The message comes from Marshal.GetLastWin32Error, read immediately after the failed
        // AdiGetHardwareValue call.
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
        report.CloseItem();
      }
    }

    // Layout of the UPS user settings file
    private struct UpsSettings
    {
      /// <summary>
      /// With sequential layout and default packing, the five fields take 8 bytes: two bytes, then
      /// three ushorts at offsets 2, 4 and 6. UserSettings reads exactly Marshal.SizeOf of this
      /// struct from the uploaded file.
      /// </summary>
      public byte Ok;                     // 127
      public byte Special;                // 0=127, 1=255
      public ushort Counter;              // Example: 0xF633
      public ushort LowBatShutdownTime;   // Low Battery Shutdowntime in seconds
      public ushort Reserve;
    }

    /// <summary>
    /// Reports whether the device's custom settings file can be uploaded. There are three outcomes.
    /// Success writes status Supported, the low battery shutdown time and the parsed struct as raw
    /// data. Win32 error 23 writes Not available and stops. Any other error writes only the
    /// raw-data item, marked Failed with the error text. Before any upload, a failed status read or
    /// a set UsersetFail flag each end the method after one status item.
    /// </summary>
    private void UserSettings()
    {
      UpsStatus upsStatus;
      if (!NativeMethods.AdiGetHardwareValue(HardwareValue.UpsStatus, out upsStatus))
      {
        // No upload is attempted when the status cannot be read.
        report.OpenNewItem(Resources.ReportGroupUpsItemUsersetStatusName);
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
        report.CloseItem();
        return;
      }

      // Check if user setting file is disabled
      if (upsStatus.HasFlag(UpsStatus.UsersetFail))
      {
        report.OpenNewItem(Resources.ReportGroupUpsItemUsersetStatusName);
        // With UsersetFail set, the file is reported as not supported without trying the upload.
        report.WriteItemResult(Resources.NotSupported, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
        report.CloseItem();
        return;
      }

      int errorCode = 0;
      // Zeroed so the struct has a defined value on the error paths, where it is never written
      // out.
      var settings = new UpsSettings { Counter = 0, Ok = 0, LowBatShutdownTime = 0, Reserve = 0, Special = 0 };

      // Get user settings from file
      string fileName = Path.GetTempFileName();
      // Path.GetTempFileName creates an empty file, and its path is given to the driver as the
      // upload target. Both branches below delete it afterwards.
      if (NativeMethods.AdiUploadFile(fileName, DeviceDataType.CustomSettingsData, null, IntPtr.Zero))
      {
        // Parse the received user settings
        byte[] fileContents;
        using (BinaryReader reader = new BinaryReader(File.Open(fileName, FileMode.Open)))
        {
          // ReadBytes stops at the end of the file, so a file shorter than 8 bytes yields a
          // shorter array.
          int size = Marshal.SizeOf(typeof(UpsSettings));
          fileContents = reader.ReadBytes(size);
        }

        // Convert the raw data.
        settings = this.ByteToStruct<UpsSettings>(fileContents);

        // Delete temporary file
        File.Delete(fileName);
      }
      else
      {
        // Captured before File.Delete runs, so the code belongs to the upload call.
        errorCode = Marshal.GetLastWin32Error();
        File.Delete(fileName);
      }

      if (errorCode == 0)
      {
        report.OpenNewItem(Resources.ReportGroupUpsItemUsersetStatusName);
        report.WriteItemResult(Resources.Supported, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
        report.CloseItem();

        // Low battery shutdown time
        report.OpenNewItem(Resources.ReportGroupUpsItemLowBatTimeName);
        // Written as the raw ushort, so the shown value ranges from 0 to 65535 seconds.
        report.WriteItemResult(settings.LowBatShutdownTime.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Seconds);
        report.CloseItem();
      }
      else if (errorCode == 23)
      {
        // Error 23 returns before the raw-data item, so this outcome adds only the status item.
        report.OpenNewItem(Resources.ReportGroupUpsItemUsersetStatusName);
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
        report.CloseItem();
        return;
      }

      // Create raw data item
      report.OpenNewItem(Resources.ReportGroupItemRawDataName, Resources.ReportGroupItemRawDataDesc);
      // Reached on success and on any error other than 23. Only success carries hex data.
      if (errorCode != 0)
      {
        report.WriteItemResult(new Win32Exception(errorCode).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }
      else
      {
        // The struct parsed from the file, not the byte array, is handed to ConvertToHex.
        report.WriteItemResult(this.ConvertToHex(settings, true), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
      }

      report.CloseItem();
    }

    /// <summary>
    /// Reads the UPS service Config key under HKLM. If the key is missing, one status item is
    /// written and the method returns. Each Enable value reads as Enabled when its DWORD is above
    /// zero, and its dependent wait or repeat item is written only then. A missing value becomes a
    /// Failed item with empty text, except the BrNotify values, which default to Disabled, No and 2
    /// minutes.
    /// </summary>
    private void SystemSettings()
    {
      // Check user settings
      using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\UPS\Config"))
      {
        if (reg == null)
        {
          report.OpenNewItem(Resources.ReportGroupUpsItemSysSetStatusName);
          report.WriteItemResult("There is no UPS configured in the system.", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
          report.CloseItem();
          return;
        }

        // Shutdown on batt enabled
        report.OpenNewItem(Resources.ReportGroupUpsItemShutdownOnBatEnabledName);
        object value = reg.GetValue("ShutdownOnBatteryEnable");
        if (value != null)
        {
          // Convert.ToUInt32 turns the registry value into a number, and any value above zero
          // reads as Enabled.
          report.WriteItemResult(Convert.ToUInt32(value) > 0 ? Resources.Enabled : Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
        }
        else
        {
          // Because value stays null here, the dependent wait item below is skipped as well.
          report.WriteItemResult(string.Empty, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
        }

        report.CloseItem();

        // value is reused for every lookup. This test still sees ShutdownOnBatteryEnable, and the
        // wait lookup inside the block overwrites it, so each dependent check must stay directly
        // after its own Enable item.
        if (value != null && Convert.ToUInt32(value) > 0)
        {
          // Shutdown on batt time
          report.OpenNewItem(Resources.ReportGroupUpsItemShutdownOnBatTimeName, Resources.ReportGroupUpsItemShutdownOnBatTimeDesc);
          value = reg.GetValue("ShutdownOnBatteryWait");
          if (value != null)
          {
            // ShutdownOnBatteryWait is shown in minutes, while TurnUPSOffWait below is shown in
            // seconds.
            report.WriteItemResult(Convert.ToUInt32(value).ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Minutes);
          }
          else
          {
            report.WriteItemResult(string.Empty, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
          }

          report.CloseItem();
        }

        // UPS turn off enabled
        report.OpenNewItem(Resources.ReportGroupUpsItemUpsTurnOffEnabledName);
        value = reg.GetValue("TurnUPSOffEnable");
        if (value != null)
        {
          report.WriteItemResult(Convert.ToUInt32(value) > 0 ? Resources.Enabled : Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
        }
        else
        {
          report.WriteItemResult(string.Empty, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
        }

        report.CloseItem();

        if (value != null && Convert.ToUInt32(value) > 0)
        {
          // UPS turn off delay
          report.OpenNewItem(Resources.ReportGroupUpsItemUpsTurnOffDelayName, Resources.ReportGroupUpsItemUpsTurnOffDelayDesc);
          value = reg.GetValue("TurnUPSOffWait");
          if (value != null)
          {
            report.WriteItemResult(Convert.ToUInt32(value).ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Seconds);
          }
          else
          {
            report.WriteItemResult(string.Empty, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
          }

          report.CloseItem();
        }

        // Std notification enabled
        report.OpenNewItem(Resources.ReportGroupUpsItemStdNotifyEnabledName, Resources.ReportGroupUpsItemStdNotifyEnabledDesc);
        value = reg.GetValue("NotifyEnable");
        if (value != null)
        {
          report.WriteItemResult(Convert.ToUInt32(value) > 0 ? Resources.Enabled : Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
        }
        else
        {
          report.WriteItemResult(string.Empty, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
        }

        report.CloseItem();

        // Br notification enabled
        report.OpenNewItem(Resources.ReportGroupUpsItemBrNotifyEnabledName, Resources.ReportGroupUpsItemBrNotifyEnabledDesc);
        value = reg.GetValue("BrNotifyEnable");
        if (value != null)
        {
          report.WriteItemResult(Convert.ToUInt32(value) > 0 ? Resources.Enabled : Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
        }
        else
        {
          // A missing BrNotifyEnable counts as Disabled, not as a failure, unlike the other Enable
          // values.
          report.WriteItemResult(Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
        }

        report.CloseItem();

        if (value != null && Convert.ToUInt32(value) > 0)
        {
          // Br notification repeat
          report.OpenNewItem(Resources.ReportGroupUpsItemBrNotifyRepeatEnableName);
          value = reg.GetValue("BrNotifyRepeatEnable");
          if (value != null)
          {
            report.WriteItemResult(Convert.ToUInt32(value) > 0 ? Resources.Yes : Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
          }
          else
          {
            report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
          }

          report.CloseItem();

          // value now holds BrNotifyRepeatEnable, so the repeat time appears only when
          // notification and repeat are both enabled.
          if (value != null && Convert.ToUInt32(value) > 0)
          {
            // Br notification repeat time
            report.OpenNewItem(Resources.ReportGroupUpsItemBrNotifyRepeatTimeName);
            value = reg.GetValue("BrNotifyRepeatTime");
            if (value != null)
            {
              report.WriteItemResult(Convert.ToUInt32(value).ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Minutes);
            }
            else
            {
              // A missing repeat time is shown as 2 minutes, not as a failure.
              report.WriteItemResult("2", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Minutes);
            }

            report.CloseItem();
          }
        }
      }
    }

    /// <summary>
    /// Writes the UPS battery temperature as a whole-degree sbyte formatted with two decimals, so
    /// 25 becomes "25.00". The alarm state comes from a separate AdiGetAlarm call. If that call
    /// fails, the reading is still written and shown as not in alarm.
    /// </summary>
    private void Temperatures()
    {
      // Get battery temperature
      report.OpenNewItem(Resources.ReportGroupUpsItemBatTempName);
      sbyte temp;
      if (NativeMethods.AdiGetTemperature(TemperatureValue.Ups, out temp))
      {
        bool alarm;
        if (!NativeMethods.AdiGetAlarm(AlarmValue.UpsTemperature, out alarm))
        {
          alarm = false;
        }

        report.WriteItemResult(temp.ToString("F2"), alarm ? ReportWriter.ErrorValue.SensorAlarm : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }

    /// <summary>
    /// The driver integer is divided by 1000 and printed with three decimals in the current
    /// culture, so 1500 becomes 1.500 and -250 becomes -0.250 amperes. A successful reading never
    /// carries an alarm.
    /// </summary>
    private void Currents()
    {
      // Battery current
      report.OpenNewItem(Resources.ReportGroupUpsItemBatCurrentName);
      int current;
      if (NativeMethods.AdiGetHardwareValue(HardwareValue.UpsBatteryCurrent, out current))
      {
        report.WriteItemResult($"{current / 1000f:F3}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Ampere);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }

    /// <summary>
    /// Uses the same scaling as Currents, so 12345 is written as 12.345 volts.
    /// </summary>
    private void Voltages()
    {
      // Battery voltage
      report.OpenNewItem(Resources.ReportGroupUpsItemBatVoltName);
      int voltage;
      if (NativeMethods.AdiGetHardwareValue(HardwareValue.UpsBatteryVoltage, out voltage))
      {
        report.WriteItemResult($"{voltage / 1000f:F3}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Volt);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }

    /// <summary>
    /// Writes two driver counters, on-battery cycles and on-battery time, as plain decimals with no
    /// scaling.
    /// </summary>
    private void Statistics()
    {
      // On battery cycles
      report.OpenNewItem(Resources.ReportGroupItemOnBatCyclesName, Resources.ReportGroupItemOnBatCyclesDesc);
      uint statistics;
      if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.UpsOnBatteryCycles, out statistics))
      {
        report.WriteItemResult(statistics.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      // On battery hours
      report.OpenNewItem(Resources.ReportGroupItemOnBatHoursName, Resources.ReportGroupItemOnBatHoursDesc);
      // statistics is refilled by this second read. On failure its earlier value is not shown,
      // since that branch writes only the error text.
      if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.UpsOnBatteryTime, out statistics))
      {
        report.WriteItemResult(statistics.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }
  }
}
