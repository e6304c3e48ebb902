/*
 * Writes the BIOS section of the report: the firmware version and build date read through the ADI
 * interop, or the Win32 error text for whichever value cannot be read. The section is left out
 * entirely when the device type cannot be read or is Unknown, or when the ADI library cannot be
 * loaded.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Lib.Properties;

#endregion

namespace VALVINOR.Hmi.Report.Lib
{
    internal class ReportGroupBios : ReportGroup
    {
        /// <summary>
        /// The same resource text serves as Name and as the group title written in Create.
        /// </summary>
        public override string Name { get; protected set; } = Resources.ReportGroupBiosGroupName;

        public ReportGroupBios(ReportWriter report) : base(report)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "we need to catch all exceptions")]
        public override void Create()
        {
            string value;
            DeviceType device = 0;

            try
            {
                if (!NativeMethods.AdiGetDeviceType(ref device) || device == DeviceType.Unknown)
                    return;
            }
            catch (DllNotFoundException)
            {
                return;
            }

            // Each value becomes an item that is opened, given one result and closed before the
            // next one starts; the group is closed after both.
            report.AddNewGroup(Resources.ReportGroupBiosGroupName, Resources.ReportGroupBiosGroupDescription);
            
            #region BIOS

            report.OpenNewItem(Resources.ReportGroupBiosItemVersionName);

            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.Version, out value))
            {
                report.WriteItemResult(value, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                // A failed read still gives the item a result: the text of the last Win32 error,
                // marked Failed.
                report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                    ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupBiosItemBuildDateName);

            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.BuildDate, out value))
            {
                report.WriteItemResult(value, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                    ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            #endregion

            report.CloseGroup();
        }
    }
}
