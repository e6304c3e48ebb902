namespace VALVINOR.Adi.Interop
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Supported device types.
	/// </summary>
	public enum DeviceType : int
	{
		/// <summary>
		/// Unknown device type.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Industrial PC.
		/// </summary>
		[Obsolete("This device is not supported by ADI.")]
		Ipc2001 = 1,

		/// <summary>
		/// Industrial PC.
		/// </summary>
		[Obsolete("This device is not supported by ADI.")]
		Ipc5000 = 2,

		/// <summary>
		/// Control cabinet PC.
		/// </summary>
		[Obsolete("This device is not supported by ADI.")]
		Apc680 = 3,

		/// <summary>
		/// Panel PC 100 or Panel PC 200.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		PP100PP200 = 4,

		/// <summary>
		/// Mobile PC 100 or Mobile PC 200.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		MP100MP200 = 5,

		/// <summary>
		/// Control Cabinet PC 620.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Apc620 = 6,

		/// <summary>
		/// Panel PC 700.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Ppc700 = 7,

		/// <summary>
		/// Panel PC 300 or Panel PC 400.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		PP300PP400 = 8,

		/// <summary>
		/// Mobile Panel PC 40.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		MP40 = 9,

		/// <summary>
		/// Panel PC 300.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Ppc300 = 10,

		/// <summary>
		/// Mobile Panel PC 50.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		MP50 = 11,

		/// <summary>
		/// Control Cabinet PC 800.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Apc800 = 12,

		/// <summary>
		/// Panel PC 800.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Ppc800 = 13,

		/// <summary>
		/// Control Cabinet PC 820.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Apc820 = 14,

		/// <summary>
		/// Panel PC 500.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		PP500 = 15,

		/// <summary>
		/// Control Cabinet Panel PC 510.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Apc510 = 16,

		/// <summary>
		/// Control Cabinet Panel PC 511.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Apc511 = 17,

		/// <summary>
		/// Automation PC 910.
		/// </summary>
		Apc910 = 18,

		/// <summary>
		/// Panel PC 900.
		/// </summary>
		Ppc900 = 19,

		/// <summary>
		/// Automation PC 2100.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Apc2100 = 20,

		/// <summary>
		/// Panel PC 2100.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Ppc2100 = 21,

		/// <summary>
		/// Mobile Panel 7100.
		/// </summary>
		[Obsolete("This device is no longer supported.")]
		Mp7100 = 22,

		/// <summary>
		/// Automation PC 3100.
		/// </summary>
		Apc3100 = 23,

		/// <summary>
		/// Panel PC 3100.
		/// </summary>
		Ppc3100 = 24,

		/// <summary>
		/// Automation PC 2200.
		/// </summary>
		Apc2200 = 25,

		/// <summary>
		/// Panel PC 2200.
		/// </summary>
		Ppc2200 = 26,

		/// <summary>
		/// Mobile Panel 7200.
		/// </summary>
		[Obsolete("This device is not supported.")]
		Mp7200 = 27,

		/// <summary>
		/// Mobile Panel PC 3100.
		/// </summary>
		Mpc3100 = 28,

		/// <summary>
		/// Panel PC 1200.
		/// </summary>
		Ppc1200 = 29,

		/// <summary>
		/// Panel PC 80.
		/// </summary>
		[Obsolete("This device is not supported.")]
		PpC80 = 30,

		/// <summary>
		/// Automation PC 4100.
		/// </summary>
		Apc4100 = 31,
	}

	/// <summary>
	/// Supported device data types.
	/// </summary>
	public enum DeviceDataType : int
	{
		/// <summary>
		/// Key configuration.
		/// </summary>
		KeyCfg = 0,

		/// <summary>
		/// VALVINOR MTCX FPGA firmware.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		MtcxFpgaFirmware = 1,

		/// <summary>
		/// VALVINOR MTCX PX32 firmware.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		MtcxPX32Firmware = 2,

		/// <summary>
		/// Panel PC link FPGA firmware.
		/// </summary>
		PanelLinkFpgaFirmware = 3,

		/// <summary>
		/// Board factory settings.
		/// </summary>
		FactorySettings = 4,

		/// <summary>
		/// Panel factory settings.
		/// </summary>
		PanelFactorySettings = 5,

		/// <summary>
		/// Panel PC link FPGA firmware.
		/// </summary>
		LinkFpgaFirmware = 6,

		/// <summary>
		/// BIOS.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Bios = 7,

		/// <summary>
		/// VALVINOR FPGA firmware.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		FpgaFirmware = 8,

		/// <summary>
		/// APCI-1710 FPGA firmware.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci1FpgaFirmware = 9,

		/// <summary>
		/// APCI-3001 FPGA firmware.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci2FpgaFirmware = 10,

		/// <summary>
		/// VALVINOR FPGA firmware bank 1.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Fpga1Firmware = 11,

		/// <summary>
		/// BIOS boot logo.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BootLogo = 12,

		/// <summary>
		/// VALVINOR MTCX firmware.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsFirmware = 13,

		/// <summary>
		/// VALVINOR MTCX factory settings.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsFactorySettings = 14,

		/// <summary>
		/// VALVINOR MTCX battery settings.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsBatterySettings = 15,

		/// <summary>
		/// OS image.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		OSImage = 16,

		/// <summary>
		/// VALVINOR MTCX user settings.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsUserSettings = 17,

		/// <summary>
		/// BIOS boot loader.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BootLoader = 18,

		/// <summary>
		/// BIOS flash image.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		FlashImage = 19,

		/// <summary>
		/// VALVINOR MTCX firmware.
		/// </summary>
		MtcxFirmware = 20,

		/// <summary>
		/// BIOS setup.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BiosSettings = 21,

		/// <summary>
		/// CPU board factory settings.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		CpuFactorySettings = 22,

		/// <summary>
		/// Interface factory settings.
		/// </summary>
		IfFactorySettings = 23,

		/// <summary>
		/// I/O factory settings.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoFactorySettings = 24,

		/// <summary>
		/// Memory factory settings.
		/// </summary>
		MemFactorySettings = 25,

		/// <summary>
		/// I/O FPGA firmware.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoFpgaFirmware = 26,

		/// <summary>
		/// Bus factory settings.
		/// </summary>
		BusFactorySettings = 27,

		/// <summary>
		/// Misc I/O factory settings.
		/// </summary>
		LinkFactorySettings = 28,

		/// <summary>
		/// Interface 2 factory settings.
		/// </summary>
		If2FactorySettings = 29,

		/// <summary>
		/// Memory 2 factory settings.
		/// </summary>
		Mem2FactorySettings = 30,

		/// <summary>
		/// Fan factory settings.
		/// </summary>
		FanFactorySettings = 31,

		/// <summary>
		/// Drive 1 factory settings.
		/// </summary>
		Drive1FactorySettings = 32,

		/// <summary>
		/// Drive 2 factory settings.
		/// </summary>
		Drive2FactorySettings = 33,

		/// <summary>
		/// Fan2 factory settings.
		/// </summary>
		Fan2FactorySettings = 34,

		/// <summary>
		/// System Settings.
		/// </summary>
		System = 35,

		/// <summary>
		/// Panel link factory settings.
		/// </summary>
		PanelLinkFactorySettings = 36,

		/// <summary>
		/// Conversion module factory settings.
		/// </summary>
		ConvFactorySettings = 37,

		/// <summary>
		/// Exp module factory settings.
		/// </summary>
		ExpFactorySettings = 38,

		/// <summary>
		/// Conversion module firmware.
		/// </summary>
		ConvFpgaFirmware = 39,

		/// <summary>
		/// System2 Settings.
		/// </summary>
		System2 = 40,

		/// <summary>
		/// System3 Settings.
		/// </summary>
		System3 = 41,

		/// <summary>
		/// User Settings.
		/// </summary>
		User = 42,

		/// <summary>
		/// ADI 4.pre12: Hdbt module firmware.
		/// </summary>
		PanelHdbtFirmware = 43,

		/// <summary>
		/// Update data: the activated device configuration (a zip archive).
		/// </summary>
		Update = 44,
	}

	/// <summary>
	/// CPU board types.
	/// </summary>
	public enum CpuBoardType : byte
	{
		/// <summary>
		/// Unknown generation.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// VALVINOR-E815 (CPU Board 1.0).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		E815 = 1,

		/// <summary>
		/// VALVINOR-E855 (CPU Board 1.0).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		E855 = 2,

		/// <summary>
		/// VALVINOR-X855 (CPU Board 1.0).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		X855 = 3,

		/// <summary>
		/// VALVINOR-X945 (CPU Board 1.0).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		X945 = 4,

		/// <summary>
		/// VALVINOR-B945 (CPU Board 1.0).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		B945 = 5,

		/// <summary>
		/// VALVINOR-BM45 (CPU Board 1.0).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BM45 = 6,

		/// <summary>
		/// VALVINOR-US15 (CPU Board 2.0).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		US15 = 8,

		/// <summary>
		/// VALVINOR-TS77 (CPU Board 3.0).
		/// </summary>
		TS77 = 9,

		/// <summary>
		/// VALVINOR-CCAX (4-Slot CPU Board).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		CCAX = 10,

		/// <summary>
		/// VALVINOR-BYT (Bay Trail).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BYT = 11,

		/// <summary>
		/// VALVINOR-BDW (Band Well).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BDW = 12,

		/// <summary>
		/// VALVINOR-TS17 (Skylake).
		/// </summary>
		TS17 = 13,
	}

	/// <summary>
	/// Integer factory values.
	/// </summary>
	public enum FactoryValue : int
	{
		/// <summary>
		/// Unknown/Not present.
		/// </summary>
		None = 0,

		/// <summary>
		/// Version.
		/// </summary>
		SettingsVersion = 1,

		/// <summary>
		/// Device ID.
		/// </summary>
		DeviceId = 2,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		CompatibilityId = 3,

		/// <summary>
		/// Display ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		DisplayId = 4,

		/// <summary>
		/// Minimum brightness.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BrightnessMinimum = 5,

		/// <summary>
		/// Default brightness.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BrightnessDefault = 6,

		/// <summary>
		/// Maximum brightnessness.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BrightnessMaximum = 7,

		/// <summary>
		/// Minimum contrast.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		ContrastMinimum = 8,

		/// <summary>
		/// Default contrast.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		ContrastDefault = 9,

		/// <summary>
		/// Maximum contrast.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		ContrastMaximum = 10,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		VendorId = 11,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		HardwareRevision = 12,

		/// <summary>
		/// Serial number.
		/// </summary>
		SerialNumber = 13,

		/// <summary>
		/// Model number.
		/// </summary>
		ModelNumber = 14,

		/// <summary>
		/// Display horizontal resolution.
		/// </summary>
		DisplayHorizontalResolution = 15,

		/// <summary>
		/// Display vertical resolution.
		/// </summary>
		DisplayVerticalResolution = 16,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		Settings = 17,

		/// <summary>
		/// Panel settings pointer.
		/// </summary>
		PanelSettings = 18,

		/// <summary>
		/// DVI 3 settings.
		/// </summary>
		Dvi1Settings = 19,

		/// <summary>
		/// DVI 4 settings.
		/// </summary>
		Dvi2Settings = 20,

		/// <summary>
		/// DVI 3 display horizontal resolution.
		/// </summary>
		Dvi1DisplayHorizontalResolution = 21,

		/// <summary>
		/// DVI 3 display vertical resolution.
		/// </summary>
		Dvi1DisplayVerticalResolution = 22,

		/// <summary>
		/// DVI 4 display horizontal resolution.
		/// </summary>
		Dvi2DisplayHorizontalResolution = 23,

		/// <summary>
		/// DVI 4 display vertical resolution.
		/// </summary>
		Dvi2DisplayVerticalResolution = 24,

		/// <summary>
		/// Panel device ID.
		/// </summary>
		PanelDeviceId = 25,

		/// <summary>
		/// Panel compatibility ID.
		/// </summary>
		PanelCompatibilityId = 26,

		/// <summary>
		/// Panel vendor ID.
		/// </summary>
		PanelVendorId = 27,

		/// <summary>
		/// Panel hardware revision.
		/// </summary>
		PanelHardwareRevision = 28,

		/// <summary>
		/// Panel serial number.
		/// </summary>
		PanelSerialNumber = 29,

		/// <summary>
		/// Panel model number.
		/// </summary>
		PanelModelNumber = 30,

		/// <summary>
		/// Parent device ID.
		/// </summary>
		ParentDeviceId = 31,

		/// <summary>
		/// Parent compatibility ID.
		/// </summary>
		ParentCompatibilityId = 32,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsSettings = 33,

		/// <summary>
		/// Settings version.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsSettingsVersion = 34,

		/// <summary>
		/// Device ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsDeviceId = 35,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsCompatibilityId = 36,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsVendorId = 37,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsHardwareRevision = 38,

		/// <summary>
		/// Serial number.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsSerialNumber = 39,

		/// <summary>
		/// Model number.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsModelNumber = 40,

		/// <summary>
		/// Battery settings pointer.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsBatterySettings = 41,

		/// <summary>
		/// Version.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsBatterySettingsVersion = 42,

		/// <summary>
		/// Device ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsBatteryDeviceId = 43,

		/// <summary>
		/// Model number (lead-acid/lithium-ion).
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		UpsBatteryModelNumber = 44,

		/// <summary>
		/// Device ID.
		/// </summary>
		CpuDeviceId = 45,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		CpuCompatibilityId = 46,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		CpuVendorId = 47,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		CpuHardwareRevision = 48,

		/// <summary>
		/// Serial number.
		/// </summary>
		CpuSerialNumber = 49,

		/// <summary>
		/// Model number.
		/// </summary>
		CpuModelNumber = 50,

		/// <summary>
		/// Device ID.
		/// </summary>
		CpuParentDeviceId = 51,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		CpuParentCompatibilityId = 52,

		/// <summary>
		/// Device ID.
		/// </summary>
		IfDeviceId = 53,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		IfCompatibilityId = 54,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		IfVendorId = 55,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		IfHardwareRevision = 56,

		/// <summary>
		/// Serial number.
		/// </summary>
		IfSerialNumber = 57,

		/// <summary>
		/// Model number.
		/// </summary>
		IfModelNumber = 58,

		/// <summary>
		/// Device ID.
		/// </summary>
		IfParentDeviceId = 59,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		IfParentCompatibilityId = 60,

		/// <summary>
		/// Device ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoDeviceId = 61,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoCompatibilityId = 62,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoVendorId = 63,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoHardwareRevision = 64,

		/// <summary>
		/// Serial number.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoSerialNumber = 65,

		/// <summary>
		/// Model number.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoModelNumber = 66,

		/// <summary>
		/// Device ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoParentDeviceId = 67,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoParentCompatibilityId = 68,

		/// <summary>
		/// Device ID.
		/// </summary>
		MemDeviceId = 69,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		MemCompatibilityId = 70,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		MemVendorId = 71,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		MemHardwareRevision = 72,

		/// <summary>
		/// Serial number.
		/// </summary>
		MemSerialNumber = 73,

		/// <summary>
		/// Model number.
		/// </summary>
		MemModelNumber = 74,

		/// <summary>
		/// Device ID.
		/// </summary>
		MemParentDeviceId = 75,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		MemParentCompatibilityId = 76,

		/// <summary>
		/// Settings version.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		CpuSettingsVersion = 77,

		/// <summary>
		/// Settings version.
		/// </summary>
		IfSettingsVersion = 78,

		/// <summary>
		/// Settings version.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoSettingsVersion = 79,

		/// <summary>
		/// Settings version.
		/// </summary>
		MemSettingsVersion = 80,

		/// <summary>
		/// CPU board settings pointer.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		CpuSettings = 81,

		/// <summary>
		/// Interface settings pointer.
		/// </summary>
		IfSettings = 82,

		/// <summary>
		/// I/O settings pointer.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		IoSettings = 83,

		/// <summary>
		/// Memory settings pointer.
		/// </summary>
		MemSettings = 84,

		/// <summary>
		/// Device ID.
		/// </summary>
		BusDeviceId = 85,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		BusCompatibilityId = 86,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		BusVendorId = 87,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		BusHardwareRevision = 88,

		/// <summary>
		/// Serial number.
		/// </summary>
		BusSerialNumber = 89,

		/// <summary>
		/// Model number.
		/// </summary>
		BusModelNumber = 90,

		/// <summary>
		/// Device ID.
		/// </summary>
		BusParentDeviceId = 91,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		BusParentCompatibilityId = 92,

		/// <summary>
		/// Settings version.
		/// </summary>
		BusSettingsVersion = 93,

		/// <summary>
		/// Bus settings pointer.
		/// </summary>
		BusSettings = 94,

		/// <summary>
		/// Device ID.
		/// </summary>
		LinkDeviceId = 95,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		LinkCompatibilityId = 96,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		LinkVendorId = 97,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		LinkHardwareRevision = 98,

		/// <summary>
		/// Serial number.
		/// </summary>
		LinkSerialNumber = 99,

		/// <summary>
		/// Model number.
		/// </summary>
		LinkModelNumber = 100,

		/// <summary>
		/// Device ID.
		/// </summary>
		LinkParentDeviceId = 101,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		LinkParentCompatibilityId = 102,

		/// <summary>
		/// Settings version.
		/// </summary>
		LinkSettingsVersion = 103,

		/// <summary>
		/// Bus settings pointer.
		/// </summary>
		LinkSettings = 104,

		/// <summary>
		/// Device ID.
		/// </summary>
		If2DeviceId = 105,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		If2CompatibilityId = 106,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		If2VendorId = 107,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		If2HardwareRevision = 108,

		/// <summary>
		/// Serial number.
		/// </summary>
		If2SerialNumber = 109,

		/// <summary>
		/// Model number.
		/// </summary>
		If2ModelNumber = 110,

		/// <summary>
		/// Device ID.
		/// </summary>
		If2ParentDeviceId = 111,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		If2ParentCompatibilityId = 112,

		/// <summary>
		/// Settings version.
		/// </summary>
		If2SettingsVersion = 113,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		If2Settings = 114,

		/// <summary>
		/// Device ID.
		/// </summary>
		Mem2DeviceId = 115,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		Mem2CompatibilityId = 116,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		Mem2VendorId = 117,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		Mem2HardwareRevision = 118,

		/// <summary>
		/// Serial number.
		/// </summary>
		Mem2SerialNumber = 119,

		/// <summary>
		/// Model number.
		/// </summary>
		Mem2ModelNumber = 120,

		/// <summary>
		/// Device ID.
		/// </summary>
		Mem2ParentDeviceId = 121,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		Mem2ParentCompatibilityId = 122,

		/// <summary>
		/// Settings version.
		/// </summary>
		Mem2SettingsVersion = 123,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		Mem2Settings = 124,

		/// <summary>
		/// Device ID.
		/// </summary>
		FanDeviceId = 125,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		FanCompatibilityId = 126,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		FanVendorId = 127,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		FanHardwareRevision = 128,

		/// <summary>
		/// Serial number.
		/// </summary>
		FanSerialNumber = 129,

		/// <summary>
		/// Model number.
		/// </summary>
		FanModelNumber = 130,

		/// <summary>
		/// Device ID.
		/// </summary>
		FanParentDeviceId = 131,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		FanParentCompatibilityId = 132,

		/// <summary>
		/// Settings version.
		/// </summary>
		FanSettingsVersion = 133,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		FanSettings = 134,

		/// <summary>
		/// Device ID.
		/// </summary>
		Drive1DeviceId = 135,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		Drive1CompatibilityId = 136,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		Drive1VendorId = 137,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		Drive1HardwareRevision = 138,

		/// <summary>
		/// Serial number.
		/// </summary>
		Drive1SerialNumber = 139,

		/// <summary>
		/// Model number.
		/// </summary>
		Drive1ModelNumber = 140,

		/// <summary>
		/// Device ID.
		/// </summary>
		Drive1ParentDeviceId = 141,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		Drive1ParentCompatibilityId = 142,

		/// <summary>
		/// Settings version.
		/// </summary>
		Drive1SettingsVersion = 143,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		Drive1Settings = 144,

		/// <summary>
		/// Device ID.
		/// </summary>
		Drive2DeviceId = 145,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		Drive2CompatibilityId = 146,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		Drive2VendorId = 147,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		Drive2HardwareRevision = 148,

		/// <summary>
		/// Serial number.
		/// </summary>
		Drive2SerialNumber = 149,

		/// <summary>
		/// Model number.
		/// </summary>
		Drive2ModelNumber = 150,

		/// <summary>
		/// Device ID.
		/// </summary>
		Drive2ParentDeviceId = 151,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		Drive2ParentCompatibilityId = 152,

		/// <summary>
		/// Settings version.
		/// </summary>
		Drive2SettingsVersion = 153,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		Drive2Settings = 154,

		/// <summary>
		/// Device ID.
		/// </summary>
		Fan2DeviceId = 155,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		Fan2CompatibilityId = 156,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		Fan2VendorId = 157,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		Fan2HardwareRevision = 158,

		/// <summary>
		/// Serial number.
		/// </summary>
		Fan2SerialNumber = 159,

		/// <summary>
		/// Model number.
		/// </summary>
		Fan2ModelNumber = 160,

		/// <summary>
		/// Device ID.
		/// </summary>
		Fan2ParentDeviceId = 161,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		Fan2ParentCompatibilityId = 162,

		/// <summary>
		/// Settings version.
		/// </summary>
		Fan2SettingsVersion = 163,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		Fan2Settings = 164,

		/// <summary>
		/// Device ID.
		/// </summary>
		PanelLinkDeviceId = 165,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		PanelLinkCompatibilityId = 166,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		PanelLinkVendorId = 167,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		PanelLinkHardwareRevision = 168,

		/// <summary>
		/// Serial number.
		/// </summary>
		PanelLinkSerialNumber = 169,

		/// <summary>
		/// Model number.
		/// </summary>
		PanelLinkModelNumber = 170,

		/// <summary>
		/// Device ID.
		/// </summary>
		PanelLinkParentDeviceId = 171,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		PanelLinkParentCompatibilityId = 172,

		/// <summary>
		/// Settings version.
		/// </summary>
		PanelLinkSettingsVersion = 173,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		PanelLinkSettings = 174,

		/// <summary>
		/// Device ID.
		/// </summary>
		ConvDeviceId = 175,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		ConvCompatibilityId = 176,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		ConvVendorId = 177,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		ConvHardwareRevision = 178,

		/// <summary>
		/// Serial number.
		/// </summary>
		ConvSerialNumber = 179,

		/// <summary>
		/// Model number.
		/// </summary>
		ConvModelNumber = 180,

		/// <summary>
		/// Device ID.
		/// </summary>
		ConvParentDeviceId = 181,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		ConvParentCompatibilityId = 182,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		ConvSettings = 183,

		/// <summary>
		/// Device ID.
		/// </summary>
		ExpDeviceId = 184,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		ExpCompatibilityId = 185,

		/// <summary>
		/// Vendor ID.
		/// </summary>
		ExpVendorId = 186,

		/// <summary>
		/// Hardware Revision.
		/// </summary>
		ExpHardwareRevision = 187,

		/// <summary>
		/// Serial number.
		/// </summary>
		ExpSerialNumber = 188,

		/// <summary>
		/// Model number.
		/// </summary>
		ExpModelNumber = 189,

		/// <summary>
		/// Device ID.
		/// </summary>
		ExpParentDeviceId = 190,

		/// <summary>
		/// Compatibility ID.
		/// </summary>
		ExpParentCompatibilityId = 191,

		/// <summary>
		/// Settings version.
		/// </summary>
		ExpSettingsVersion = 192,

		/// <summary>
		/// Settings pointer.
		/// </summary>
		ExpSettings = 193,

		/// <summary>
		/// DVI 5 settings.
		/// </summary>
		Dvi3Settings = 194,

		/// <summary>
		/// DVI 5 display horizontal resolution.
		/// </summary>
		Dvi3DisplayHorizontalResolution = 195,

		/// <summary>
		/// DVI 5 display vertical resolution.
		/// </summary>
		Dvi3DisplayVerticalResolution = 196,

		/// <summary>
		/// ADI V2.13
		/// </summary>
		PmeMode = 1000,

		/// <summary>
		/// ADI V2.13
		/// </summary>
		PxeMode = 1001,

		/// <summary>
		/// ADI V2.13
		/// </summary>
		UpdateMode = 1002,

		/// <summary>
		/// ADI V2.13
		/// </summary>
		RealtimeEnvironment = 1003,

		/// <summary>
		/// ADI V2.13
		/// </summary>
		HypervisorEnvironment = 1004,
	}

	/// <summary>
	/// SMC status.
	/// </summary>
	[Flags]
	public enum SmcStatus : int
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0x00000000,

		/// <summary>
		/// Watchdog reset occurred.
		/// </summary>
		Watchdog = 0x00000001,

		/// <summary>
		/// Last power loss occurred while PC was running.
		/// </summary>
		PowerFail = 0x00000002,

		/// <summary>
		/// Reset button was pressed.
		/// </summary>
		ResetButton = 0x00000004,

		/// <summary>
		/// Software reset.
		/// </summary>
		SoftwareReset = 0x00000008,

		/// <summary>
		/// Power button was pressed.
		/// </summary>
		PowerButton = 0x00000010,

		/// <summary>
		/// Power button pressed when PC is off.
		/// </summary>
		PowerOff = 0x00000020,
	}

	/// <summary>
	/// Hardware values.
	/// </summary>
	public enum HardwareValue : int
	{
		/// <summary>
		/// Write-disable node.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		ModeNode = 0,

		/// <summary>
		/// Write protection is enabled.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		WriteProtect = 1,

		/// <summary>
		/// APCI-1710 model number.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci1ModelNumber = 2,

		/// <summary>
		/// APCI-3001 model number.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci2ModelNumber = 3,

		/// <summary>
		/// APCI-1710 device ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci1DeviceId = 4,

		/// <summary>
		/// APCI-3001 device ID.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci2DeviceId = 5,

		/// <summary>
		/// Case fan 1 speed.
		/// </summary>
		CaseFan1Speed = 6,

		/// <summary>
		/// Case fan 2 speed.
		/// </summary>
		CaseFan2Speed = 7,

		/// <summary>
		/// Case fan 3 speed.
		/// </summary>
		CaseFan3Speed = 8,

		/// <summary>
		/// Case fan 4 speed.
		/// </summary>
		CaseFan4Speed = 9,

		/// <summary>
		/// This is retired but kept so that every following value keeps its integer code.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		CpuFanSpeed = 10,

		[Obsolete("This value is no longer supported.")]
		PanelFanSpeed = 11,

		/// <summary>
		/// PanelDetected, PanelLinked and PanelLocked take the consecutive codes 12, 13 and 14.
		/// </summary>
		PanelDetected = 12,

		PanelLinked = 13,

		PanelLocked = 14,

		/// <summary>
		/// Obsolete members keep their numbers so that later members stay at their fixed integer
		/// codes. Never renumber or reuse a retired slot.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		OptimizedId = 15,

		/// <summary>
		/// This is the hardware value selector, not the CpuBoardType byte enum. It is an int member
		/// of this enum.
		/// </summary>
		CpuBoardType = 16,

		PanelLinkType = 17,

		LinkPresent = 18,

		LinkType = 19,

		/// <summary>
		/// Inside this enum, the member names SmcStatus, CpuBoardType and DeviceType hide the enum
		/// types of the same names in member initializers. Use the fully qualified type name there
		/// if the type is meant. A reading of this value is not typed as the SmcStatus flags by
		/// anything shown here.
		/// </summary>
		SmcStatus = 20,

		/// <summary>
		/// Code 21. Its neighbours 22 to 27 are all retired.
		/// </summary>
		DisplayEqualizerAutoValue = 21,

		[Obsolete("This value is no longer supported.")]
		FpgaDeviceId = 22,

		[Obsolete("This value is no longer supported.")]
		Fpga1DeviceId = 23,

		[Obsolete("This value is no longer supported.")]
		Apci1Variant = 24,

		[Obsolete("This value is no longer supported.")]
		Apci2Variant = 25,

		[Obsolete("This value is no longer supported.")]
		Apci1Eeprom = 26,

		[Obsolete("This value is no longer supported.")]
		Apci2Eeprom = 27,

		/// <summary>
		/// This opens the UPS block at codes 28 to 37. Codes 34 and 35 in that block are retired.
		/// </summary>
		UpsDetected = 28,

		UpsLinked = 29,

		UpsType = 30,

		UpsStatus = 31,

		UpsBatteryCurrent = 32,

		UpsBatteryVoltage = 33,

		[Obsolete("This value is no longer supported.")]
		UpsBatteryCapacity = 34,

		[Obsolete("This value is no longer supported.")]
		UpsBatteryRuntime = 35,

		UpsSpecialData = 36,

		BatteryState = 37,

		[Obsolete("This value is no longer supported.")]
		HandwheelPresent = 38,

		/// <summary>
		/// Code 39 stays in use, while its neighbour HandwheelPresent (38) is retired.
		/// </summary>
		HandwheelValue = 39,

		[Obsolete("This value is no longer supported.")]
		JoystickPresent = 40,

		[Obsolete("This value is no longer supported.")]
		JoystickCalibrated = 41,

		[Obsolete("This value is no longer supported.")]
		JoystickPositionRaw = 42,

		[Obsolete("This value is no longer supported.")]
		JoystickPosition = 43,

		[Obsolete("This value is no longer supported.")]
		PotentiometerPresent = 44,

		[Obsolete("This value is no longer supported.")]
		PotentiometerCalibrated = 45,

		[Obsolete("This value is no longer supported.")]
		PotentiometerValueRaw = 46,

		[Obsolete("This value is no longer supported.")]
		PotentiometerValue = 47,

		[Obsolete("This value is no longer supported.")]
		Enable1State = 48,

		[Obsolete("This value is no longer supported.")]
		Enable2State = 49,

		[Obsolete("This value is no longer supported.")]
		FlashSize = 50,

		[Obsolete("This value is no longer supported.")]
		CmosProfile = 51,

		[Obsolete("This value is no longer supported.")]
		CaseFanCount = 52,

		[Obsolete("This value is no longer supported.")]
		CaseFan1Detected = 53,

		[Obsolete("This value is no longer supported.")]
		CaseFan2Detected = 54,

		[Obsolete("This value is no longer supported.")]
		CaseFan3Detected = 55,

		[Obsolete("This value is no longer supported.")]
		CaseFan4Detected = 56,

		/// <summary>
		/// IoPresent at 58 is retired between If and If2, so the presence codes are not contiguous
		/// for live modules.
		/// </summary>
		IfPresent = 57,

		[Obsolete("This value is no longer supported.")]
		IoPresent = 58,

		If2Present = 59,

		Mem2Present = 60,

		FanPresent = 61,

		Drive1Present = 62,

		Drive2Present = 63,

		/// <summary>
		/// Numbers here follow the order in which items were appended, not their grouping.
		/// Mem1Present sits at 64, after Drive2Present at 63, while Mem2Present is at 60.
		/// </summary>
		Mem1Present = 64,

		BusPresent = 65,

		Fan2Present = 66,

		/// <summary>
		/// The four bus fan speeds are consecutive, 67 to 70. They differ from the case fan speeds
		/// at 6 to 9.
		/// </summary>
		BusFan1Speed = 67,

		BusFan2Speed = 68,

		BusFan3Speed = 69,

		BusFan4Speed = 70,

		[Obsolete("This value is no longer supported.")]
		SelectorSwitchPresent = 71,

		[Obsolete("This value is no longer supported.")]
		SelectorSwitchValue = 72,

		[Obsolete("This value is no longer supported.")]
		StopButtonPresent = 73,

		[Obsolete("This value is no longer supported.")]
		StopButtonValue = 74,

		[Obsolete("This value is no longer supported.")]
		PushButtonPresent = 75,

		[Obsolete("This value is no longer supported.")]
		PushButtonValue = 76,

		PanelLinkPresent = 77,

		ConvPresent = 78,

		ExpPresent = 79,

		/// <summary>
		/// The five panel USB enables run from 80 to 84, one code per port index 0 to 4.
		/// </summary>
		PanelUsb0Enable = 80,

		PanelUsb1Enable = 81,

		PanelUsb2Enable = 82,

		PanelUsb3Enable = 83,

		PanelUsb4Enable = 84,

		/// <summary>
		/// This is a selector named like the DeviceType enum but of type HardwareValue. Converting
		/// one to the other by number gives unrelated items.
		/// </summary>
		DeviceType = 85,

		DeviceTypeShort = 86,

		/// <summary>
		/// Code 87.
		/// </summary>
		UpsLowBatShutdownTime = 87,

		/// <summary>
		/// Code 88.
		/// </summary>
		PanelLocal = 88,

		/// <summary>
		/// Code 89.
		/// </summary>
		NumberOfSupportedPanels = 89,

		/// <summary>
		/// Code 90. The selected panel module is synthesised, so no module hardware can be read.
		/// </summary>
		ModuleIsSynthesised = 90,
	}

	/// <summary>
	/// Firmware values.
	/// </summary>
	public enum FirmwareValue : int
	{
		/// <summary>
		/// FPGA firmware comment.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		FpgaComment = 0,

		/// <summary>
		/// APCI-1710 firmware comment.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci1Comment = 1,

		/// <summary>
		/// APCI-3001 firmware comment.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci2Comment = 2,

		/// <summary>
		/// FPGA 1 firmware comment.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Fpga1Comment = 3,

		/// <summary>
		/// FPGA firmware XML header.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		FpgaXmlHeader = 4,

		/// <summary>
		/// APCI-1710 firmware XML header.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci1XmlHeader = 5,

		/// <summary>
		/// APCI-3001 firmware XML header.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci2XmlHeader = 6,

		/// <summary>
		/// FPGA 1 firmware XML header.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Fpga1XmlHeader = 7,

		/// <summary>
		/// FPGA firmware size.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		FpgaSize = 8,

		/// <summary>
		/// APCI-1710 firmware size.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci1Size = 9,

		/// <summary>
		/// APCI-3001 firmware size.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci2Size = 10,

		/// <summary>
		/// FPGA 1 firmware size.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Fpga1Size = 11,

		/// <summary>
		/// FPGA firmware boot status.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		FpgaBootStatus = 12,

		/// <summary>
		/// APCI-1710 firmware boot status.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci1BootStatus = 13,

		/// <summary>
		/// APCI-3001 firmware boot status.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Apci2BootStatus = 14,

		/// <summary>
		/// FPGA1 firmware boot status.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		Fpga1BootStatus = 15,

		/// <summary>
		/// This is retired but keeps code 16 so that live values such as BiosVersion (21) stay
		/// fixed.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		SmcVersion = 16,

		[Obsolete("This value is no longer supported.")]
		MxcVersion = 17,

		[Obsolete("This value is no longer supported.")]
		MtcxFpgaVersion = 18,

		[Obsolete("This value is no longer supported.")]
		MtcxPX32Version = 19,

		/// <summary>
		/// This begins the live codes. From here on, codes 22, 25, 26, 28, 30 and 31 are retired
		/// and are interleaved with live ones.
		/// </summary>
		PanelLinkFpgaVersion = 20,

		BiosVersion = 21,

		[Obsolete("This value is no longer supported.")]
		BiosCoreVersion = 22,

		BiosDate = 23,

		LinkFpgaVersion = 24,

		[Obsolete("This value is no longer supported.")]
		UpsVersion = 25,

		[Obsolete("This value is no longer supported.")]
		BROSVersion = 26,

		/// <summary>
		/// Code 27, the version counterpart of MtcxBootInfo at 29.
		/// </summary>
		MtcxVersion = 27,

		[Obsolete("This value is no longer supported.")]
		BiosBootInfo = 28,

		MtcxBootInfo = 29,

		[Obsolete("This value is no longer supported.")]
		IoVersion = 30,

		[Obsolete("This value is no longer supported.")]
		IoBootInfo = 31,

		/// <summary>
		/// Boot information for the link, code 32.
		/// </summary>
		LinkBootInfo = 32,

		ConvVersion = 33,

		ConvBootInfo = 34,

		HdbtVersion = 35,

		PanelHdbtVersion = 36,

		/// <summary>
		/// Codes 37 to 40 are the last live additions. New values continue from 41.
		/// </summary>
		HypervisorSupported = 37,

		HypervisorMode = 38,

		HypervisorState = 39,

		InterruptSupported = 40,
	}

	/// <summary>
	/// The enum and every member carry Obsolete, so each use raises a compiler warning at the point
	/// of use. Values run from 0 to 10 with no gaps.
	/// </summary>
	[Obsolete("These values are no longer supported.")]
	public enum FpgaBootStatus : int
	{
		/// <summary>
		/// Zero, so default(FpgaBootStatus) is FirmwareNotFound rather than a neutral value.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		FirmwareNotFound = 0,

		[Obsolete("This value is no longer supported.")]
		InvalidFirmwareSize = 1,

		[Obsolete("This value is no longer supported.")]
		ModuleNotFound = 2,

		[Obsolete("This value is no longer supported.")]
		BootModeError = 3,

		[Obsolete("This value is no longer supported.")]
		BootFailed = 4,

		/// <summary>
		/// BootOk is 5. It is neither 0 nor the highest value, so do not test success by comparing
		/// with zero.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BootOk = 5,

		[Obsolete("This value is no longer supported.")]
		OldFirmware = 6,

		[Obsolete("This value is no longer supported.")]
		FirmwareMismatch = 7,

		[Obsolete("This value is no longer supported.")]
		BootDisabled = 8,

		[Obsolete("This value is no longer supported.")]
		BootBusy = 9,

		[Obsolete("This value is no longer supported.")]
		ChecksumError = 10,
	}

	/// <summary>
	/// This is a flag set, so values combine with the bitwise OR operator. For example, FanTest |
	/// MiscIo gives 0x00001100. The uint base makes the type non-CLS-compliant, which is why the
	/// attribute is needed.
	/// </summary>
	[Flags]
	[CLSCompliant(false)]
	public enum AdiTiFlags : uint
	{
		/// <summary>
		/// Bit 8. The low byte (bits 0 to 7) has no named flag here, so do not add members there
		/// without checking what the receiver accepts.
		/// </summary>
		FanTest = 0x00000100U,

		/// <summary>
		/// Bit 9.
		/// </summary>
		OptionATest = 0x00000200U,

		/// <summary>
		/// Bit 12. Bits 10 and 11 are left unnamed.
		/// </summary>
		MiscIo = 0x00001000U,
	}

	/// <summary>
	/// LED identifiers are counted down from 0xFF and stored as a byte. 0xFA has no name. A new
	/// entry must not reuse a byte that is already taken.
	/// </summary>
	public enum AdiTiLeds : byte
	{
		/// <summary>
		/// This is the lowest LED code here, 0xF9, one below the unnamed 0xFA.
		/// </summary>
		SdlLink2 = 0xF9,

		RunGreen = 0xFB,

		RunRed = 0xFC,

		SdlLink = 0xFD,

		/// <summary>
		/// This shares the byte 0xFE with AdiTiKeys.Power. The two enums are distinct types, so a
		/// cast is needed to mix them, and equal raw values do not make them interchangeable.
		/// </summary>
		PowerGreen = 0xFE,

		/// <summary>
		/// This shares the byte 0xFF with AdiTiKeys.Reset.
		/// </summary>
		PowerRed = 0xFF,
	}

	/// <summary>
	/// Key identifiers use the same top-of-byte range as AdiTiLeds. Keep the two apart by type
	/// rather than by value.
	/// </summary>
	public enum AdiTiKeys : byte
	{
		Power = 0xFE,

		Reset = 0xFF,
	}

	/// <summary>
	/// State of the CMOS battery.
	/// </summary>
	public enum CmosBatteryState : int
	{
		/// <summary>
		/// Battery state unkown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Battery is good.
		/// </summary>
		Good = 1,

		/// <summary>
		/// Battery is empty/missing.
		/// </summary>
		Bad = 2,
	}

	/// <summary>
	/// Key configuration values.
	/// </summary>
	public enum KeyCfgValue : int
	{
		/// <summary>
		/// Selectors for key configuration data, numbered from 0.
		/// </summary>
		SettingsVersion = 0,

		BuildDate = 1,

		UserInfo = 2,

		/// <summary>
		/// Code 3.
		/// </summary>
		State = 3,

		/// <summary>
		/// Code 4. Several LED matrices are supported.
		/// </summary>
		SupportMultiLedMatrix = 4,
	}

	/// <summary>
	/// Key layer mode.
	/// </summary>
	public enum KeyLayerMode : byte
	{
		/// <summary>
		/// This is zero, so it is the default for a fresh KeyLayerMode field.
		/// </summary>
		Shift = 0,

		/// <summary>
		/// Stored as a byte value of 1.
		/// </summary>
		Toggle = 1,

		/// <summary>
		/// Code 2, the highest defined mode. Values above 2 fit in the byte type but have no name.
		/// </summary>
		OneShot = 2,
	}

	public enum LanguageValue : int
	{
		/// <summary>
		/// This is zero, so an uninitialized LanguageValue reads as English.
		/// </summary>
		English = 0,
		/// <summary>
		/// Code 1.
		/// </summary>
		German = 1,
	}

	/// <summary>
	/// The four states take the values 0 to 3, which fit in two bits. A byte holding 4 or more is
	/// not a named state.
	/// </summary>
	public enum LedState : byte
	{
		/// <summary>
		/// This is zero, so default(LedState) is Off.
		/// </summary>
		Off = 0x00,

		/// <summary>
		/// Code 1.
		/// </summary>
		BlinkSlow = 0x01,

		/// <summary>
		/// Code 2.
		/// </summary>
		BlinkFast = 0x02,

		/// <summary>
		/// The highest named state, 3.
		/// </summary>
		On = 0x03,
	}

	/// <summary>
	/// Alarm values.
	/// </summary>
	public enum AlarmValue : int
	{
		/// <summary>
		/// Alarm codes are fixed integers. The retired ones stay so that CpuTemp (11), the UPS
		/// alarms (13 to 19) and the others keep their numbers.
		/// </summary>
		[Obsolete("This value is no longer supported.")]
		BoardIoTemp = 0,

		[Obsolete("This value is no longer supported.")]
		PowerSupplyTemp = 1,

		/// <summary>
		/// Drive1Temp and Drive2Temp take 2 and 3, directly after the two retired temperatures.
		/// </summary>
		Drive1Temp = 2,

		Drive2Temp = 3,

		/// <summary>
		/// The case fan alarms take 4 to 7, in the same order as the case fan speed codes 6 to 9 in
		/// HardwareValue, but they use different numbers.
		/// </summary>
		CaseFan1 = 4,

		CaseFan2 = 5,

		CaseFan3 = 6,

		CaseFan4 = 7,

		/// <summary>
		/// This is retired but keeps code 8 between the case fan and panel codes.
		/// </summary>
		[Obsolete("No longer supported.")]
		CpuFan = 8,

		PanelTemp = 9,

		[Obsolete("No longer supported.")]
		PanelFan = 10,

		CpuTemp = 11,

		/// <summary>
		/// The UPS alarms run from 12 to 19. UpsBatLifetime (17) is retired inside that run.
		/// </summary>
		UpsBatSettings = 12,

		UpsOnBat = 13,

		UpsLowBat = 14,

		UpsBatPolarity = 15,

		UpsBatFailure = 16,

		[Obsolete("No longer supported.")]
		UpsBatLifetime = 17,

		UpsBatTemp = 18,

		UpsBatOverCurrent = 19,

		[Obsolete("No longer supported.")]
		BoardPowerTemp = 20,

		[Obsolete("No longer supported.")]
		BoardEth2Temp = 21,

		[Obsolete("No longer supported.")]
		Eth2Temp = 22,

		[Obsolete("No longer supported.")]
		BoardInTemp = 23,

		[Obsolete("No longer supported.")]
		BoardOutTemp = 24,

		[Obsolete("No longer supported.")]
		BoardCenterTemp = 25,

		[Obsolete("No longer supported.")]
		IfSlotTemp = 26,

		/// <summary>
		/// There are four live groups of four, CpuTemp, SysTemp, LinkTemp and BusFan, at 27 to 30,
		/// 31 to 34, 35 to 38 and 41 to 44. Codes 39 and 40 fall between them and are retired.
		/// </summary>
		CpuTemp1 = 27,

		CpuTemp2 = 28,

		CpuTemp3 = 29,

		CpuTemp4 = 30,

		SysTemp1 = 31,

		SysTemp2 = 32,

		SysTemp3 = 33,

		SysTemp4 = 34,

		LinkTemp1 = 35,

		LinkTemp2 = 36,

		LinkTemp3 = 37,

		LinkTemp4 = 38,

		/// <summary>
		/// Retired, code 39.
		/// </summary>
		[Obsolete("No longer supported.")]
		Mem1Temp = 39,

		[Obsolete("No longer supported.")]
		Mem2Temp = 40,

		BusFan1 = 41,

		BusFan2 = 42,

		BusFan3 = 43,

		BusFan4 = 44,

		/// <summary>
		/// Codes 45 to 56 are all retired. New alarms continue from 57.
		/// </summary>
		[Obsolete("No longer supported.")]
		IfTemp1 = 45,

		[Obsolete("No longer supported.")]
		IfTemp2 = 46,

		[Obsolete("No longer supported.")]
		IfTemp3 = 47,

		[Obsolete("No longer supported.")]
		IfTemp4 = 48,

		[Obsolete("No longer supported.")]
		IoTemp1 = 49,

		[Obsolete("No longer supported.")]
		IoTemp2 = 50,

		[Obsolete("No longer supported.")]
		IoTemp3 = 51,

		[Obsolete("No longer supported.")]
		IoTemp4 = 52,

		[Obsolete("No longer supported.")]
		Mod2Temp1 = 53,

		[Obsolete("No longer supported.")]
		Mod2Temp2 = 54,

		[Obsolete("No longer supported.")]
		Mod2Temp3 = 55,

		[Obsolete("No longer supported.")]
		Mod2Temp4 = 56,
	}

	/// <summary>
	/// Callback method for C API.
	/// </summary>
	/// <param name="percent">Progress in percent.</param>
	/// <param name="param">Callback specific parameter.</param>
	public delegate int AdiDownloadCallback(int percent, IntPtr param);

	/// <summary>
	/// Field order, the uint width and Pack = 1 fix the layout at four 4-byte fields, 16 bytes in
	/// all, with no padding. Reordering, adding or widening a field changes the offsets any reader
	/// of this layout expects.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	[CLSCompliant(false)]
	public struct FanLog
	{
		/// <summary>
		/// Number of operating hours.
		/// </summary>
		public uint onHours;

		/// <summary>
		/// Number of start cycles.
		/// </summary>
		public uint onCycles;

		/// <summary>
		/// Hours counted while the fan was in a low-speed alarm, in the same uint unit as onHours.
		/// </summary>
		public uint lowAlarmHours;

		/// <summary>
		/// Hours counted while the fan was in a fatal alarm. All four counters are unsigned, so
		/// they are never negative.
		/// </summary>
		public uint fatalAlarmHours;
	}

	/// <summary>
	/// The numbers here are selectors for fan values, not speeds themselves.
	/// </summary>
	public enum FanValue : int
	{
		/// <summary>
		/// Minimum fan speed (one fan only).
		/// </summary>
		MinimumSpeed = 0,

		/// <summary>
		/// Minimum fan speed (extended commands).
		/// </summary>
		MinimumSpeed2 = 1,
	}

	/// <summary>
	/// Callback method for C API.
	/// </summary>
	/// <param name="percent">Progress in percent.</param>
	/// <param name="param">Callback specific parameter.</param>
	public delegate int AdiUploadCallback(int percent, IntPtr param);

	/// <summary>
	/// Module data types.
	/// </summary>
	public enum ModuleDataType : int
	{
		/// <summary>
		/// The only module data type, so 0 is the sole named value.
		/// </summary>
		Fpga = 0,
	}

	/// <summary>
	/// Module factory values.
	/// </summary>
	public enum ModuleFactoryValue : int
	{
		/// <summary>
		/// This is numbered from 0. In FactoryValue, by contrast, 0 means None and DeviceId is 2,
		/// so these codes must not be passed where FactoryValue is expected.
		/// </summary>
		DeviceId = 0,

		/// <summary>
		/// Code 1.
		/// </summary>
		CompatibilityId = 1,

		/// <summary>
		/// Code 2.
		/// </summary>
		VendorId = 2,

		/// <summary>
		/// Code 3.
		/// </summary>
		HardwareRevision = 3,

		/// <summary>
		/// Code 4.
		/// </summary>
		SerialNumber = 4,

		/// <summary>
		/// Code 5.
		/// </summary>
		ModelNumber = 5,

		/// <summary>
		/// Code 6.
		/// </summary>
		ParentDeviceId = 6,

		/// <summary>
		/// Code 7.
		/// </summary>
		ParentCompatibilityId = 7,

		/// <summary>
		/// Code 8.
		/// </summary>
		SettingsVersion = 8,

		/// <summary>
		/// Code 9.
		/// </summary>
		Settings = 9,

		/// <summary>
		/// Code 10, placed after Settings.
		/// </summary>
		SettingsSize = 10,
	}

	/// <summary>
	/// Module fan values (basic).
	/// </summary>
	public enum ModuleFanValue : int
	{
		/// <summary>
		/// Fan speed.
		/// </summary>
		Speed = 0x0000,

		/// <summary>
		/// Code 1, directly after Speed.
		/// </summary>
		Alarm = 0x0001,

		/// <summary>
		/// Code 2.
		/// </summary>
		OnCycles = 0x0002,

		/// <summary>
		/// Code 3. The basic values occupy 0 to 3.
		/// </summary>
		OnHours = 0x0003,

		/// <summary>
		/// Fan log.
		/// </summary>
		Log = 0x03E8,

		/// <summary>
		/// 0x03E9 is 1001, one above Log at 0x03E8 (1000). ModuleTemperatureValue writes the same
		/// pair in decimal.
		/// </summary>
		State = 0x03E9,
	}

	/// <summary>
	/// Module fan values (extended).
	/// </summary>
	public enum ModuleFanValueEx : int
	{
		/// <summary>
		/// Fan speed.
		/// </summary>
		Speed = 0x0000,

		/// <summary>
		/// Code 1. This extended set has no Alarm or OnHours members.
		/// </summary>
		Statistics = 0x0001,
	}

	/// <summary>
	/// Module statistics values.
	/// </summary>
	public enum ModuleStatisticsValue : int
	{
		/// <summary>
		/// Zero here, but OnCycles is 2 in ModuleFanValue, so the two enums are not
		/// interchangeable.
		/// </summary>
		OnCycles = 0x0000,

		/// <summary>
		/// One here, but OnHours is 3 in ModuleFanValue.
		/// </summary>
		OnHours = 0x0001,
	}

	/// <summary>
	/// Module statistics values (extended).
	/// </summary>
	public enum ModuleStatisticsValueEx : int
	{
		/// <summary>
		/// Statistics value.
		/// </summary>
		Statistics = 0x0000,
	}

	/// <summary>
	/// Module firmware values.
	/// </summary>
	public enum ModuleFirmwareValue : int
	{
		/// <summary>
		/// Firmware version.
		/// </summary>
		Version = 0x0000,

		/// <summary>
		/// Boot counter.
		/// </summary>
		BootCounter = 0x03E8,

		/// <summary>
		/// Firmware ID.
		/// </summary>
		Id = 0x03E9,

		/// <summary>
		/// Boot information.
		/// </summary>
		BootInfo = 0x03EA,

		/// <summary>
		/// Firmware CRC.
		/// </summary>
		CrcInfo = 0x03EB,
	}

	/// <summary>
	/// Module hardware values.
	/// </summary>
	public enum ModuleHardwareValue : int
	{
		/// <summary>
		/// Code 0.
		/// </summary>
		RdyState = 0x0000,

		/// <summary>
		/// Code 1.
		/// </summary>
		Present = 0x0001,
	}

	/// <summary>
	/// Module numbers are single bytes from 0x00 to 0x0E. The order is not by name: If3 is 0x03 and
	/// comes before If1 at 0x04. Never renumber to sort them.
	/// </summary>
	public enum ModuleNumber : byte
	{
		/// <summary>
		/// This is zero, so default(ModuleNumber) selects System.
		/// </summary>
		System = 0x00,

		Panel = 0x01,

		Bus = 0x02,

		/// <summary>
		/// If3 is 0x03, below If1 and If2.
		/// </summary>
		If3 = 0x03,

		/// <summary>
		/// Code 0x04.
		/// </summary>
		If1 = 0x04,

		/// <summary>
		/// Code 0x05.
		/// </summary>
		If2 = 0x05,

		/// <summary>
		/// Code 0x06.
		/// </summary>
		Mem1 = 0x06,

		/// <summary>
		/// Code 0x07.
		/// </summary>
		Mem2 = 0x07,

		/// <summary>
		/// Code 0x08.
		/// </summary>
		Fan = 0x08,

		/// <summary>
		/// Code 0x09.
		/// </summary>
		Drive1 = 0x09,

		/// <summary>
		/// Code 0x0A.
		/// </summary>
		Drive2 = 0x0A,

		/// <summary>
		/// Code 0x0B. Cpu comes late even though it is listed among the main boards elsewhere.
		/// </summary>
		Cpu = 0x0B,

		/// <summary>
		/// Code 0x0C, separate from Fan at 0x08.
		/// </summary>
		BusFan = 0x0C,

		/// <summary>
		/// Code 0x0D.
		/// </summary>
		Exp = 0x0D,

		/// <summary>
		/// CMOS battery module, 0x0E, the highest module number. New modules continue from 0x0F.
		/// </summary>
		Cmos = 0x0E,
	}

	/// <summary>
	/// Module temperature values.
	/// </summary>
	public enum ModuleTemperatureValue : int
	{
		/// <summary>
		/// Code 0.
		/// </summary>
		Temperature = 0,

		/// <summary>
		/// Code 1.
		/// </summary>
		Alarm = 1,

		/// <summary>
		/// 1000 is the same number as 0x03E8, used for Log in ModuleFanValue.
		/// </summary>
		Log = 1000,

		/// <summary>
		/// 1001 equals 0x03E9, matching State in ModuleFanValue.
		/// </summary>
		State = 1001,
	}

	/// <summary>
	/// Module temperature values (extended).
	/// </summary>
	public enum ModuleTemperatureValueEx : int
	{
		/// <summary>
		/// The only extended temperature value, 0.
		/// </summary>
		Temperature = 0,
	}

	/// <summary>
	/// Lock modes take the values 0 to 2.
	/// </summary>
	public enum PanelLockMode : int
	{
		/// <summary>
		/// This is zero, so default(PanelLockMode) is Selected.
		/// </summary>
		Selected = 0,

		/// <summary>
		/// Code 1.
		/// </summary>
		Exclusive = 1,

		/// <summary>
		/// Code 2, the highest defined mode.
		/// </summary>
		All = 2,
	}

	/// <summary>
	/// ADI 4.pre12: Panel module numbers.
	/// </summary>
	public enum PanelModuleNumber : byte
	{
		/// <summary>
		/// Panel module.
		/// </summary>
		Panel = 0x00,

		/// <summary>
		/// Link module.
		/// </summary>
		Link = 0x01,

		/// <summary>
		/// Conversion module.
		/// </summary>
		Conv = 0x02,

		/// <summary>
		/// Expansion modules.
		/// </summary>
		Exp = 0x03,

		/// <summary>
		/// Hdbt module.
		/// </summary>
		Hdbt = 0x04,
	}
}
