/*
 * Writes an operating system report group. Create adds the group and then calls helpers in a fixed
 * order: version, activation state, activation-relevant hardware, boot information, registration,
 * an optional INI file and the user account. Most helpers get their category from Create just
 * before the call, but the version items use the category opened by AddNewGroup, and WeRuntimeIni
 * and UserAccount add their own. Data comes from the registry, from WMI queries and from the
 * kernel32 GetFirmwareType call. The hardware section also takes a file returned by AdiUploadFile,
 * reads its DeviceInspector.xml entry and rewrites it into the same XML shape as the live
 * configuration.
 */
using VALVINOR.Adi.Interop;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Xml;

namespace VALVINOR.Hmi.Report.Library
{
    internal class ReportGroupOs : ReportGroup
    {
        /// <summary>
        /// P/Invoke declaration for kernel32's GetFirmwareType under a different managed name;
        /// SetLastError lets BootInfo read the Win32 error after a failed call.
        /// </summary>
        internal static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetFirmwareType", ExactSpelling = true, SetLastError = true)]
            internal static extern bool GetFirmwareTypeFromSystem(out FirmwareType firmwareType);
        }
        #region Constructor

        public ReportGroupOs(ReportWriter report) : base(report)
        {
        }

        /// <summary>
        /// Marshalled as an int out parameter, so the member values must match the integers the
        /// native call writes.
        /// </summary>
        internal enum FirmwareType : int
        {
            Unknown = 0,
            Bios = 1,
            Uefi = 2,
            Max = 3
        }

        #endregion

        #region ReportGroup

        public override string Name { get; protected set; } = Properties.Resources.ReportGroupOsGroupName;

        /// <summary>
        /// Each AddNewCategory call comes right before the helper that fills it; reordering the
        /// pairs also reorders the report sections.
        /// </summary>
        public override void Create()
        {
            report.AddNewGroup(Properties.Resources.ReportGroupOsGroupName, Properties.Resources.ReportGroupOsGroupDescription, Properties.Resources.ReportGroupOsCategoryVersion, null);

            GetWin32Version();

            report.AddNewCategory(Properties.Resources.ReportGroupOsCategoryActivationState, null);
            ActivationState();

            report.AddNewCategory(Properties.Resources.ReportGroupOsCategoryActivationRelevantHardware, null);
            ActivationRelevantHardware();

            report.AddNewCategory(Properties.Resources.ReportGroupOsCategoryBootInfo, null);
            BootInfo();

            report.AddNewCategory(Properties.Resources.ReportGroupOsCategoryRegistration, null);
            Registration();

            WeRuntimeIni();

            UserAccount();

            report.CloseGroup();
        }

        #endregion

        #region private

        /// <summary>
        /// Reads the product name and build from the Windows NT CurrentVersion registry key; if the
        /// key cannot be opened, neither item is written.
        /// </summary>
        private void GetWin32Version()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                #region OS Version

                if (key == null)
                    return;

                report.OpenNewItem(Properties.Resources.ReportGroupOsItemOsVersionName, null);

                var productName = (string)key.GetValue("ProductName");
                // A missing ProductName still produces an item, with a failure mark and a fixed
                // error text.
                if (productName != null)
                    report.WriteItemResult(productName, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                else
                    report.WriteItemResult(Properties.Resources.ReportGroupOsErrorUnknownOperatingSystem, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);

                report.CloseItem();

                #endregion

                #region OS Build

                var productBuild = (string)key.GetValue("CurrentBuild");
                var productBuildRevBase10 = key.GetValue("UBR");
                // The build item appears only when both values exist; otherwise it is left out
                // rather than marked as failed. Example: CurrentBuild "19045" and UBR 3803 give
                // "19045.3803".
                if (productBuild != null && productBuildRevBase10 != null)
                {
                    report.OpenNewItem(Properties.Resources.ReportGroupOsItemOsBuildNumberName, null);
                    report.WriteItemResult($"{productBuild}.{Convert.ToUInt32(productBuildRevBase10, CultureInfo.CurrentCulture)}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }

                #endregion
            }
        }

        private void ActivationState()
        {
            // The query keeps licensing products for the fixed application ID whose LicenseStatus
            // is 1, so any match means Activated.
            using (var s = new ManagementObjectSearcher(new SelectQuery(@"SELECT * FROM SoftwareLicensingProduct WHERE ApplicationID = ""55c92734-d682-4d71-983e-d6ec3f16059f"" AND LicenseStatus = 1")))
            {
                using (var result = s.Get())
                {
                    report.OpenNewItem(Properties.Resources.ReportGroupOsItemActivatedName, null);

                    // Yes when at least one product matches, otherwise No; neither answer is
                    // marked as an error.
                    report.WriteItemResult(result.Count > 0
                        ? Properties.Resources.Yes
                        : Properties.Resources.No,
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);

                    report.CloseItem();
                }
            }
        }

        /// <summary>
        /// Writes two raw XML items: the hardware read live from WMI and the hardware in the file
        /// obtained from AdiUploadFile. Both use the same element names and writer settings so they
        /// can be compared side by side.
        /// </summary>
        private void ActivationRelevantHardware()
        {
            #region Current HW Config

            var hwConfig = new StringBuilder();
            // The same settings are reused for the second document, so both items get the same
            // indentation and attribute line breaks.
            var currentWriterSettings = new XmlWriterSettings { NewLineOnAttributes = true, Indent = true };

            // The writer is disposed before hwConfig.ToString is read, so its buffered output is
            // flushed into the StringBuilder.
            using (var currentWriter = XmlWriter.Create(hwConfig, currentWriterSettings))
            {
                currentWriter.WriteStartElement("DeviceInfoFileData");

                #region Operating System

                using (var s = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_OperatingSystem")))
                using (var result = s.Get())
                {
                    foreach (var managementBaseObject in result.Cast<ManagementObject>())
                    {
                        currentWriter.WriteStartElement("WMI_Win32_OperatingSystem");

                        currentWriter.WriteStartElement("Version");
                        // Convert.ToString turns a null property into an empty string, so Trim
                        // does not fail on a missing value.
                        currentWriter.WriteString(Convert.ToString(managementBaseObject["Version"], CultureInfo.CurrentCulture).Trim());
                        currentWriter.WriteEndElement();

                        currentWriter.WriteEndElement();
                    }
                }

                #endregion

                #region Hard Disk Drive

                using (var s = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_DiskDrive")))
                using (var result = s.Get())
                {
                    // Numbers the disk elements in query order, giving WMI_win32_diskDrive_0,
                    // WMI_win32_diskDrive_1 and so on.
                    byte i = 0;
                    foreach (var managementBaseObject in result.Cast<ManagementObject>())
                    {
                        currentWriter.WriteStartElement(string.Format("{0}_{1}", "WMI_win32_diskDrive", i));

                        currentWriter.WriteStartElement("Model");
                        currentWriter.WriteString(Convert.ToString(managementBaseObject["Model"], CultureInfo.CurrentCulture).Trim());
                        currentWriter.WriteEndElement();

                        currentWriter.WriteStartElement("SerialNumber");
                        currentWriter.WriteString(Convert.ToString(managementBaseObject["SerialNumber"], CultureInfo.CurrentCulture).Trim());
                        currentWriter.WriteEndElement();

                        currentWriter.WriteStartElement("InterfaceType");
                        currentWriter.WriteString(Convert.ToString(managementBaseObject["InterfaceType"], CultureInfo.CurrentCulture).Trim());
                        currentWriter.WriteEndElement();

                        currentWriter.WriteEndElement();

                        ++i;
                    }
                }

                #endregion

                #region Network Adapter

                // Only adapters that WMI flags as physical are listed, each with its own numbered
                // element as for the disks.
                using (var s = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_Networkadapter WHERE PhysicalAdapter='true'")))
                using (var result = s.Get())
                {
                    byte i = 0;
                    foreach (var managementBaseObject in result.Cast<ManagementObject>())
                    {
                        currentWriter.WriteStartElement(string.Format("{0}_{1}", "WMI_win32_networkadapter", i));

                        currentWriter.WriteStartElement("Name");
                        currentWriter.WriteString(Convert.ToString(managementBaseObject["Name"], CultureInfo.CurrentCulture).Trim());
                        currentWriter.WriteEndElement();

                        currentWriter.WriteStartElement("MACAddress");
                        currentWriter.WriteString(Convert.ToString(managementBaseObject["MACAddress"], CultureInfo.CurrentCulture).Trim());
                        currentWriter.WriteEndElement();

                        currentWriter.WriteStartElement("NetConnectionID");
                        currentWriter.WriteString(Convert.ToString(managementBaseObject["NetConnectionID"], CultureInfo.CurrentCulture).Trim());
                        currentWriter.WriteEndElement();

                        currentWriter.WriteEndElement();

                        ++i;
                    }
                }

                #endregion

                // Closes the DeviceInfoFileData root element.
                currentWriter.WriteEndElement();
            }

            report.OpenNewItem(Properties.Resources.ReportGroupOsItemCurrentHwConfig, null);
            report.WriteItemResult(hwConfig.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
            report.CloseItem();

            #endregion

            #region Activated HW Config

            report.OpenNewItem(Properties.Resources.ReportGroupOsItemActivatedHwConfig, null);

            // GetTempFileName creates the file here. It is deleted after the upload, whether it
            // succeeded or not.
            var tempFile = Path.GetTempFileName();
            // On success the temporary file is read as a zip archive; on failure the item reads
            // Not available without an error mark.
            if (VALVINOR.Adi.Interop.NativeMethods.AdiUploadFile(tempFile, DeviceDataType.Update, null, IntPtr.Zero))
            {
                using (var zipArchive = SharpCompress.Archives.Zip.ZipArchive.Open(tempFile))
                {
                    // Takes the first non-directory entry whose key ends with DeviceInspector.xml.
                    var zipEntry = zipArchive.Entries.First(x => !x.IsDirectory && x.Key.EndsWith("DeviceInspector.xml"));

                    // Reuses the buffer, so the live configuration text already written to the
                    // report is replaced by the activated one.
                    hwConfig.Clear();
                    using (var activationWriter = XmlWriter.Create(hwConfig, currentWriterSettings))
                    {
                        activationWriter.WriteStartElement("DeviceInfoFileData");

                        byte diskDeviceIdx = 0;
                        byte networkDeviceIdx = 0;

                        var doc = new XmlDocument();
                        doc.Load(zipEntry.OpenEntryStream());
                        // Walks the root's direct children and keeps only the operating system,
                        // disk drive and network adapter nodes, matched case-insensitively; other
                        // nodes are ignored.
                        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                        {
                            if (node.Name.Equals("WMI_Win32_OperatingSystem", StringComparison.CurrentCultureIgnoreCase))
                            {
                                activationWriter.WriteStartElement("WMI_Win32_OperatingSystem");
                                foreach (XmlNode childNode in node)
                                {
                                    // In the stored file the property name is the value of a
                                    // child's first attribute, not its element name; children
                                    // without attributes are skipped.
                                    if (childNode.Attributes.Count <= 0)
                                        continue;

                                    var name = childNode.Attributes[0].Value;
                                    if (name.Equals("Version", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        activationWriter.WriteStartElement(name);
                                        activationWriter.WriteString(childNode.InnerText);
                                        activationWriter.WriteEndElement();
                                    }
                                }
                                activationWriter.WriteEndElement();
                            }
                            else if (node.Name.Equals("WMI_win32_diskDrive", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Stored disk nodes share one name, so a running index is appended
                                // here to match the live naming, e.g. the third disk node becomes
                                // WMI_win32_diskDrive_2.
                                activationWriter.WriteStartElement(string.Format("{0}_{1}", "WMI_win32_diskDrive", diskDeviceIdx));
                                foreach (XmlNode childNode in node)
                                {
                                    if (childNode.Attributes.Count <= 0)
                                        continue;

                                    var name = childNode.Attributes[0].Value;
                                    // Only the same three disk properties as in the live section
                                    // are copied; any other stored properties are dropped.
                                    if (name.Equals("Model", StringComparison.CurrentCultureIgnoreCase) ||
                                        name.Equals("SerialNumber", StringComparison.CurrentCultureIgnoreCase) ||
                                        name.Equals("InterfaceType", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        activationWriter.WriteStartElement(name);
                                        activationWriter.WriteString(childNode.InnerText);
                                        activationWriter.WriteEndElement();
                                    }
                                }
                                activationWriter.WriteEndElement();

                                ++diskDeviceIdx;
                            }
                            else if (node.Name.Equals("WMI_win32_networkadapter", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Network adapter nodes get their own counter, independent of the
                                // disk counter.
                                activationWriter.WriteStartElement(string.Format("{0}_{1}", "WMI_win32_networkadapter", networkDeviceIdx));
                                foreach (XmlNode childNode in node)
                                {
                                    if (childNode.Attributes.Count <= 0)
                                        continue;

                                    var name = childNode.Attributes[0].Value;
                                    // Only Name, MACAddress and NetConnectionID are copied,
                                    // matching the live adapter section.
                                    if (name.Equals("Name", StringComparison.CurrentCultureIgnoreCase) ||
                                        name.Equals("MACAddress", StringComparison.CurrentCultureIgnoreCase) ||
                                        name.Equals("NetConnectionID", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        activationWriter.WriteStartElement(name);
                                        activationWriter.WriteString(childNode.InnerText);
                                        activationWriter.WriteEndElement();
                                    }
                                }
                                activationWriter.WriteEndElement();

                                ++networkDeviceIdx;
                            }
                        }
                    }
                }

                // Written after the writer's using block ends, so the whole document is in the
                // buffer.
                report.WriteItemResult(hwConfig.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
            }
            else
            {
                report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }

            File.Delete(tempFile);

            // The item is closed on both branches, after the temporary file is deleted.
            report.CloseItem();

            #endregion
        }

        /// <summary>
        /// Reads the product ID and registered organization and owner from the CurrentVersion key,
        /// and the partial product key from WMI. If the key cannot be opened, this category gets no
        /// items.
        /// </summary>
        private void Registration()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                if (key == null)
                    return;

                #region ProductID

                report.OpenNewItem(Properties.Resources.ReportGroupOsItemOsProductIdName, null);

                var activeValue = (string)key.GetValue("ProductId");
                // Each registry value that is missing is reported with a failure mark and its own
                // error text.
                if (activeValue != null)
                    report.WriteItemResult(activeValue, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                else
                    report.WriteItemResult(Properties.Resources.ReportGroupOsErrorUnknownProductId, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);

                report.CloseItem();

                // Restricts the query to the same application ID, excluding add-on licenses and
                // products without a partial key.
                using (var s = new ManagementObjectSearcher(new SelectQuery(@"SELECT * FROM SoftwareLicensingProduct WHERE ApplicationId = ""55c92734-d682-4d71-983e-d6ec3f16059f"" AND LicenseIsAddon = FALSE AND PartialProductKey != NULL")))
                using (var result = s.Get())
                {
                    // Only the first matching product is reported; if none matches, the partial
                    // key item is left out.
                    foreach (var item in result.Cast<ManagementObject>())
                    {
                        report.OpenNewItem(Properties.Resources.ReportGroupOsItemOsPartialKeyName, null);
                        report.WriteItemResult(item["PartialProductKey"].ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();
                        break;
                    }
                }

                #endregion

                #region Organization

                report.OpenNewItem(Properties.Resources.ReportGroupOsItemOsOrganizationName, null);

                activeValue = (string)key.GetValue("RegisteredOrganization");
                if (activeValue != null)
                    report.WriteItemResult(activeValue, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                else
                    report.WriteItemResult(Properties.Resources.ReportGroupOsErrorUnknownOrganization, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);

                report.CloseItem();

                #endregion

                #region Owner

                report.OpenNewItem(Properties.Resources.ReportGroupOsItemOsOwnerName, null);

                activeValue = (string)key.GetValue("RegisteredOwner");
                if (activeValue != null)
                    report.WriteItemResult(activeValue, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                else
                    report.WriteItemResult(Properties.Resources.ReportGroupOsErrorUnknownOwner, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);

                report.CloseItem();

                #endregion
            }
        }

        /// <summary>
        /// Reports each line of WERUNTIME.INI as an item named by the text before the first '=' and
        /// valued by the rest.
        /// </summary>
        private void WeRuntimeIni()
        {
            // The INI file is looked up at the root of the system drive. If it is absent, the
            // category is not added at all.
            // Mono reports an empty system directory, which GetPathRoot refuses; the appended
            // separator makes that the root directory and leaves a Windows path's root as it is.
            var weRuntimeIni = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar), "WERUNTIME.INI");
            // If the file is missing, the method returns before adding the category.
            if (!File.Exists(weRuntimeIni))
                return;

            report.AddNewCategory(Properties.Resources.ReportGroupOsCategoryWeRuntimeIni, null);

            using (var sr = new StreamReader(weRuntimeIni, Encoding.Default))
            {
                // Peek returns -1 at the end of the stream, which ends the loop after the last
                // line.
                while (sr.Peek() >= 0)
                {
                    // Splitting into at most two parts keeps later '=' signs in the value: "A=B=C"
                    // gives the name "A" and the value "B=C". A line without '=' gives an empty
                    // value, and an empty line gives an item with an empty name and value.
                    var vals = sr.ReadLine().Split(new[] { '=' }, 2);
                    if (vals.Length == 0)
                        continue;

                    report.OpenNewItem(vals[0], null);
                    report.WriteItemResult(vals.Length == 2 ? vals[1] : string.Empty, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }
            }
        }

        /// <summary>
        /// Adds its own category and reports the user name and whether the current Windows identity
        /// has the Administrator role.
        /// </summary>
        private void UserAccount()
        {
            report.AddNewCategory(Properties.Resources.ReportGroupOsCategoryUserAccountName, null);

            report.OpenNewItem(Properties.Resources.ReportGroupOsItemUserNameName, null);
            report.WriteItemResult(Environment.UserName, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            report.CloseItem();

            report.OpenNewItem(Properties.Resources.ReportGroupOsItemOsIsAdminName, null);
            // IsInRole checks the current process token, so under UAC an unelevated process of an
            // administrator reports No.
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            var admin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            report.WriteItemResult(admin ? Properties.Resources.Yes : Properties.Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
            report.CloseItem();
        }

        private void BootInfo()
        {
            // The firmware item is always written: a legacy or UEFI name, an unknown-mode text
            // marked as failed, or the Win32 error text when the call fails.
            report.OpenNewItem(Properties.Resources.ReportGroupOsItemBiosModeName, null);

            if (NativeMethods.GetFirmwareTypeFromSystem(out FirmwareType firmware))
            {
                string valueStr;
                ReportWriter.ErrorValue errorCode;

                switch (firmware)
                {
                    case FirmwareType.Bios:
                        valueStr = Properties.Resources.ReportGroupOsBiosModeLegacy;
                        errorCode = ReportWriter.ErrorValue.No;
                        break;
                    case FirmwareType.Uefi:
                        valueStr = Properties.Resources.ReportGroupOsBiosModeUefi;
                        errorCode = ReportWriter.ErrorValue.No;
                        break;
                    // Also covers FirmwareType.Max and any other value outside Bios and Uefi.
                    default:
                        // FirmwareType.Unknown
                        valueStr = Properties.Resources.ReportGroupOsBiosModeUnknown;
                        errorCode = ReportWriter.ErrorValue.Failed;
                        break;
                }

                report.WriteItemResult(valueStr, errorCode, ReportWriter.ItemFormat.String);
            }
            else
            {
                // The parameterless Win32Exception takes the last Win32 error, which is kept
                // because the import sets SetLastError.
                report.WriteItemResult(new Win32Exception().Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            // Secure Boot is reported only on UEFI firmware.
            if (firmware == FirmwareType.Uefi)
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\SecureBoot\State"))
                {
                    report.OpenNewItem(Properties.Resources.ReportGroupOsItemSecureBootName, null);

                    if (key is null)
                    {
                        // Old OS, key didn't exist
                        report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else
                    {
                        // A missing value gives null, which Convert.ToUInt32 turns into 0 and
                        // reports as Disabled; any nonzero value reports Enabled.
                        var valueObject = key.GetValue("UEFISecureBootEnabled");

                        report.WriteItemResult(Convert.ToUInt32(valueObject, CultureInfo.CurrentCulture) == 0 ? Properties.Resources.Disabled : Properties.Resources.Enabled,
                            ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
                    }

                    report.CloseItem();
                }
            }
        }
        #endregion
    }
}
