/*
 * Builds the report's DVI group, with one category per link for links 1 to 3. Create writes
 * nothing if the device type query fails or returns unknown, the native library is missing, or the
 * inherited AutomationPanelsSupported flag is false. Otherwise it opens the group with link 1's
 * category, and DviSettings fills each link with a connection item and, when a panel answers, its
 * panel type, resolution and raw settings bytes. The categories for links 2 and 3 are added before
 * the matching DviSettings call, so each call's items land under their own link.
 */
using System;
using System.ComponentModel;
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
 /// <summary>
 /// Class containing methods to create Hmi report group Dvi.
 /// </summary>
 internal class ReportGroupDvi : ReportGroup
 {
  /// <summary>
  /// Gets the name of the "Dvi" group.
  /// </summary>
  /// <value>The Dvi group name.</value>
  public override string Name { get; protected set; } = Properties.Resources.ReportGroupDviGroupName;

  /// <summary>
  /// Initializes a new instance of the <see cref="ReportGroupDvi"/> class.
  /// </summary>
  /// <param name="report">The report.</param>
  public ReportGroupDvi(ReportWriter report) : base(report)
  {
  }

  /// <summary>
  /// Creates the Hmi report group "Dvi"
  /// </summary>
  public override void Create()
  {
   // Only the device-type query is guarded against a missing native library; the native calls in
   // DviSettings run outside this try.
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

   if (!AutomationPanelsSupported)
   {
    return;
   }
   
   // Link 1's category and sub-category go to AddNewGroup itself, so only links 2 and 3 need an
   // AddNewCategory call.
   report.AddNewGroup(Properties.Resources.ReportGroupDviGroupName,
    Properties.Resources.ReportGroupDviGroupDescription,
    Properties.Resources.ReportGroupDviCategoryLink1,
    Properties.Resources.ReportGroupDviSubCategoryPortInfo);
   DviSettings(1);
   
   report.AddNewCategory(Properties.Resources.ReportGroupDviCategoryLink2, Properties.Resources.ReportGroupDviSubCategoryPortInfo);
   DviSettings(2);
   
   report.AddNewCategory(Properties.Resources.ReportGroupDviCategoryLink3, Properties.Resources.ReportGroupDviSubCategoryPortInfo);
   DviSettings(3);

   report.CloseGroup();
  }
  
  // DVI SETTINGS
  private void DviSettings(byte dviChannel)
  {
   // Only 1, 2 and 3 pass this check, so the default label shared with case 3 below is never
   // reached and nothing is written for other values.
   if (dviChannel < 1 || dviChannel > 3)
   {
    return;
   }
   
   report.OpenNewItem(Properties.Resources.ReportGroupDviItemPanelConnectedName, null);

   // Sized by the interop layer and filled by the connect-state query; two of its bytes pick the
   // panel type and the whole buffer is dumped as hex below.
   byte[] edidData = new byte[NativeMethods.DviSettingsSize];
      
   // These initial values match link 1 so every variable is assigned before the switch, which
   // overwrites them for each valid channel.
   FactoryValue valConnectState = FactoryValue.Dvi1Settings;
   FactoryValue valHSize = FactoryValue.Dvi1DisplayHorizontalResolution;
   FactoryValue valVSize = FactoryValue.Dvi1DisplayVerticalResolution;

   switch (dviChannel)
   {
    case 1:
     valConnectState = FactoryValue.Dvi1Settings;
     valHSize = FactoryValue.Dvi1DisplayHorizontalResolution;
     valVSize = FactoryValue.Dvi1DisplayVerticalResolution;
     break;
    
    case 2:
     valConnectState = FactoryValue.Dvi2Settings;
     valHSize = FactoryValue.Dvi2DisplayHorizontalResolution;
     valVSize = FactoryValue.Dvi2DisplayVerticalResolution;
     break;
    
    default:
    case 3:
     valConnectState = FactoryValue.Dvi3Settings;
     valHSize = FactoryValue.Dvi3DisplayHorizontalResolution;
     valVSize = FactoryValue.Dvi3DisplayVerticalResolution;
     break;
   }
   
   // The connect-state query doubles as the connection test: success means connected and fills
   // edidData, while failure splits on the last error into not connected (answer No, no further
   // items) or any other error (Failed mark). Every branch closes the connected item opened above.
   if (NativeMethods.AdiGetFactoryValue(valConnectState, edidData))
   {
    report.WriteItemResult(Properties.Resources.Yes, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
    report.CloseItem();
    
    // panel/display connected

    report.OpenNewItem(Properties.Resources.ReportGroupDviItemPanelTypeName, null);
    
    // own-brand display is connected
    if (edidData[8] == 0x0A && edidData[9] == 0xB2)
    {
     report.WriteItemResult("Corvana display", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
    }
    else
    {
     // third party display is connected
     report.WriteItemResult("DVI display", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
    }
    
    report.CloseItem();

    // Resolution and raw data go under a settings sub-category inside the link's category.
    report.AddNewSubCategory(Properties.Resources.ReportGroupDviSubCategoryDviSettings);

    // display resolution

    report.OpenNewItem(Properties.Resources.ReportGroupDviItemDispResName, null);
    
    // Both reads must succeed; if the horizontal read fails, && skips the vertical read and the
    // message reflects that failure. E.g. 1280 and 1024 give 1280x1024.
    if (NativeMethods.AdiGetFactoryValue(valHSize, out short dispHSize) &&
        NativeMethods.AdiGetFactoryValue(valVSize, out short dispVSize))
    {
     report.WriteItemResult($"{dispHSize}x{dispVSize}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
    }
    else
    {
     report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
    }
    
    report.CloseItem();

    // raw data

    report.OpenNewItem(Properties.Resources.ReportGroupItemRawDataName, Properties.Resources.ReportGroupItemRawDataDesc);
    // The full buffer is written, not only the two bytes tested for panel type.
    report.WriteItemResult(ConvertToHex(edidData, true), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
    report.CloseItem();
   }
   else if (NativeMethods.AdiGetLastError() == 0x0000048F)  // ERROR_DEVICE_NOT_CONNECTED
   {
    // panel/display not connected

    report.WriteItemResult(Properties.Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
    report.CloseItem();
   }
   else
   {
    // error
    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
    report.CloseItem();
   }
  }
 }
}
