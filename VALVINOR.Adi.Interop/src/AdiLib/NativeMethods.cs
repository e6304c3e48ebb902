/*
 * Declares the managed entry points into AdiInt.dll, each a static extern that the runtime binds
 * on first call. Most getters share one shape: an id enum picks the value, an out argument or
 * buffer receives it, and a size tells the library how many bytes the caller's slot holds. Several
 * overloads therefore bind one native export to different managed types. The X-prefixed functions
 * carry a connection pointer filled in by AdiXOpen; the others take none. Every function except
 * the two error getters returns success as a bool, and the reason for a false result is read
 * afterwards from AdiGetLastError or AdiXGetLastError.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VALVINOR.Adi.Interop.AdiLib
{
    /// <summary>
    /// P/Invoke declarations of the device driver library AdiInt.dll, one per form that the public
    /// NativeMethods calls. Strings travel as UTF-16; a trailing int is the size in bytes of the
    /// out value or buffer before it, and a bool of a stated size is marshalled as one byte.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Every import resolves this name through the normal library search when it is first
        /// called. If the library cannot be found, that first call throws DllNotFoundException;
        /// loading this class does not.
        /// </summary>
        private const string AdiDll = "AdiInt.dll";

        /// <summary>
        /// The ref argument lets the library write the new connection pointer into the caller's
        /// variable; the X functions and AdiXClose take that value. This bool result has no
        /// MarshalAs, like every bool return here, so it is read as a 4-byte Win32 BOOL and any
        /// nonzero value counts as true.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiXOpen(ref IntPtr adiConnection);

        /// <summary>
        /// The pointer is passed by value, so this call leaves the caller's copy unchanged;
        /// clearing it afterwards is up to the caller.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiXClose(IntPtr adiConnection);

        /// <summary>
        /// No import here sets SetLastError, so Marshal.GetLastWin32Error says nothing about these
        /// calls. After a false result the library's own code comes from this function, or from
        /// AdiXGetLastError for a connection.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern int AdiGetLastError();

        /// <summary>
        /// Per-connection counterpart of AdiGetLastError; it takes the pointer that AdiXOpen filled
        /// in.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern int AdiXGetLastError(IntPtr adiConnection);

        /// <summary>
        /// The library writes the enum value straight into the caller's variable, so DeviceType's
        /// underlying width must match what the library writes.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetDeviceType(out DeviceType deviceType);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiShutdownUps(int delay);

        /// <summary>
        /// The file name goes in as a UTF-16 pointer that is valid only for the call. The delegate
        /// becomes a native function pointer that the runtime keeps alive only until this call
        /// returns. If the library invokes it later, the caller must hold a reference to the
        /// delegate until then.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiDownloadFile(string fileName, DeviceDataType dataType, AdiDownloadCallback callback, IntPtr param);

        /// <summary>
        /// Marshalled like AdiDownloadFile, with the upload callback type, and the same delegate
        /// lifetime rule applies.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiUploadFile(string fileName, DeviceDataType dataType, AdiUploadCallback callback, IntPtr param);

        /// <summary>
        /// The address comes back in a single byte, so it lies in 0 to 255.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetSelectedPanel(out byte panelAddress);

        /// <summary>
        /// Same as AdiGetSelectedPanel, scoped to the connection pointer from AdiXOpen.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiXGetSelectedPanel(IntPtr adiConnection, out byte panelAddress);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSelectPanel(byte panelAddress);

        /// <summary>
        /// Selects on the given connection only, taking the pointer from AdiXOpen first.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiXSelectPanel(IntPtr adiConnection, byte panelAddress);

        /// <summary>
        /// panelLock has no MarshalAs, so it goes out as a 4-byte BOOL (1 or 0), not as the
        /// one-byte U1 bools used elsewhere in this class.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiLockPanel(bool panelLock, PanelLockMode mode);

        /// <summary>
        /// This out bool is also a 4-byte BOOL: the library writes four bytes, and any nonzero
        /// value reads as true.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiIsPanelLocked(out bool locked);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelLockTime(out int lockTime);

        /// <summary>
        /// The lock time is sent as a 4-byte signed int, the same width the getter above reads
        /// back.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetPanelLockTime(int lockTime);

        /// <summary>
        /// This overload binds the same export as the next one. With a U1 bool the size to pass is
        /// 1; the library writes one byte, where 0 reads as false and any other value as true.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetKeyCfgValue(int valueId, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        /// <summary>
        /// The builder's capacity is the UTF-16 buffer the library writes into. Under the byte-size
        /// rule, a capacity of 64 characters is passed as a size of 128.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetKeyCfgValue(int valueId, StringBuilder buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiDeleteKeyCfgFile();

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetKeyLayer(out byte keyLayer);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetKeyLayer(byte keyLayer);

        /// <summary>
        /// The library writes the enum value directly, so KeyLayerMode's width must match what it
        /// writes.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetKeyLayerMode(out KeyLayerMode keyLayerMode);

        /// <summary>
        /// enable is a plain bool and is marshalled as a 4-byte BOOL.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiEnableKeys(bool enable);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiAreKeysEnabled(out bool enabled);

        /// <summary>
        /// keyNumber is one byte, so keys 0 to 255 can be addressed. keyState is a 4-byte BOOL, not
        /// a U1 bool.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetKey(byte keyNumber, out bool keyState);

        /// <summary>
        /// The count fits in one byte, so at most 255 keys can be reported.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetKeyCount(out byte keyCount);

        /// <summary>
        /// A byte[] is blittable, so the runtime pins it and passes a pointer to its first element,
        /// and whatever the library writes lands in the array itself. Each element is one byte, so
        /// the size equals the array length: 16 for a 16-byte array.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetKeyMatrix(byte[] keyMatrix, int size);

        /// <summary>
        /// Only a single byte is marshalled back here, so the size passed must be 1.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetKeySwitches(out byte keySwitches, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetLedCount(out byte ledCount);

        /// <summary>
        /// ledLayer picks which layer's matrix is read; the pinned array is filled in place, as
        /// with AdiGetKeyMatrix.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetLedMatrix(byte ledLayer, byte[] ledMatrix, int size);

        /// <summary>
        /// The same pinning applies, but here the array's contents at call time are what the
        /// library reads for that layer.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetLedMatrix(byte ledLayer, byte[] ledMatrix, int size);

        /// <summary>
        /// ledNumber and ledLayer are both bytes; the state comes back in the LedState width.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetLed(byte ledLayer, byte ledNumber, out LedState ledState);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetLed(byte ledLayer, byte ledNumber, LedState ledState);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetDisplayBrightness(out byte percent);

        /// <summary>
        /// The percentage travels as one byte, so values up to 255 can be passed; which ones the
        /// library accepts is decided on its side.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetDisplayBrightness(byte percent);

        /// <summary>
        /// Two outputs and no size argument: auto is a 4-byte BOOL and equalizerValue is a byte.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetDisplayEqualizer(out bool auto, out byte equalizerValue);

        /// <summary>
        /// auto goes out as a 4-byte BOOL here too, matching the getter.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetDisplayEqualizer(bool auto, byte equalizerValue);

        /// <summary>
        /// valueId is a plain int here, not an enum as in the other value getters. The size for the
        /// int output is 4.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetWatchdogValue(int valueId, out int value, int size);

        /// <summary>
        /// ref passes the caller's int by pointer for the library to read, with size 4, as for the
        /// getter.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetWatchdogValue(int valueId, ref int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiToggleWatchdog();

        /// <summary>
        /// FanValue picks the value; with a byte output the size is 1.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFanValue(FanValue valueId, out byte value, int size);

        /// <summary>
        /// The byte is passed by pointer through ref, with size 1.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetFanValue(FanValue valueId, ref byte value, int size);

        /// <summary>
        /// This overload and the next bind the same export over the same 4 bytes, read with
        /// different signs. The bits 0xFFFFFFFF read as 4294967295 through the uint form and as -1
        /// through the int form.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetUserSerialId(out uint id);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetUserSerialId(out int id);

        /// <summary>
        /// The uint and int setters send the same 4 bytes; passing -1 to the int form sends the
        /// same bits as 4294967295 to the uint form.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetUserSerialId(uint id);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetUserSerialId(int id);

        /// <summary>
        /// These three overloads share one export; the sizes are 1, 1 and 4. A byte written as 0xF6
        /// reads as -10 through the sbyte form and as 246 through the byte form.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetTemperature(TemperatureValue valueId, out sbyte value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetTemperature(TemperatureValue valueId, out byte value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetTemperature(TemperatureValue valueId, out int value, int size);

        /// <summary>
        /// A U1 bool, so the size is 1; the library writes one byte.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetAlarm(AlarmValue alarmId, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        /// <summary>
        /// Voltage comes back as a 4-byte int, so the size is 4.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetVoltage(VoltageValue valueId, out int value, int size);

        /// <summary>
        /// Seven overloads bind this export. The caller picks the one whose type fits the value
        /// behind the id and passes its width: 1 for byte and U1 bool, 2 for short, 4 for int and
        /// uint, the array length for byte[], and twice the builder capacity for StringBuilder.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetHardwareValue(HardwareValue valueId, byte[] buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetHardwareValue(HardwareValue valueId, out byte value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetHardwareValue(HardwareValue valueId, out uint value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetHardwareValue(HardwareValue valueId, out short value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetHardwareValue(HardwareValue valueId, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetHardwareValue(HardwareValue valueId, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetHardwareValue(HardwareValue valueId, StringBuilder buffer, int size);

        /// <summary>
        /// The U1 bool is sent as one byte by pointer, 1 for true and 0 for false, with size 1.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetHardwareValue(HardwareValue valueId, [MarshalAs(UnmanagedType.U1)] ref bool value, int size);

        /// <summary>
        /// The short is sent by pointer with size 2.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetHardwareValue(HardwareValue valueId, ref short value, int size);

        /// <summary>
        /// Same overload pattern as the hardware getters, keyed by FirmwareValue.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFirmwareValue(FirmwareValue valueId, out byte value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFirmwareValue(FirmwareValue valueId, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFirmwareValue(FirmwareValue valueId, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFirmwareValue(FirmwareValue valueId, StringBuilder buffer, int size);

        /// <summary>
        /// ushort and short both take size 2 over the same bits: 0xFFFF reads as 65535 as a ushort
        /// and as -1 as a short.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFactoryValue(FactoryValue valueId, byte[] buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFactoryValue(FactoryValue valueId, out byte value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFactoryValue(FactoryValue valueId, out ushort value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFactoryValue(FactoryValue valueId, out uint value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFactoryValue(FactoryValue valueId, out short value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFactoryValue(FactoryValue valueId, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFactoryValue(FactoryValue valueId, StringBuilder buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetFactoryValue(FactoryValue valueId, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        /// <summary>
        /// The flag travels as one byte by pointer, with size 1.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetFactoryValue(FactoryValue valueId, [MarshalAs(UnmanagedType.U1)] ref bool value, int size);

        /// <summary>
        /// All five overloads bind one export. int, uint and float are each 4 bytes but read the
        /// bits differently: 0x3F800000 is 1.0 as a float and 1065353216 as an int.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetStatisticsValue(StatisticsValue valueId, out ushort value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetStatisticsValue(StatisticsValue valueId, out uint value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetStatisticsValue(StatisticsValue valueId, out short value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetStatisticsValue(StatisticsValue valueId, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetStatisticsValue(StatisticsValue valueId, out float value, int size);

        /// <summary>
        /// ModuleNumber picks the module the file goes to. The file name, callback lifetime and
        /// param marshalling are as in AdiDownloadFile.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiDownloadModuleFile(string fileName, ModuleDataType dataType, ModuleNumber moduleNumber, AdiDownloadCallback callback, IntPtr param);

        /// <summary>
        /// itemNumber is one byte, so items 0 to 255 of a module can be addressed. Buffer and size
        /// follow the same rules as the panel-level getters.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, StringBuilder buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out ushort value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out short value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, byte[] buffer, int size);

        /// <summary>
        /// The module fan getters return scalar values as short, U1 bool, uint, int or float, with
        /// sizes 2, 1, 4, 4 and 4.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out short value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out float value, int size);

        /// <summary>
        /// The library writes a whole FanLog into the caller's variable, so the size should be that
        /// type's marshalled byte count.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out FanLog value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out FanState value, int size);

        /// <summary>
        /// Two outputs, each followed by its own size; for uint and float both sizes are 4.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValueEx(ModuleFanValueEx valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value1, int size1, out float value2, int size2);

        /// <summary>
        /// short takes size 2; FanState takes its own marshalled width.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFanValueEx(ModuleFanValueEx valueId, ModuleNumber moduleNumber, byte itemNumber, out short value1, int size1, out FanState value2, int size2);

        /// <summary>
        /// Builder capacity times 2 gives the size, as for the other StringBuilder forms.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFirmwareValue(ModuleFirmwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, StringBuilder buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFirmwareValue(ModuleFirmwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleFirmwareValue(ModuleFirmwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleHardwareValue(ModuleHardwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        /// <summary>
        /// The U1 bool is passed by pointer, with size 1, to the module and item given.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiSetModuleHardwareValue(ModuleHardwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, [MarshalAs(UnmanagedType.U1)] ref bool value, int size);

        /// <summary>
        /// No value id: the builder receives the name of the module that ModuleNumber picks.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleName(ModuleNumber moduleNumber, StringBuilder buffer, int size);

        /// <summary>
        /// The same int/uint/float width rule as AdiGetStatisticsValue applies per module item.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleStatisticsValue(ModuleStatisticsValue valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleStatisticsValue(ModuleStatisticsValue valueId, ModuleNumber moduleNumber, byte itemNumber, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleStatisticsValue(ModuleStatisticsValue valueId, ModuleNumber moduleNumber, byte itemNumber, out float value, int size);

        /// <summary>
        /// Like AdiGetModuleFanValueEx: a uint and a float, each with size 4.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleStatisticsValueEx(ModuleStatisticsValueEx valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value1, int size1, out float value2, int size2);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleTemperatureValue(ModuleTemperatureValue valueId, ModuleNumber moduleNumber, byte itemNumber, out float value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleTemperatureValue(ModuleTemperatureValue valueId, ModuleNumber moduleNumber, byte itemNumber, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        /// <summary>
        /// Declaration order in this class has no effect on binding, so the upload form can sit
        /// among the temperature overloads. It is marshalled like AdiDownloadModuleFile.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiUploadModuleFile(string fileName, ModuleDataType dataType, ModuleNumber moduleNumber, AdiUploadCallback callback, IntPtr param);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleTemperatureValue(ModuleTemperatureValue valueId, ModuleNumber moduleNumber, byte itemNumber, out TemperatureState value, int size);

        /// <summary>
        /// The library writes a whole TemperatureLog, so the size is that type's marshalled width.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleTemperatureValue(ModuleTemperatureValue valueId, ModuleNumber moduleNumber, byte itemNumber, out TemperatureLog value, int size);

        /// <summary>
        /// A float with size 4 followed by a TemperatureState with its own size.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetModuleTemperatureValueEx(ModuleTemperatureValueEx valueId, ModuleNumber moduleNumber, byte itemNumber, out float value1, int size1, out TemperatureState value2, int size2);

        /// <summary>
        /// panelNumber adds a panel address before the module, and PanelModuleNumber takes the
        /// place of ModuleNumber. Otherwise this is marshalled like AdiDownloadModuleFile.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiDownloadPanelModuleFile(string fileName, ModuleDataType dataType, byte panelNumber, PanelModuleNumber moduleNumber, AdiDownloadCallback callback, IntPtr param);

        /// <summary>
        /// The panel-module getters mirror the module ones with panelNumber added, and keep the
        /// same output types and sizes.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, StringBuilder buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out ushort value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out uint value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out short value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, byte[] buffer, int size);

        /// <summary>
        /// Builder capacity times 2 for text; 4 for int; 1 for the U1 bool.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, StringBuilder buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        /// <summary>
        /// The U1 bool for the item on the given panel and module comes back with size 1.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleHardwareValue(ModuleHardwareValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        /// <summary>
        /// As AdiGetModuleName, but for a module on a given panel.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleName(byte panelNumber, PanelModuleNumber moduleNumber, StringBuilder buffer, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out uint value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out int value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out float value, int size);

        /// <summary>
        /// A uint and a float, each with size 4.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleStatisticsValueEx(ModuleStatisticsValueEx valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out uint value1, int size1, out float value2, int size2);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out float value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, [MarshalAs(UnmanagedType.U1)] out bool value, int size);

        /// <summary>
        /// Marshalled like AdiUploadModuleFile, with the panel address added.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiUploadPanelModuleFile(string fileName, ModuleDataType dataType, byte panelNumber, PanelModuleNumber moduleNumber, AdiUploadCallback callback, IntPtr param);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out TemperatureState value, int size);

        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out TemperatureLog value, int size);

        /// <summary>
        /// A float with size 4 and a TemperatureState with its own size.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiGetPanelModuleTemperatureValueEx(ModuleTemperatureValueEx valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out float value1, int size1, out TemperatureState value2, int size2);

        /// <summary>
        /// Takes no arguments; the result only reports success.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiRestoreDefaultSettings();

        /// <summary>
        /// Only the BOOL result comes back; no event data is returned through this signature.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiWaitForTouchEvent();

        /// <summary>
        /// Same as AdiWaitForTouchEvent, scoped to the connection from AdiXOpen.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiXWaitForTouchEvent(IntPtr adiConnection);

        /// <summary>
        /// enable is a 4-byte BOOL; the flag goes out at the underlying width of AdiTiFlags.
        /// </summary>
        [DllImport(AdiDll, CharSet = CharSet.Unicode)]
        internal static extern bool AdiEnableTi(bool enable, AdiTiFlags flag);
    }
}
