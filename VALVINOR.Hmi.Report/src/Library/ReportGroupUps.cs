/*
 * Adds a UPS section to the report through the shared report writer and describes the UPS settings
 * file it reads. Create first checks through the native interface that the device type is known,
 * that a UPS is detected and that it is linked. If any check fails, or the native library cannot
 * be loaded, Create leaves the report untouched. Otherwise it opens one group and fills five
 * categories in a fixed order: status flags, user settings, system settings from the settings XML
 * file, battery temperature, current and voltage, and statistics. Each item follows the writer's
 * open, write, close pattern, and SettingsData is the shape of the XML file.
 */
using VALVINOR.Adi.Interop;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
  /// <summary> 
  /// ReportGroupUps class.
  /// </summary>
  //---------------------------------------------------------------------------
  class ReportGroupUps : ReportGroup
  {
    #region Properties

    /// <summary>
    /// Group name. The setter is protected, and the initializer uses the same resource text that
    /// Create passes to AddNewGroup as the heading.
    /// </summary>
    public override string Name
    {
      get;
      protected set;
    } = Resources.ReportGroupUpsGroupName;

    #endregion Properties

    #region Constructor

    /// <summary>
    /// Creates a new instance of the ReportGroupUps class.
    /// </summary>
    //-------------------------------------------------------------------------
    public ReportGroupUps(ReportWriter report) : base(report) { }
    #endregion Constructor

    #region Methods

    /// <summary>
    /// Creates a group item.
    /// </summary>
    //-------------------------------------------------------------------------
    override public void Create()
    {
      DeviceType deviceType = 0;

      // Only the device-type check is wrapped. A missing native library surfaces here as
      // DllNotFoundException and is treated like an unknown device, so the whole UPS group is
      // skipped instead of failing the report. The calls that follow are never reached in that
      // case.
      try
      {
        if (!NativeMethods.AdiGetDeviceType(out deviceType) || (deviceType == DeviceType.Unknown))
        {
          return;
        }
      }
      catch (DllNotFoundException)
      {
        return;
      }

      // A failed read counts the same as a false value. With no detected UPS, nothing at all is
      // written for this group.
      if (!NativeMethods.AdiGetHardwareValue(HardwareValue.UpsDetected, out bool value) || !value)
      {
        return;
      }

      // The same variable is reused for the link flag, so a detected but unlinked UPS is also left
      // out of the report.
      if (!NativeMethods.AdiGetHardwareValue(HardwareValue.UpsLinked, out value) || !value)
      {
        return;
      }

      // The status category is passed along with the group, so AddNewGroup writes its heading.
      // Later categories are opened explicitly before their items, and the order of these calls is
      // the order in which they appear in the report.
      report.AddNewGroup(Resources.ReportGroupUpsGroupName, Resources.ReportGroupUpsGroupDescription,
                         Resources.ReportGroupUpsCategoryStatus);
      Status();

      report.AddNewCategory(Resources.ReportGroupUpsCategoryUserSettings);
      UserSettings();

      report.AddNewCategory(Resources.ReportGroupUpsCategorySystemSettings);
      SystemSettings();

      // Temperature, current and voltage items all fall under this one battery-values category, in
      // that order.
      report.AddNewCategory(Resources.ReportGroupUpsCategoryBatValues);
      Temperatures();
      Currents();
      Voltages();

      report.AddNewCategory(Resources.ReportGroupUpsCategoryStatistics);
      Statistics();

      // Ends the group opened by AddNewGroup. Status through Statistics must all run between the
      // two calls so that their items land inside the group.
      report.CloseGroup();
    }

    /// <summary>
    /// Gets item status.
    /// </summary>
    //-------------------------------------------------------------------------
    public void Status()
    {
      UpsStatus status = 0;

      // One read supplies every flag tested below. If it fails, the else branch writes a single
      // status item in place of the ten flag items; that item holds the message for the native
      // last error and is marked Failed.
      if (NativeMethods.AdiGetHardwareValue(HardwareValue.UpsStatus, out status))
      {
        report.OpenNewItem(Resources.ReportGroupUpsItemPowerOkName);

        // Power OK is the only flag here whose presence is the normal case. When it is absent, the
        // item is written as No with a sensor alarm, which sets the writer's alarm state.
        if (status.HasFlag(UpsStatus.PowerOk))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemOnBatName);

        // On battery, like the flags after it, reports a condition, so its Yes carries the sensor
        // alarm and its No is written without a marker.
        if (status.HasFlag(UpsStatus.OnBattery))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemLowBatName);

        if (status.HasFlag(UpsStatus.LowBatteryLevel))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemBatFailName);

        if (status.HasFlag(UpsStatus.BatteryFailure))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemBatSetFailName);

        if (status.HasFlag(UpsStatus.BatterySettingsFailure))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemBatPolRevName);

        if (status.HasFlag(UpsStatus.BatteryPolarityReversed))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemFsetFailName);

        if (status.HasFlag(UpsStatus.FactorySettingsFailure))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemUsersetFailName);

        // For this flag, both Yes and No are written with ErrorValue.No, so neither outcome adds
        // an alarm marker or changes the writer's alarm state.
        if (status.HasFlag(UpsStatus.UserSettingsFailure))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemOverCurrentAlarmName);

        if (status.HasFlag(UpsStatus.OverCurrent))
        {
          report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
        }
        else
        {
          report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
        }

        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemBatTempAlarmName);

        if (status.HasFlag(UpsStatus.BatteryTemperatureExceeded))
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
        report.OpenNewItem(Resources.ReportGroupUpsItemStatusName);
        // The Win32Exception is built only to get the system text for the native last-error code
        // and is never thrown. The item is marked Failed, which sets the writer's error state.
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed,
                               ReportWriter.ItemFormat.String);
        report.CloseItem();
      }
    }

    /// <summary>
    /// Gets user settings.
    /// </summary>
    //-------------------------------------------------------------------------
    private void UserSettings()
    {
      report.OpenNewItem(Resources.ReportGroupUpsItemLowBatTimeName);

      // The low-battery shutdown time is read as a short and written unchanged with the seconds
      // format, so 30 becomes "30 sec" in the text writer. A failed read gives the last-error
      // message instead.
      if (NativeMethods.AdiGetHardwareValue(HardwareValue.UpsLowBatShutdownTime, out short value))
      {
        report.WriteItemResult(value.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No,
                               ReportWriter.ItemFormat.Seconds);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed,
                               ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }

    /// <summary>
    /// Gets system settings.
    /// </summary>
    //-------------------------------------------------------------------------
    private void SystemSettings()
    {
      try
      {
        // Reads the XML at SettingsData.SettingsFilePath into a SettingsData instance. Any
        // exception from this step or from the writes below goes to the catch block.
        ClassToXmlSerializer serializer = new ClassToXmlSerializer(SettingsData.SettingsFilePath, typeof(SettingsData), null);
        serializer.DeserializeFromXml(out SettingsData settingsData);

        report.OpenNewItem(Resources.ReportGroupUpsItemStdNotifyEnabledName,
                           Resources.ReportGroupUpsItemStdNotifyEnabledDesc);
        report.WriteItemResult(settingsData.ShowShutdownNotification ? Resources.Enabled : Resources.Disabled,
                               ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
        report.CloseItem();

        report.OpenNewItem(Resources.ReportGroupUpsItemShutdownOnBatEnabledName);
        report.WriteItemResult(settingsData.OnBatteryShutdownEnable ? Resources.Enabled : Resources.Disabled,
                               ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
        report.CloseItem();

        // The delay item is written only when on-battery shutdown is enabled.
        // OnBatteryShutdownDelaySeconds picks the unit: a delay of 5 with the flag false is
        // formatted as minutes ("5 min" in the text writer), and with the flag true as "5 sec".
        if (settingsData.OnBatteryShutdownEnable)
        {
          report.OpenNewItem(Resources.ReportGroupUpsItemShutdownOnBatTimeName, Resources.ReportGroupUpsItemShutdownOnBatTimeDesc);
          report.WriteItemResult(settingsData.OnBatteryShutdownDelay.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No,
                                settingsData.OnBatteryShutdownDelaySeconds ? ReportWriter.ItemFormat.Seconds :
                                ReportWriter.ItemFormat.Minutes);
          report.CloseItem();
        }

        report.OpenNewItem(Resources.ReportGroupUpsItemUpsTurnOffEnabledName);
        report.WriteItemResult(settingsData.TurnOffUpsEnable ? Resources.Enabled : Resources.Disabled,
                               ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
        report.CloseItem();

        // Likewise, the turn-off delay appears only when turning off the UPS is enabled, and it is
        // always formatted in seconds.
        if (settingsData.TurnOffUpsEnable)
        {
          report.OpenNewItem(Resources.ReportGroupUpsItemUpsTurnOffDelayName,
                             Resources.ReportGroupUpsItemUpsTurnOffDelayDesc);
          report.WriteItemResult(settingsData.TurnOffUpsDelay.ToString(CultureInfo.CurrentCulture),
                                 ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Seconds);
          report.CloseItem();
        }
      }
      catch (Exception)
      {
        // Any exception, such as a missing or unreadable settings file, produces this one
        // informational item with ErrorValue.No, so it adds no error marker and leaves the
        // report's error state unchanged. Items written before the exception stay in the report.
        report.OpenNewItem(Resources.ReportGroupUpsItemSysSetStatusName);
        report.WriteItemResult("There is no UPS configured in the system.",
                               ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
        report.CloseItem();
      }
    }

    /// <summary>
    /// Gets battery temperatures.
    /// </summary>
    //-------------------------------------------------------------------------
    private void Temperatures()
    {
      report.OpenNewItem(Resources.ReportGroupUpsItemBatTempName);

      // The temperature is formatted with two decimals in the current culture. For example, 25.5
      // becomes "25.50", which the text writer extends to "25.50°C / 77.90°F".
      if (NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Temperature,
                                                     ModuleNumber.Cmos, 0, out float value))
      {
        // The alarm state comes from a second read. If that read fails, error is forced to false,
        // so the temperature is still written, just without an alarm marker.
        if (!NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Alarm,
                                                        ModuleNumber.Cmos, 0, out bool error))
        {
          error = false;
        }

        report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), (error ? ReportWriter.ErrorValue.SensorAlarm :
                               ReportWriter.ErrorValue.No), ReportWriter.ItemFormat.DegreeCentigrade);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed,
                               ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }

    /// <summary>
    /// Gets currents.
    /// </summary>
    //-------------------------------------------------------------------------
    private void Currents()
    {
      report.OpenNewItem(Resources.ReportGroupUpsItemBatCurrentName);

      // The integer from the native call is divided by 1000 and shown with three decimals: 1250
      // becomes "1.250" and -800 becomes "-0.800", both with the ampere format.
      if (NativeMethods.AdiGetHardwareValue(HardwareValue.UpsBatteryCurrent, out int value))
      {
        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F3}", value / 1000f),
                               ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Ampere);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed,
                               ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }

    /// <summary>
    /// Gets voltages.
    /// </summary>
    //-------------------------------------------------------------------------
    private void Voltages()
    {
      report.OpenNewItem(Resources.ReportGroupUpsItemBatVoltName);

      // Same scaling as the current: 12345 is written as "12.345" with the volt format, using the
      // decimal separator of the current culture.
      if (NativeMethods.AdiGetHardwareValue(HardwareValue.UpsBatteryVoltage, out int value))
      {
        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F3}", value / 1000f),
                               ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Volt);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message,
                               ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }

    /// <summary>
    /// Gets statistics.
    /// </summary>
    //-------------------------------------------------------------------------
    private void Statistics()
    {
      // Both statistics items pass a description as well as a name.
      report.OpenNewItem(Resources.ReportGroupItemOnBatCyclesName, Resources.ReportGroupItemOnBatCyclesDesc);

      // The on-cycle count is an unsigned integer, written as a plain decimal number.
      if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.OnCycles,
                                                    ModuleNumber.Cmos, 3, out uint value))
      {
        report.WriteItemResult(value.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No,
                               ReportWriter.ItemFormat.Decimal);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed,
                               ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      report.OpenNewItem(Resources.ReportGroupItemOnBatHoursName, Resources.ReportGroupItemOnBatHoursDesc);

      // Hours arrive as a float, and the int cast truncates the whole-hour part. For example, 3.99
      // gives "3h" plus 0.99 × 60 = 59.4, shown as "59min".
      if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.OnHours, ModuleNumber.Cmos, 3,
                                                    out float hours))
      {
        // Fractional hours are split into whole hours and minutes: 2.5 gives "2h 30min". The
        // minutes are rounded to whole minutes.
        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1:0}min", (int)hours, (hours - (int)hours) * 60f),
                               ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed,
                               ReportWriter.ItemFormat.String);
      }

      report.CloseItem();
    }

    #endregion Methods
  }

  /// <summary>
  /// SettingsData class.
  /// </summary>
  //---------------------------------------------------------------------------
  [Serializable]
  public class SettingsData
  {
    #region Variables
    private const bool showShutdownNotificationDefault = false;
    private const bool onBatteryShutdownEnableDefault = false;
    /// <summary>
    /// Initial value of OnBatteryShutdownDelay, so a new SettingsData instance starts at 5.
    /// </summary>
    private const int onBatteryShutdownDelayDefault = 5;
    private const bool onBatteryShutdownDelaySecondsDefault = false;
    private const bool turnOffUpsEnableDefault = false;
    /// <summary>
    /// Initial value of TurnOffUpsDelay, so a new SettingsData instance starts at 180.
    /// </summary>
    private const short turnOffUpsDelayDefault = 180;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the settings file path.
    /// </summary>
    //-------------------------------------------------------------------------
    [XmlIgnore]
    public static string SettingsFilePath
    {
      // Resolves to CommonApplicationData\VALVINOR\ADI\BrAdiUpsSettings.xml.
      get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VALVINOR\\ADI", "BrAdiUpsSettings.xml"); }
    }

    /// <summary>
    /// Gets or sets whether the shutdown notification is shown.
    /// </summary>
    //-------------------------------------------------------------------------
    public bool ShowShutdownNotification
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets whether shutdown on battery operation is enabled.
    /// </summary>
    //-------------------------------------------------------------------------
    public bool OnBatteryShutdownEnable
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the shutdown delay on battery operation.
    /// </summary>
    //-------------------------------------------------------------------------
    public int OnBatteryShutdownDelay
    {
      // The unit depends on OnBatteryShutdownDelaySeconds: the report formats the value as minutes
      // when that flag is false and as seconds when it is true.
      get;
      set;
    } = onBatteryShutdownDelayDefault;

    /// <summary>
    /// Gets or sets whether the shutdown delay is given in seconds.
    /// </summary>
    //-------------------------------------------------------------------------
    public bool OnBatteryShutdownDelaySeconds
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets whether turning off the UPS is enabled.
    /// </summary>
    //-------------------------------------------------------------------------
    public bool TurnOffUpsEnable
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the UPS turn off delay in seconds.
    /// </summary>
    //-------------------------------------------------------------------------
    public short TurnOffUpsDelay
    {
      // Always reported in seconds. The short type caps the value at 32767.
      get;
      set;
    } = turnOffUpsDelayDefault;

    #endregion // Properties
  }
}
