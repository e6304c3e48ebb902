/*
 * Builds one report group for one module of a numbered panel. It queries the native interop layer
 * and writes each answer as a report item. The constructor fixes the panel and module and resolves
 * a display name. Create then checks that a device exists and panels are supported, selects the
 * panel, and takes one of three paths: a short status group for linked panels that aren't local, a
 * reduced group for synthesised modules, or a full group for present modules. The private helpers
 * each add their own categories and items in the order Create calls them, each item as an open,
 * write result, close sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Hmi.Report.Library
{
    /// <summary>
    /// Provides access to the ADI based functions of the panel modules.
    /// </summary>
    internal class ReportGroupPanelModule : ReportGroup
    {
        #region Stuff

        /// <summary>
        /// Panel index given to every per-module native query and to AdiSelectPanel; it is fixed at
        /// construction and never changes afterwards.
        /// </summary>
        private readonly byte panelNumber;
        /// <summary>
        /// Module identifier that Create compares against Panel, Conv and Hdbt to decide which
        /// sections are written for this group.
        /// </summary>
        private readonly PanelModuleNumber moduleNumber;
        /// <summary>
        /// Resolved module name used for the header Name in the constructor and for the short
        /// status group in Create; it holds the formatted fallback text when the native name lookup
        /// fails.
        /// </summary>
        private readonly string moduleName;

        /// <summary>
        /// Gets the decoration string for the report group header.
        /// </summary>
        public override string Name { get; protected set; }

        /// <summary>
        /// Creates a new default instance of the <see cref="ReportGroupPanelModule"/> class.
        /// </summary>
        /// <param name="report">A reference to a <see cref="ReportWriter"/> report instance.</param>
        /// <param name="panelNumber">The number of the panel on which the module shall be examined.</param>
        /// <param name="moduleNumber">The module number whichs items are to create for the report group.</param>
        public ReportGroupPanelModule(ReportWriter report, byte panelNumber, PanelModuleNumber moduleNumber) : base(report)
        {
            this.panelNumber = panelNumber;
            this.moduleNumber = moduleNumber;

            // Read module name.
            if (!NativeMethods.AdiGetPanelModuleName(panelNumber, moduleNumber, out moduleName))
            {
                // When the native lookup fails, the name is built from the resource pattern with
                // the panel and module numbers, so the header text is still filled.
                moduleName = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleX, panelNumber, moduleNumber);
            }

            // Name must be set after module name.
            this.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleGroupName, moduleName);
        }

        #endregion

        #region ReportGroup ovverrides

        /// <summary>
        /// Creates report items and adds them to the report.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Equals(System.String)", Justification = "Not needed.")]
        public override void Create()
        {
            // Is the module available
            DeviceType deviceType;
            // The device type query sits in a try block because a native library that can't be
            // loaded surfaces as DllNotFoundException when the call is made; catching it ends this
            // group without output instead of aborting the whole report.
            try
            {
                // A failed query and an Unknown device type are treated alike: no device, so the
                // group writes nothing at all.
                if (!NativeMethods.AdiGetDeviceType(out deviceType) || deviceType == DeviceType.Unknown)
                {
                    return;
                }
            }
            catch (DllNotFoundException)
            {
                return;
            }

            // Check panel support.
            if (!AutomationPanelsSupported)
            {
                // When panel support is off, the group returns before any panel is selected and
                // nothing is written.
                return;
            }

            // Select panel
            if (!NativeMethods.AdiSelectPanel(this.panelNumber))
            {
                // A failed selection ends the group without output. The hardware, key, LED and
                // display queries that follow take no panel number and run only after this
                // selection has succeeded.
                return;
            }

            // Panel module or local panel (PanelType == Panel) or mobile panel controller (PanelType == Controller)?
            bool isLocalPanel = false;
            // A linked panel that is not local gets only the short status group, and only once,
            // through Module0. isLocalPanel stays false when the linked query fails, which leads to
            // the Module2 check below.
            if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelLinked, out bool panelLinked) && panelLinked)
            {
                // Inside a linked panel, a failed PanelLocal query is handled like a panel that
                // isn't local. Example: linked true and local true leaves isLocalPanel true, skips
                // this block, and keeps the full paths below reachable.
                if (!NativeMethods.AdiGetHardwareValue(HardwareValue.PanelLocal, out isLocalPanel) || !isLocalPanel)
                {
                    // Every module other than Panel returns here with no output, so the status
                    // group appears a single time per linked panel rather than once per module.
                    if (this.moduleNumber == PanelModuleNumber.Panel)
                    {
                        // Add a group which lists the mandatory information only.
                        report.AddNewGroupWithManualSubCats(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleGroupName, moduleName), string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleGroupDescription, moduleName));
                        // The Status category is added first so that the items written by
                        // CommonInfo fall under it.
                        report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatus);
                        CommonInfo();
                        // This closes the group opened two calls earlier; the return that follows
                        // keeps anything else from being added after it.
                        report.CloseGroup();
                    }

                    // Further information of this module can't be read through ICE connection.
                    return;
                }
            }

            // Panel module, local panel or mobile panel controller.
            if (!isLocalPanel && this.moduleNumber != PanelModuleNumber.Conv)
            {
                // Reaching this check with isLocalPanel false means the panel isn't linked or the
                // linked query failed; then only the Conv module goes on. Example: an unlinked
                // panel returns here for module Panel but continues for module Conv.
                return;
            }

            // displayName is looked up again with the same call and the same fallback as the
            // constructor, so it normally matches moduleName.
            string displayName;
            bool moduleSynthesised;
            // A failed synthesised query counts as not synthesised and falls through to the
            // presence check further down.
            if (NativeMethods.AdiGetHardwareValue(HardwareValue.ModuleIsSynthesised, out moduleSynthesised) && moduleSynthesised)
            {
                // For a synthesised module only the Panel module writes a group. It holds status,
                // display, keys and LEDs, but no firmware, factory, statistics or temperature
                // sections. Any other synthesised module returns with nothing written.
                if (this.moduleNumber == PanelModuleNumber.Panel)
                {
                    // Read module name.
                    if (!NativeMethods.AdiGetPanelModuleName(panelNumber, moduleNumber, out displayName))
                    {
                        displayName = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleX, panelNumber, moduleNumber);
                    }

                    // Add a group which lists the mandatory information only.
                    report.AddNewGroupWithManualSubCats(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleGroupName, displayName), string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleGroupDescription, displayName));
                    report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatus);
                    // CommonInfo and then the display section follow. Passing localPanel true to
                    // PanelDisplaySettings leaves out both of its equalizer items.
                    CommonInfo();

                    // Panel information.
                    this.PanelDisplaySettings(localPanel: true);

                    // Key information.
                    report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryKeys);
                    this.Keys();

                    // LED information.
                    report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryLeds);
                    this.Leds();

                    // The group is closed before the return below, pairing with
                    // AddNewGroupWithManualSubCats in this branch.
                    report.CloseGroup();
                }

                // Synthesised module. Further information of this module can't be read through ICE connection.
                return;
            }

            // Presence is read per module with index 0. A failed query or a false answer writes
            // nothing for this module, so absent modules leave no group in the report.
            if (NativeMethods.AdiGetPanelModuleHardwareValue(ModuleHardwareValue.Present, panelNumber, moduleNumber, 0, out bool moduleAvailable) && moduleAvailable)
            {
                // Read module name.
                if (!NativeMethods.AdiGetPanelModuleName(panelNumber, moduleNumber, out displayName))
                {
                    displayName = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleX, panelNumber, moduleNumber);
                }

                // Add a group which lists all information.
                report.AddNewGroupWithManualSubCats(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleGroupName, displayName), string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleGroupDescription, displayName));
                // Only the Panel module gets the Status category with CommonInfo; other modules
                // start straight with the firmware data.
                if (this.moduleNumber == PanelModuleNumber.Panel)
                {
                    report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatus);
                    CommonInfo();
                }

                // These four helpers run for every present module. Each one adds its own category
                // only when it has data, so a module that answers none of their queries still gets
                // a group with just its header.
                this.FirmwareInfo();
                this.ModuleFactorySettings();
                this.ModuleStatistics();
                this.ModuleTemperatures();

                // The panel-wide sections follow only for the Panel module. Here
                // PanelDisplaySettings keeps its default argument, so the equalizer items are
                // included, unlike in the synthesised path.
                if (this.moduleNumber == PanelModuleNumber.Panel)
                {
                    this.UsbEnableStates();

                    // Panel information.
                    this.PanelDisplaySettings();

                    // Key information.
                    report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryKeys);
                    this.Keys();

                    // LED information.
                    report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryLeds);
                    this.Leds();
                }
                else if (this.moduleNumber == PanelModuleNumber.Hdbt)
                {
                    // SDL4 statistic information.
                    this.Sdl4Stat();
                }

                // Closes the group opened in this branch for every module type, after the Hdbt
                // module has added its Sdl4Stat categories.
                report.CloseGroup();
            }
        }

        #endregion

        #region ReportGroup report helper methods.

        /// <summary>
        /// Creates common module information.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.ComponentModel.Win32Exception.#ctor(System.Int32)", Justification = "Not needed.")]
        private void CommonInfo()
        {
            // The link item shows the PanelIsLocal value. When that query fails, `panelLocal` is
            // false and the lock items are skipped.
            report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemPanelLinkedName);
            // On success the item gets Yes or No in YesNo format. On failure it gets the message
            // of a Win32Exception built from AdiGetLastError and is marked Failed. This success or
            // failure pair recurs for most items in this class.
            if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelLocal, out bool panelLocal))
            {
                report.WriteItemResult(panelLocal ? Properties.Resources.Yes : Properties.Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            // A successful query that returns false also ends here, so a panel that isn't local
            // shows only this first item.
            if (!panelLocal)
            {
                return;
            }

            report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemPanelLockedName);
            if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelLocked, out bool panelLock))
            {
                // Lock state uses the same Yes or No pair; a failed query writes the last error
                // message instead.
                report.WriteItemResult(panelLock ? Properties.Resources.Yes : Properties.Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemPanelLockTimeName);
            if (NativeMethods.AdiGetPanelLockTime(out int panelLockTime))
            {
                // The lock time is written as a culture-formatted integer with the Milliseconds
                // item format, so the unit comes from the format rather than from the text.
                report.WriteItemResult(panelLockTime.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Milliseconds);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();
        }

        /// <summary>
        /// Creates module firmware information.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.ComponentModel.Win32Exception.#ctor(System.Int32)", Justification = "Not needed.")]
        private void FirmwareInfo()
        {
            // FPGA information.
            if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.Id, panelNumber, moduleNumber, 0, out string id))
            {
                // The category and every item below depend on the Id query succeeding. When it
                // fails, the module shows no firmware section at all, not even an error item.
                report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryFpga);

                // FPGA type.
                report.OpenNewItem(name: Properties.Resources.ReportGroupItemFpgaIdName);
                report.WriteItemResult(id, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                // FPGA firmware version.
                report.OpenNewItem(name: Properties.Resources.ReportGroupItemFpgaVersionName);
                // The version always produces an item once the Id is known, holding the error
                // message on failure. The boot, CRC and update counter items are simply left out
                // when their query fails.
                if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.Version, panelNumber, moduleNumber, 0, out string fwVer))
                {
                    report.WriteItemResult(fwVer, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }

                report.CloseItem();

                // FPGA boot information
                if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.BootInfo, panelNumber, moduleNumber, 0, out int fpgaBootArea))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupItemFpgaBootInfoName);
                    // A boot area value of 1 maps to the high-area text; any other value, 0
                    // included, maps to the low-area text.
                    report.WriteItemResult(fpgaBootArea == 1 ? Properties.Resources.ReportGroupItemFpgaBootHighArea : Properties.Resources.ReportGroupItemFpgaBootLowArea, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }

                // FPGA CRC information.
                if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.CrcInfo, panelNumber, moduleNumber, 0, out bool fpgaCrcError))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupItemFpgaCrcStateName);
                    // A set CRC error flag picks the error text and also marks the item Failed, so
                    // it shows as a fault in the report.
                    report.WriteItemResult(fpgaCrcError ? Properties.Resources.ReportGroupItemFpgaCrcError : Properties.Resources.ReportGroupItemFpgaCrcOk, fpgaCrcError ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }

                // FPGA update counter information.
                if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.BootCounter, panelNumber, moduleNumber, 0, out int fpgaUpdateCount))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupItemFpgaUpdateCntName);
                    // The update counter is written as a culture-formatted integer in Decimal
                    // format.
                    report.WriteItemResult(fpgaUpdateCount.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
                    report.CloseItem();
                }
            }
        }

        /// <summary>
        /// Creates additional module unchangeable factory settings.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.ComponentModel.Win32Exception.#ctor(System.Int32)", Justification = "Not needed.")]
        [SuppressMessage("Dll", "Microsoft.Interoperability.BannedCharsStringMarshaling:DoNotMarshalUnicodeCharWithWCharAnsiMarshalingType", Justification = "Not needed.")]
        [SuppressMessage("Dll", "Microsoft.Interoperability.BannedCharsStringMarshaling:DoNotMarshalCharWithWCharAnsiMarshalingType", Justification = "Not needed.")]
#pragma warning disable CA2000 // Dispose objects before losing scope
        private void ModuleFactorySettings()
        {
            // Device ID; mandatory value used to determine if module is available
            if (!NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.DeviceId, panelNumber, moduleNumber, 0, out uint devId))
            {
                // The device ID acts as the gate. Without it nothing is written, not even the
                // category. Its value stays in devId and is written later, after the vendor ID.
                return;
            }

            report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryFactorySettings);

            // Version number.
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.SettingsVersion, panelNumber, moduleNumber, 0, out string version))
            {
                // The settings version is optional: its item appears only on success, with no
                // failure item.
                report.OpenNewItem(name: Properties.Resources.ReportGroupItemVersionName);
                report.WriteItemResult(version, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
            }

            // Model number.
            report.OpenNewItem(name: Properties.Resources.ReportGroupItemModelNrName);
            // Model, serial number and hardware revision always get an item, holding either the
            // value or the last error message.
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.ModelNumber, panelNumber, moduleNumber, 0, out string modelNr))
            {
                report.WriteItemResult(modelNr, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            // Serial number.
            report.OpenNewItem(name: Properties.Resources.ReportGroupItemSerNrName);
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.SerialNumber, panelNumber, moduleNumber, 0, out string serNr))
            {
                report.WriteItemResult(serNr, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            // Hardware revision
            report.OpenNewItem(name: Properties.Resources.ReportGroupItemHwRevName);
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.HardwareRevision, panelNumber, moduleNumber, 0, out string revision))
            {
                report.WriteItemResult(revision, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            // Vendor ID
            report.OpenNewItem(Properties.Resources.ReportGroupItemVendorIdName, Properties.Resources.ReportGroupItemVendorIdDesc);
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.VendorId, panelNumber, moduleNumber, 0, out uint vendorId))
            {
                // X8 pads the value to eight upper-case hex digits. For example, 0x1A2B becomes
                // 00001A2B.
                report.WriteItemResult(vendorId.ToString("X8", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            // Device id
            report.OpenNewItem(name: Properties.Resources.ReportGroupItemDeviceIdName);
            // No second query is needed here because the gate call at the top of the method
            // already read devId.
            report.WriteItemResult(devId.ToString("X8", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            report.CloseItem();

            // Component id
            report.OpenNewItem(name: Properties.Resources.ReportGroupItemCompIdName, description: Properties.Resources.ReportGroupItemCompIdDesc);
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.CompatibilityId, panelNumber, moduleNumber, 0, out ushort compId))
            {
                // X4 gives four hex digits for the 16-bit value. For example, 0xFF becomes 00FF.
                report.WriteItemResult(compId.ToString("X4", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            // Parameter id
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.ParentDeviceId, panelNumber, moduleNumber, 0, out uint parId))
            {
                // The parent device and parent compatibility IDs are optional. Their items appear
                // only when the query succeeds, and a failure leaves no trace.
                report.OpenNewItem(name: Properties.Resources.ReportGroupItemParIdName, description: Properties.Resources.ReportGroupItemParIdDesc);
                report.WriteItemResult(parId.ToString("X8", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
                report.CloseItem();
            }

            // Parameter component id
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.ParentCompatibilityId, panelNumber, moduleNumber, 0, out ushort parCompId))
            {
                report.OpenNewItem(name: Properties.Resources.ReportGroupItemParCompIdName, description: Properties.Resources.ReportGroupItemParCompIdDesc);
                report.WriteItemResult(parCompId.ToString("X4", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
                report.CloseItem();
            }

            // Raw data
            report.OpenNewItem(name: Properties.Resources.ReportGroupItemRawDataName, description: Properties.Resources.ReportGroupItemRawDataDesc);
            // Raw settings take two calls: the size query sets the buffer length, then the data
            // query fills that buffer. A size of zero gives an empty buffer that is still passed
            // to the data query.
            if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.SettingsSize, panelNumber, moduleNumber, 0, out ushort rawDataLen))
            {
                byte[] rawData = new byte[rawDataLen];
                if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.Settings, panelNumber, moduleNumber, 0, rawData))
                {
                    report.WriteItemResult(ConvertToHex(rawData, true), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                }
                else
                {
                    // Either failing step writes the last error message. The item is closed once,
                    // after both branches, so open and close stay paired.
                    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();
        }
#pragma warning restore CA2000 // Dispose objects before losing scope

        /// <summary>
        /// Creates additional module runtime statistics.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.UInt32.ToString", Justification = "Not needed.")]
        private void ModuleStatistics()
        {
            // categoryOpen makes the Statistics category appear once, on the first index whose
            // cycle counter reads, and not at all when no index answers.
            bool categoryOpen = false;

            // Statistic information for each index
            for (byte idx = 0; idx < NativeMethods.MaxItems; idx++)
            {
                // Power on counters
                if (NativeMethods.AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue.OnCycles, panelNumber, moduleNumber, idx, out uint counter))
                {
                    if (!categoryOpen)
                    {
                        report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatistics);
                        categoryOpen = true;
                    }

                    // Index 1 gets the backlight labels; every other index, 0 included, gets the
                    // power-on labels. Example: answers from indices 0, 1 and 2 show power-on,
                    // backlight, then power-on items.
                    if (idx == 1)
                    {
                        report.OpenNewItem(name: Properties.Resources.ReportGroupItemBacklightOnCyclesName, description: Properties.Resources.ReportGroupItemBacklightOnCyclesDesc);
                    }
                    else
                    {
                        report.OpenNewItem(name: Properties.Resources.ReportGroupItemPowerOnCyclesName, description: Properties.Resources.ReportGroupItemPowerOnCyclesDesc);
                    }

                    // The counter is written as a culture-formatted integer in Decimal format.
                    report.WriteItemResult(counter.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
                    report.CloseItem();

                    // Power on hours
                    if (NativeMethods.AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue.OnHours, panelNumber, moduleNumber, idx, out float hours))
                    {
                        // Hours are queried only for indices whose cycle counter read. A failed
                        // hours query leaves just the counter item for that index, and idx 1 again
                        // selects the backlight labels.
                        if (idx == 1)
                        {
                            report.OpenNewItem(name: Properties.Resources.ReportGroupItemBacklightOnHoursName, description: Properties.Resources.ReportGroupItemBacklightOnHoursDesc);
                        }
                        else
                        {
                            report.OpenNewItem(name: Properties.Resources.ReportGroupItemPowerOnHoursName, description: Properties.Resources.ReportGroupItemPowerOnHoursDesc);
                        }

                        // Fractional hours are split into whole hours and minutes, for example
                        // 12.5 becomes "12h 30min". The minutes part is a float, rounded to whole
                        // minutes.
                        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1:0}min", (int)hours, (hours - (int)hours) * 60), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();
                    }
                }
            }
        }

        /// <summary>
        /// Creates module temperature information.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Collections.Generic.List`1.Add(System.String)", Justification = "Not needed.")]
        private void ModuleTemperatures()
        {
            // As in the statistics loop, the Temperatures category is added once, on the first
            // index whose temperature reads. It takes manual subcategories so each index gets its
            // own.
            bool categoryOpen = false;

            // Temperature information for each index
            for (byte idx = 0; idx < NativeMethods.MaxItems; idx++)
            {
                // Temperature
                if (NativeMethods.AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue.Temperature, panelNumber, moduleNumber, idx, out float curTemp))
                {
                    if (!categoryOpen)
                    {
                        report.AddNewCategoryWithManualSubCats(Properties.Resources.ReportGroupPanelModuleCategoryTemperatures);
                        categoryOpen = true;
                    }

                    // Subcategory numbers are one-based: index 0 is shown with the number 1 and
                    // index 2 with the number 3.
                    report.AddNewSubCategory(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleSubcategoryTempX, idx + 1));

                    if (!NativeMethods.AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue.Alarm, panelNumber, moduleNumber, idx, out bool alarm))
                    {
                        // A failed alarm query counts as no alarm. The alarm flag then decides
                        // whether both the current value and the state items are marked Failed.
                        alarm = false;
                    }

                    report.OpenNewItem(name: Properties.Resources.ReportGroupItemTempCurrentName, description: Properties.Resources.ReportGroupItemTempCurrentDesc);
                    // F2 keeps two decimals. For example, 21.456 becomes 21.46 in a culture that
                    // uses a dot as decimal separator.
                    report.WriteItemResult(curTemp.ToString("F2", CultureInfo.CurrentCulture), alarm ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                    report.CloseItem();

                    // Temperature state
                    NativeMethods.AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue.State, panelNumber, moduleNumber, idx, out TemperatureState state);
                    // GetTemperatureStateName turns the state flags into the item text, and the
                    // item uses the same alarm marking as the current value.
                    report.OpenNewItem(name: Properties.Resources.ReportGroupItemTempStateName, description: Properties.Resources.ReportGroupItemTempStateDesc);
                    report.WriteItemResult(GetTemperatureStateName(state), alarm ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();

                    // Temperature log information
                    if (NativeMethods.AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue.Log, panelNumber, moduleNumber, idx, out TemperatureLog log))
                    {
                        // Maximum temperature
                        report.OpenNewItem(name: Properties.Resources.ReportGroupItemTempMaxName, description: Properties.Resources.ReportGroupItemTempMaxDesc);
                        // Logged temperatures are divided by 4 as floats. For example, a stored 87
                        // gives 21.75, written with two decimals.
                        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", log.max.Temp / 4F), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                        report.CloseItem();

                        report.OpenNewItem(name: Properties.Resources.ReportGroupItemTempMaxLogName, description: Properties.Resources.ReportGroupItemTempMaxLogDesc);
                        // Hour counts split into whole hours and 15-minute steps. For example, 10
                        // gives 10 / 4 = 2 hours and 10 % 4 * 15 = 30, so the text is 2h 30min.
                        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.max.logHours / 4, log.max.logHours % 4 * 15), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        report.OpenNewItem(name: Properties.Resources.ReportGroupItemTempMaxAlarmName, description: Properties.Resources.ReportGroupItemTempMaxAlarmDesc);
                        // Any nonzero alarm time marks the item Failed; zero leaves it normal.
                        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.max.alarmHours / 4, log.max.alarmHours % 4 * 15), log.max.alarmHours > 0 ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        // Minimum temperature
                        report.OpenNewItem(name: Properties.Resources.ReportGroupItemTempMinName, description: Properties.Resources.ReportGroupItemTempMinDesc);
                        // The minimum values use the same divide-by-4 and hours arithmetic as the
                        // maximum values above.
                        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", log.min.Temp / 4F), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                        report.CloseItem();

                        report.OpenNewItem(name: Properties.Resources.ReportGroupItemTempMinLogName, description: Properties.Resources.ReportGroupItemTempMinLogDesc);
                        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.min.logHours / 4, log.min.logHours % 4 * 15), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        report.OpenNewItem(name: Properties.Resources.ReportGroupItemTempMinAlarmName, description: Properties.Resources.ReportGroupItemTempMinAlarmDesc);
                        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.min.alarmHours / 4, log.min.alarmHours % 4 * 15), log.min.alarmHours > 0 ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();
                    }
                }
            }
        }

        /// <summary>
        /// Converts a temperature state value into a string.
        /// </summary>
        /// <param name="state">A reference to a temperature state.</param>
        /// <returns>The string representation of the specified state.</returns>
        private static string GetTemperatureStateName(TemperatureState state)
        {
            // The checks run in a fixed priority and the first match wins: Fail, then FailValue,
            // then the alarm flags, then the log flags, then plain Ok. Example: Ok with
            // TempAlarmHigh and TempLogLow returns the high-alarm text.
            if (state.Fail)
            {
                return Properties.Resources.TemperatureStateFail;
            }

            if (state.FailValue)
            {
                return Properties.Resources.TemperatureStateNotReady;
            }

            // Both alarm flags together give the general alarm text. This check comes before the
            // single-flag checks, which would otherwise report such a state as a high alarm.
            if (state.Ok && (state.TempAlarmHigh && state.TempAlarmLow))
            {
                return Properties.Resources.TemperatureStateAlarm;
            }

            if (state.Ok && state.TempAlarmHigh)
            {
                return Properties.Resources.TemperatureStateAlarmHigh;
            }

            if (state.Ok && state.TempAlarmLow)
            {
                return Properties.Resources.TemperatureStateAlarmLow;
            }

            // The log flags only count when no alarm flag is set, because the alarm checks have
            // already returned.
            if (state.Ok && state.TempLogHigh)
            {
                return Properties.Resources.TemperatureStateLogHigh;
            }

            if (state.Ok && state.TempLogLow)
            {
                return Properties.Resources.TemperatureStateLogLow;
            }

            if (state.Ok)
            {
                return Properties.Resources.TemperatureStateOk;
            }

            // A state with Ok clear and neither failure flag set falls through to the Unknown
            // text.
            return Properties.Resources.TemperatureStateUnknown;
        }

        /// <summary>
        /// Creates the usb enable state information.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString", Justification = "Not needed.")]
        private void UsbEnableStates()
        {
            // Write usb enable states if ADI supports them
            if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelUsb0Enable, out bool value))
            {
                // USB0 is the gate: if it can't be read, the category and all five items are left
                // out. USB1 to USB4 each appear only when their own query succeeds.
                report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryUsbEnableStates);

                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemUsb0StateName);
                report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
                report.CloseItem();

                // value is reused for each port; every successful query overwrites it before it is
                // written.
                if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelUsb1Enable, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemUsb1StateName);
                    report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
                    report.CloseItem();
                }

                if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelUsb2Enable, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemUsb2StateName);
                    report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
                    report.CloseItem();
                }

                if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelUsb3Enable, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemUsb3StateName);
                    report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
                    report.CloseItem();
                }

                if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelUsb4Enable, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemUsb4StateName);
                    report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
                    report.CloseItem();
                }
            }
        }

        /// <summary>
        /// Creates the panel display setting information.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.ComponentModel.Win32Exception.#ctor(System.Int32)", Justification = "Not needed.")]
        private void PanelDisplaySettings(bool localPanel = false)
        {
            // Resolution
            short width, height;
            // The && short-circuits, so when the horizontal query fails the vertical one is never
            // made, and AdiGetLastError below reports the horizontal failure.
            if (NativeMethods.AdiGetFactoryValue(FactoryValue.DisplayHorizontalResolution, out width) && NativeMethods.AdiGetFactoryValue(FactoryValue.DisplayVerticalResolution, out height))
            {
                report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryDisplaySettings);

                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemResolutionName);
                report.WriteItemResult(string.Format("{0}x{1}", width, height), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
            }
            else
            {
                // Only a not-supported error leaves the method with no category, brightness or
                // equalizer items. Any other error writes a failed resolution item and carries on.
                if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiNotSupported)
                {
                    // Is not a local panel, don't display
                    return;
                }

                report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryDisplaySettings);

                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemResolutionName);
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                report.CloseItem();
            }

            // Brightness
            report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemBrightnessName);
            // Brightness is a byte written with the Percent item format.
            if (NativeMethods.AdiGetDisplayBrightness(out byte value))
            {
                report.WriteItemResult(value.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
            }
            else if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiNotSupported)
            {
                // Not supported is shown as neutral not-available text without the Failed mark;
                // other errors still write the error message.
                report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }

            report.CloseItem();

            // localPanel true, as passed from the synthesised path of Create, skips both equalizer
            // items.
            if (!localPanel)
            {
                // Equalizer
                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemEqualizerName);
                if (NativeMethods.AdiGetDisplayEqualizer(out bool isAutomatic, out value))
                {
                    // The equalizer shows its value plus its mode, for example 5 (Auto). The mode
                    // words are literal strings, not resources.
                    report.WriteItemResult(string.Format("{0} ({1})", value, isAutomatic ? "Auto" : "Manual"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiNotSupported)
                {
                    report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }

                report.CloseItem();

                // The automatic equalizer value item is written only when the mode is manual.
                // value is reused from the brightness and equalizer reads and is overwritten on
                // success.
                if (!isAutomatic)
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemEqualizerAutoName, description: Properties.Resources.ReportGroupPanelModuleItemEqualizerAutoDesc);
                    if (NativeMethods.AdiGetHardwareValue(HardwareValue.DisplayEqualizerAutoValue, out value))
                    {
                        report.WriteItemResult(value.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiNotSupported)
                    {
                        report.WriteItemResult(Properties.Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else
                    {
                        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                    }

                    report.CloseItem();
                }
            }
        }
        #endregion

        #region Key report helper methods.

        /// <summary>
        /// Creates the key information.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Byte.ToString", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.ComponentModel.Win32Exception.#ctor(System.Int32)", Justification = "Not needed.")]
        private void Keys()
        {
            // Key count
            report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemKeyCountName, description: Properties.Resources.ReportGroupPanelModuleItemKeyCountDesc);
            // The key count gates the rest of the section.
            if (NativeMethods.AdiGetKeyCount(out byte keyCount))
            {
                report.WriteItemResult(keyCount.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                // keyCount is set to 0 after a failed count so that the detail items below are
                // skipped.
                keyCount = 0;
            }

            report.CloseItem();

            // With zero keys or an unreadable count, only the count item appears.
            if (keyCount > 0)
            {
                // Are keys enabled
                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemEnabledKeyName, description: Properties.Resources.ReportGroupPanelModuleItemEnabledKeyDesc);
                if (NativeMethods.AdiAreKeysEnabled(out var isEnabled))
                {
                    report.WriteItemResult(isEnabled ? Properties.Resources.Yes : Properties.Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
                }
                else
                {
                    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }

                report.CloseItem();

                // Switches
                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemSwitchesName, description: Properties.Resources.ReportGroupPanelModuleItemSwitchesDesc);
                if (NativeMethods.AdiGetKeySwitches(out byte switches))
                {
                    // Switches are shown as eight binary digits with leading zeros. For example, 5
                    // becomes 00000101.
                    report.WriteItemResult(Convert.ToString(switches, 2).PadLeft(8, '0'), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Binary);
                }
                else
                {
                    // An unreadable switch state is shown as Undefined without the Failed mark,
                    // unlike the neighbouring items.
                    report.WriteItemResult(Properties.Resources.Undefined, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }

                report.CloseItem();

                // Key matrix
                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemKeyMatrixName, description: Properties.Resources.ReportGroupPanelModuleItemKeyMatrixDesc);
                // The buffer has the fixed KeyMatrixSize length, and AdiGetKeyMatrix fills it in
                // place.
                byte[] keyMatrix = new byte[NativeMethods.KeyMatrixSize];
                if (NativeMethods.AdiGetKeyMatrix(keyMatrix))
                {
                    report.WriteItemResult(ConvertToHex(keyMatrix, false), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                }
                else
                {
                    report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }

                report.CloseItem();
            }
        }

        #endregion

        #region Leds report helper methods.

        /// <summary>
        /// Creates the LED information.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Byte.ToString", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.ComponentModel.Win32Exception.#ctor(System.Int32)", Justification = "Not needed.")]
        private void Leds()
        {
            report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemLedCountName, description: Properties.Resources.ReportGroupPanelModuleItemLedCountDesc);
            if (NativeMethods.AdiGetLedCount(out byte ledCount))
            {
                report.WriteItemResult(ledCount.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                // As with keys, ledCount is set to 0 after a failed count so no matrix items are
                // written.
                ledCount = 0;
            }

            report.CloseItem();

            if (ledCount > 0)
            {
                // Are mulitple LED matrixes supported
                if (!NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.SupportMultiLedMatrix, out bool multiLedMatrixSupported))
                {
                    // A failed support query counts as single-matrix support.
                    multiLedMatrixSupported = false;
                }

                // The loop visits up to MaxLayers matrices but stops after index 0 unless multiple
                // matrices are supported. Item names use ledMatrixIndex + 1, so the first is shown
                // as matrix 1.
                for (byte ledMatrixIndex = 0; ledMatrixIndex < NativeMethods.MaxLayers; ledMatrixIndex++)
                {
                    if (ledMatrixIndex > 0 && !multiLedMatrixSupported)
                    {
                        break;
                    }

                    report.OpenNewItem(name: string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReportGroupPanelModuleItemLedMatrixName, ledMatrixIndex + 1), description: Properties.Resources.ReportGroupPanelModuleItemLedMatrixDesc);
                    // Each matrix gets a new LedMatrixSize buffer, so a failed read never shows
                    // data left over from the previous matrix.
                    byte[] matrix = new byte[NativeMethods.LedMatrixSize];
                    if (NativeMethods.AdiGetLedMatrix(ledMatrixIndex, matrix))
                    {
                        report.WriteItemResult(ConvertToHex(matrix, false), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                    }
                    else
                    {
                        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                    }

                    report.CloseItem();
                }
            }
        }

        #endregion

        #region SDL4 statistic report helper methods.

        /// <summary>
        /// Creates the sdl4 statistic information.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Single.ToString", Justification = "Not needed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.ComponentModel.Win32Exception.#ctor(System.Int32)", Justification = "Not needed.")]
        private void Sdl4Stat()
        {
            // existRecv records whether the receiver part opened the category, which decides how
            // the transmitter part starts.
            bool existRecv = false;

            // Receiver information.
            // Firmware version.
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.PanelHdbtVersion, out string firmware))
            {
                // Reading the receiver firmware gates the receiver part. The category, the
                // firmware item and all receiver statistics depend on it.
                report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategorySdl4Stat, Properties.Resources.ReportGroupPanelModuleSubcategorySdl4Receiver);
                existRecv = true;

                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtFwName);
                report.WriteItemResult(firmware, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                // Receiver MSE-A.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.PanelHdbtMseA, out float value))
                {
                    // Each MSE value is optional, written with two decimals in Decibel format; a
                    // failed query just omits its item.
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMseaName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
                    report.CloseItem();
                }

                // Receiver MSE-B.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.PanelHdbtMseB, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMsebName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
                    report.CloseItem();
                }

                // Receiver MSE-C.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.PanelHdbtMseC, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMsecName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
                    report.CloseItem();
                }

                // Receiver MSE-D.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.PanelHdbtMseD, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMsedName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
                    report.CloseItem();
                }

                // Receiver retrain.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.PanelHdbtRetransmissionRate, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtRtrName);
                    // The retransmission rate also uses two decimals but plain String format, not
                    // Decibel.
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }
            }

            // Transmitter information.
            // Firmware version.
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.HdbtVersion, out firmware))
            {
                // Without receiver data, the transmitter part starts the category itself with its
                // subcategory; otherwise it adds its subcategory under the receiver's category.
                // Example: with only the transmitter firmware readable, there is one category
                // holding a single transmitter subcategory.
                if (!existRecv)
                {
                    report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategorySdl4Stat, Properties.Resources.ReportGroupPanelModuleSubcategorySdl4Transmitter);
                }
                else
                {
                    report.AddNewSubCategory(Properties.Resources.ReportGroupPanelModuleSubcategorySdl4Transmitter);
                }

                report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtFwName);
                report.WriteItemResult(firmware, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                // Transmitter MSE-A.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HdbtMseA, out float value))
                {
                    // This value is a new variable scoped to the transmitter block; it is not
                    // shared with the receiver reads.
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMseaName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
                    report.CloseItem();
                }

                // Transmitter MSE-B.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HdbtMseB, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMsebName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
                    report.CloseItem();
                }

                // Transmitter MSE-C.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HdbtMseC, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMsecName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
                    report.CloseItem();
                }

                // Transmitter MSE-D.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HdbtMseD, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMsedName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
                    report.CloseItem();
                }

                // Transmitter MAX-EA.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HdbtMaxErrorA, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMaxeaName);
                    // The MAX-E values use two decimals in plain String format, like the
                    // retransmission rate, and each one is optional.
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }

                // Transmitter MAX-EB.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HdbtMaxErrorB, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMaxebName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }

                // Transmitter MAX-EC.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HdbtMaxErrorC, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMaxecName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }

                // Transmitter MAX-ED.
                if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HdbtMaxErrorD, out value))
                {
                    report.OpenNewItem(name: Properties.Resources.ReportGroupPanelModuleItemHdbtMaxedName);
                    report.WriteItemResult(value.ToString("F2", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    report.CloseItem();
                }
            }
        }
        #endregion
    }
}
