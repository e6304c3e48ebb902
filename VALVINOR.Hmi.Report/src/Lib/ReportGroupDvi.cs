/*
 * Writes a DVI group with one category per link, but only when the native device library loads and
 * reports a device type other than None. For each of channels 1 and 2 it reads the 256-byte EDID
 * block. When that read succeeds, it reports the panel as connected, a panel type chosen from two
 * EDID bytes, the resolution from two factory values and the EDID itself as raw hex data. When the
 * read fails, it reports either "No" or the system error message.
 */
using ReportResources = VALVINOR.Hmi.Report.Lib.Properties.Resources;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Hmi.Report.Lib
{
    internal class ReportGroupDvi : ReportGroup
    {
        public ReportGroupDvi(ReportWriter report) : base(report)
        {

        }

        public override string Name { get; protected set; } = ReportResources.ReportGroupDviGroupName;

        /// <summary>
        /// Every early return happens before AddNewGroup, so a machine without the device or
        /// library gets no empty DVI group.
        /// </summary>
        public override void Create()
        {
            DeviceType deviceType = default(DeviceType);

            try
            {
                if (!NativeMethods.AdiGetDeviceType(ref deviceType))
                    return;
                if (deviceType == DeviceType.None)
                    return;
            }
            catch (DllNotFoundException)
            {
                return;
            }

            // The Link1 category comes with the group itself; Link2 is added explicitly before the
            // second call, and both use the PortInfo subcategory.
            report.AddNewGroup(ReportResources.ReportGroupDviGroupName, ReportResources.ReportGroupDviGroupDescription,
            ReportResources.ReportGroupDviCategoryLink1, ReportResources.ReportGroupDviSubCategoryPortInfo);
            DviSettings(1);

            report.AddNewCategory(ReportResources.ReportGroupDviCategoryLink2, ReportResources.ReportGroupDviSubCategoryPortInfo);
            DviSettings(2);


            report.CloseGroup();
        }

        /// <summary>
        /// Only channels 1 and 2 are accepted; any other value writes nothing. The channel selects
        /// between the Dvi1 and Dvi2 factory values throughout.
        /// </summary>
        private void DviSettings(byte dviChannel)
        {
            if (dviChannel < 1 || dviChannel > 2)
                return;

            // The panel-connected item is opened before the EDID read and closed in whichever
            // branch runs.
            report.OpenNewItem(ReportResources.ReportGroupDviItemPanelConnectedName, null);
            byte[] edidData = new byte[256];
            if (NativeMethods.AdiGetFactoryValue(dviChannel == 1 ? FactoryValue.Dvi1Edid : FactoryValue.Dvi2Edid,
                edidData))
            {
                report.WriteItemResult(ReportResources.Yes, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
                report.CloseItem();

                report.OpenNewItem(ReportResources.ReportGroupDviItemPanelTypeName, null);
                // The panel type depends on the bytes at offsets 8 and 9. One specific pair gives
                // the named panel text; any other value gives the generic "DVI display".
                if (edidData[8] == 0x0A && edidData[9] == 0xB2)
                    report.WriteItemResult("Contoso display", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                else
                    report.WriteItemResult("DVI display", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                // The DviSettings subcategory starts after the panel items, so resolution and raw
                // data are grouped beneath it.
                report.AddNewSubCategory(ReportResources.ReportGroupDviSubCategoryDviSettings);
                report.OpenNewItem(ReportResources.ReportGroupDviItemDispResName, null);
                short width;
                // The width comes from the XResHigh value and the height from XResLow. Both reads
                // must succeed to write, for example, 1024 and 768 as "1024x768"; if either fails,
                // the error message is written instead.
                if (NativeMethods.AdiGetFactoryValue(
                    dviChannel == 1 ? FactoryValue.Dvi1XResHigh : FactoryValue.Dvi2XResHigh, out width))
                {
                    short height;
                    if (NativeMethods.AdiGetFactoryValue(
                        dviChannel == 1 ? FactoryValue.Dvi1XResLow : FactoryValue.Dvi2XResLow, out height))
                        report.WriteItemResult(string.Format("{0}x{1}", width, height),
                            ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    else
                        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                            ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                else
                    report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                        ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                report.CloseItem();

                // display the EDID as raw data
                report.OpenNewItem(ReportResources.ReportGroupItemRawDataName, ReportResources.ReportGroupItemRawDataDesc);
                // The full 256-byte buffer is converted, including any bytes the read did not
                // fill.
                report.WriteItemResult(ConvertToHex(edidData, true),
                  ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                report.CloseItem();
            }
            else
            {
                // A failed EDID read with last error 1167 answers "No" without an error flag. Any
                // other code writes the system message marked Failed.
                if (Marshal.GetLastWin32Error() == 1167)
                {
                    report.WriteItemResult(ReportResources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
                    report.CloseItem();
                }
                else
                {
                    report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                        ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }

            }
        }
    }
}
