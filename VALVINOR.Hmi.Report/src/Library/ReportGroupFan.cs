using System;
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
 /// <summary>
 /// Class containing methods to create Hmi report group Fan.
 /// </summary>
 internal class ReportGroupFan : ReportGroup
 {
  /// <summary>
  /// Gets the name of the "Fan" group.
  /// </summary>
  /// <value>The Fan group name.</value>
  public override string Name { get; protected set; } = Properties.Resources.ReportGroupFanGroupName;

  /// <summary>
  /// Initializes a new instance of the <see cref="ReportGroupFan"/> class.
  /// </summary>
  /// <param name="report">The report.</param>
  public ReportGroupFan(ReportWriter report) : base(report)
  {
  }

  /// <summary>
  /// Creates the Hmi report group "Fan"
  /// </summary>
  public override void Create()
  {
   // The group is only opened once a fan value is read, so systems without fan control get no
   // empty group.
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

   bool reportGroupCreated = false;
   
   // CPU fan mode
   if (NativeMethods.AdiGetFanValue(FanValue.MinimumSpeed, out byte cpuFanMinSpeed))
   {
    report.AddNewGroup(Properties.Resources.ReportGroupFanGroupName, Properties.Resources.ReportGroupFanGroupDescription, null, null);
    report.OpenNewItem(Properties.Resources.ReportGroupFanItemFanMinSpeedName, null);
    // A minimum of 0 means automatic control; other values are a percentage, for example 30 shows
    // as "30%".
    report.WriteItemResult(cpuFanMinSpeed == 0 ? "Auto" : $"{cpuFanMinSpeed}%", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
    report.CloseItem();
    
    reportGroupCreated = true;
   }
   
   // bus fan mode
   if (NativeMethods.AdiGetFanValue(FanValue.MinimumSpeed2, out byte busFanMinSpeed))
   {
    // The group may not exist yet when the CPU fan value was unavailable but the bus fan value is
    // readable.
    if (!reportGroupCreated)
    {
     report.AddNewGroup(Properties.Resources.ReportGroupFanGroupName, Properties.Resources.ReportGroupFanGroupDescription, null, null);
     reportGroupCreated = true;
    }
    
    report.OpenNewItem(Properties.Resources.ReportGroupFanItemBusFanMinSpeedName, null);
    report.WriteItemResult(busFanMinSpeed == 0 ? "Auto" : $"{busFanMinSpeed}%", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
    report.CloseItem();
   }
   
   // close group if any information were added
   if (reportGroupCreated)
   {
    // CloseGroup must only match an opened group; closing when nothing was added would unbalance
    // the report.
    report.CloseGroup();
   }
  }
 }
}
