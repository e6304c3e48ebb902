/*
 * Builds one report group of hardware details for a single PC module, read through the native
 * interop calls in `NativeMethods` and written to the shared `ReportWriter`. The constructor
 * resolves a display name for the module. `Create` then checks that the driver and the module's
 * device id can be read. Only after that does it open the group and fill it in a fixed order:
 * firmware, factory settings, statistics, fans, temperatures and ready relay. It closes the group
 * last. Each value is written as an open/write/close item triple, and a failed read becomes an
 * item that carries the system error message.
 */
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Lib.Properties;
using System;
using System.Runtime.InteropServices;

namespace VALVINOR.Hmi.Report.Lib
{
    /// <summary>
    /// Report group for one module; the `report` writer it uses comes from the `ReportGroup` base,
    /// which receives it in the constructor.
    /// </summary>
    internal class ReportGroupPcModule : ReportGroup
    {
        /// <summary>
        /// Set only in the constructor, from the resolved module name, so it is available before
        /// `Create` runs.
        /// </summary>
        public override string Name { get; protected set; }

        /// <summary>
        /// Passed to every native query so that each value is read for this module only.
        /// </summary>
        private readonly ModuleNumber moduleNumber;

        /// <summary>
        /// Either the name reported by the driver or a numbered fallback; used in the group name
        /// and the group description.
        /// </summary>
        private readonly string moduleName;

        /// <summary>
        /// Resolves the module name once, up front, so a failed name lookup never stops the group
        /// from being built.
        /// </summary>
        public ReportGroupPcModule(ReportWriter report, ModuleNumber moduleNumber) : base(report)
        {
            this.moduleNumber = moduleNumber;
            if (!NativeMethods.AdiGetModuleName(moduleNumber, out moduleName))
            {
                // The lookup failed, so the name is built from the resource pattern and the
                // module's numeric value; for example, module 2 is formatted with the argument 2.
                moduleName = string.Format(Resources.ReportGroupModuleX, (int)moduleNumber);
            }

            // The same format is applied again in `Create` for the group heading, so the two
            // strings always match.
            Name = string.Format(Resources.ReportGroupPcModuleGroupName, moduleName);
        }
        /// <summary>
        /// Every early return happens before `AddNewGroupWithManualSubCats`, so a skipped module
        /// leaves no open group behind. Once the group is opened, control always reaches
        /// `CloseGroup`.
        /// </summary>
        public override void Create()
        {
            //Abort if adi driver isn't available
            try
            {
                // Skips the report when the device type cannot be read, or when it is `BcX50`.
                if (!NativeMethods.AdiGetDeviceType(out var deviceType) || deviceType == DeviceType.BcX50) return;
            }
            catch (DllNotFoundException)
            {
                // A missing native library means no driver is present, so the module is silently
                // left out of the report.
                return;
            }

            //Abort if ModuleFactoryValue_DeviceId isn't available, as no info is possible to display for this module
            if (!NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.DeviceId, moduleNumber, 0, out uint _)) return;

            //Create group with manual added categories (more than one for firmware and filtering of items possible)
            report.AddNewGroupWithManualSubCats(
                string.Format(Resources.ReportGroupPcModuleGroupName, moduleName),
                string.Format(Resources.ReportGroupPcModuleGroupDescription, moduleName),
                null);

            //Add all Items
            FirmwareInfo();

            // Factory settings always get their own category. The sections after this add their
            // categories only when at least one of their values can be read.
            report.AddNewCategory(Resources.ReportGroupPcModuleCategoryFactorySettings);
            FactorySettings();

            // `Statistics`, `Fans` and `Temperatures` each probe indices 0 to 3 and write nothing
            // for indices whose first read fails.
            Statistics();

            Fans();

            Temperatures();

            // Only a module that reports a ready relay gets the category; the relay state read
            // then is shown as closed or open.
            if (NativeMethods.AdiGetModuleHardwareValue(ModuleHardwareValue.SupportsReadyRelais, moduleNumber, 0, out bool readySupported) && readySupported &&
                NativeMethods.AdiGetModuleHardwareValue(ModuleHardwareValue.RdyState, moduleNumber, 0, out bool readyClosed))
            {
                // Written only when both reads succeed and the support flag is true; otherwise no
                // relay category appears at all.
                report.AddNewCategory(Resources.ReportGroupPcModuleCategoryReadyRelay);
                report.OpenNewItem(Resources.ReportGroupPcModuleItemReadyStateName, Resources.ReportGroupPcModuleItemReadyStateDesc);
                // A true relay state is shown as "Closed" and false as "Open"; neither value is
                // flagged as an error.
                report.WriteItemResult(readyClosed ? "Closed" : "Open", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
            }


            // Pairs with `AddNewGroupWithManualSubCats` above; all categories and items added in
            // between belong to this group.
            report.CloseGroup();
        }

        /// <summary>
        /// The FPGA category exists only if the FPGA id can be read. After that, each of the other
        /// four values gets an item even when its read fails, and that item is then marked
        /// `Failed`.
        /// </summary>
        private void FirmwareInfo()
        {
            //Prepare category
            if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.FpgaId, moduleNumber, 0, out string fpgaId))
            {
                // Opened only after a successful id read, so a module without an FPGA id shows no
                // empty FPGA category.
                report.AddNewCategory(Resources.ReportGroupPcModuleCategoryFpga);

                //Get FPGA Id
                report.OpenNewItem(Resources.ReportGroupItemFpgaIdName);
                report.WriteItemResult(fpgaId, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();

                //Get FPGA Version
                report.OpenNewItem(Resources.ReportGroupItemFpgaVersionName);
                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.FpgaVersion, moduleNumber, 0, out string fpgaVersion))
                {
                    report.WriteItemResult(fpgaVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    // `Marshal.GetLastWin32Error` returns the code left by the failed native call,
                    // and `Win32Exception` turns it into a readable system message. The exception
                    // object is only used for its text and is never thrown.
                    report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                report.CloseItem();

                //Get High/Low Boot Area
                report.OpenNewItem(Resources.ReportGroupItemFpgaBootInfoName);
                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.FpgaBootInfo, moduleNumber, 0, out int bootInfo))
                {
                    // Only a value of 1 means the high area; every other value, including 0, is
                    // reported as the low area.
                    report.WriteItemResult(bootInfo == 1 ? Resources.ReportGroupItemFpgaBootHighArea : Resources.ReportGroupItemFpgaBootLowArea, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                report.CloseItem();

                //Get CRC State
                report.OpenNewItem(Resources.ReportGroupItemFpgaCrcStateName);
                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.FpgaCrcError, moduleNumber, 0, out bool crcError))
                {
                    // A CRC error is still written as a result, but flagged as `Warning` rather
                    // than `Failed`, because the read itself succeeded.
                    report.WriteItemResult(crcError ? Resources.ReportGroupItemFpgaCrcError : Resources.ReportGroupItemFpgaCrcOk, crcError ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                report.CloseItem();

                //Get Fpga Update Cnt
                report.OpenNewItem(Resources.ReportGroupItemFpgaUpdateCntName);
                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.FpgaUpdateCnt, moduleNumber, 0, out int updateCount))
                {
                    // Written with the `Decimal` format, unlike the text values above.
                    report.WriteItemResult(updateCount.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
                }
                else
                {
                    report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
                report.CloseItem();
            }
        }
        /// <summary>
        /// Writes ten fixed items in order, each one ending in `CloseItem`. A failed read is shown
        /// as a `Failed` item, except in the version and raw-data cases, where certain error codes
        /// are shown as not available.
        /// </summary>
        private void FactorySettings()
        {
            //Get Version
            report.OpenNewItem(Resources.ReportGroupItemVersionName);
            // If this read fails with error code 87, 50 or 23, the item shows the not-available
            // text with no error. Any other code is reported as `Failed` with its system message.
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.Version, moduleNumber, 0, out string dataVersion))
            {
                report.WriteItemResult(dataVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else if (Marshal.GetLastWin32Error() == 87 || Marshal.GetLastWin32Error() == 50 || Marshal.GetLastWin32Error() == 23)
            {
                // Treated as a normal outcome for modules that lack this value, so the item
                // carries no error mark.
                report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Model Nr
            report.OpenNewItem(Resources.ReportGroupItemModelNrName);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ModelNumber, moduleNumber, 0, out string modelNumber))
            {
                report.WriteItemResult(modelNumber, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Ser Nr
            report.OpenNewItem(Resources.ReportGroupItemSerNrName);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ProductId, moduleNumber, 0, out string serialNumber))
            {
                report.WriteItemResult(serialNumber, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Hw Rev
            report.OpenNewItem(Resources.ReportGroupItemHwRevName);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.RevisionId, moduleNumber, 0, out string hwRevision))
            {
                report.WriteItemResult(hwRevision, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Vendor Id
            report.OpenNewItem(Resources.ReportGroupItemVendorIdName, Resources.ReportGroupItemVendorIdDesc);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.VendorId, moduleNumber, 0, out uint vendorId))
            {
                // `X8` pads the id to eight uppercase hex digits; for example, 0x1A2B becomes
                // "00001A2B".
                report.WriteItemResult(vendorId.ToString("X8"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Device Id
            report.OpenNewItem(Resources.ReportGroupItemDeviceIdName);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.DeviceId, moduleNumber, 0, out uint deviceId))
            {
                report.WriteItemResult(deviceId.ToString("X8"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Comp Id
            report.OpenNewItem(Resources.ReportGroupItemCompIdName, Resources.ReportGroupItemCompIdDesc);
            // `X4` matches the 16-bit width of the `ushort`; for example, 0xBEEF becomes "BEEF".
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.CompId, moduleNumber, 0, out ushort componentId))
            {
                report.WriteItemResult(componentId.ToString("X4"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Par Id
            report.OpenNewItem(Resources.ReportGroupItemParIdName, Resources.ReportGroupItemParIdDesc);
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ParameterId, moduleNumber, 0, out uint parId))
            {
                report.WriteItemResult(parId.ToString("X8"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Par Comp Id
            report.OpenNewItem(Resources.ReportGroupItemParCompIdName, Resources.ReportGroupItemParCompIdDesc);
            // Reuses the `ushort` variable from the component id, so the earlier value is
            // overwritten here.
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ParameterCompId, moduleNumber, 0, out componentId))
            {
                report.WriteItemResult(componentId.ToString("X4"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
            }
            else
            {
                report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
            }
            report.CloseItem();
            //Get Raw Data
            report.OpenNewItem(Resources.ReportGroupItemRawDataName, Resources.ReportGroupItemRawDataDesc);
            // The size is read first and used to allocate the buffer, and the second call then
            // fills that buffer. With a size of 0, the buffer is empty.
            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.RawDataSize, moduleNumber, 0, out componentId))
            {
                var data = new byte[componentId];
                if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.RawData, moduleNumber, 0, data))
                {
                    // The bytes are converted to a hex string by `ConvertToHex` and written with
                    // the `RawData` format.
                    report.WriteItemResult(ConvertToHex(data, true), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                }
                else
                {
                    report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }

            }
            else
            {
                // Only code 87 counts as not available here. Other codes, including 50 and 23, are
                // reported as `Failed`.
                if (Marshal.GetLastWin32Error() == 87)
                {
                    report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }
                else
                {
                    report.WriteItemResult(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                }
            }
            report.CloseItem();
        }
        /// <summary>
        /// Probes statistics indices 0 to 3. The category header is added lazily, on the first
        /// successful read, so a module with no statistics gets no empty category.
        /// </summary>
        private void Statistics()
        {
            bool headerDone = false;
            // `byte` matches the index parameter of the native call; the loop runs exactly four
            // times.
            for (byte i = 0; i < 4; i++)
            {
                if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.OnCycles, moduleNumber, i, out uint cycles))
                {
                    if (!headerDone)
                    {
                        report.AddNewCategory(Resources.ReportGroupPcModuleCategoryStatistics);
                        headerDone = true;
                    }

                    // Index 1 uses the backlight labels and index 3 the battery labels. Indices 0
                    // and 2 both fall through to the power-on labels.
                    if (i == 1)
                    {
                        report.OpenNewItem(Resources.ReportGroupItemBacklightOnCyclesName, Resources.ReportGroupItemBacklightOnCyclesDesc);
                    }
                    else if (i == 3)
                    {
                        report.OpenNewItem(Resources.ReportGroupItemOnBatCyclesName, Resources.ReportGroupItemOnBatCyclesDesc);
                    }
                    else
                    {
                        report.OpenNewItem(Resources.ReportGroupItemPowerOnCyclesName, Resources.ReportGroupItemPowerOnCyclesDesc);
                    }
                    report.WriteItemResult(cycles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
                    report.CloseItem();

                    // Hours are requested only for indices whose cycle count was read, so an index
                    // whose cycle read fails produces no items at all.
                    if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.OnHours, moduleNumber, i, out float hours))
                    {
                        if (!headerDone)
                        {
                            report.AddNewCategory(Resources.ReportGroupPcModuleCategoryStatistics);
                            headerDone = true;
                        }
                        if (i == 1)
                        {
                            report.OpenNewItem(Resources.ReportGroupItemBacklightOnHoursName, Resources.ReportGroupItemBacklightOnHoursDesc);
                        }
                        else if (i == 3)
                        {
                            report.OpenNewItem(Resources.ReportGroupItemOnBatHoursName, Resources.ReportGroupItemOnBatHoursDesc);
                        }
                        else
                        {
                            report.OpenNewItem(Resources.ReportGroupItemPowerOnHoursName, Resources.ReportGroupItemPowerOnHoursDesc);
                        }
                        // Whole hours come from truncation, and the fraction is turned into
                        // minutes; for example, 12.75 becomes "12h 45min".
                        report.WriteItemResult((int)hours + "h " + (int)((hours - (int)hours) * 60) + "min", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();
                    }
                }
            }
        }
        /// <summary>
        /// Probes fan indices 0 to 3. Each fan whose RPM can be read gets its own numbered
        /// subcategory, under a single fan category that is created once.
        /// </summary>
        private void Fans()
        {
            bool headerDone = false;
            for (byte i = 0; i < 4; i++)
            {
                if (NativeMethods.AdiGetModuleFanValue(ModuleFanValue.Rpm, moduleNumber, i, out short speed))
                {
                    if (!headerDone)
                    {
                        report.AddNewCategoryWithManualSubCats(Resources.ReportGroupPcModuleCategoryFans);
                        headerDone = true;
                    }
                    // The label uses i + 1, so index 0 is shown as fan 1.
                    report.AddNewSubCategory(string.Format(Resources.ReportGroupPcModuleSubcategoryFanX, i + 1));
                    // If the alarm state cannot be read, the fan is treated as not too slow, so
                    // the speed is written without a warning.
                    if (!NativeMethods.AdiGetModuleFanValue(ModuleFanValue.Alarm, moduleNumber, i, out bool tooSlowState))
                    {
                        tooSlowState = false;
                    }
                    report.OpenNewItem(Resources.ReportGroupItemFanCurrentName, Resources.ReportGroupItemFanCurrentDesc);
                    // The RPM value is written even during an alarm; the alarm only changes the
                    // error mark to `Warning`.
                    report.WriteItemResult(speed.ToString(), tooSlowState ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Rpm);
                    report.CloseItem();

                    // The log items are optional; if the log read fails, the fan shows only its
                    // current speed.
                    if (NativeMethods.AdiGetModuleFanValue(ModuleFanValue.Log, moduleNumber, i, out FanLog log))
                    {
                        report.OpenNewItem(Resources.ReportGroupItemPowerOnCyclesName, Resources.ReportGroupItemPowerOnCyclesDesc);
                        report.WriteItemResult(log.onCyles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupItemPowerOnHoursName, Resources.ReportGroupItemPowerOnHoursDesc);
                        // The counter is split into whole hours and quarter-hour minutes by
                        // dividing by 4 and multiplying the remainder by 15; for example, 10
                        // becomes "2h 30min".
                        report.WriteItemResult($"{log.onHous / 4}h {log.onHous % 4 * 15}min", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupItemFanTooSlowName, Resources.ReportGroupItemFanTooSlowDesc);
                        report.WriteItemResult($"{log.lowAlarmHours / 4}h {log.lowAlarmHours % 4 * 15}min", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupItemFanAlarmName, Resources.ReportGroupItemFanAlarmDesc);
                        // Any nonzero time logged here flags the item as `Warning`. The too-slow
                        // time above is never flagged.
                        report.WriteItemResult($"{log.fatalAlarmHours / 4}h {log.fatalAlarmHours % 4 * 15}min", log.fatalAlarmHours > 0 ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors `Fans` for temperature sensors 0 to 3: one category, created on the first
        /// readable sensor, with one numbered subcategory for each readable sensor.
        /// </summary>
        private void Temperatures()
        {
            bool headerDone = false;
            for (byte i = 0; i < 4; i++)
            {
                if (NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Temp, moduleNumber, i, out float temp))
                {
                    if (!headerDone)
                    {
                        report.AddNewCategoryWithManualSubCats(Resources.ReportGroupPcModuleCategoryTemperatures);
                        headerDone = true;
                    }
                    report.AddNewSubCategory(string.Format(Resources.ReportGroupPcModuleSubcategoryTempX, i + 1));
                    // If the alarm read fails, the sensor is treated as not too hot.
                    if (!NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Alarm, moduleNumber, i, out bool tooHotState))
                    {
                        tooHotState = false;
                    }
                    report.OpenNewItem(Resources.ReportGroupItemTempCurrentName, Resources.ReportGroupItemTempCurrentDesc);
                    // `F2` gives two decimals; for example, 41.237 becomes "41.24". The value is
                    // written as read, while the logged values below are divided by 4.
                    report.WriteItemResult(temp.ToString("F2"), tooHotState ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                    report.CloseItem();

                    if (NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Log, moduleNumber, i, out AdiTemperatureLog log))
                    {
                        report.OpenNewItem(Resources.ReportGroupItemTempMaxName, Resources.ReportGroupItemTempMaxDesc);
                        // The logged temperature is divided by 4.0 before formatting; for example,
                        // 170 becomes "42.50".
                        report.WriteItemResult(String.Format("{0:F2}", log.max.Temp / 4.0), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupItemTempMaxLogName, Resources.ReportGroupItemTempMaxLogDesc);
                        // Uses the same quarter-hour split as the fan log; for example, 7 becomes
                        // "1h 45min".
                        report.WriteItemResult($"{log.max.logHours / 4}h {log.max.logHours % 4 * 15}min", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupItemTempMaxAlarmName, Resources.ReportGroupItemTempMaxAlarmDesc);
                        // Any nonzero alarm time at the maximum is flagged as `Warning`.
                        report.WriteItemResult($"{log.max.alarmHours / 4}h {log.max.alarmHours % 4 * 15}min", log.max.alarmHours > 0 ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupItemTempMinName, Resources.ReportGroupItemTempMinDesc);
                        report.WriteItemResult(String.Format("{0:F2}", log.min.Temp / 4.0), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupItemTempMinLogName, Resources.ReportGroupItemTempMinLogDesc);
                        report.WriteItemResult($"{log.min.logHours / 4}h {log.min.logHours % 4 * 15}min", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupItemTempMinAlarmName, Resources.ReportGroupItemTempMinAlarmDesc);
                        // Any nonzero alarm time at the minimum is flagged as `Warning`, in the
                        // same way as the maximum.
                        report.WriteItemResult($"{log.min.alarmHours / 4}h {log.min.alarmHours % 4 * 15}min", log.min.alarmHours > 0 ? ReportWriter.ErrorValue.Warning : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();
                    }
                }
            }

        }
    }
}
