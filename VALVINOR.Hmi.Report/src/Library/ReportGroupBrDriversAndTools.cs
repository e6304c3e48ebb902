/*
 * Builds the drivers-and-tools section of a system report from the Windows registry, files on disk
 * and the service controller. Create opens one group on the shared report writer, runs each probe
 * in a fixed order and closes the group, so every probe writes into that open group. Most probes
 * first look up an uninstall registry entry through GetSetupInfo and skip their category when the
 * entry is incomplete. Otherwise they write the setup version, location and date, then per-file
 * details through GetFileInfo and service state through GetServiceStatus. Each item follows the
 * same OpenNewItem, WriteItemResult, CloseItem sequence, and file errors become Failed items
 * rather than exceptions.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using System.ComponentModel;
using System.ServiceProcess;
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Library.Properties;


namespace VALVINOR.Hmi.Report.Library
{
    /// <summary>
    /// The report writer given to the constructor goes to the base class, and every method here
    /// writes through the inherited report member, so one instance fills exactly the writer it was
    /// built with.
    /// </summary>
    class ReportGroupBrDriversAndTools : ReportGroup
    {
        /// <summary>
        /// Uses the same resource string that Create passes as the group title, so the group's name
        /// and its heading agree.
        /// </summary>
        public override string Name { get; protected set; } = Resources.ReportGroupDriverAndToolsGroupName;

        public ReportGroupBrDriversAndTools(ReportWriter report) : base(report)
        {
        }

        public override void Create()
        {
            // The category and subcategory opened here are the ones the ADI registration and
            // module items land in, because those two probes add no category of their own before
            // writing.
            report.AddNewGroup(Resources.ReportGroupDriverAndToolsGroupName,
                Resources.ReportGroupDriverAndToolsGroupDescription,
                Resources.ReportGroupDriverAndToolsCategoryAdi,
                Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            // Must run before any probe that calls AddNewCategory; otherwise its setup and
            // firmware items would land under another product's category.
            GetAdiProductRegistration();
            // Module files are added as subcategories under the same ADI category, after the
            // registration items.
            GetAdiModulesInfo();
            // From here on each probe opens its own category only when its product is found, so
            // products that aren't installed leave no trace in the report.
            GetSnmpInfo();
            GetCanInfo();
            GetSramInfo();
            GetTouchInfo();
            GetTouchLockInfo();
            GetLicenseServiceInfo();
            GetUwfManagementInfo();

            // Closes the group after the last probe; every probe's items, categories and
            // subcategories stay inside it.
            report.CloseGroup();
        }

        private void GetAdiProductRegistration()
        {
            // Tries the AdiDriver_is1 uninstall entry first and AdiDriver second. The second call
            // reuses the same out variables, and GetSetupInfo resets them to empty first, so
            // partial values from the first lookup never leak into the second.
            if (!GetSetupInfo("AdiDriver_is1", out var installLocation, out var version, out var installDate)
                &&
                !GetSetupInfo("AdiDriver", out installLocation, out version, out installDate))
            {
                // With no complete uninstall entry, only the setup version is reported, taken from
                // the driver's own registry key. The early return also skips the install items and
                // all hypervisor and interrupt checks below.
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
                if (ReadAdiProductVersionFromRegistry(out string setupVersion))
                {
                    report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    // A missing key and a missing Version value both end here as a Failed item.
                    report.WriteItemResult("Not available", ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                report.CloseItem();
                return;
            }
            // With a complete uninstall entry, version, location and date come from that entry
            // rather than the driver key, and the firmware checks below run.
            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
            report.WriteItemResult(version, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();
            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName, null);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();
            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName, null);
            // Install dates in yyyyMMdd form are shown as yyyy-MM-dd; any other text is written as
            // stored.
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemHypervisorSyncName, null);
            // A successful call shows Supported or Not supported; only a failed call goes to the
            // error checks.
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.HypervisorSupported, out bool hypervisorSupported))
            {
                report.WriteItemResult(hypervisorSupported ? Resources.Supported : Resources.NotSupported, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiNotSupported
                || NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiInvalidParameter) // BIOS based systems return Win32ErrorCode::AdiInvalidParameter
            {
                // AdiNotSupported and AdiInvalidParameter both mean the value isn't offered by
                // this firmware, so the item reads Not available without being marked as an error.
                report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                // Any other error code is written as a Failed item whose text is the system
                // message for that Win32 code, obtained through Win32Exception.
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemHypervisorModeName, null);
            // Reads Enabled only when the call succeeds and returns 1. A failed call, 0 or any
            // other value all show as Disabled with no error, so unlike the neighbouring items
            // this one never reports Not available or Failed.
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.HypervisorMode, out int hypervisorMode) && hypervisorMode == 1)
            {
                report.WriteItemResult(Resources.Enabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
            }
            else
            {
                report.WriteItemResult(Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
            }
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemHypervisorStateName, null);
            // The state is shown as its raw byte number formatted with the current culture, for
            // example 2 becomes "2"; failures follow the same three-way split as the sync item.
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.HypervisorState, out byte hypervisorState))
            {
                report.WriteItemResult(hypervisorState.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiNotSupported
                || NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiInvalidParameter) // BIOS based systems return Win32ErrorCode::AdiInvalidParameter
            {
                report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInterruptName, null);

            // As in the hypervisor check, a successful call always yields a definite Supported or
            // Not supported value here.
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.InterruptSupported, out bool interruptSupported))
            {
                report.WriteItemResult(interruptSupported ? Resources.Supported : Resources.NotSupported,
                    ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiNotSupported
                || NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiInvalidParameter) // BIOS based systems return Win32ErrorCode::AdiInvalidParameter
            {
                // Same not-offered case as for the hypervisor items: no error mark.
                report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                // Unexpected error codes are shown as their system message and flagged Failed.
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
        }

        /// <summary>
        /// Reads InstallLocation, DisplayVersion and InstallDate from
        /// HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\&lt;applicationName&gt; and
        /// returns true only when the key and all three values exist. With use32Bit the 32-bit
        /// registry view is opened explicitly; otherwise RegistryView.Default is used, which
        /// matches the bitness of the running process. On false the outputs must not be used: a
        /// missing key leaves them empty, while a partial entry leaves the found values set and the
        /// missing ones null.
        /// </summary>
        private static bool GetSetupInfo(string applicationName, out string installLocation, out string setupVersion, out string installDate, bool use32Bit=false)
        {
            // All outputs start empty so that a missing key returns with empty strings rather than
            // unassigned or stale values.
            installLocation = setupVersion = installDate = string.Empty;
            var wasFound = false;
            using (RegistryKey view32or64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, use32Bit ? RegistryView.Registry32 : RegistryView.Default))
            using (RegistryKey regKey = view32or64.OpenSubKey(string.Format(CultureInfo.CurrentCulture, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", applicationName)))
            {
                if (regKey == null)
                {
                    return false;
                }
                // wasFound becomes true once the key opens and is cleared by any missing value.
                // Reading continues after a miss, so with only InstallDate missing, location and
                // version are still filled in but the result is false.
                wasFound = true;
                installLocation = (string)regKey.GetValue("InstallLocation");
                if (installLocation == null)
                {
                    wasFound = false;
                }
                setupVersion = (string)regKey.GetValue("DisplayVersion");
                if (setupVersion == null)
                {
                    wasFound = false;
                }
                installDate = (string)regKey.GetValue("InstallDate");
                if (installDate == null)
                {
                    wasFound = false;
                }
            }
            return wasFound;
        }
        
        /// <summary>
        /// Fallback for GetAdiProductRegistration: reads Version from the driver's own key under
        /// HKLM in the default view. Returns false when the key or the value is missing; version is
        /// then empty if the key is absent, or null if only the value is absent.
        /// </summary>
        private static bool ReadAdiProductVersionFromRegistry(out string version)
        {
            version = string.Empty;

            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BR_Automation\ADI\Driver"))
            {
                if (regKey == null)
                {
                    return false;
                }
                version = (string)regKey.GetValue("Version");
                return version != null;
            }
        }

        /// <summary>
        /// Adds one subcategory per component found, each followed by its file details. At most one
        /// driver entry appears: the kernel-mode .sys when its service has devices, otherwise the
        /// UMDF DLL if that file exists. ADI-relative files are found through the InstallPath
        /// registry value, and the two service executables also get their service status. The
        /// subcategory labels for the two service executables differ from the file names on disk.
        /// </summary>
        private void GetAdiModulesInfo()
        {
            // The .sys file is reported only when its Enum key shows at least one device. A .sys
            // file on disk with no device falls through to the UMDF check, and if the DLL is
            // missing no driver entry appears at all.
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

            if (SystemFileExists("BrAdiGi.dll"))
            {
                report.AddNewSubCategory("BrAdiGi.dll");
                GetSystemFileInfo("BrAdiGi.dll");
            }

            if (SystemFileExists("BrAdi.dll"))
            {
                report.AddNewSubCategory("BrAdi.dll");
                GetSystemFileInfo("BrAdi.dll");
            }

            if (AdiFileExists(@"BrCtrlCenter.exe"))
            {
                report.AddNewSubCategory("BrCtrlCenter.exe");
                GetAdiFileInfo(@"BrCtrlCenter.exe");
            }

            if (AdiFileExists(@"AdiSvc\Br.Adi.Service.exe"))
            {
                report.AddNewSubCategory("VALVINOR.Adi.Service.exe");
                GetAdiFileInfo(@"AdiSvc\Br.Adi.Service.exe");
                // A stopped BrAdiSvc is flagged as Failed; the UPS service below passes false, so
                // its stopped state is shown without error.
                GetServiceStatus("BrAdiSvc");
            }

            if (AdiFileExists(@"AdiUpsSvc\Br.Adi.Ups.Service.exe"))
            {
                report.AddNewSubCategory("VALVINOR.Adi.Ups.Service.exe");
                GetAdiFileInfo(@"AdiUpsSvc\Br.Adi.Ups.Service.exe");
                GetServiceStatus("ADI UPS",false);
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

            if (AdiFileExists(@"HmiMonitor\VALVINOR.Hmi.Monitor.exe"))
            {
                report.AddNewSubCategory("VALVINOR.Hmi.Monitor.exe");
                GetAdiFileInfo(@"HmiMonitor\VALVINOR.Hmi.Monitor.exe");
            }
        }

        /// <summary>
        /// Treats a driver as running when HKLM\SYSTEM\CurrentControlSet\services\&lt;name&gt;\Enum
        /// holds a nonzero Count value, the number of device instances the driver serves. A missing
        /// key or Count value gives false. Only the registry is read; the service controller is not
        /// asked.
        /// </summary>
        private static bool CheckIfDriverIsRunning(string driverName)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.CurrentCulture, @"SYSTEM\CurrentControlSet\services\{0}\Enum", driverName)))
            {
                if (regKey == null)
                {
                    return false;
                }

                object deviceCount = regKey.GetValue("Count");
                if (deviceCount == null)
                {
                    return false;
                }

                // Count is converted to an unsigned integer, so 0 gives false and 1 or more gives
                // true.
                return Convert.ToUInt32(deviceCount, CultureInfo.CurrentCulture) != 0;
            }
        }

        /// <summary>
        /// Resolves fileName against the system directory, so Drivers\BrMtcxDrv.sys becomes
        /// &lt;system folder&gt;\Drivers\BrMtcxDrv.sys, and then writes the same four items as for
        /// any other file.
        /// </summary>
        private void GetSystemFileInfo(string fileName)
        {
            GetFileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), fileName));
        }

        /// <summary>
        /// Writes four items for one file: full path, file version, last write time and size. The
        /// last three each sit in their own try/finally, so a failure is written as a Failed item,
        /// the item is still closed and the next item still runs. A missing file therefore gives
        /// the path item followed by three Failed items.
        /// </summary>
        private void GetFileInfo(string fileName)
        {
            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemFilepathName, null);
            report.WriteItemResult(fileName, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            try
            {
                // OpenNewItem is inside the try so the CloseItem in finally always pairs with it.
                // FileVersion can be null when the file carries no version resource.
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemFileversionName, null);
                report.WriteItemResult(System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName).FileVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            catch (FileNotFoundException)
            {
                // A missing file gives a fixed message with the full path instead of the exception
                // text.
                report.WriteItemResult("Could not find file '" + fileName + "'.", ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            catch (Exception e)
            {
                report.WriteItemResult(e.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            finally
            {
                report.CloseItem();
            }

            try
            {
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemModifiedName, null);
                // File.Exists is checked first because GetLastWriteTime does not throw for a
                // missing file; it returns a fixed placeholder time instead.
                if (File.Exists(fileName))
                {
                    // GetLastWriteTime returns local time; the fixed pattern and invariant culture
                    // give the same text whatever the machine's regional settings.
                    report.WriteItemResult(File.GetLastWriteTime(fileName).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult("Could not find file '" + fileName + "'.", ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
            }
            catch (Exception e)
            {
                report.WriteItemResult(e.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            finally
            {
                report.CloseItem();
            }

            try
            {
                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemFileSizeName, null);
                // Length is the exact byte count as a plain number, tagged with the Bytes format;
                // a missing file throws FileNotFoundException here and is caught below.
                report.WriteItemResult(new FileInfo(fileName).Length.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Bytes);
            }
            catch (FileNotFoundException)
            {
                report.WriteItemResult("Could not find file '" + fileName + "'.", ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            catch (Exception e)
            {
                report.WriteItemResult(e.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            finally
            {
                report.CloseItem();
            }
        }

        /// <summary>
        /// Returns false whenever the ADI install path can't be read, so every ADI-relative file
        /// counts as absent; otherwise checks the file under InstallPath.
        /// </summary>
        private static bool AdiFileExists(string fileName)
        {
            if (!AdiGetInstallPath(out string installPath))
            {
                return false;
            }
            return File.Exists(Path.Combine(installPath, fileName));
        }

        /// <summary>
        /// Reads InstallPath from the same driver key used by the version fallback. Both failures
        /// return false: installPath stays empty when the key is missing and becomes null when only
        /// the value is missing.
        /// </summary>
        private static bool AdiGetInstallPath(out string installPath)
        {
            installPath = string.Empty;

            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BR_Automation\ADI\Driver"))
            {
                if (regKey == null)
                {
                    return false;
                }

                installPath = (string)regKey.GetValue("InstallPath");
                if (installPath != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes nothing if the install path can't be read. Callers here only reach it after
        /// AdiFileExists succeeded with the same lookup, so the path item and file items are
        /// written.
        /// </summary>
        private void GetAdiFileInfo(string fileName)
        {
            if (!AdiGetInstallPath(out string installPath))
            {
                return;
            }
            GetFileInfo(Path.Combine(installPath, fileName));
        }

        /// <summary>
        /// Relative names are joined to the system folder, the same base that GetSystemFileInfo
        /// uses.
        /// </summary>
        private static bool SystemFileExists(string fileName)
        {
            return File.Exists(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.System), fileName));
        }

        /// <summary>
        /// Adds the SNMP category only for a complete uninstall entry, then writes the setup fields
        /// and details of the agent DLL expected in the install location. The DLL subcategory is
        /// written even if the file is absent, in which case GetFileInfo writes Failed items.
        /// </summary>
        private void GetSnmpInfo()
        {
            if (!GetSetupInfo("B&R ADI SNMP Agent", out var installLocation, out var setupVersion, out var installDate))
            {
                return; // driver not installed,
            }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategorySnmp,
                Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName, null);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName, null);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();


            string fileName = Path.Combine(installLocation,"BrAdiSnmp.dll");
            report.AddNewSubCategory("BrAdiSnmp.dll");
            GetFileInfo(fileName);
        }

        /// <summary>
        /// Same pattern as the SNMP probe: the settings tool comes from the install location, while
        /// the kernel driver is looked up in the system Drivers folder.
        /// </summary>
        private void GetCanInfo()
        {
            if (!GetSetupInfo("B&R CAN Driver", out var installLocation, out var setupVersion, out var installDate))
            {
                return; // driver not installed,
            }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryCan, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName, null);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName, null);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();


            string fileName = Path.Combine(installLocation,"VALVINOR.CanSettings.exe");
            report.AddNewSubCategory("VALVINOR.CanSettings.exe");
            GetFileInfo(fileName);

            report.AddNewSubCategory("BrCanDrv.sys");
            GetSystemFileInfo(@"Drivers\BrCanDrv.sys");
        }

        /// <summary>
        /// Two tools are read from the install location and the kernel driver from the system
        /// Drivers folder; the second Path.Combine reuses fileName for the next tool.
        /// </summary>
        private void GetSramInfo()
        {
            if (!GetSetupInfo("B&R SRAM Driver", out var installLocation, out var setupVersion, out var installDate))
            {
                return; // driver not installed,
            }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategorySram, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName, null);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName, null);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            string fileName = Path.Combine(installLocation,"IfUpdate.exe");
            report.AddNewSubCategory("IfUpdate.exe");
            GetFileInfo(fileName);

            fileName = Path.Combine(installLocation, "SramTest.exe");
            report.AddNewSubCategory("SramTest.exe");
            GetFileInfo(fileName);

            report.AddNewSubCategory("BrSramDrv.sys");
            GetSystemFileInfo(@"Drivers\BrSramDrv.sys");
        }

        /// <summary>
        /// All eight touch files, including the .sys driver, are taken from the install location
        /// rather than the system folder. The service status follows the service executable and
        /// flags a stopped BrTouchSvc as Failed.
        /// </summary>
        private void GetTouchInfo()
        {
            if (!GetSetupInfo("BrTouchDriver_is1", out var installLocation, out var setupVersion, out var installDate))
            {
                return; // driver not installed,
            }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryTouch, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName, null);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName, null);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();
            
            string fileName = Path.Combine(installLocation,"BrTouchApplet.cpl");
            report.AddNewSubCategory("BrTouchApplet.cpl");
            GetFileInfo(fileName);

            fileName = Path.Combine(installLocation,"BrTouchApplet.exe");
            report.AddNewSubCategory("BrTouchApplet.exe");
            GetFileInfo(fileName);

            fileName = Path.Combine(installLocation,"BrTouchCalib.exe");
            report.AddNewSubCategory("BrTouchCalib.exe");
            GetFileInfo(fileName);
            
            fileName = Path.Combine(installLocation,"BrTouchInit.exe");
            report.AddNewSubCategory("BrTouchInit.exe");
            GetFileInfo(fileName);

            fileName = Path.Combine(installLocation,"BrTouchRightClick.exe");
            report.AddNewSubCategory("BrTouchRightClick.exe");
            GetFileInfo(fileName);
            
            fileName = Path.Combine(installLocation,"BrTouchSelect.exe");
            report.AddNewSubCategory("BrTouchSelect.exe");
            GetFileInfo(fileName);
            
            fileName = Path.Combine(installLocation,"BrTouchSvc.exe");
            report.AddNewSubCategory("BrTouchSvc.exe");
            GetFileInfo(fileName);
            GetServiceStatus("BrTouchSvc");

            fileName = Path.Combine(installLocation,"BrTouchDrv.sys");
            report.AddNewSubCategory("BrTouchDrv.sys");
            GetFileInfo(fileName);
        }

        /// <summary>
        /// Unlike the touch probe, the service executable and the USB driver both come from the
        /// system folder. The install location from setup is only reported, not used for lookups.
        /// </summary>
        private void GetTouchLockInfo()
        {
            if (!GetSetupInfo("TouchLock_is1", out var installLocation, out var setupVersion, out var installDate))
            {
                return; // driver not installed,
            }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryTouchLock, Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName, null);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName, null);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();
            
            report.AddNewSubCategory("BrTouchLockSvc.exe");
            GetSystemFileInfo(@"BrTouchLockSvc.exe");
            GetServiceStatus("BrTouchLock");

            report.AddNewSubCategory("BrUsbTouchLock.sys");
            GetSystemFileInfo(@"Drivers\BrUsbTouchLock.sys");
        }

        /// <summary>
        /// Looks for the license service in three places in turn: a GUID-named uninstall entry in
        /// the 32-bit registry view, an entry named LicenseService in the default view, and finally
        /// the service's own ImagePath. Only the first complete match is used, and with none the
        /// method writes nothing.
        /// </summary>
        private void GetLicenseServiceInfo()
        {
            if (GetSetupInfo("{1FCA4D76-79D0-468C-9333-8450D50D9A6B}", out var installLocation, out var setupVersion, out var installDate, true)
             || GetSetupInfo("LicenseService", out installLocation, out setupVersion, out installDate))
            {
                report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryLicenseService,
                    Resources.ReportGroupDriverAndToolsSubcategoryInfo);

                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
                report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                // A complete entry can still hold an empty InstallLocation string. It is replaced
                // by a fixed subfolder of the 32-bit Program Files folder, and that path is both
                // reported and used to find BrLicSvc.exe.
                if (string.IsNullOrEmpty(installLocation))
                {
                    installLocation = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"BrAutomation\BrLicSvc");
                }

                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName, null);
                report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName, null);
                report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                string fileName = Path.Combine(installLocation, @"BrLicSvc.exe");
                report.AddNewSubCategory("BrLicSvc.exe");
                GetFileInfo(fileName);
                // false: a stopped license service is shown without error, but a start type other
                // than Automatic is still flagged.
                GetServiceStatus("BrLicSvc", false);
            }
            else if (GetServicePath("BrLicSvc", out var servicePath))
            {
                // In the ImagePath fallback the executable name becomes the subcategory. Setup
                // version, location and date are skipped because no uninstall data exists, and the
                // file details use the path registered for the service.
                report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryLicenseService, "BrLicSvc.exe");

                GetFileInfo(servicePath);
                GetServiceStatus("BrLicSvc", false);
            }
        }

        /// <summary>
        /// Same setup-entry pattern as the other products, reporting the single utility from the
        /// install location.
        /// </summary>
        private void GetUwfManagementInfo()
        {
            if (!GetSetupInfo("UwfManagement", out var installLocation, out var setupVersion, out var installDate))
            {
                return; // driver not installed,
            }

            report.AddNewCategory(Resources.ReportGroupDriverAndToolsCategoryUfwManagement,
                Resources.ReportGroupDriverAndToolsSubcategoryInfo);

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemSetupVersionName, null);
            report.WriteItemResult(setupVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallLocationName, null);
            report.WriteItemResult(installLocation, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemInstallDateName, null);
            report.WriteItemResult(FormatDateString(installDate), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            string fileName = Path.Combine(installLocation, @"BrUwfUtility.exe");
            report.AddNewSubCategory("BrUwfUtility.exe");
            GetFileInfo(fileName);
        }
        
        /// <summary>
        /// Reads ImagePath for the service from
        /// HKLM\System\CurrentControlSet\Services\&lt;name&gt;. Returns false when the key or value
        /// is missing; in the latter case servicePath becomes empty rather than null thanks to the
        /// fallback below.
        /// </summary>
        private static bool GetServicePath(string serviceName, out string servicePath)
        {
            servicePath = string.Empty;
            var wasFound = false;
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.CurrentCulture, @"System\CurrentControlSet\Services\{0}", serviceName)))
            {
                if (regKey == null)
                {
                    return false;
                }
                wasFound = true;
                servicePath = (string)regKey.GetValue("ImagePath");
                if (servicePath == null)
                {
                    wasFound = false;
                }

                //remove quotes that might be at the beginning and at the end of "servicePath"
                servicePath = servicePath?.Trim('"') ?? string.Empty;
            }
            return wasFound;
        }

        /// <summary>
        /// Writes the service's current state and its start type as two items. The state is Failed
        /// when the service isn't Running and showStoppedServiceAsAlarm is true. The start type is
        /// Failed whenever it isn't Automatic, regardless of that flag.
        /// </summary>
        private void GetServiceStatus(string serviceName, bool showStoppedServiceAsAlarm = true)
        {
            try
            {
                using(ServiceController sc = new ServiceController(serviceName))
                {
                    // Status is read before the first item opens, so a service that can't be
                    // queried throws before anything is written and the catch leaves the report
                    // untouched.
                    string state = sc.Status.ToString();
                    report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemServiceStatus, null);
                    report.WriteItemResult(state, (sc.Status != ServiceControllerStatus.Running && showStoppedServiceAsAlarm) ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();

                    string startType = sc.StartType.ToString();
                    report.OpenNewItem(Resources.ReportGroupDriverAndToolsItemStartupTypeName, null);
                    // Start type is compared by its enum name text, which gives the same outcome
                    // as comparing the enum values.
                    report.WriteItemResult(startType, startType != ServiceStartMode.Automatic.ToString() ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();                    
                }
            }
            catch(Exception)
            {
                //ignore all errors 
                //Don't show anything if the service is not installed
            }
        }

        /// <summary>
        /// Converts an eight-digit yyyyMMdd string to yyyy-MM-dd using the invariant culture.
        /// Anything that doesn't match exactly, including null, is returned unchanged from the
        /// catch, so callers always get printable input back.
        /// </summary>
        private static string FormatDateString(string strDate)
        {
            try
            {
                DateTime dt = DateTime.ParseExact(strDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                //date format unknown, return source string
                return strDate;
            }
        }
    }
}
