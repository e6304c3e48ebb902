/*
 * Writes a General group, but only when the native device library loads and reports a device type
 * other than None. The group holds the user serial ID, the key configuration and its details,
 * PME/PXE settings when either is enabled, and the sizes of three data blocks uploaded from the
 * device. Create opens the group with the serial-ID category and adds the key-configuration
 * category; Settings and SystemData then add their own categories before CloseGroup. A failed
 * native call generally writes the system message of the last Win32 error with ErrorValue.Failed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using VALVINOR.Adi.Interop;
using ReportResources = VALVINOR.Hmi.Report.Lib.Properties.Resources;

namespace VALVINOR.Hmi.Report.Lib
{
    internal class ReportGroupGeneral : ReportGroup
    {
        public ReportGroupGeneral(ReportWriter report) : base(report)
        {

        }

        public override string Name { get; protected set; } = ReportResources.ReportGroupGeneralGroupName;

        public override void Create()
        {
			DeviceType deviceType = default(DeviceType);
            try
            {
                // Every early return precedes AddNewGroup, so no empty group is left open.
                if (!NativeMethods.AdiGetDeviceType(ref deviceType))
                    return;
                if (deviceType == DeviceType.None)
                    return;
            }
            catch (DllNotFoundException)
            {
                return;
            }

            // The serial-ID category is passed with the group, so UserSerialId needs no
            // AddNewCategory call of its own.
            report.AddNewGroup(ReportResources.ReportGroupGeneralGroupName, ReportResources.ReportGroupGeneralGroupDescription,
            ReportResources.ReportGroupGeneralCategoryUserSerialId, null);
            UserSerialId();
            report.AddNewCategory(ReportResources.ReportGroupGeneralCategoryKeyConfiguration, null);
            KeyConfiguration();
            Settings();
            SystemData();

            report.CloseGroup();
        }

        /// <summary>
        /// Reads the user serial ID and writes it as eight hex digits, or the system error message
        /// on failure.
        /// </summary>
        private void UserSerialId()
        {
            report.OpenNewItem(ReportResources.ReportGroupGeneralItemSerialIdName,
            ReportResources.ReportGroupGeneralItemSerialIdDesc);
            int userId;
            // "X8" pads to eight hex digits and prints negative ints in two's complement, e.g.
            // 0x1234AB gives "001234ABh" and -1 gives "FFFFFFFFh".
            if (NativeMethods.AdiGetUserSerialId(out userId))
                report.WriteItemResult(string.Format("{0:X8}h", userId), ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.String);
            else
                report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                ReportWriter.ErrorValue.Failed,
                    ReportWriter.ItemFormat.String);
            report.CloseItem();
        }

        /// <summary>
        /// The Valid flag gates the details. A valid configuration adds version, build date, user
        /// info, key layer and key layer mode. An invalid one writes only "Invalid" without an
        /// error flag, and a failed read writes the Failed message.
        /// </summary>
        private void KeyConfiguration()
        {
            report.OpenNewItem(ReportResources.ReportGroupGeneralItemKeyCfgValidName, ReportResources.ReportGroupGeneralItemKeyCfgValidDesc);
            bool cfgValid;
            if (NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.Valid, out cfgValid))
            {
                if (cfgValid)
                {
                    report.WriteItemResult(ReportResources.Valid, ReportWriter.ErrorValue.No,
                        ReportWriter.ItemFormat.ValidInvalid);
                    report.CloseItem();

                    // keyCfgValue is reused as the out parameter for version, build date and user
                    // info, each overwriting the last.
                    string keyCfgValue;
                    report.OpenNewItem(ReportResources.ReportGroupGeneralItemKeyCfgVersionName, null);
                    if (NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.Version, out keyCfgValue))
                        report.WriteItemResult(keyCfgValue, ReportWriter.ErrorValue.No,
                          ReportWriter.ItemFormat.String);
                    else
                        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                          ReportWriter.ErrorValue.Failed,
                              ReportWriter.ItemFormat.String);
                    report.CloseItem();

                    report.OpenNewItem(ReportResources.ReportGroupGeneralItemKeyCfgBuildDateName, null);
                    if (NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.BuildDate, out keyCfgValue))
                        report.WriteItemResult(keyCfgValue, ReportWriter.ErrorValue.No,
                          ReportWriter.ItemFormat.String);
                    else
                        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                          ReportWriter.ErrorValue.Failed,
                              ReportWriter.ItemFormat.String);
                    report.CloseItem();

                    report.OpenNewItem(ReportResources.ReportGroupGeneralItemKeyCfgUserInfoName, null);
                    // A null or empty user info string, returned by a successful read, is shown as
                    // NotAvailable rather than as a blank value.
                    if (NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.UserInfo, out keyCfgValue))
                        report.WriteItemResult(string.IsNullOrEmpty(keyCfgValue) ? ReportResources.NotAvailable : keyCfgValue, ReportWriter.ErrorValue.No,
                          ReportWriter.ItemFormat.String);
                    else
                        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                          ReportWriter.ErrorValue.Failed,
                              ReportWriter.ItemFormat.String);
                    report.CloseItem();

                    byte keyLayer;
                    report.OpenNewItem(ReportResources.ReportGroupGeneralItemKeyCfgKeyLayerName, ReportResources.ReportGroupGeneralItemKeyCfgKeyLayerDesc);
                    // The key layer byte is written as its decimal number.
                    if (NativeMethods.AdiGetKeyLayer(out keyLayer))
                        report.WriteItemResult(keyLayer.ToString(), ReportWriter.ErrorValue.No,
                          ReportWriter.ItemFormat.Decimal);
                    else
                        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                          ReportWriter.ErrorValue.Failed,
                              ReportWriter.ItemFormat.String);
                    report.CloseItem();

                    // The struct is passed by ref for the library to fill, and the result is
                    // written through its ToString.
                    KeyLayerMode keyLayerMode = new KeyLayerMode();
                    report.OpenNewItem(ReportResources.ReportGroupGeneralItemKeyCfgKeyLayerModeName, ReportResources.ReportGroupGeneralItemKeyCfgKeyLayerModeDesc);
                    if (NativeMethods.AdiGetKeyLayerMode(ref keyLayerMode))
                        report.WriteItemResult(keyLayerMode.ToString(), ReportWriter.ErrorValue.No,
                          ReportWriter.ItemFormat.Decimal);

                    else
                        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                          ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }
                else
                {
                    report.WriteItemResult(ReportResources.Invalid, ReportWriter.ErrorValue.No,
                        ReportWriter.ItemFormat.ValidInvalid);
                    report.CloseItem();
                }
            }
            else
            {
                report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                ReportWriter.ErrorValue.Failed,
                    ReportWriter.ItemFormat.String);
                report.CloseItem();
            }
        }

        /// <summary>
        /// Writes PME and PXE modes only when both reads succeed and at least one mode is enabled.
        /// If either read fails or both modes are off, nothing is written, not even the Settings
        /// category.
        /// </summary>
        private void Settings()
        {
            bool pmeMode;
            bool pxeMode;
            // Because of the short-circuit &&, PxeMode is not queried when the PmeMode read fails.
            if (NativeMethods.AdiGetFactoryValue(FactoryValue.PmeMode, out pmeMode) &&
                NativeMethods.AdiGetFactoryValue(FactoryValue.PxeMode, out pxeMode))
            {
                // An enabled mode is flagged Minor, so it stands out in the report even though the
                // read itself succeeded.
                if (pmeMode || pxeMode)
                {
                    report.AddNewCategory(ReportResources.ReportGroupGeneralCategorySettings, null);
                    report.OpenNewItem(ReportResources.ReportGroupGeneralItemPmeModeName, null);
                    report.WriteItemResult(pmeMode ? ReportResources.Enabled : ReportResources.Disabled,
                        pmeMode ? ReportWriter.ErrorValue.Minor : ReportWriter.ErrorValue.No,
                        ReportWriter.ItemFormat.EnableDisable);
                    report.CloseItem();

                    report.OpenNewItem(ReportResources.ReportGroupGeneralItemPxeModeName, null);
                    report.WriteItemResult(pxeMode ? ReportResources.Enabled : ReportResources.Disabled,
                        pxeMode ? ReportWriter.ErrorValue.Minor : ReportWriter.ErrorValue.No,
                        ReportWriter.ItemFormat.EnableDisable);
                    report.CloseItem();
                }
            }
        }

        /// <summary>
        /// Uploads three data blocks (SDB, BootSettings, GerminalSettings) from the device, each
        /// into a fresh temp file, and reports each block's size in bytes. A failed upload shows
        /// NotAvailable without an error flag.
        /// </summary>
        private void SystemData()
        {
            report.AddNewCategory(ReportResources.ReportGroupGeneralCategorySystemData, null);

            report.OpenNewItem(ReportResources.ReportGroupGeneralItemSystemDataName, null);
            // GetTempFileName creates an empty file, so the path already exists before the upload
            // writes into it.
            string tmpFile = Path.GetTempFileName();
            // The temporary file from GetTempFileName is deleted after the upload, whether it
            // succeeded or not.
            if (NativeMethods.AdiUploadFile(tmpFile, DeviceDataType.SDB, null, IntPtr.Zero))
            {
                // The file length after a successful upload is written as a decimal byte count.
                report.WriteItemResult(new FileInfo(tmpFile).Length.ToString(), ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.Bytes);
            }
            else
                report.WriteItemResult(ReportResources.NotAvailable, ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.String);
            File.Delete(tmpFile);
            report.CloseItem();

            report.OpenNewItem(ReportResources.ReportGroupGeneralItemSystemData2Name, null);
            // Each block gets its own new temp file rather than reusing the deleted one.
            tmpFile = Path.GetTempFileName();
            if (NativeMethods.AdiUploadFile(tmpFile, DeviceDataType.BootSettings, null, IntPtr.Zero))
            {
                report.WriteItemResult(new FileInfo(tmpFile).Length.ToString(), ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.Bytes);
            }
            else
                report.WriteItemResult(ReportResources.NotAvailable, ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.String);
            File.Delete(tmpFile);
            report.CloseItem();

            report.OpenNewItem(ReportResources.ReportGroupGeneralItemSystemData3Name, null);
            tmpFile = Path.GetTempFileName();
            // Same pattern as the two blocks above, with the item for the third data type.
            if (NativeMethods.AdiUploadFile(tmpFile, DeviceDataType.GerminalSettings, null, IntPtr.Zero))
            {
                report.WriteItemResult(new FileInfo(tmpFile).Length.ToString(), ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.Bytes);
            }
            else
                report.WriteItemResult(ReportResources.NotAvailable, ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.String);
            File.Delete(tmpFile);
            report.CloseItem();

        }
    }
}
