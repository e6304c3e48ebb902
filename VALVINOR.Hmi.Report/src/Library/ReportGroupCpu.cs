/*
 * Builds the report's CPU group: Create opens the group, writes processor details read through
 * WMI, adds readings from the native device interface where available, and closes the group.
 * CpuInfo writes name, caption, vendor, clock speed and core count for each Win32_Processor
 * instance, plus a board-type item per processor when the device type is known. Temperature adds a
 * temperature category only when a reading succeeds or fails with an error other than the
 * invalid-parameter code. Both helpers catch a missing native library, so the WMI items still
 * appear and the group still closes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Management;
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
 /// <summary>
 /// Class containing methods to create Hmi report group Cpu.
 /// </summary>
 internal class ReportGroupCpu : ReportGroup
 {
  /// <summary>
  /// Gets the name of the "Cpu" group.
  /// </summary>
  /// <value>The Cpu group name.</value>
  public override string Name { get; protected set; } = Properties.Resources.ReportGroupCpuGroupName;
  
  /// <summary>
  /// Initializes a new instance of the <see cref="ReportGroupCpu"/> class.
  /// </summary>
  /// <param name="report">The report.</param>
  public ReportGroupCpu(ReportWriter report) : base(report)
  {
  }

  /// <summary>
  /// Creates the Hmi report group "Cpu".
  /// </summary>
  public override void Create()
  {
   // The group is opened without any device check, unlike the General and DVI groups, so the WMI
   // items are reported even when the native device interface is absent.
   report.AddNewGroup(Properties.Resources.ReportGroupCpuGroupName,
    Properties.Resources.ReportGroupCpuGroupDescription,
    Properties.Resources.ReportGroupCpuCategoryId,
    null);
   
   CpuInfo();
   Temperature();

   report.CloseGroup();
  }
  
  // SYSTEM INFORMATION
  private void CpuInfo()
  {
   // get information about the CPU
   using (ManagementObjectSearcher searcher =
    new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_Processor")))
   using (ManagementObjectCollection processors = searcher.Get())
   {
    // Each processor object is disposed at the end of its own iteration, while the searcher and
    // collection are disposed after the loop; a machine reporting two processors gets two full
    // sets of items.
    foreach (ManagementObject processor in processors)
    using (processor)
    {
     // CPU name
     report.OpenNewItem(Properties.Resources.ReportGroupCpuItemCpuNameName, null);
     report.WriteItemResult(processor["Name"].ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
     report.CloseItem();
     
     // CPU ID
     report.OpenNewItem(Properties.Resources.ReportGroupCpuItemCpuIdName, null);
     report.WriteItemResult(processor["Caption"].ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
     report.CloseItem();
     
     // CPU vendor
     report.OpenNewItem(Properties.Resources.ReportGroupCpuItemVendorName, null);
     report.WriteItemResult(processor["Manufacturer"].ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
     report.CloseItem();
     
     // CPU speed
     report.OpenNewItem(Properties.Resources.ReportGroupCpuItemSpeedName, null);
     // MaxClockSpeed is written as the raw WMI number with the Mhz format, e.g. 3400 for a 3.4 GHz
     // part, so no unit conversion happens here.
     report.WriteItemResult(processor["MaxClockSpeed"].ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Mhz);
     report.CloseItem();
     
     // CPU number of cores
     report.OpenNewItem(Properties.Resources.ReportGroupCpuItemCoresName, null);
     report.WriteItemResult(processor["NumberOfCores"].ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
     report.CloseItem();
     
     try
     {
      // The device type is queried again for each processor; an unknown type or a failed query
      // skips only the board-type item.
      DeviceType deviceType = default(DeviceType);
      if (NativeMethods.AdiGetDeviceType(out deviceType) && deviceType != DeviceType.Unknown)
      {
       // board type
       report.OpenNewItem(Properties.Resources.ReportGroupCpuItemBoardTypeName, null);
       // One item, three outcomes: the board type's enum name, the not-available text for the
       // invalid-parameter code, or the system message with the Failed mark for any other error.
       if (NativeMethods.AdiGetHardwareValue(HardwareValue.CpuBoardType, out CpuBoardType boardType))
       {
        report.WriteItemResult(boardType.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
       }
       else if(NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiInvalidParameter)  // ERROR_INVALID_PARAMETER
       {
        report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
       }
       else
       {
        // Other errors show the system message text with an error mark.
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
       }
       report.CloseItem();
      }
     }
     catch (DllNotFoundException)
     {
      // ignore
     }
    }
   }
  }
  
  // TEMPERATURE
  private void Temperature()
  {
   try
   {
    DeviceType deviceType = default(DeviceType);
    if (!NativeMethods.AdiGetDeviceType(out deviceType) || deviceType == DeviceType.Unknown)
    {
     return;
    }

    // CPU Temperature

    if (NativeMethods.AdiGetTemperature(TemperatureValue.CpuInternal, out sbyte temp))
    {
     // The category is added only here and in the error branch, so a reading that fails with the
     // invalid-parameter code leaves no empty temperature category.
     report.AddNewCategory(Properties.Resources.ReportGroupCpuCategoryTemp, null);
     report.OpenNewItem(Properties.Resources.ReportGroupCpuItemTempName, null);
     
     if (!NativeMethods.AdiGetAlarm(AlarmValue.CpuTemp, out bool alarm))
     {
      alarm = false;  // alarm value is not available on all systems
     }
     // F2 on an integer appends two zero decimals in the current culture, e.g. 45 becomes 45.00;
     // an alarm changes only the mark to Warning, not the text.
     report.WriteItemResult(temp.ToString("F2", CultureInfo.CurrentCulture),
      alarm ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No,
      ReportWriter.ItemFormat.DegreeCentigrade);
     report.CloseItem();
    }
    else if (NativeMethods.AdiGetLastError() != (int)Win32ErrorCode.AdiInvalidParameter)
    {
     // ERROR_INVALID_PARAMETER

     report.AddNewCategory(Properties.Resources.ReportGroupCpuCategoryTemp, null);
     report.OpenNewItem(Properties.Resources.ReportGroupCpuItemTempName, null);
     report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
     report.CloseItem();
    }
   }
   catch (DllNotFoundException)
   {
    // A missing native library ends the method quietly, and Create still closes the group.
    return;
   }

  }
 }
}
