/*
 * Writes one report group describing a single PC module's hardware, read through the native Adi
 * interop calls. The constructor resolves a display name for the module. Create then checks that a
 * device and the module are present, and only then opens a group in the shared ReportWriter. It
 * fills that group in a fixed order (firmware, factory settings, statistics, fans, temperatures,
 * ready relay) and then closes it. Every entry follows the writer's open-item, write-result,
 * close-item sequence, and a failed native read is usually written as the system message for the
 * interop's last error code, marked Failed.
 */
using System;
using System.Globalization;
using System.ComponentModel;

using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
    /// <summary>
    /// Holds one module number for its whole lifetime, and every read in Create and its helpers
    /// passes it to the native calls, so one instance reports on exactly one module.
    /// </summary>
    internal class ReportGroupPcModule : ReportGroup
    {
        /// <summary>
        /// Module selector for every native query; helpers pair it with an index that is 0 for
        /// single-valued reads and the loop counter for per-fan, per-sensor and per-statistic
        /// reads.
        /// </summary>
        private readonly ModuleNumber   moduleNumber;

        /// <summary>
        /// Display name used in the group title and description: either the name the native layer
        /// reports or a numbered fallback built in the constructor.
        /// </summary>
        private readonly string         moduleName;

        /// <summary>
        /// Set once in the constructor, even when the module turns out to be absent and Create
        /// writes nothing, so callers can read it without calling Create.
        /// </summary>
        public override string Name { get; protected set; }

        public ReportGroupPcModule(ReportWriter report, ModuleNumber moduleNumber) : base(report)
        {
            this.moduleNumber = moduleNumber;
            // If the native name lookup fails, the out value is replaced below, so in that case
            // moduleName is the fallback built from ReportGroupModuleX and the numeric module
            // value.
            if (!NativeMethods.AdiGetModuleName(moduleNumber, out this.moduleName))
            {
                this.moduleName = string.Format(CultureInfo.CurrentCulture, Resources.ReportGroupModuleX, (int)moduleNumber);
            }

            // Uses the same format as the group title that Create writes, so the Name exposed to
            // callers matches the heading in the report.
            this.Name = string.Format(CultureInfo.CurrentCulture, Resources.ReportGroupPcModuleGroupName, this.moduleName);
        }

        public override void Create()
        {
            // Initialised because the out assignment happens inside the try block; the value is
            // only used in the condition.
            var deviceType = default(DeviceType);
            // Only this first native call is guarded: if the native library cannot be loaded, the
            // group is skipped silently instead of the exception reaching the report run. A failed
            // query or an Unknown device type also returns before anything is written.
            try
            {
                if (!NativeMethods.AdiGetDeviceType(out deviceType) || deviceType == DeviceType.Unknown)
                {
                    return;
                }
            }
            catch (DllNotFoundException)
            {
                return;
            }

            // A failed presence query counts as absent, so an unreadable module produces no group
            // at all rather than a group full of error items.
            if (!NativeMethods.AdiGetModuleHardwareValue(ModuleHardwareValue.Present, this.moduleNumber, 0, out var moduleAvailable))
            {
                moduleAvailable = false;
            }

            if (!moduleAvailable)
            {
                return;
            }

            // From here on the group is open and must be closed by CloseGroup at the end, so no
            // early return may be added after this call. Title and description both use
            // moduleName.
            this.report.AddNewGroupWithManualSubCats(string.Format(CultureInfo.CurrentCulture, Resources.ReportGroupPcModuleGroupName, this.moduleName), string.Format(CultureInfo.CurrentCulture, Resources.ReportGroupPcModuleGroupDescription, this.moduleName), null);
            // FirmwareInfo adds its own category only when the firmware id can be read, whereas
            // the factory category below is added unconditionally.
            this.FirmwareInfo();

            this.report.AddNewCategory(Resources.ReportGroupPcModuleCategoryFactorySettings, null);
            this.FactorySettings();

            // Statistics, Fans and Temperatures each probe indices up to MaxItems and add their
            // heading only at the first answering index, so a module without such readings shows
            // no empty section.
            this.Statistics();

            this.Fans();

            this.Temperatures();

            // The relay category appears only if the state read succeeds; a failed read is left
            // out rather than reported as an error. True is written as Closed, false as Open.
            if (NativeMethods.AdiGetModuleHardwareValue(ModuleHardwareValue.RdyState, this.moduleNumber, 0, out var readyRelayTriggered))
            {
                this.report.AddNewCategory(Resources.ReportGroupPcModuleCategoryReadyRelay, null);
                this.report.OpenNewItem(Resources.ReportGroupPcModuleItemReadyStateName, Resources.ReportGroupPcModuleItemReadyStateDesc);
                this.report.WriteItemResult(readyRelayTriggered ? "Closed" : "Open", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                this.report.CloseItem();
            }

            this.report.CloseGroup();
        }

        private void FirmwareInfo()
        {
            // The firmware id read gates the whole section: if it fails, no category and no items
            // are written. Once it succeeds, each following item is written either way, as its
            // value or as the last-error message marked Failed.
            if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.Id, this.moduleNumber, 0, out string fpgaId))
            {
                this.report.AddNewCategory(Resources.ReportGroupPcModuleCategoryFpga, null);
                this.report.OpenNewItem(Resources.ReportGroupItemFpgaIdName, null);
                this.report.WriteItemResult(fpgaId, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                this.report.CloseItem();

                this.report.OpenNewItem(Resources.ReportGroupItemFpgaVersionName, null);
                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.Version, this.moduleNumber, 0, out string fpgaVersion))
                {
                    this.report.WriteItemResult(fpgaVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    // A Win32Exception built from an error code resolves the system message text
                    // for that code; the same pattern repeats for failed item reads throughout the
                    // class.
                    this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                this.report.CloseItem();

                this.report.OpenNewItem(Resources.ReportGroupItemFpgaBootInfoName, null);
                // Only a value of 1 selects the high-area text; 0 and every other value are shown
                // as the low area.
                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.BootInfo, this.moduleNumber, 0, out int bootInfo))
                {
                    this.report.WriteItemResult(bootInfo == 1 ? Resources.ReportGroupItemFpgaBootHighArea : Resources.ReportGroupItemFpgaBootLowArea, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                this.report.CloseItem();

                this.report.OpenNewItem(Resources.ReportGroupItemFpgaCrcStateName, null);
                // Here true means the CRC check reported an error, which flags the item Failed
                // even though the read itself succeeded.
                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.CrcInfo, this.moduleNumber, 0, out bool crcError))
                {
                    this.report.WriteItemResult(crcError ? Resources.ReportGroupItemFpgaCrcError : Resources.ReportGroupItemFpgaCrcOk, crcError ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                this.report.CloseItem();

                this.report.OpenNewItem(Resources.ReportGroupItemFpgaUpdateCntName, null);
                // The count is written as a plain integer with the decimal item format.
                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.BootCounter, this.moduleNumber, 0, out int updateCount))
                {
                    this.report.WriteItemResult(updateCount.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
                }
                else
                {
                    this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                this.report.CloseItem();
            }
        }

        /// <summary>
        /// Writes one item per factory value in a fixed order. Each item is opened before its read,
        /// so the item exists even when the read fails. Most failures map to the last-error
        /// message, but the version and raw-data reads first treat some codes as not available.
        /// </summary>
        private void FactorySettings()
        {
            this.report.OpenNewItem(Resources.ReportGroupItemVersionName, null);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.SettingsVersion, this.moduleNumber, 0, out string dataVersion))
            {
                this.report.WriteItemResult(dataVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiInvalidParameter || NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiNotSupported || NativeMethods.AdiGetLastError() == 23)
            {
                // Reached for the invalid-parameter code, the not-supported code or code 23 tested
                // above; these show the not-available text without flagging the item, so a module
                // without a settings version is not counted as failed. The last error is fetched
                // again for each comparison.
                this.report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemModelNrName, null);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ModelNumber, this.moduleNumber, 0, out string modelNumber))
            {
                this.report.WriteItemResult(modelNumber, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemSerNrName, null);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.SerialNumber, this.moduleNumber, 0, out string serialNumber))
            {
                this.report.WriteItemResult(serialNumber, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemHwRevName, null);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.HardwareRevision, this.moduleNumber, 0, out string hwRevision))
            {
                this.report.WriteItemResult(hwRevision, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemVendorIdName, Resources.ReportGroupItemVendorIdDesc);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.VendorId, this.moduleNumber, 0, out uint vendorId))
            {
                // X8 pads to eight upper-case hex digits, e.g. 0x1A2B becomes 00001A2B; the later
                // 32-bit identifier reads use the same formatting.
                this.report.WriteItemResult(vendorId.ToString("X8", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemDeviceIdName, null);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.DeviceId, this.moduleNumber, 0, out uint deviceId))
            {
                this.report.WriteItemResult(deviceId.ToString("X8", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemCompIdName, Resources.ReportGroupItemCompIdDesc);
            // Compatibility ids are 16-bit, so X4 gives four digits, e.g. 0xC3 becomes 00C3. The
            // same ushort variable is reused for the parent compatibility id and for the settings
            // size below.
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.CompatibilityId, this.moduleNumber, 0, out ushort componentId))
            {
                this.report.WriteItemResult(componentId.ToString("X4", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemParIdName, Resources.ReportGroupItemParIdDesc);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ParentDeviceId, this.moduleNumber, 0, out uint parId))
            {
                this.report.WriteItemResult(parId.ToString("X8", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemParCompIdName, Resources.ReportGroupItemParCompIdDesc);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ParentCompatibilityId, this.moduleNumber, 0, out componentId))
            {
                this.report.WriteItemResult(componentId.ToString("X4", CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();

            this.report.OpenNewItem(Resources.ReportGroupItemRawDataName, Resources.ReportGroupItemRawDataDesc);
            // Two-step read: the size comes first and sets the buffer length, then the settings
            // bytes are read into that buffer. Because the size is a ushort, the buffer holds at
            // most 65535 bytes, and a size of 0 gives an empty array.
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.SettingsSize, this.moduleNumber, 0, out componentId))
            {
                var rawData = new byte[componentId];

                if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.Settings, this.moduleNumber, 0, rawData))
                {
                    // ConvertToHex, defined outside this class, turns the bytes into text for the
                    // raw-data item format.
                    this.report.WriteItemResult(ConvertToHex(rawData, true), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                }
                else
                {
                    this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
            }
            else if (NativeMethods.AdiGetLastError() == (int)Win32ErrorCode.AdiInvalidParameter)
            {
                // Only invalid-parameter on the size read counts as not available here; other
                // codes, and any failure of the second read, are reported as Failed.
                this.report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                this.report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            this.report.CloseItem();
        }

        /// <summary>
        /// Probes every index below MaxItems. Each answering index writes a cycles item and, if its
        /// hours read also succeeds, an hours item. Indices 1 and 3 use the backlight and
        /// on-battery resources and every other index uses the power-on resources, so two answering
        /// indices other than 1 and 3 would both carry the power-on labels.
        /// </summary>
        private void Statistics()
        {
            // Records whether the category heading has been written, so it is added once, and only
            // if some index answers.
            var headerDone = false;

            // The counter is a byte. An index that fails the cycles read is skipped entirely,
            // including its hours, while an index with cycles but no hours keeps its cycles item.
            for (var i = (byte)0; i < NativeMethods.MaxItems; i++)
            {
                if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.OnCycles, this.moduleNumber, i, out uint cycles))
                {
                    if (!headerDone)
                    {
                        this.report.AddNewCategory(Resources.ReportGroupPcModuleCategoryStatistics, null);
                        headerDone = true;
                    }

                    if (i == 1)
                    {
                        this.report.OpenNewItem(Resources.ReportGroupItemBacklightOnCyclesName, Resources.ReportGroupItemBacklightOnCyclesDesc);
                    }
                    else if (i == 3)
                    {
                        this.report.OpenNewItem(Resources.ReportGroupItemOnBatCyclesName, Resources.ReportGroupItemOnBatCyclesDesc);
                    }
                    else
                    {
                        this.report.OpenNewItem(Resources.ReportGroupItemPowerOnCyclesName, Resources.ReportGroupItemPowerOnCyclesDesc);
                    }
                    this.report.WriteItemResult(cycles.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
                    this.report.CloseItem();

                    if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.OnHours, this.moduleNumber, i, out float hours))
                    {
                        // This check can never create the category here, because the cycle branch
                        // above has already set headerDone. It only keeps this block independent of
                        // the one above.
                        if (!headerDone)
                        {
                            this.report.AddNewCategory(Resources.ReportGroupPcModuleCategoryStatistics, null);
                            headerDone = true;
                        }

                        if (i == 1)
                        {
                            this.report.OpenNewItem(Resources.ReportGroupItemBacklightOnHoursName, Resources.ReportGroupItemBacklightOnHoursDesc);
                        }
                        else if (i == 3)
                        {
                            this.report.OpenNewItem(Resources.ReportGroupItemOnBatHoursName, Resources.ReportGroupItemOnBatHoursDesc);
                        }
                        else
                        {
                            this.report.OpenNewItem(Resources.ReportGroupItemPowerOnHoursName, Resources.ReportGroupItemPowerOnHoursDesc);
                        }
                        // The value is in fractional hours and is split into whole hours and
                        // minutes. For example, 2.5 gives 2 hours and 30 minutes. The minutes come
                        // from a float and are rounded to whole minutes.
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1:0}min", (int)hours, (hours - (int)hours) * 60.0f), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        this.report.CloseItem();
                    }
                }
            }
        }

        /// <summary>
        /// For each answering fan index, opens a subcategory numbered index plus one and writes
        /// speed and state, then writes four log items if the fan log can be read. Numbers follow
        /// the index, so if indices 0 and 2 answer, the subcategories are numbered 1 and 3.
        /// </summary>
        private void Fans()
        {
            var headerDone = false;
            byte i;

            for (i = 0; i < NativeMethods.MaxItems; i++)
            {
                if (NativeMethods.AdiGetModuleFanValue(ModuleFanValue.Speed, this.moduleNumber, i, out short speed))
                {
                    if (!headerDone)
                    {
                        // Unlike the statistics heading, this category takes manual subcategories,
                        // which each fan adds below it.
                        this.report.AddNewCategoryWithManualSubCats(Resources.ReportGroupPcModuleCategoryFans);
                        headerDone = true;
                    }

                    this.report.AddNewSubCategory(string.Format(CultureInfo.CurrentCulture, Resources.ReportGroupPcModuleSubcategoryFanX, i + 1));

                    // A failed alarm read is treated as no alarm; the alarm flag marks both the
                    // speed item and the state item Failed.
                    if (!NativeMethods.AdiGetModuleFanValue(ModuleFanValue.Alarm, this.moduleNumber, i, out bool tooSlowState))
                    {
                        tooSlowState = false;
                    }

                    this.report.OpenNewItem(Resources.ReportGroupItemFanCurrentName, Resources.ReportGroupItemFanCurrentDesc);
                    this.report.WriteItemResult(speed.ToString(CultureInfo.CurrentCulture), tooSlowState ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Rpm);
                    this.report.CloseItem();
                    NativeMethods.AdiGetModuleFanValue(ModuleFanValue.State, this.moduleNumber, i, out FanState state);
                    this.report.OpenNewItem(Resources.ReportGroupItemFanStateName, Resources.ReportGroupItemFanStateDesc);
                    // GetFanStateName picks the text from the state flags, while the Failed
                    // marking comes from the separate alarm read.
                    this.report.WriteItemResult(GetFanStateName(state), tooSlowState ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    this.report.CloseItem();

                    if (NativeMethods.AdiGetModuleFanValue(ModuleFanValue.Log, this.moduleNumber, i, out FanLog log))
                    {
                        // The log items reuse the power-on resource labels from the statistics
                        // section.
                        this.report.OpenNewItem(Resources.ReportGroupItemPowerOnCyclesName, Resources.ReportGroupItemPowerOnCyclesDesc);
                        this.report.WriteItemResult(log.onCycles.ToString(CultureInfo.CurrentCulture), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
                        this.report.CloseItem();

                        this.report.OpenNewItem(Resources.ReportGroupItemPowerOnHoursName,Resources.ReportGroupItemPowerOnHoursDesc);
                        // The counter is split as quarter hours: value / 4 gives the hours and
                        // value % 4 times 15 gives the minutes, so an integer count of 10 gives 2h
                        // 30min. The alarm counters and the temperature log times use the same
                        // split.
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.onHours / 4, (log.onHours % 4)*15), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        this.report.CloseItem();

                        this.report.OpenNewItem(Resources.ReportGroupItemFanTooSlowName, Resources.ReportGroupItemFanTooSlowDesc);
                        // Time spent too slow is reported without an error flag; only the
                        // fatal-alarm time below can flag Failed.
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.lowAlarmHours / 4, (log.lowAlarmHours % 4)*15), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        this.report.CloseItem();

                        this.report.OpenNewItem(Resources.ReportGroupItemFanAlarmName, Resources.ReportGroupItemFanAlarmDesc);
                        // Any nonzero fatal-alarm time marks this item Failed, independent of the
                        // current alarm flag.
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.fatalAlarmHours/4,(log.fatalAlarmHours%4)*15), log.fatalAlarmHours > 0 ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        this.report.CloseItem();
                    }
                }
            }
        }

        /// <summary>
        /// Fatal is checked before Low, so a state with both flags shows the fatal text, and a
        /// state with neither shows the OK text.
        /// </summary>
        private static string GetFanStateName(FanState state)
        {
            if (state.Fatal)
            {
                return Resources.FanStateFatal;
            }

            if (state.Low)
            {
                return Resources.FanStateLow;
            }

            return Resources.FanStateOk;
        }

        /// <summary>
        /// Mirrors Fans for each answering sensor index: it writes the current temperature and
        /// state, then six log items for the recorded maximum and minimum, each with its value,
        /// logged time and alarm time.
        /// </summary>
        private void Temperatures()
        {
            var headerDone = false;
            byte i;

            for (i = 0; i < NativeMethods.MaxItems; i++)
            {
                if (NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Temperature, this.moduleNumber, i, out float temp))
                {
                    if (!headerDone)
                    {
                        this.report.AddNewCategoryWithManualSubCats(Resources.ReportGroupPcModuleCategoryTemperatures);
                        headerDone = true;
                    }

                    this.report.AddNewSubCategory(string.Format(CultureInfo.CurrentCulture, Resources.ReportGroupPcModuleSubcategoryTempX, i + 1));

                    // A failed alarm read counts as not too hot; the flag marks the
                    // current-temperature item and the state item Failed.
                    if (!NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Alarm, this.moduleNumber, i, out bool tooHotState))
                    {
                        tooHotState = false;
                    }

                    this.report.OpenNewItem(Resources.ReportGroupItemTempCurrentName, Resources.ReportGroupItemTempCurrentDesc);
                    // F2 gives two decimals with the culture's separator, e.g. 45.5 becomes 45.50.
                    this.report.WriteItemResult(temp.ToString("F2", CultureInfo.CurrentCulture), tooHotState ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                    this.report.CloseItem();

                    NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.State, this.moduleNumber, i, out TemperatureState state);
                    this.report.OpenNewItem(Resources.ReportGroupItemTempStateName, Resources.ReportGroupItemTempStateDesc);
                    this.report.WriteItemResult(GetTemperatureStateName(state), tooHotState ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    this.report.CloseItem();

                    if (NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Log, this.moduleNumber, i, out TemperatureLog log))
                    {
                        this.report.OpenNewItem(Resources.ReportGroupItemTempMaxName, Resources.ReportGroupItemTempMaxDesc);
                        // The logged value is divided by 4.0f, so it is read as quarter degrees,
                        // e.g. 182 becomes 45.50.
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", log.max.Temp/4.0f), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                        this.report.CloseItem();

                        this.report.OpenNewItem(Resources.ReportGroupItemTempMaxLogName, Resources.ReportGroupItemTempMaxLogDesc);
                        // Logged and alarm times use the same quarter-hour split as the fan log.
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.max.logHours / 4, (log.max.logHours % 4)*15), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        this.report.CloseItem();

                        this.report.OpenNewItem(Resources.ReportGroupItemTempMaxAlarmName, Resources.ReportGroupItemTempMaxAlarmDesc);
                        // Any nonzero maximum alarm time flags the item Failed; the extreme value
                        // and its logged time are written without a flag.
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.max.alarmHours / 4, (log.max.alarmHours % 4)*15), log.max.alarmHours > 0 ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        this.report.CloseItem();

                        this.report.OpenNewItem(Resources.ReportGroupItemTempMinName, Resources.ReportGroupItemTempMinDesc);
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", log.min.Temp/4.0f), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                        this.report.CloseItem();

                        this.report.OpenNewItem(Resources.ReportGroupItemTempMinLogName, Resources.ReportGroupItemTempMinLogDesc);
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.min.logHours / 4, (log.min.logHours % 4)*15), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        this.report.CloseItem();

                        this.report.OpenNewItem(Resources.ReportGroupItemTempMinAlarmName, Resources.ReportGroupItemTempMinAlarmDesc);
                        // As for the maximum, only a nonzero minimum alarm time flags its item
                        // Failed.
                        this.report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0}h {1}min", log.min.alarmHours / 4, (log.min.alarmHours % 4)*15), log.min.alarmHours > 0 ? ReportWriter.ErrorValue.Failed : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        this.report.CloseItem();
                    }
                }
            }
        }

        /// <summary>
        /// Flags are tested in priority order and the first match wins. Fail comes first, then
        /// FailValue, then the alarm and log flags, which count only when Ok is set. Both alarms
        /// are checked before either single alarm, and alarms before log flags. A state with Ok
        /// unset and neither failure flag yields the unknown text.
        /// </summary>
        private static string GetTemperatureStateName(TemperatureState state)
        {
            if (state.Fail)
            {
                return Resources.TemperatureStateFail;
            }

            if (state.FailValue)
            {
                return Resources.TemperatureStateNotReady;
            }

            // Both alarm flags together get their own text; without this check coming first, the
            // high-alarm branch would hide the low alarm.
            if (state.Ok && state.TempAlarmHigh && state.TempAlarmLow)
            {
                return Resources.TemperatureStateAlarm;
            }

            if (state.Ok && state.TempAlarmHigh)
            {
                return Resources.TemperatureStateAlarmHigh;
            }

            if (state.Ok && state.TempAlarmLow)
            {
                return Resources.TemperatureStateAlarmLow;
            }

            // Log flags are reached only when no alarm flag is set, so an alarm flag takes
            // precedence over a log flag.
            if (state.Ok && state.TempLogHigh)
            {
                return Resources.TemperatureStateLogHigh;
            }

            if (state.Ok && state.TempLogLow)
            {
                return Resources.TemperatureStateLogLow;
            }

            if (state.Ok)
            {
                return Resources.TemperatureStateOk;
            }

            return Resources.TemperatureStateUnknown;
        }
    }
}
