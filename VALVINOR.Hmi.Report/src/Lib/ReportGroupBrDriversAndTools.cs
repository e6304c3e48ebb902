/*
 * Builds one report group that lists installed driver and tool packages and the files that belong
 * to them, using the Windows registry, the file system and the ADI firmware interop. Create opens
 * the group, runs one helper per package in a fixed order, and then closes the group. Each helper
 * finds its package through an uninstall registry entry or a service entry, and skips itself
 * silently when that entry is missing. When a package is found, the helper writes setup version,
 * install location and install date items, then adds a subcategory per file with path, version,
 * modified time and size. All output goes through the inherited report writer as open, write and
 * close triplets, so items never nest.
 */
using System;
using System.IO;
using System.Management;
using Microsoft.Win32;
using VALVINOR.Hmi.Report.Lib.Properties;
using System.Runtime.InteropServices;
using VALVINOR.Adi.Interop;
using System.ComponentModel;
using System.Diagnostics;

namespace VALVINOR.Hmi.Report.Lib
{
    /// <summary>
    /// Report group for driver and tool packages; every value it reports comes from the registry,
    /// file metadata or ADI firmware queries made while Create runs.
    /// </summary>
    internal class ReportGroupBrDriversAndTools : ReportGroup
    {
        /// <summary>
        /// The same resource string is passed to AddNewGroup in Create, so the group's name and its
        /// heading in the report always match.
        /// </summary>
        public override string Name { get; protected set; } = Resources.ReportGroupDriverAndToolsGroupName;

        public ReportGroupBrDriversAndTools(ReportWriter report) : base(report)
        {
        }

        /// <summary>
        /// Produces the whole group. Helpers whose registry entries are missing write nothing, so
        /// the group's content depends on what is installed on the machine.
        /// </summary>
        public override void Create()
        {
            // The group is opened together with the ADI category and the info subcategory. This is
            // why the ADI registration items and module subcategories need no AddNewCategory call
            // of their own.
            report.AddNewGroup(
                Resources.ReportGroupDriverAndToolsGroupName,
                Resources.ReportGroupDriverAndToolsGroupDescription,
                Resources.ReportGroupDriverAndToolsCategoryAdi, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            // These two calls must stay first: they write into the category opened by AddNewGroup.
            // Every later helper starts its own category with AddNewCategory, and anything placed
            // after those helpers would land in the wrong category.
            GetAdiProductRegistration();
            GetAdiModulesInfo();

            GetSnmpInfo();
            GetCanInfo();
            GetSramInfo();
            GetTouchInfo();
            GetTouchLockInfo();
            GetLicenseServiceInfo();
            GetUwfManagementInfo();

            // Closes the group opened above; every helper must finish its items before this point.
            report.CloseGroup();
        }

        /// <summary>
        /// Writes the ADI setup items and then three firmware capability items. Each item follows
        /// the OpenNewItem, WriteItemResult, CloseItem sequence.
        /// </summary>
        private void GetAdiProductRegistration()
        {
            // Two uninstall key names are tried in turn. If the first lookup fails, the second
            // call overwrites all three out values, so only one lookup's results are ever used.
            if (!GetSetupInfo("AdiDriver_is1", out string installLocation, out string setupVersion, out string installDate) &&
                !GetSetupInfo("AdiDriver", out installLocation, out setupVersion, out installDate))
            {
                // When no uninstall entry exists, the only thing reported is the version from the
                // driver's own registry key. It is marked Failed when that key or value is missing
                // too.
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
                if (!ReadAdiProductVersionFromRegistry(out string strInstalledVersion))
                {
                    report.WriteItemResult("Not available", ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult(strInstalledVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                report.CloseItem();
                // This early return means that without an uninstall entry, the install location,
                // install date, hypervisor and interrupt items are all left out.
                return;
            }

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemHypervisorSyncName);
            // A successful read gives supported or not supported; only a failed read goes to the
            // error check below.
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.FW_HYPERVISOR_SYNC_SUPPORTED, out bool hypervisorSyncSupport))
            {
                report.WriteItemResult(hypervisorSyncSupport ? Resources.Supported : Resources.NotSupported, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                // A failed read is sorted by its last Win32 error. The two codes listed are
                // reported as Not available with no error flag, and any other code is reported as
                // Failed.
                if (Marshal.GetLastWin32Error() == NativeMethods.ERROR_NOT_SUPPORTED ||
                    Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_PARAMETER)
                {
                    // ERROR_NOT_SUPPORTED = old FW / ERROR_INVALID_PARAMETER = old ADI version
                    report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    // Win32Exception turns the error code into the system's message text, so the
                    // report shows a readable reason rather than a number.
                    report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
            }
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemHypervisorModeName);
            // The only case that gives Enabled is a successful read that returns exactly 1. A
            // failed read, or a value such as 0 or 2, gives Disabled. Unlike the other firmware
            // items, this one never reports an error.
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.FW_HYPERVISOR_MODE, out int hypervisorMode) &&
                hypervisorMode == 1)
            {
                report.WriteItemResult(Resources.Enabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemHypervisorStateName);
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.FW_HYPERVISOR_STATE, out byte hypervisorState))
            {
                // The state byte is written as its decimal number without interpretation; for
                // example, a value of 3 appears as "3".
                report.WriteItemResult(hypervisorState.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                if (Marshal.GetLastWin32Error() == NativeMethods.ERROR_NOT_SUPPORTED ||
                    Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_PARAMETER)
                {
                    // ERROR_NOT_SUPPORTED = old FW / ERROR_INVALID_PARAMETER = hypervisor not supported
                    report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
            }
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInterruptName);
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.FW_PORT_INTERRUPT_SUPPORTED, out bool interruptPortSupported))
            {
                report.WriteItemResult(interruptPortSupported
                    ? Resources.Supported
                    : Resources.NotSupported, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                if (Marshal.GetLastWin32Error() == NativeMethods.ERROR_NOT_SUPPORTED ||
                    Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_PARAMETER)
                {
                    // ERROR_NOT_SUPPORTED = old FW / ERROR_INVALID_PARAMETER = Port interrupt not supported / old ADI version
                    report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
            }
            report.CloseItem();
        }

        /// <summary>
        /// Reads InstallLocation, DisplayVersion and InstallDate from the uninstall entry named by
        /// applicationName. It returns true only when the key exists and all three values are
        /// present. When the key is missing, the outputs stay empty strings. When the key exists
        /// but a value is missing, that value's output is null and the method returns false.
        /// </summary>
        private bool GetSetupInfo(string applicationName, out string installLocation, out string setupVersion, out string installDate, bool use32Bit = false)
        {
            installLocation = setupVersion = installDate = string.Empty;
            bool retVal = false;

            // With use32Bit, the 32-bit registry view is opened explicitly. Otherwise the default
            // view is used, which depends on the bitness of the process.
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, use32Bit ? RegistryView.Registry32 : RegistryView.Default))
            using (var key = localKey.OpenSubKey($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{applicationName}"))
            {
                if (key == null) { return false; }

                retVal = true;
                // A missing value only clears retVal; reading continues, so the remaining outputs
                // are still filled.
                installLocation = (string)key.GetValue("InstallLocation");
                if (installLocation == null) { retVal = false; }

                setupVersion = (string)key.GetValue("DisplayVersion");
                if (setupVersion == null) { retVal = false; }

                installDate = (string)key.GetValue("InstallDate");
                if (installDate == null) { retVal = false; }
            }

            return retVal;
        }

        /// <summary>
        /// Fallback source for the ADI version. It returns false when the driver key or its Version
        /// value is missing, and version is then empty or null.
        /// </summary>
        private bool ReadAdiProductVersionFromRegistry(out string version)
        {
            version = string.Empty;

            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BR_Automation\ADI\Driver"))
            {
                if (key == null) { return false; }

                version = (string)key.GetValue("Version");
                return version != null;
            }
        }

        /// <summary>
        /// Adds one subcategory per ADI module that can be found. At most one of the two driver
        /// variants is reported: the kernel driver when it is running, otherwise the UMDF DLL if
        /// that file exists. When neither applies, no driver subcategory is written.
        /// </summary>
        private void GetAdiModulesInfo()
        {
            // For the kernel driver, the running check comes before any file check. An installed
            // but idle .sys file therefore falls through to the UMDF check.
            if (CheckIfDriverIsRunning("BrMtcxDrv"))
            {
                report.AddNewSubCategory("BrMtcxDrv.sys");
                GetSystemFileInfo(@"Drivers\BrMtcxDrv.sys");
            }
            else if (SystemFileExists(@"Drivers\UMDF\BrMtcxDrvUmdf.dll"))
            {
                report.AddNewSubCategory("BrMtcxDrvUmdf.dll");
                GetSystemFileInfo(@"Drivers\UMDF\BrMtcxDrvUmdf.dll");
            }

            if(SystemFileExists("BrAdi.dll"))
            {
                report.AddNewSubCategory("BrAdi.dll");
                GetSystemFileInfo("BrAdi.dll");
            }

            if (AdiFileExists("BrCtrlCenter.exe"))
            {
                report.AddNewSubCategory("BrCtrlCenter.exe");
                GetAdiFileInfo("BrCtrlCenter.exe");
            }

            if (AdiFileExists(@"DisplayBrightness\Br.Adi.Display.Brightness.exe"))
            {
                report.AddNewSubCategory("Br.Adi.Display.Brightness.exe");
                GetAdiFileInfo(@"DisplayBrightness\Br.Adi.Display.Brightness.exe");
            }

            if (AdiFileExists(@"UpsManager\Br.Adi.Ups.Manager.exe"))
            {
                report.AddNewSubCategory("Br.Adi.Ups.Manager.exe");
                GetAdiFileInfo(@"UpsManager\Br.Adi.Ups.Manager.exe");
            }

            if (AdiFileExists("BrAdiUps.dll"))
            {
                report.AddNewSubCategory("BrAdiUps.dll");
                GetAdiFileInfo("BrAdiUps.dll");
            }

            if (AdiFileExists("BrAdiUpsSvc.exe"))
            {
                report.AddNewSubCategory("BrAdiUpsSvc.exe");
                GetAdiFileInfo("BrAdiUpsSvc.exe");
            }

            if (AdiFileExists("BrUpsMsg.exe"))
            {
                report.AddNewSubCategory("BrUpsMsg.exe");
                GetAdiFileInfo("BrUpsMsg.exe");
            }

            if (AdiFileExists(@"BrAdiSvc\Br.Adi.Service.exe"))
            {
                // The subcategory label differs from the file name that is read below; the item
                // path written by GetFileInfo shows the real file.
                report.AddNewSubCategory("VALVINOR.Adi.Service.exe");
                GetAdiFileInfo(@"BrAdiSvc\Br.Adi.Service.exe");
            }
        }

        /// <summary>
        /// Treats a driver as running when its service Enum key has a nonzero Count value. A
        /// missing key or a missing value gives false.
        /// </summary>
        private bool CheckIfDriverIsRunning(string driverName)
        {
            using (var enumKey = Registry.LocalMachine.OpenSubKey($@"SYSTEM\CurrentControlSet\services\{driverName}\Enum"))
            {
                if (enumKey == null) { return false; }

                object count = enumKey.GetValue("Count");
                if (count == null) { return false; }

                return Convert.ToUInt32(count) != 0;
            }
        }

        /// <summary>
        /// Resolves fileName against the Windows system folder; for example, a Drivers subpath
        /// becomes that subfolder under the system directory.
        /// </summary>
        private void GetSystemFileInfo(string fileName)
        {
            GetFileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), fileName));
        }

        /// <summary>
        /// Writes four items for one file: path, file version, last write time and size. The path
        /// item is always written as given, even when the file is absent.
        /// </summary>
        private void GetFileInfo(string fileName)
        {
            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemFilepathName);
            report.WriteItemResult(fileName, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            // Each of the next three items has its own try and finally. A failure in one gives a
            // Failed item with the exception message, CloseItem still runs, and the following
            // items are still attempted.
            try
            {
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemFileversionName);
                report.WriteItemResult(FileVersionInfo.GetVersionInfo(fileName).FileVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            catch (FileNotFoundException)
            {
                // A missing file gives a fixed message that names the path. Any other exception
                // falls through to the generic handler and reports its own message.
                report.WriteItemResult($"Could not find file '{fileName}'.", ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            catch (Exception ex)
            {
                report.WriteItemResult(ex.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            finally
            {
                report.CloseItem();
            }

            try
            {
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemModifiedName);
                // Written in local time as year-month-day and 24-hour time down to seconds.
                report.WriteItemResult(File.GetLastWriteTime(fileName).ToString("yyyy-MM-dd HH:mm:ss"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            catch (Exception ex)
            {
                report.WriteItemResult(ex.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            finally
            {
                report.CloseItem();
            }

            try
            {
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemFileSizeName);
                // The length in bytes is passed as plain digits; the Bytes format tells the writer
                // how to present them.
                report.WriteItemResult(new FileInfo(fileName).Length.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Bytes);
            }
            catch (Exception ex)
            {
                report.WriteItemResult(ex.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            finally
            {
                report.CloseItem();
            }
        }

        /// <summary>
        /// Reads the ADI install path from the registry each time it is called. It is false when
        /// the path cannot be read or the combined file does not exist.
        /// </summary>
        private bool AdiFileExists(string fileName)
        {
            if (!AdiGetInstallPath(out string path)) { return false; }

            return File.Exists(Path.Combine(path, fileName));
        }

        /// <summary>
        /// Gives true only when both the ADI driver key and its InstallPath value exist. When the
        /// key is missing, installPath is empty; when the value is missing, it is null.
        /// </summary>
        private bool AdiGetInstallPath(out string installPath)
        {
            installPath = string.Empty;

            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BR_Automation\ADI\Driver"))
            {
                if (key == null) { return false; }

                installPath = (string)key.GetValue("InstallPath");
                if (installPath != null) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Does nothing when the install path cannot be read. In this class it is only called after
        /// AdiFileExists has succeeded, so the path was available moments earlier.
        /// </summary>
        private void GetAdiFileInfo(string fileName)
        {
            if (!AdiGetInstallPath(out string path)) { return; }

            GetFileInfo(Path.Combine(path, fileName));
        }

        private bool SystemFileExists(string fileName)
        {
            return File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), fileName));
        }

        /// <summary>
        /// Like the other package helpers below, it opens its own category only after the uninstall
        /// entry is found. A missing package therefore leaves no empty category in the report.
        /// </summary>
        private void GetSnmpInfo()
        {
            if (!GetSetupInfo("B&R ADI SNMP Agent", out string installLocation, out string setupVersion, out string installDate)) { return; }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategorySnmp, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            // The library is looked up in the package's install location, not the system folder.
            // If it is missing there, GetFileInfo reports the failure.
            string fileFullPath = Path.Combine(installLocation, "BrAdiSnmp.dll");
            report.AddNewSubCategory("BrAdiSnmp.dll");
            GetFileInfo(fileFullPath);
        }

        /// <summary>
        /// Reports the CAN package setup values, the settings program from its install location,
        /// and the kernel driver from the system Drivers folder.
        /// </summary>
        private void GetCanInfo()
        {
            if (!GetSetupInfo("B&R CAN Driver", out string installLocation, out string setupVersion, out string installDate)) { return; }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryCan, Resources.ReportGroupDriverAndToolsSubcategoryInfo);
            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();
            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();
            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            string fileFullPath = Path.Combine(installLocation, "VALVINOR.CanSettings.exe");
            report.AddNewSubCategory("VALVINOR.CanSettings.exe");
            GetFileInfo(fileFullPath);

            report.AddNewSubCategory("BrCanDrv.sys");
            GetSystemFileInfo(@"Drivers\BrCanDrv.sys");
        }

        /// <summary>
        /// Reports the SRAM package setup values, two programs from the install location, and the
        /// kernel driver from the system Drivers folder.
        /// </summary>
        private void GetSramInfo()
        {
            if (!GetSetupInfo("B&R SRAM Driver", out string installLocation, out string setupVersion, out string installDate)) { return; }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategorySram, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            string fileFullPath = Path.Combine(installLocation, "IfUpdate.exe");
            report.AddNewSubCategory("IfUpdate.exe");
            GetFileInfo(fileFullPath);

            fileFullPath = Path.Combine(installLocation, "SramTest.exe");
            report.AddNewSubCategory("SramTest.exe");
            GetFileInfo(fileFullPath);

            report.AddNewSubCategory("BrSramDrv.sys");
            GetSystemFileInfo(@"Drivers\BrSramDrv.sys");
        }

        /// <summary>
        /// Every touch file is resolved against the package install location, including the .sys
        /// driver, unlike the other helpers that look for drivers in the system folder.
        /// </summary>
        private void GetTouchInfo()
        {
            if (!GetSetupInfo("BrTouchDriver_is1", out string installLocation, out string setupVersion, out string installDate)) { return; }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryTouch, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            string fileFullPath = Path.Combine(installLocation, "BrTouchApplet.cpl");
            report.AddNewSubCategory("BrTouchApplet.cpl");
            GetFileInfo(fileFullPath);

            fileFullPath = Path.Combine(installLocation, "BrTouchApplet.exe");
            report.AddNewSubCategory("BrTouchApplet.exe");
            GetFileInfo(fileFullPath);

            fileFullPath = Path.Combine(installLocation, "BrTouchCalib.exe");
            report.AddNewSubCategory("BrTouchCalib.exe");
            GetFileInfo(fileFullPath);

            fileFullPath = Path.Combine(installLocation, "BrTouchInit.exe");
            report.AddNewSubCategory("BrTouchInit.exe");
            GetFileInfo(fileFullPath);

            fileFullPath = Path.Combine(installLocation, "BrTouchRightClick.exe");
            report.AddNewSubCategory("BrTouchRightClick.exe");
            GetFileInfo(fileFullPath);

            fileFullPath = Path.Combine(installLocation, "BrTouchSelect.exe");
            report.AddNewSubCategory("BrTouchSelect.exe");
            GetFileInfo(fileFullPath);

            fileFullPath = Path.Combine(installLocation, "BrTouchSvc.exe");
            report.AddNewSubCategory("BrTouchSvc.exe");
            GetFileInfo(fileFullPath);

            fileFullPath = Path.Combine(installLocation, "BrTouchDrv.sys");
            report.AddNewSubCategory("BrTouchDrv.sys");
            GetFileInfo(fileFullPath);
        }

        /// <summary>
        /// Both touch lock files are resolved against the system folder rather than the install
        /// location read from the registry.
        /// </summary>
        private void GetTouchLockInfo()
        {
            if (!GetSetupInfo("TouchLock_is1", out string installLocation, out string setupVersion, out string installDate)) { return; }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryTouchLock, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.AddNewSubCategory("BrTouchLockSvc.exe");
            GetSystemFileInfo("BrTouchLockSvc.exe");

            report.AddNewSubCategory("BrUsbTouchLock.sys");
            GetSystemFileInfo(@"Drivers\BrUsbTouchLock.sys");
        }

        /// <summary>
        /// Looks for an uninstall entry in two places: first a GUID-named key in the 32-bit view,
        /// then a named key in the default view. If either is found, the setup items and the
        /// service executable are reported. If neither is found, the service registry entry alone
        /// is used.
        /// </summary>
        private void GetLicenseServiceInfo()
        {
            if (GetSetupInfo("{1FCA4D76-79D0-468C-9333-8450D50D9A6B}", out string installLocation, out string setupVersion, out string installDate, use32Bit: true) ||
                GetSetupInfo("LicenseService", out installLocation, out setupVersion, out installDate))
            {
                report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryLicenseService, Resources.ReportGroupDriverAndToolsSubcategoryInfo);
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
                report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                // The uninstall entry may give an empty location. In that case a fixed folder
                // under the 32-bit Program Files directory is assumed, so the file lookup below
                // still has a path.
                if (string.IsNullOrEmpty(installLocation))
                {
                    installLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"BrAutomation\BrLicSvc");
                }

                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName);
                report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName);
                report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
                string fileFullPath = Path.Combine(installLocation, "BrLicSvc.exe");
                report.AddNewSubCategory("BrLicSvc.exe");
                GetFileInfo(fileFullPath);

                // The start type item is written only when the service key and its Start value
                // both exist. It is placed after the file items of the subcategory opened above.
                if (GetServiceInfo("BrLicSvc", out uint startType))
                {
                    report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemStartupTypeName);
                    report.WriteItemResult(startType.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }
            }
            else // case legacy license service
            {
                // This path has no setup information. The executable path comes from the service's
                // ImagePath, and nothing is written unless both ImagePath and Start are present.
                if (GetServiceInfo("BrLicSvc", out string fileFullPath, out uint startType))
                {
                    report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryLicenseService, "BrLicSvc.exe");
                    GetFileInfo(fileFullPath);
                    report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemStartupTypeName);
                    report.WriteItemResult(startType.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }
            }
        }

        /// <summary>
        /// Reports the UWF management package setup values and its utility program from the install
        /// location.
        /// </summary>
        private void GetUwfManagementInfo()
        {
            if (!GetSetupInfo("UwfManagement", out string installLocation, out string setupVersion, out string installDate))
            {
                return;
            }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryUfwManagement, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            string fileFullPath = Path.Combine(installLocation, "BrUwfUtility.exe");
            report.AddNewSubCategory("BrUwfUtility.exe");
            GetFileInfo(fileFullPath);
        }

        /// <summary>
        /// Reads only the Start value of a service. It returns false when the service key or the
        /// Start value is missing, and serviceStartType then stays 0.
        /// </summary>
        private bool GetServiceInfo(string serviceName, out uint serviceStartType)
        {
            serviceStartType = default;
            bool retVal = false;
            using (var key = Registry.LocalMachine.OpenSubKey($@"System\CurrentControlSet\Services\{serviceName}"))
            {
                if (key == null)
                {
                    return false;
                }

                retVal = true;
                object svcStart = key.GetValue("Start");
                if (svcStart == null)
                {
                    retVal = false;
                }
                else
                {
                    // The raw Start value is reported as a number. In the Windows service
                    // configuration, 0 to 4 mean boot, system, automatic, manual and disabled; for
                    // example, a manual service shows "3".
                    serviceStartType = Convert.ToUInt32(svcStart);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same as the overload above, but also returns the ImagePath. It gives true only when both
        /// ImagePath and Start exist.
        /// </summary>
        private bool GetServiceInfo(string serviceName, out string servicePath, out uint serviceStartType)
        {
            servicePath = string.Empty;
            serviceStartType = default;
            bool retVal = false;
            using (var key = Registry.LocalMachine.OpenSubKey($@"System\CurrentControlSet\Services\{serviceName}"))
            {
                if (key == null)
                {
                    return false;
                }

                retVal = true;
                servicePath = (string)key.GetValue("ImagePath");
                if (servicePath == null)
                {
                    retVal = false;
                }

                // Strips surrounding double quotes from a quoted image path so the result can be
                // passed to file APIs as a plain path. A null path stays null.
                servicePath = servicePath?.Trim('"');

                object svcStart = key.GetValue("Start");
                if (svcStart == null)
                {
                    retVal = false;
                }
                else
                {
                    serviceStartType = Convert.ToUInt32(svcStart);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Converts an eight-digit year-month-day string into year-month-day with dashes. Any input
        /// that does not match exactly, including null, is returned unchanged instead of throwing.
        /// </summary>
        private string FormatDateString(string strDate)
        {
            try
            {
                var date = DateTime.ParseExact(strDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                return date.ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                return strDate;
            }
        }
    }
}
