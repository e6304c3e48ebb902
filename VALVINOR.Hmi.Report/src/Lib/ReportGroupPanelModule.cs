/*
 * Builds one report group for a single module of a numbered panel, reading values through the
 * native Adi calls and writing them to the ReportWriter held by the base class. The constructor
 * resolves a display name. Create checks for a known device type, selects the panel, and chooses a
 * layout from three things: whether the panel is available and linked, whether the module answers
 * factory or firmware queries, and its module number. The private helpers only append categories
 * and items, so they belong between Create's group-opening call and CloseGroup. A failed read
 * becomes an item holding the system error message, and a "not supported" error a plain
 * not-available entry.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Hmi.Report.Lib {
	/// <summary>
	/// One instance covers one pair of panel number and module number; every query below is made
	/// for that pair or for the panel selected in Create.
	/// </summary>
	class ReportGroupPanelModule : ReportGroup {
		/// <summary>
		/// Compared against Marshal.GetLastWin32Error after a failed call; on a match the item
		/// shows the not-available text instead of an error message and is not flagged as failed.
		/// </summary>
		private const int ErrorNotSupported = 50;

		/// <summary>
		/// Selected in Create before the hardware queries, and passed to every per-module Adi call;
		/// some checks treat panel 15 differently from other panels.
		/// </summary>
		private readonly byte panelNumber;
		/// <summary>
		/// Decides which branch of Create runs and which sections a group gets; it is also cast to
		/// int for the fallback name text.
		/// </summary>
		private readonly PanelModuleNumber moduleNumber;
		/// <summary>
		/// Filled once in the constructor and used only by the unlinked-panel branch of Create; the
		/// other branches look the name up again when they run.
		/// </summary>
		private readonly string moduleName;

		/// <summary>
		/// Set once in the constructor from the group-name resource and moduleName, so it is
		/// available before Create has touched the device.
		/// </summary>
		public override string Name { get; protected set; }

		/// <summary>
		/// Stores the identifiers and builds the name; the only device access here is the
		/// module-name lookup.
		/// </summary>
		public ReportGroupPanelModule(ReportWriter report, byte panelNumber, PanelModuleNumber moduleNumber) : base(report)
		{
			this.panelNumber = panelNumber;
			this.moduleNumber = moduleNumber;
			// When the native lookup fails, the fallback name is formatted from the panel number
			// and the numeric module number, so a name always exists even for a module that cannot
			// be reached.
			if (!NativeMethods.AdiGetPanelModuleName(panelNumber, moduleNumber, out moduleName)) {
				moduleName = string.Format(Properties.Resources.ReportGroupPanelModuleX, panelNumber, (int)moduleNumber);
			}
			// Uses the same group-name resource as the groups opened in Create, so the title shown
			// for this group matches Name whenever the name lookup gives the same text both times.
			Name = string.Format(Properties.Resources.ReportGroupPanelModuleGroupName, moduleName);
		}

		override public void Create()
		{
			// The device type is read first because, without a known device, none of the later
			// panel queries are attempted and no group is written at all.
			DeviceType devType = default(DeviceType);
			try {
				// A failed read and an Unknown type are treated alike: Create returns before any
				// report output.
				if (!NativeMethods.AdiGetDeviceType(ref devType) || devType == DeviceType.Unknown) {
					return;
				}
			}
			catch (DllNotFoundException) {
				// A missing native library is not an error for the report; Create simply adds
				// nothing for this module.
				return;
			}

			// Selection has to happen before the queries below that take no panel number, such as
			// the hardware values, key, LED and display calls; if selection fails, nothing is
			// written.
			if (!NativeMethods.AdiSelectPanel(panelNumber)) {
				return;
			}
			bool bPanelAvailable;
			// A failed read counts the same as "not available", so an absent panel produces no
			// group.
			if (!NativeMethods.AdiGetHardwareValue(HardwareValue.BPanelAvailable, out bPanelAvailable) || !bPanelAvailable) {
				return;
			}
			bool bPanelLinked;
			// An available but unlinked panel gets at most a short status group; the detailed
			// branches below are reached only when the panel reports itself linked.
			if (!NativeMethods.AdiGetHardwareValue(HardwareValue.BPanelLinked, out bPanelLinked) || !bPanelLinked) {
				//╔══════════════
				//║ Panel (number)
				//╚══════════════
				if (moduleNumber == PanelModuleNumber.PanelModule) {
					// Only the main panel module writes this status-only group; for any other
					// module number of an unlinked panel the method returns with nothing written.
					// CommonInfo writes the linked item and stops early because the panel is not
					// linked.
					report.AddNewGroupWithManualSubCats(string.Format(Properties.Resources.ReportGroupPanelModuleGroupName, moduleName),
										string.Format(Properties.Resources.ReportGroupPanelModuleGroupDescription, moduleName));
					//─ Status ─
					report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatus);
					CommonInfo();
					report.CloseGroup();
				}
				// Every module of an unlinked panel stops here, so none of the factory, firmware
				// or link queries are made.
				return;
			}
			// On panel 15, any module number above zero is skipped entirely; the main module of
			// panel 15 still continues.
			if (panelNumber == 15 && moduleNumber > 0) {
				// no ADI functions for panel 15 sub-items
				return;
			}

			uint moduleDevice;
			// A readable module device ID selects the fullest layout. The value itself is not used
			// here; ModuleFactorySettings reads it again for display.
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.DeviceID, panelNumber, moduleNumber, 0, out moduleDevice)) {
				//╔═════════════════════
				//║ Sub-Panel (number)
				//╚═════════════════════
				string subPanelName;
				// The name is looked up again rather than reusing moduleName; on failure the same
				// numeric fallback as in the constructor is used.
				if (!NativeMethods.AdiGetPanelModuleName(panelNumber, moduleNumber, out subPanelName)) {
					subPanelName = string.Format(Properties.Resources.ReportGroupPanelModuleX, panelNumber, (int)moduleNumber);
				}
				report.AddNewGroupWithManualSubCats(string.Format(Properties.Resources.ReportGroupPanelModuleGroupName, subPanelName),
									string.Format(Properties.Resources.ReportGroupPanelModuleGroupDescription, subPanelName));
				// Only the main panel module gets the status category here; other modules with
				// factory data start directly with firmware information.
				if (moduleNumber == PanelModuleNumber.PanelModule) {
					//─ Status ─
					report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatus);
					CommonInfo();
				}

				// Order matters for the report layout: FPGA, factory settings, statistics and
				// temperatures each add their own category, and each is skipped or partly filled
				// depending on which reads succeed.
				FirmwareInfo();
				ModuleFactorySettings();
				ModuleStatistics();
				ModuleTemperatures();

				// USB states, display settings, keys and LEDs use the panel-wide queries, so they
				// are added only for the main panel module and not repeated for sub-modules.
				if (moduleNumber == PanelModuleNumber.PanelModule) {
					UsbEnableStates();
					//─ Display Settings ─
					report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryDisplaySettings);
					PanelDisplaySettings();
					//─ Keys ─
					report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryKeys);
					Keys();
					//─ LEDs ─
					report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryLeds);
					Leds();
				}

				// Closes the group opened above; every branch that opens a group closes it before
				// leaving.
				report.CloseGroup();
			}
			else {
				string fwId;
				// Second choice: no factory device ID, but a firmware ID can be read. Such a
				// module gets only firmware information, plus SDL4 statistics for the second
				// linked panel.
				if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.FirmwareID, panelNumber, moduleNumber, 0, out fwId)) {
					//╔══════════════════════
					//║ Sub-Panel (number)
					//╚══════════════════════
					string subPanelName;
					if (!NativeMethods.AdiGetPanelModuleName(panelNumber, moduleNumber, out subPanelName)) {
						subPanelName = string.Format(Properties.Resources.ReportGroupPanelModuleX, panelNumber, (int)moduleNumber);
					}
					report.AddNewGroupWithManualSubCats(string.Format(Properties.Resources.ReportGroupPanelModuleGroupName, subPanelName),
										string.Format(Properties.Resources.ReportGroupPanelModuleGroupDescription, subPanelName));
					FirmwareInfo();
					// Only LinkedPanel2 reports HDBaseT receiver and transmitter data;
					// LinkedPanel1 gets firmware info alone in this branch.
					if (moduleNumber == PanelModuleNumber.LinkedPanel2) {
						Sdl4Stat();
					}
					report.CloseGroup();
				} else {
					// Neither factory nor firmware data answered. The main module then falls back
					// to panel-wide queries, LinkedPanel1 to link information, and every other
					// module writes nothing.
					if (moduleNumber == PanelModuleNumber.PanelModule) {
						//╔══════════════
						//║ Panel (number)
						//╚══════════════
						string panelName;
						if (!NativeMethods.AdiGetPanelModuleName(panelNumber, moduleNumber, out panelName)) {
							panelName = string.Format(Properties.Resources.ReportGroupPanelModuleX, panelNumber, (int)moduleNumber);
						}
						report.AddNewGroupWithManualSubCats(string.Format(Properties.Resources.ReportGroupPanelModuleGroupName, panelName),
											string.Format(Properties.Resources.ReportGroupPanelModuleGroupDescription, panelName));
						//─ Status ─
						report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatus);
						CommonInfo();
						// Panel 15 skips factory settings, statistics and temperatures here, but
						// still reports status, display, keys and LEDs.
						if (panelNumber != 15) {
							//─ Factory Settings ─
							report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryFactorySettings);
							FactorySettings();
							//─ Statistics ─
							report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatistics);
							Statistics();
							//─ Temperatures ─
							report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryTemperatures);
							Temperatures();
						}
						//─ Display Settings ─
						report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryDisplaySettings);
						PanelDisplaySettings();
						//─ Keys ─
						report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryKeys);
						Keys();
						//─ LEDs ─
						report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryLeds);
						Leds();

						report.CloseGroup();
					}
					else if (moduleNumber == PanelModuleNumber.LinkedPanel1) {
						//╔═══════════
						//║ Link Info
						//╚═══════════
						string linkName;
						if (!NativeMethods.AdiGetPanelModuleName(panelNumber, moduleNumber, out linkName)) {
							linkName = string.Format(Properties.Resources.ReportGroupPanelModuleX, panelNumber, (int)moduleNumber);
						}
						// This group is opened with AddNewGroup instead of the manual-subcategory
						// variant used by the other branches, and holds only the link type and
						// FPGA version items.
						report.AddNewGroup(string.Format(Properties.Resources.ReportGroupPanelModuleGroupName, linkName),
											string.Format(Properties.Resources.ReportGroupPanelModuleGroupDescription, linkName));
						LinkInfo();
						report.CloseGroup();
					}
				}
			}
		}

		/// <summary>
		/// Writes the linked state and, only for a linked panel, the lock state and lock time; the
		/// items go into whatever category the caller opened last.
		/// </summary>
		private void CommonInfo()
		{
			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemPanelLinkedName);

			bool linked;
			// A successful read writes Yes or No with YesNo formatting; a failed read writes the
			// system message text for the last Win32 error and marks the item as failed.
			if (NativeMethods.AdiGetHardwareValue(HardwareValue.BPanelLinked, out linked)) {
				report.WriteItemResult(linked ? Properties.Resources.Yes : Properties.Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			// Lock state and lock time are reported only for linked panels. In the unlinked branch
			// of Create this method therefore writes just the single linked item.
			if (!linked) {
				return;
			}
			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemPanelLockedName);
			bool locked;
			if (NativeMethods.AdiGetHardwareValue(HardwareValue.BPanelLocked, out locked)) {
				report.WriteItemResult(locked ? Properties.Resources.Yes : Properties.Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemPanelLockTimeName);
			int panelLockTime;
			// The lock time is written as the raw integer and formatted as milliseconds by the
			// report writer; for example a value of 30000 is passed as the text "30000".
			if (NativeMethods.AdiGetPanelLockTime(out panelLockTime))
			{
				report.WriteItemResult(panelLockTime.ToString(), ReportWriter.ErrorValue.No,
					ReportWriter.ItemFormat.Milliseconds);
			}
			else
			{
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
					ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
		}

		/// <summary>
		/// Adds an FPGA category with ID, version, boot area, CRC state and update count for this
		/// module; if the firmware ID cannot be read, no category and no items are written.
		/// </summary>
		private void FirmwareInfo()
		{
			string fwId;
			// The ID read doubles as an existence test: modules that do not answer it get no FPGA
			// section at all.
			if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.FirmwareID, panelNumber, moduleNumber, 0, out fwId)) {
				//─ FPGA ─
				report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryFpga);

				report.OpenNewItem(Properties.Resources.ReportGroupItemFpgaIdName);
				report.WriteItemResult(fwId);
				report.CloseItem();
				report.OpenNewItem(Properties.Resources.ReportGroupItemFpgaVersionName);
				string fwVer;
				// Version and CRC state always produce an item, either the value or an error. Boot
				// mode and update count below produce an item only when their read succeeds.
				if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.FirmwareVersion, panelNumber, moduleNumber, 0, out fwVer)) {
					report.WriteItemResult(fwVer);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
				int fwBootMode;
				// The boot area is chosen from the raw mode: exactly 1 gives the high-area text,
				// and any other value, including 0, gives the low-area text.
				if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.BootMode, panelNumber, moduleNumber, 0, out fwBootMode)) {
					report.OpenNewItem(Properties.Resources.ReportGroupItemFpgaBootInfoName);
					report.WriteItemResult(fwBootMode == 1
						? Properties.Resources.ReportGroupItemFpgaBootHighArea
						: Properties.Resources.ReportGroupItemFpgaBootLowArea);
					report.CloseItem();
				}
				report.OpenNewItem(Properties.Resources.ReportGroupItemFpgaCrcStateName);
				bool crcError;
				// A true CRC flag means an error. It shows the error text and sets the item's
				// error marker, while false shows the OK text with no error.
				if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.CrcStatus, panelNumber, moduleNumber, 0, out crcError)) {
					report.WriteItemResult(crcError
						? Properties.Resources.ReportGroupItemFpgaCrcError
						: Properties.Resources.ReportGroupItemFpgaCrcOk,
						crcError ? ReportWriter.ErrorValue.Yes : ReportWriter.ErrorValue.No);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
				int fpgaUpdateCount;
				// The count is written as plain decimal text; for example 3 is written as "3" with
				// Decimal formatting.
				if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.UpdateCounter, panelNumber, moduleNumber, 0, out fpgaUpdateCount)) {
					report.OpenNewItem(Properties.Resources.ReportGroupItemFpgaUpdateCntName);
					report.WriteItemResult(fpgaUpdateCount.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
					report.CloseItem();
				}
			}
			// no FPGA => not existing => no further action
		}

		/// <summary>
		/// Reads the per-module factory block through AdiGetPanelModuleFactoryValue for this panel
		/// and module, one item per field, ending with the raw configuration bytes.
		/// </summary>
		private void ModuleFactorySettings()
		{
			//─ Panel Module Factory Settings ─
			report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryFactorySettings);


			string version;
			// The version item is written only on success; unlike the fields below, a failed
			// version read leaves no item at all.
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.Version, panelNumber, moduleNumber, 0, out version)) {
				report.OpenNewItem(Properties.Resources.ReportGroupItemVersionName);
				report.WriteItemResult(version.ToString());
				report.CloseItem();
			}

			report.OpenNewItem(Properties.Resources.ReportGroupItemModelNrName);
			string modelNr;
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.ModelNr, panelNumber, moduleNumber, 0, out modelNr)) {
				report.WriteItemResult(modelNr);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemSerNrName);
			string serNr;
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.SerNr, panelNumber, moduleNumber, 0, out serNr)) {
				report.WriteItemResult(serNr);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemHwRevName);
			string hwRev;
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.HwRev, panelNumber, moduleNumber, 0, out hwRev)) {
				report.WriteItemResult(hwRev);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemVendorIdName, Properties.Resources.ReportGroupItemVendorIdDesc);
			uint vendorId;
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.VendorID, panelNumber, moduleNumber, 0, out vendorId)) {
				// Vendor and device IDs are padded to eight upper-case hex digits, so a value of
				// 0x1A is written as "0000001A".
				report.WriteItemResult(vendorId.ToString("X8"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();


			report.OpenNewItem(Properties.Resources.ReportGroupItemDeviceIdName);
			uint moduleDevice;
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.DeviceID, panelNumber, moduleNumber, 0, out moduleDevice)) {
				report.WriteItemResult(moduleDevice.ToString("X8"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
			} else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();


			report.OpenNewItem(Properties.Resources.ReportGroupItemCompIdName, Properties.Resources.ReportGroupItemCompIdDesc);
			ushort compId;
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.CompID, panelNumber, moduleNumber, 0, out compId)) {
				// Component IDs are 16-bit and padded to four hex digits, so 0x1A becomes "001A";
				// the parent component ID below uses the same width.
				report.WriteItemResult(compId.ToString("X4"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemParIdName, Properties.Resources.ReportGroupItemParIdDesc);
			// moduleDevice is reused to hold the parent ID; its earlier device ID value has
			// already been written.
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.ParentID, panelNumber, moduleNumber, 0, out moduleDevice)) {
				report.WriteItemResult(moduleDevice.ToString("X8"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemParCompIdName, Properties.Resources.ReportGroupItemParCompIdDesc);
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.ParentCompID, panelNumber, moduleNumber, 0, out compId)) {
				report.WriteItemResult(compId.ToString("X4"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemRawDataName, Properties.Resources.ReportGroupItemRawDataDesc);
			// The configuration size is read into the ushort compId and reused as the buffer
			// length, so the data buffer is sized exactly to what the module reports, from 0 up to
			// 65535 bytes.
			if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.ConfigSize, panelNumber, moduleNumber, 0, out compId)) {
				// A reported size of 0 gives an empty array, which is still passed to the data
				// read below.
				byte[] rawData = new byte[compId];
				// Two failures are reported the same way: a failed size read and a failed data
				// read each write the last Win32 error message as the item result.
				if (NativeMethods.AdiGetPanelModuleFactoryValue(ModuleFactoryValue.ConfigData, panelNumber, moduleNumber, 0, rawData)) {
					report.WriteItemResult(ConvertToHex(rawData, true), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
		}

		/// <summary>
		/// Reports per-module power-on counters for up to four indexes, then falls back to the
		/// panel-wide backlight counters when the main module returned none.
		/// </summary>
		private void ModuleStatistics()
		{
			// Opens the statistics category lazily, so a module where no index answers gets no
			// empty category.
			bool categoryOpen = false;

			// Indexes 0 to 3 are probed one by one; any index whose cycle count cannot be read is
			// skipped together with its hours.
			for (byte index = 0; index < 4; index++) {
				uint powerOnCycles = 0;
				if (NativeMethods.AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue.PowerOnCycles, panelNumber,
					moduleNumber, index, ref powerOnCycles)) {

					if (!categoryOpen) {
						report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatistics);
						categoryOpen = true;
					}
					// Index 1 is labelled as backlight cycles and hours; indexes 0, 2 and 3 all
					// use the power-on labels.
					if (index == 1) {
						report.OpenNewItem(Properties.Resources.ReportGroupItemBacklightOnCyclesName,
							Properties.Resources.ReportGroupItemBacklightOnCyclesDesc);
					}
					else {
						report.OpenNewItem(Properties.Resources.ReportGroupItemPowerOnCyclesName,
							Properties.Resources.ReportGroupItemPowerOnCyclesDesc);
					}
					report.WriteItemResult(powerOnCycles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
					report.CloseItem();

					float powerOnHours = 0;
					// The hours item appears only when both the cycle read and this hours read
					// succeed for the same index.
					if (NativeMethods.AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue.PowerOnHours, panelNumber, moduleNumber, index, ref powerOnHours)) {
						if (index == 1) {
							report.OpenNewItem(Properties.Resources.ReportGroupItemBacklightOnHoursName, Properties.Resources.ReportGroupItemBacklightOnHoursDesc);
						}
						else {
							report.OpenNewItem(Properties.Resources.ReportGroupItemPowerOnHoursName, Properties.Resources.ReportGroupItemPowerOnHoursDesc);
						}

						// Whole hours come from truncating the float and minutes from the
						// truncated fractional part times 60; for example 12.75 gives "12h 45min",
						// and 12.99 gives "12h 59min" because nothing is rounded.
						report.WriteItemResult(
							string.Format("{0}h {1}min", (int)powerOnHours, (int)((powerOnHours - (int)powerOnHours) * 60)));
						report.CloseItem();
					}
				}
			}
			// The fallback runs only for the main module when no index succeeded, and uses the
			// panel-wide statistics calls that take no panel or module number.
			if (!categoryOpen && moduleNumber == PanelModuleNumber.PanelModule) {
				//─ Statistics ─
				report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryStatistics);
				report.OpenNewItem(Properties.Resources.ReportGroupItemBacklightOnCyclesName,
					Properties.Resources.ReportGroupItemBacklightOnCyclesDesc);
				uint onCycles;
				// The hours value below is read into the same uint variable and written as
				// decimal, just like the cycle count.
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.CyclesBacklightOn, out onCycles)) {
					report.WriteItemResult(onCycles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
				}
				else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
					report.WriteItemResult(Properties.Resources.NotAvailable);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
				report.OpenNewItem(Properties.Resources.ReportGroupItemBacklightOnHoursName,
					Properties.Resources.ReportGroupItemBacklightOnHoursDesc);
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HoursBacklightOn, out onCycles)) {
					report.WriteItemResult(onCycles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
				}
				else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
					report.WriteItemResult(Properties.Resources.NotAvailable);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
			}
		}

		/// <summary>
		/// Reports up to four per-module temperature sensors, each in its own subcategory; if none
		/// answer on the main module, it falls back to the panel-wide CPU temperature.
		/// </summary>
		private void ModuleTemperatures()
		{
			bool categoryOpen = false;

			// The current temperature read decides whether an index exists; without it neither the
			// subcategory nor the log items for that index are written.
			for (byte index = 0; index < 4; index++) {
				float temp = 0;
				if (NativeMethods.AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue.TemperatureValue, panelNumber, moduleNumber, index,
					ref temp)) {
					if (!categoryOpen) {
						// The manual-subcategory variant is used because each sensor index adds
						// its own subcategory beneath this one category.
						report.AddNewCategoryWithManualSubCats(Properties.Resources.ReportGroupPanelModuleCategoryTemperatures);
						categoryOpen = true;
					}
					// Subcategories are numbered from 1, so index 0 is shown as sensor 1 and index
					// 3 as sensor 4.
					report.AddNewSubCategory(string.Format(Properties.Resources.ReportGroupPanelModuleSubcategoryTempX, index + 1));

					// A failed alarm read is treated as no alarm, so the current value is then
					// written without an error marker.
					bool alarm = false;
					if (!NativeMethods.AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue.Alarm, panelNumber, moduleNumber, index, ref alarm)) {
						alarm = false;
					}
					report.OpenNewItem(Properties.Resources.ReportGroupItemTempCurrentName, Properties.Resources.ReportGroupItemTempCurrentDesc);
					// The current temperature is written with two decimals, for example 41.5 as
					// "41.50".
					report.WriteItemResult(temp.ToString("F2"), alarm ? ReportWriter.ErrorValue.Yes : ReportWriter.ErrorValue.No,
						ReportWriter.ItemFormat.DegreeCentigrade);
					report.CloseItem();

					// Min and max log items are written only when this read succeeds; otherwise
					// the subcategory holds just the current temperature.
					AdiTemperatureLog tempLog = default(AdiTemperatureLog);
					if (NativeMethods.AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue.TemperatureLog, panelNumber, moduleNumber, index,
						ref tempLog)) {

						report.OpenNewItem(Properties.Resources.ReportGroupItemTempMaxName, Properties.Resources.ReportGroupItemTempMaxDesc);
						// The stored temperature is divided by 4 before formatting, so a raw value
						// of 170 is shown as "42.50".
						report.WriteItemResult(string.Format("{0:F2}", tempLog.max.Temp / 4.0f), ReportWriter.ErrorValue.No,
							ReportWriter.ItemFormat.DegreeCentigrade);
						report.CloseItem();

						report.OpenNewItem(Properties.Resources.ReportGroupItemTempMaxLogName,
							Properties.Resources.ReportGroupItemTempMaxLogDesc);
						// Logged times are counts of quarter hours: division by 4 gives hours and
						// the remainder times 15 gives minutes, so 10 is shown as "2h 30min".
						report.WriteItemResult(string.Format("{0}h {1}min", tempLog.max.logHours / 4, (tempLog.max.logHours % 4) * 15));
						report.CloseItem();

						report.OpenNewItem(Properties.Resources.ReportGroupItemTempMaxAlarmName,
							Properties.Resources.ReportGroupItemTempMaxAlarmDesc);
						// Alarm time uses the same quarter-hour scale; any value above zero marks
						// the item as an error, so even a single quarter hour, shown as "0h
						// 15min", is flagged.
						report.WriteItemResult(string.Format("{0}h {1}min", tempLog.max.alarmHours / 4, (tempLog.max.alarmHours % 4) * 15),
							tempLog.max.alarmHours > 0 ? ReportWriter.ErrorValue.Yes : ReportWriter.ErrorValue.No);
						report.CloseItem();

						report.OpenNewItem(Properties.Resources.ReportGroupItemTempMinName, Properties.Resources.ReportGroupItemTempMinDesc);
						report.WriteItemResult(string.Format("{0:F2}", tempLog.min.Temp / 4.0f), ReportWriter.ErrorValue.No,
							ReportWriter.ItemFormat.DegreeCentigrade);
						report.CloseItem();

						report.OpenNewItem(Properties.Resources.ReportGroupItemTempMinLogName,
							Properties.Resources.ReportGroupItemTempMinLogDesc);
						report.WriteItemResult(string.Format("{0}h {1}min", tempLog.min.logHours / 4, (tempLog.min.logHours % 4) * 15));
						report.CloseItem();

						report.OpenNewItem(Properties.Resources.ReportGroupItemTempMinAlarmName,
							Properties.Resources.ReportGroupItemTempMinAlarmDesc);
						report.WriteItemResult(string.Format("{0}h {1}min", tempLog.min.alarmHours / 4, (tempLog.min.alarmHours % 4) * 15),
							tempLog.min.alarmHours > 0 ? ReportWriter.ErrorValue.Yes : ReportWriter.ErrorValue.No);
						report.CloseItem();
					}
				}
			}
			// Fallback for a main module with no per-module sensors: one display temperature item
			// from the panel-wide CPU temperature query.
			if (!categoryOpen && moduleNumber == PanelModuleNumber.PanelModule) {
				//─ Temperatures ─
				report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryTemperatures);
				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemDisplayTempName);
				sbyte temp;
				// The temperature is a signed byte written as a whole number, so values below zero
				// keep their minus sign.
				if (NativeMethods.AdiGetTemperature(TemperatureValue.CPUTemperature, out temp)) {
					bool alarm;
					if (!NativeMethods.AdiGetAlarm(AlarmValue.TemperatureError, out alarm)) {
						alarm = false;
					}
					report.WriteItemResult(temp.ToString(), alarm ? ReportWriter.ErrorValue.Yes : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
				}
				else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
					report.WriteItemResult(Properties.Resources.NotAvailable);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
			}
		}

		/// <summary>
		/// Adds the USB enable category only when the first USB state can be read; ports 1 to 4
		/// each get an item only when their own read succeeds.
		/// </summary>
		private void UsbEnableStates()
		{
			// show usb button states only, if at least one key is available
			bool value;
			// The BUSB0 read gates the whole category, so if it fails none of the other ports are
			// reported even when they would answer.
			if (NativeMethods.AdiGetHardwareValue(HardwareValue.BUSB0, out value)) {
				//─ USB Enable States ─
				report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategoryUsbEnableStates);
				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemUsb0StateName);
				report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
				report.CloseItem();
				// value is reused for each port; it is read fresh before every item, so no earlier
				// port's state leaks into a later item.
				if (NativeMethods.AdiGetHardwareValue(HardwareValue.BUSB1, out value)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemUsb1StateName);
					report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetHardwareValue(HardwareValue.BUSB2, out value)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemUsb2StateName);
					report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetHardwareValue(HardwareValue.BUSB3, out value)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemUsb3StateName);
					report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetHardwareValue(HardwareValue.BUSB4, out value)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemUsb4StateName);
					report.WriteItemResult(value ? Properties.Resources.Enabled : Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
					report.CloseItem();
				}
			}
		}

		/// <summary>
		/// Writes resolution, brightness, default brightness, equalizer and light-sensor items into
		/// the display category the caller has opened.
		/// </summary>
		private void PanelDisplaySettings()
		{
			//─ Display Settings ─
			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemResolutionName);
			short width, height;
			// Both dimensions must be read for the width-by-height text, for example 1920 and 1080
			// give "1920x1080"; if either read fails, the last error decides between not-available
			// and a failure message.
			if (NativeMethods.AdiGetFactoryValue(FactoryValue.DisplayWidth, out width) &&
				NativeMethods.AdiGetFactoryValue(FactoryValue.DisplayHeight, out height)) {

				report.WriteItemResult(string.Format("{0}x{1}", width, height));
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemBrightnessName);
			byte brightness;
			// The result is kept because it also decides below whether the default brightness item
			// is written at all.
			bool resultBri = NativeMethods.AdiGetDisplayBrightness(out brightness);
			if (resultBri) {
				report.WriteItemResult(brightness.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			// The default brightness is reported only when the current brightness could be read,
			// and it overwrites the brightness variable, which is no longer needed after that.
			if (resultBri) {
				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemDefaultBrightnessName);
				if (NativeMethods.AdiGetDisplayDefaultBrightness(ref brightness)) {
					report.WriteItemResult(brightness.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
			}

			// Panel 15 gets no equalizer or light-sensor items.
			if (panelNumber != 15) {
				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemEqualizerName);
				bool auto;
				// Writes the level followed by the mode in parentheses, for example 50 with auto
				// off gives "50 (Manual)".
				if (NativeMethods.AdiGetDisplayEqualizer(out auto, out brightness)) {
					report.WriteItemResult(string.Format("{0} ({1})", brightness, auto ? "Auto" : "Manual"));
				}
				else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
					report.WriteItemResult(Properties.Resources.NotAvailable);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
				// The light-sensor brightness item is written only when the equalizer reports auto
				// as false.
				if (!auto) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemEqualizerAutoName,
						Properties.Resources.ReportGroupPanelModuleItemEqualizerAutoDesc);
					// This overload takes the brightness byte by reference; the read value
					// replaces the equalizer level just written.
					if (NativeMethods.AdiGetHardwareValue(HardwareValue.LDRBrightness, ref brightness)) {
						report.WriteItemResult(brightness.ToString());
					}
					else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
						report.WriteItemResult(Properties.Resources.NotAvailable);
					}
					else {
						report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed,
							ReportWriter.ItemFormat.String);
					}
					report.CloseItem();
				}
			}
		}

		/// <summary>
		/// Writes the key count and, for panels with keys, whether keys are enabled, the switch
		/// byte and the key matrix.
		/// </summary>
		private void Keys()
		{
			//─ Keys ─
			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemKeyCountName,
				Properties.Resources.ReportGroupPanelModuleItemKeyCountDesc);

			byte keyCount;
			if (NativeMethods.AdiGetKeyCount(out keyCount)) {
				report.WriteItemResult(keyCount.ToString());
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				// Forcing the count to zero after a failure makes the detail items below be
				// skipped, just as for a panel without keys.
				keyCount = 0;
			}
			report.CloseItem();
			// With at least one key, three more items follow; with zero keys the count item is the
			// only output.
			if (keyCount > 0) {
				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemEnabledKeyName,
					Properties.Resources.ReportGroupPanelModuleItemEnabledKeyDesc);
				bool enabledKeys;
				if (NativeMethods.AdiAreKeysEnabled(out enabledKeys)) {
					report.WriteItemResult(enabledKeys ? Properties.Resources.Yes : Properties.Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();

				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemSwitchesName,
					Properties.Resources.ReportGroupPanelModuleItemSwitchesDesc);
				byte keySwitches;
				// The switch byte is written as two hex digits, for example 5 as "05". A failed
				// read writes the undefined text without an error marker, unlike the other
				// failures here.
				if (NativeMethods.AdiGetKeySwitches(out keySwitches)) {
					report.WriteItemResult(keySwitches.ToString("X2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
				} else {
					report.WriteItemResult(Properties.Resources.Undefined);
				}
				report.CloseItem();

				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemKeyMatrixName,
					Properties.Resources.ReportGroupPanelModuleItemKeyMatrixDesc);
				// The key matrix is read into a fixed 16-byte buffer and written as hex through
				// ConvertToHex with its flag set to false.
				byte[] matrix = new byte[16];
				if (NativeMethods.AdiGetKeyMatrix(matrix)) {
					report.WriteItemResult(ConvertToHex(matrix, false), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
			}
		}

		/// <summary>
		/// Writes the LED count and, when LEDs exist, one item per LED matrix: one matrix normally,
		/// up to four when the panel reports multi-matrix support.
		/// </summary>
		private void Leds()
		{
			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemLedCountName, Properties.Resources.ReportGroupPanelModuleItemLedCountDesc);
			byte ledCount;
			if (NativeMethods.AdiGetLedCount(out ledCount)) {
				report.WriteItemResult(ledCount.ToString());
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				// As in Keys, a failed count read is treated as zero LEDs, so no matrix items
				// follow.
				ledCount = 0;
			}
			report.CloseItem();
			if (ledCount > 0) {
				bool multiLedMatrixSupported;
				// A failed capability read is treated as no multi-matrix support, which limits the
				// output to the first matrix.
				if (!NativeMethods.AdiGetKeyCfgValue(KeyCfgValue.SupportMultiLedMatrix, out multiLedMatrixSupported)) {
					multiLedMatrixSupported = false;
				}
				for (byte ledMatrixIndex = 0; ledMatrixIndex < 4; ledMatrixIndex++) {
					// Up to four LED matrices are shown when multiple LED matrices are supported;
					// otherwise only the first matrix is shown.
					if (ledMatrixIndex > 0 && !multiLedMatrixSupported) {
						break;
					}
					report.OpenNewItem(string.Format(Properties.Resources.ReportGroupPanelModuleItemLedMatrixName, ledMatrixIndex + 1),
						Properties.Resources.ReportGroupPanelModuleItemLedMatrixDesc);
					// Each matrix gets a new 32-byte buffer, so data from an earlier matrix cannot
					// remain in a later item when its read fails.
					byte[] matrix = new byte[32];
					if (NativeMethods.AdiGetLedMatrix(ledMatrixIndex, matrix)) {
						report.WriteItemResult(ConvertToHex(matrix, false), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
					}
					else {
						report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed,
							ReportWriter.ItemFormat.String);
					}
					report.CloseItem();
				}
			}
		}

		/// <summary>
		/// Reports HDBaseT receiver and transmitter data under one SDL4 statistics category; each
		/// side appears only if its firmware string can be read, and each value item only if its
		/// read succeeds.
		/// </summary>
		private void Sdl4Stat()
		{
			// Tracks whether the category exists, so the transmitter part either opens the
			// category itself or only adds a subcategory after the receiver part.
			bool categoryOpen = false;
			string hdbtFw;
			// The receiver part opens the category together with the receiver subcategory in a
			// single call.
			if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.HDBaseTReceiverFW, out hdbtFw)) {
				//─ SDL4 Statistics: Receiver ─
				report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategorySdl4Stat, Properties.Resources.ReportGroupPanelModuleSubcategorySdl4Receiver);
				categoryOpen = true;

				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtFwName);
				report.WriteItemResult(hdbtFw);
				report.CloseItem();

				float hdbtVal;
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTMSEA, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMseaName);
					report.WriteItemResult(hdbtVal.ToString("F2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTMSEB, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMsebName);
					report.WriteItemResult(hdbtVal.ToString("F2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTMSEC, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMsecName);
					report.WriteItemResult(hdbtVal.ToString("F2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTMSED, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMsedName);
					report.WriteItemResult(hdbtVal.ToString("F2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
					report.CloseItem();
				}
				// Retransmissions are written with two decimals but without the decibel format
				// used by the four values above.
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTRetransmissions, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtRtrName);
					report.WriteItemResult(hdbtVal.ToString("F2"));
					report.CloseItem();
				}
			}

			string firmware;
			if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.HDBaseTTransmitterFW, out firmware)) {
				// If the receiver part was absent, the transmitter opens the category with its own
				// subcategory; otherwise it adds a transmitter subcategory under the existing
				// category.
				if (!categoryOpen) {
					//─ SDL4 Statistics: Transmitter ─
					report.AddNewCategory(Properties.Resources.ReportGroupPanelModuleCategorySdl4Stat, Properties.Resources.ReportGroupPanelModuleSubcategorySdl4Transmitter);
					categoryOpen = true;
				}
				else {
					//─ Transmitter ─
					report.AddNewSubCategory(Properties.Resources.ReportGroupPanelModuleSubcategorySdl4Transmitter);
				}
				report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtFwName);
				report.WriteItemResult(firmware);
				report.CloseItem();

				float hdbtVal;
				// The transmitter side reads the dB variants of the four MSE values, then four max
				// values written without decibel formatting.
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTdBMSEA, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMseaName);
					report.WriteItemResult(hdbtVal.ToString("F2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTdBMSEB, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMsebName);
					report.WriteItemResult(hdbtVal.ToString("F2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTdBMSEC, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMsecName);
					report.WriteItemResult(hdbtVal.ToString("F2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTdBMSED, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMsedName);
					report.WriteItemResult(hdbtVal.ToString("F2"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decibel);
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTMaxEA, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMaxeaName);
					report.WriteItemResult(hdbtVal.ToString("F2"));
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTMaxEB, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMaxebName);
					report.WriteItemResult(hdbtVal.ToString("F2"));
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTMaxEC, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMaxecName);
					report.WriteItemResult(hdbtVal.ToString("F2"));
					report.CloseItem();
				}
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HDBaseTMaxED, out hdbtVal)) {
					report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemHdbtMaxedName);
					report.WriteItemResult(hdbtVal.ToString("F2"));
					report.CloseItem();
				}
			}
		}

		/// <summary>
		/// Writes panel-wide factory fields from the calls that take no panel or module number;
		/// here a not-supported error gives the not-available text.
		/// </summary>
		private void FactorySettings()
		{
			report.OpenNewItem(Properties.Resources.ReportGroupItemModelNrName);
			string modelNr;
			if (NativeMethods.AdiGetFactoryValue(FactoryValue.ModelNr, out modelNr)) {
				report.WriteItemResult(modelNr);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemSerNrName);
			string serNr;
			if (NativeMethods.AdiGetFactoryValue(FactoryValue.SerNr, out serNr)) {
				report.WriteItemResult(serNr);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemHwRevName);
			string hwRev;
			if (NativeMethods.AdiGetFactoryValue(FactoryValue.HwRev, out hwRev)) {
				report.WriteItemResult(hwRev);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupItemVendorIdName, Properties.Resources.ReportGroupItemVendorIdDesc);
			uint vendorId;
			// vendorId is reused for the device ID below, and both are written as eight hex
			// digits.
			if (NativeMethods.AdiGetFactoryValue(FactoryValue.VendorID, out vendorId)) {
				report.WriteItemResult(vendorId.ToString("X8"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
			report.OpenNewItem(Properties.Resources.ReportGroupItemDeviceIdName);
			if (NativeMethods.AdiGetFactoryValue(FactoryValue.DeviceID, out vendorId)) {
				report.WriteItemResult(vendorId.ToString("X8"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
			report.OpenNewItem(Properties.Resources.ReportGroupItemCompIdName, Properties.Resources.ReportGroupItemCompIdDesc);
			ushort componentId;
			if (NativeMethods.AdiGetFactoryValue(FactoryValue.CompID, out componentId)) {
				report.WriteItemResult(componentId.ToString("X4"), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Hex);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
			report.OpenNewItem(Properties.Resources.ReportGroupItemRawDataName, Properties.Resources.ReportGroupItemRawDataDesc);
			// Unlike the module version, which sizes its buffer from a reported length, this read
			// always uses a fixed 256-byte buffer.
			byte[] configData = new byte[256];
			if (NativeMethods.AdiGetFactoryValue(FactoryValue.ConfigData, configData)) {
				report.WriteItemResult(ConvertToHex(configData, true), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
		}

		/// <summary>
		/// Writes the panel-wide system-on and backlight counters; cycles and hours are both read
		/// into the same uint variable and written as decimals.
		/// </summary>
		private void Statistics()
		{
			uint onCycles;
			if (panelNumber == 15) {
				report.OpenNewItem(Properties.Resources.ReportGroupItemPowerOnCyclesName,
					Properties.Resources.ReportGroupItemPowerOnCyclesDesc);
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.CyclesSystemOn, out onCycles)) {
					report.WriteItemResult(onCycles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
				report.OpenNewItem(Properties.Resources.ReportGroupItemPowerOnHoursName, Properties.Resources.ReportGroupItemPowerOnHoursDesc);
				if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HoursSystemOn, out onCycles)) {
					report.WriteItemResult(onCycles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
				}
				else {
					report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
				}
				report.CloseItem();
			}
			// The backlight counters are written for every panel, and a not-supported error
			// becomes the not-available text rather than a failure.
			report.OpenNewItem(Properties.Resources.ReportGroupItemBacklightOnCyclesName,
				Properties.Resources.ReportGroupItemBacklightOnCyclesDesc);
			if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.CyclesBacklightOn, out onCycles)) {
				report.WriteItemResult(onCycles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
			report.OpenNewItem(Properties.Resources.ReportGroupItemBacklightOnHoursName,
				Properties.Resources.ReportGroupItemBacklightOnHoursDesc);
			if (NativeMethods.AdiGetStatisticsValue(StatisticsValue.HoursBacklightOn, out onCycles)) {
				report.WriteItemResult(onCycles.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Decimal);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
		}

		/// <summary>
		/// Writes one display temperature item from the panel-wide CPU temperature, flagged as an
		/// error when the temperature alarm is set.
		/// </summary>
		private void Temperatures()
		{
			//─ Temperatures ─
			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemDisplayTempName);
			sbyte temp;
			// The alarm is read only after a successful temperature read, and a failed alarm read
			// counts as no alarm.
			if (NativeMethods.AdiGetTemperature(TemperatureValue.CPUTemperature, out temp)) {
				bool alarm;
				if (!NativeMethods.AdiGetAlarm(AlarmValue.TemperatureError, out alarm)) {
					alarm = false;
				}
				report.WriteItemResult(temp.ToString(), alarm ? ReportWriter.ErrorValue.Yes : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
		}

		/// <summary>
		/// Writes the link type and FPGA version for the linked-panel group; both use the
		/// panel-wide queries on the panel selected in Create.
		/// </summary>
		private void LinkInfo()
		{
			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemLinkTypeName);
			string linkType;
			if (NativeMethods.AdiGetHardwareValue(HardwareValue.SLinkType, out linkType)) {
				report.WriteItemResult(linkType);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();

			report.OpenNewItem(Properties.Resources.ReportGroupPanelModuleItemLinkFpgaVersionName);
			// linkType is reused for the FPGA version string; only the value read here is written.
			if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.FPGAVersion, out linkType)) {
				report.WriteItemResult(linkType);
			}
			else if (Marshal.GetLastWin32Error() == ErrorNotSupported) {
				report.WriteItemResult(Properties.Resources.NotAvailable);
			}
			else {
				report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
			}
			report.CloseItem();
		}
	}
}
