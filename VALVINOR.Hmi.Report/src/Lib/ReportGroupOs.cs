/*
 * Collects operating system facts for one report group: the Windows product name and build, the
 * boot firmware mode and Secure Boot state, the product id, a partial license key, the registered
 * organization and owner, the entries of a WERUNTIME.INI file, and the current user's name and
 * admin membership. Create drives the whole sequence against the shared report writer. It opens
 * the group, then starts each category, and writes every value as an OpenNewItem, WriteItemResult
 * and CloseItem triple before closing the group last. Values come from the local machine registry,
 * a WMI query, a text file and the process identity. A missing value is usually written as a
 * failed item, while a missing key or file skips its items.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Text;
using VALVINOR.Hmi.Report.Lib.Properties;
using Microsoft.Win32;

namespace VALVINOR.Hmi.Report.Lib
{
    /// <summary>
    /// Class for reporting information about the operating system of the HMI target.
    /// </summary>
    internal class ReportGroupOs : ReportGroup
    {
        /// <summary>
        /// Override the name property with a fixed string.
        /// </summary>
        public override string Name { get; protected set; } = Resources.ReportGroupOsGroupName;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="report">Reference to the report.</param>
        public ReportGroupOs(ReportWriter report) : base(report)
        {
            // empty
        }

        /// <summary>
        /// Add the operating system information into the report.
        /// </summary>
        public override void Create()
        {
            // The third argument names the first category, so the version items written next land
            // under it without a separate AddNewCategory call. Categories must be added in this
            // order because each item goes under the most recently added category.
            report.AddNewGroup(Resources.ReportGroupOsGroupName, Resources.ReportGroupOsGroupDescription, Resources.ReportGroupOsCategoryVersion);
            GetWin32Version();
            report.AddNewCategory(Resources.ReportGroupOsCategoryBootInfo);
            BootInfo();
            report.AddNewCategory(Resources.ReportGroupOsCategoryRegistration);
            Registration();
            WeRuntimeIni();
            UserAccount();
            report.CloseGroup();
        }

        /// <summary>
        /// Read information about the operating system from the registry.
        /// </summary>
        private void GetWin32Version()
        {
            using (RegistryKey winVersionKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
            {
                // If the key cannot be opened, the version category stays empty and no failure is
                // reported.
                if (winVersionKey == null)
                {
                    return;
                }

                // Write the Win32 Version Number and Build Number
                report.OpenNewItem(Resources.ReportGroupOsItemOsVersionName);
                // A missing value reads as null and is reported below as a failed item with a
                // fixed message, so the item always appears.
                string winVersionValue = (string)winVersionKey.GetValue("ProductName");
                if (winVersionValue != null)
                {
                    report.WriteItemResult(winVersionValue);
                }
                else
                {
                    report.WriteItemResult(Resources.ReportGroupOsErrorUnknownOperatingSystem, ReportWriter.ErrorValue.Failed);
                }
                report.CloseItem();

                // Unlike the product name, the build item is left out entirely when the value is
                // missing.
                string buildNumberValue = (string)winVersionKey.GetValue("BuildLabEx");
                if (buildNumberValue != null)
                {
                    report.OpenNewItem(Resources.ReportGroupOsItemOsBuildNumberName);
                    report.WriteItemResult(buildNumberValue);
                    report.CloseItem();
                }
            }
        }

        /// <summary>
        /// Read information about the product from the registry.
        /// </summary>
        private void Registration()
        {
            // Reopens the same CurrentVersion key that GetWin32Version already closed, so each
            // method depends only on its own handle.
            using (RegistryKey regInfoKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
            {
                if (regInfoKey == null)
                {
                    return;
                }

                report.OpenNewItem(Resources.ReportGroupOsItemOsProductIdName);
                string activeValue = (string)regInfoKey.GetValue("ProductId");
                if (activeValue != null)
                {
                    report.WriteItemResult(activeValue);
                }
                else
                {
                    report.WriteItemResult(Resources.ReportGroupOsErrorUnknownProductId, ReportWriter.ErrorValue.Failed);
                }
                report.CloseItem();

                using ManagementObjectSearcher licenseSearcher = new ManagementObjectSearcher(
                    new SelectQuery("SELECT * FROM SoftwareLicensingProduct " +
                                    "WHERE ApplicationId = \"55c92734-d682-4d71-983e-d6ec3f16059f\" AND LicenseIsAddon = FALSE AND PartialProductKey != NULL"));
                // Get() runs the WMI query here, and any WMI failure is thrown out of Create and
                // not caught in this class; the searcher is disposed all the same.
                using ManagementObjectCollection licenses = licenseSearcher.Get();
                // Only the first matching license is reported because of the break. An empty
                // result writes no partial key item at all.
                foreach (ManagementObject queryObj in licenses)
                {
                    report.OpenNewItem(Resources.ReportGroupOsItemOsPartialKeyName);
                    // The query excludes rows whose PartialProductKey is NULL, so the indexer has
                    // a value to convert.
                    report.WriteItemResult(queryObj["PartialProductKey"].ToString());
                    report.CloseItem();
                    break;
                }

                report.OpenNewItem(Resources.ReportGroupOsItemOsOrganizationName);
                activeValue = (string)regInfoKey.GetValue("RegisteredOrganization");
                if (activeValue != null)
                {
                    report.WriteItemResult(activeValue);
                }
                else
                {
                    report.WriteItemResult(Resources.ReportGroupOsErrorUnknownOrganization, ReportWriter.ErrorValue.Failed);
                }
                report.CloseItem();

                report.OpenNewItem(Resources.ReportGroupOsItemOsOwnerName);
                activeValue = (string)regInfoKey.GetValue("RegisteredOwner");
                if (activeValue != null)
                {
                    report.WriteItemResult(activeValue);
                }
                else
                {
                    report.WriteItemResult(Resources.ReportGroupOsErrorUnknownOwner, ReportWriter.ErrorValue.Failed);
                }
                report.CloseItem();
            }
        }

        /// <summary>
        /// Test if the OS contains an Werunitime.INI file in the root drive.
        /// </summary>
        private void WeRuntimeIni()
        {
            // The root of the system directory is its drive. For example, "C:\Windows\System32"
            // gives "C:\", so the path becomes "C:\WERUNTIME.INI".
            string weRuntimeIni = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "WERUNTIME.INI");
            if (!File.Exists(weRuntimeIni))
            {
                return;
            }

            // The category is added only after the file is found, so a machine without the file
            // shows no empty category.
            report.AddNewCategory(Resources.ReportGroupOsCategoryWeRuntimeIni);
            using (StreamReader reader = new StreamReader(weRuntimeIni, Encoding.Default))
            {
                // Peek returns -1 at the end of the stream, so every line is read, including a
                // last line with no trailing newline.
                while (reader.Peek() >= 0)
                {
                    // A split limit of 2 keeps any later '=' in the value. For example, "Path=a=b"
                    // gives the key "Path" and the value "a=b". Neither part is trimmed.
                    string[] pair = reader.ReadLine().Split(new[] { '=' }, 2);
                    // Lines without an '=', such as section headers or blank lines, yield a single
                    // element and are skipped.
                    if (pair.Length < 2)
                    {
                        continue;
                    }
                    report.OpenNewItem(pair[0]);
                    report.WriteItemResult(pair[1]);
                    report.CloseItem();
                }
            }
        }

        /// <summary>
        /// Add information about the user account.
        /// </summary>
        private void UserAccount()
        {
            report.AddNewCategory(Resources.ReportGroupOsCategoryUserAccountName);
            report.OpenNewItem(Resources.ReportGroupOsItemUserNameName);
            report.WriteItemResult(Environment.UserName);
            report.CloseItem();
            report.OpenNewItem(Resources.ReportGroupOsItemOsIsAdminName);
            // The check uses the token of the running process, so the result reflects the rights
            // this process holds rather than the account's group list alone.
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            bool isAdmin = windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
            // The Yes or No text is written with a YesNo format and without an error mark, so a
            // non-admin user is not flagged as a failure.
            report.WriteItemResult(isAdmin ? Resources.Yes : Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
            report.CloseItem();
        }

        /// <summary>
        /// Infers the firmware mode from whether the SecureBoot state key exists, and reads the
        /// Secure Boot flag from the same key.
        /// </summary>
        private void BootInfo()
        {
            const string regSecureBootPath = "System\\CurrentControlSet\\Control\\SecureBoot\\State";
            const string regSecureBootValue = "UEFISecureBootEnabled";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regSecureBootPath))
            {
                report.OpenNewItem(Resources.ReportGroupOsItemBiosModeName);
                // The mere presence of the key is taken as UEFI, and its absence as legacy BIOS.
                report.WriteItemResult(key == null ? Resources.ReportGroupOsBiosModeLegacy : Resources.ReportGroupOsBiosModeUefi);
                report.CloseItem();

                report.OpenNewItem(Resources.ReportGroupOsItemSecureBootName);
                if (key != null)
                {
                    object val = key.GetValue(regSecureBootValue);
                    // Convert.ToUInt32 turns a missing (null) value into 0, so a key without the
                    // flag reports Disabled. A stored 1 reports Enabled.
                    report.WriteItemResult(Convert.ToUInt32(val) == 0 ? Resources.Disabled : Resources.Enabled,
                        ReportWriter.ErrorValue.No,
                        ReportWriter.ItemFormat.EnableDisable);
                }
                else
                {
                    // Without the key, Secure Boot is written as not available rather than as
                    // disabled, and without an error mark.
                    report.WriteItemResult(Resources.NotAvailable);
                }
                report.CloseItem();
            }
        }
    }
}
