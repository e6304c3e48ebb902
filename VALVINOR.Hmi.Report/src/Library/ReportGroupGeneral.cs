/*
 * Builds the report's General group from the native device interface: serial ID, optional key
 * configuration, setting flags and system-data sizes. Create writes nothing if the device type
 * query fails or returns unknown, or if the native library is missing. Otherwise it opens the
 * group with the serial-ID category and calls the helpers in order; Settings and SystemData add
 * their own categories, while Create adds the key-configuration category only when the inherited
 * AutomationPanelsSupported flag is set. Each helper opens and closes its own items, so Create
 * only has to close the group at the end.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
 /// <summary>
 /// Class containing methods to create Hmi report group General.
 /// </summary>
 internal class ReportGroupGeneral : ReportGroup
 {
  /// <summary>
  /// Gets the name of the "General" group.
  /// </summary>
  /// <value>The General group name.</value>
  public override string Name { get; protected set; } = Properties.Resources.ReportGroupGeneralGroupName;

  /// <summary>
  /// Initializes a new instance of the <see cref="ReportGroupGeneral"/> class.
  /// </summary>
  /// <param name="report">The report.</param>
  public ReportGroupGeneral(ReportWriter report) : base(report)
  {
  }

  /// <summary>
  /// Creates the Hmi report group "General".
  /// </summary>
  public override void Create()
  {
   // Only this query is guarded against a missing native library; the group is opened after the
   // check passes, so an early return never leaves a group open.
   try
   {
    DeviceType deviceType = default(DeviceType);
    if (!NativeMethods.AdiGetDeviceType(out deviceType) || deviceType == DeviceType.Unknown)
    {
     return;
    }
   }
   catch (DllNotFoundException)
   {
    return;
   }

   report.AddNewGroup(Properties.Resources.ReportGroupGeneralGroupName,
    Properties.Resources.ReportGroupGeneralGroupDescription,
    Properties.Resources.ReportGroupGeneralCategoryUserSerialId,
    null);
   
   UserSerialId();

   // The key-configuration category is added here rather than in KeyConfiguration, so category and
   // items are both skipped together.
   if (AutomationPanelsSupported)
   {
    report.AddNewCategory(Properties.Resources.ReportGroupGeneralCategoryKeyConfiguration, null);
    KeyConfiguration();
   }
   
   Settings();
   SystemData();

   report.CloseGroup();
  }
  
  // USER SERIAL ID
  private void UserSerialId()
  {
   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemSerialIdName,
    Properties.Resources.ReportGroupGeneralItemSerialIdDesc);
   
   if (NativeMethods.AdiGetUserSerialId(out int id))
   {
    // X8 prints the 32-bit value as eight uppercase hex digits with leading zeros, followed by h:
    // 42 gives 0000002Ah and -1 gives FFFFFFFFh.
    report.WriteItemResult($"{id:X8}h", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
   }
   else
   {
    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
   }

   report.CloseItem();
  }

  // KEY CONFIGURATION

  private void KeyConfiguration()
  {
   // The validity item stays open across the query below; each of the three paths (valid, invalid,
   // query error) writes a result into it and closes it.
   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemKeyCfgValidName,
    Properties.Resources.ReportGroupGeneralItemKeyCfgValidDesc);

   // configuration available

   if (NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.State, out bool valid))
   {
    // Only a valid configuration gets the five detail items that follow.
    if (valid)
    {
     // valid

     report.WriteItemResult(Properties.Resources.Valid, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.ValidInvalid);
     report.CloseItem();

     report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemKeyCfgVersionName, null);
     // Each detail read is independent: a failure writes that item's system message with the
     // Failed mark and moves on to the next item.
     if (NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.SettingsVersion, out string strKeyVersion))
     {
      report.WriteItemResult(strKeyVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
     }
     else
     {
      report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
     }
     report.CloseItem();
     
     report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemKeyCfgBuildDateName, null);
     if (NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.BuildDate, out string strKeyBuildDate))
     {
      report.WriteItemResult(strKeyBuildDate, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
     }
     else
     {
      report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
     }
     report.CloseItem();
     
     report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemKeyCfgUserInfoName, null);
     if (NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.UserInfo, out string strKeyUserInfo))
     {
      // A null or empty user string is shown as not available rather than as a blank result.
      report.WriteItemResult(string.IsNullOrEmpty(strKeyUserInfo) ? Properties.Resources.NotAvailable : strKeyUserInfo,
       ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
     }
     else
     {
      report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
     }
     report.CloseItem();
     
     report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemKeyCfgKeyLayerName,
      Properties.Resources.ReportGroupGeneralItemKeyCfgKeyLayerDesc);
     if (NativeMethods.AdiGetKeyLayer(out byte keyLayer))
     {
      report.WriteItemResult(keyLayer.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
     }
     else
     {
      report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
     }
     report.CloseItem();

     report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemKeyCfgKeyLayerModeName,
      Properties.Resources.ReportGroupGeneralItemKeyCfgKeyLayerModeDesc);
     KeyLayerMode keyLayerMode = default(KeyLayerMode);
     if (NativeMethods.AdiGetKeyLayerMode(out keyLayerMode))
     {
      // Enum.ToString yields the member name, or the number for a value with no named member.
      report.WriteItemResult(keyLayerMode.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
     }
     else
     {
      report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
     }
     report.CloseItem();
     
     // Returning here keeps control from reaching the error path at the end, which would write
     // into the validity item already closed.
     return;
    }
    
    // not valid

    report.WriteItemResult(Properties.Resources.Invalid, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.ValidInvalid);
    report.CloseItem();
    return;
   }
   
   // error
  
   report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
   report.CloseItem();
  }
  
  // SETTINGS

  private void Settings()
  {
   // Each of the five flags below follows the same pattern: enabled or disabled text on success,
   // or the system message with the Failed mark on failure.
   report.AddNewCategory(Properties.Resources.ReportGroupGeneralCategorySettings, null);

   // power management extender mode

   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemPmeModeName, null);
   if (NativeMethods.AdiGetFactoryValue(FactoryValue.PmeMode, out bool enabled))
   {
    // For power management extender, power extender and update mode, enabled carries a Warning
    // mark; the real-time and hypervisor flags report enabled without one.
    report.WriteItemResult(enabled ? Properties.Resources.Enabled : Properties.Resources.Disabled, enabled ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
   }
   else
   {
    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
   }
   report.CloseItem();
   
   // power extender mode

   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemPxeModeName, null);
   // The same enabled variable is reused as each out argument, and every call assigns it, so no
   // earlier value carries over.
   if (NativeMethods.AdiGetFactoryValue(FactoryValue.PxeMode, out enabled))
   {
    report.WriteItemResult(enabled ? Properties.Resources.Enabled : Properties.Resources.Disabled, enabled ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
   }
   else
   {
    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
   }
   report.CloseItem();

   // update mode

   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemUpdateModeName, null);
   if (NativeMethods.AdiGetFactoryValue(FactoryValue.UpdateMode, out enabled))
   {
    report.WriteItemResult(enabled ? Properties.Resources.Enabled : Properties.Resources.Disabled, enabled ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
   }
   else
   {
    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
   }
   report.CloseItem();
   
   // real-time environment (RTOS-32)

   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemRealtimeEnvironmentName, null);
   if (NativeMethods.AdiGetFactoryValue(FactoryValue.RealtimeEnvironment, out enabled))
   {
    report.WriteItemResult(enabled ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
   }
   else
   {
    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
   }
   report.CloseItem();

   // hypervisor mode

   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemHypervisorEnvironmentName, null);
   if (NativeMethods.AdiGetFactoryValue(FactoryValue.HypervisorEnvironment, out enabled))
   {
    report.WriteItemResult(enabled ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
   }
   else
   {
    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
   }
   report.CloseItem();

  }

  // SYSTEM DATA

  private void SystemData()
  {
   report.AddNewCategory(Properties.Resources.ReportGroupGeneralCategorySystemData, null);

   // standard system data 

   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemSystemDataName, null);
   // GetTempFileName creates an empty file and returns its path; the upload writes into it, and
   // the item reports the resulting length, e.g. a 4096-byte file is written as 4096 in Bytes
   // format.
   string tmpFile = Path.GetTempFileName();
   if (NativeMethods.AdiUploadFile(tmpFile, DeviceDataType.System, null, IntPtr.Zero))
   {
    report.WriteItemResult(new FileInfo(tmpFile).Length.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Bytes);
   }
   else
   {
    // A failed upload is shown as not available with no error mark and without reading the last
    // error, unlike the failures in Settings.
    report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
   }
   // The temporary file is deleted whichever branch ran, so only its size remains in the report.
   File.Delete(tmpFile);
   report.CloseItem();

   // extended system data 

   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemSystemData2Name, null);
   // Each data type gets a new temporary file, so each size reflects only its own upload.
   tmpFile = Path.GetTempFileName();
   if (NativeMethods.AdiUploadFile(tmpFile, DeviceDataType.System2, null, IntPtr.Zero))
   {
    report.WriteItemResult(new FileInfo(tmpFile).Length.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Bytes);
   }
   else
   {
    report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
   }
   File.Delete(tmpFile);
   report.CloseItem();

   // PS user settings 

   report.OpenNewItem(Properties.Resources.ReportGroupGeneralItemSystemData3Name, null);
   tmpFile = Path.GetTempFileName();
   if (NativeMethods.AdiUploadFile(tmpFile, DeviceDataType.System3, null, IntPtr.Zero))
   {
    report.WriteItemResult(new FileInfo(tmpFile).Length.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Bytes);
   }
   else
   {
    report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
   }
   File.Delete(tmpFile);
   report.CloseItem();

  }
 }
}
