/*
 * Gives managed code one static entry point to the device library: almost every public method
 * passes its arguments to the member of the same name on AdiLib.NativeMethods and returns that
 * call's bool. Typed getters and setters also pass a byte count that matches their value type: 1
 * for bool, byte and sbyte, 2 for short and ushort, 4 for int, uint and float. The overload the
 * caller picks by its out type therefore decides how many bytes the library is told to use. String
 * getters fill a StringBuilder and return null on failure. Status getters such as the CpuBoardType
 * one read a raw number and cast it. Members marked Obsolete with the error flag cannot be
 * compiled against, and AdiSetLanguage is the one method that calls the operating system directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace VALVINOR.Adi.Interop
{
    /// <summary>
    /// Has no fields besides constants, so this class keeps no state of its own. Anything like the
    /// selected panel or key layer is held outside it, and each wrapper reads or changes it only
    /// through its single library call.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// These limits are for callers. No wrapper in this class checks its arguments against
        /// them, so a panel address, layer, key or LED number past these values goes to the library
        /// exactly as given.
        /// </summary>
        public const int MaxPanels = 16;
        public const int MaxLayers = 4;
        public const int MaxKeys = 128;
        public const int MaxLeds = 128;
        public const int MaxKeySwitches = 8;
        public const int MaxModules = 16;
        public const int MaxPanelModules = 5;
        public const int MaxItems = 4;

        /// <summary>
        /// The key and LED matrix wrappers pass the length of the caller's array, not these
        /// constants. An array of another size is therefore reported to the library with its own
        /// length.
        /// </summary>
        public const int KeyMatrixSize = 16;
        /// <summary>
        /// Besides naming a matrix size, this value is the character capacity of the string buffers
        /// for hardware, firmware, module firmware and module name reads. It gives 32 characters,
        /// so (32 + 1) * 2 = 66 bytes are passed. Changing it changes all of those buffers too.
        /// </summary>
        public const int LedMatrixSize = 32;
        public const int FactorySettingsSize = 256;
        public const int DviSettingsSize = 256;

        /// <summary>
        /// Win32 import used only by AdiSetLanguage. It sets the UI language of the calling thread,
        /// so other threads keep their own setting.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        static extern ushort SetThreadUILanguage(ushort LangId);

        /// <summary>
        /// The library writes the connection handle back through the ref argument. The AdiX
        /// wrappers below take such a handle as their first argument, and their plain counterparts
        /// take none.
        /// </summary>
        public static bool AdiXOpen(ref IntPtr adiConnection)
        {
            return AdiLib.NativeMethods.AdiXOpen(ref adiConnection);
        }

        /// <summary>
        /// The handle is passed by value, so the caller's variable still holds the old pointer
        /// after the call returns. Resetting it is left to the caller.
        /// </summary>
        public static bool AdiXClose(IntPtr adiConnection)
        {
            return AdiLib.NativeMethods.AdiXClose(adiConnection);
        }

        /// <summary>
        /// Returns the library's int error code with no translation or mapping here.
        /// AdiXGetLastError below asks the same about one connection handle.
        /// </summary>
        public static int AdiGetLastError()
        {
            return AdiLib.NativeMethods.AdiGetLastError();
        }

        public static int AdiXGetLastError(IntPtr adiConnection)
        {
            return AdiLib.NativeMethods.AdiXGetLastError(adiConnection);
        }

        /// <summary>
        /// The out value is filled by the library call. This wrapper does not inspect or convert
        /// the DeviceType.
        /// </summary>
        public static bool AdiGetDeviceType(out DeviceType deviceType)
        {
            return AdiLib.NativeMethods.AdiGetDeviceType(out deviceType);
        }

        /// <summary>
        /// Passing true to Obsolete turns every call into a compile error. The body only returns
        /// false and never reaches the library, and the other error-flagged members below follow
        /// the same pattern.
        /// </summary>
        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiEnableWmi(bool enable)
        {
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiIsWmiEnabled([MarshalAs(UnmanagedType.Bool)] out bool enabled)
        {
            // An out parameter must be assigned before returning, so the unreachable body still
            // sets false.
            enabled = false;
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiRebootSystem()
        {
            return false;
        }

        /// <summary>
        /// The delay goes through unchanged. Nothing here converts its unit or checks its range,
        /// and a negative value is passed as is.
        /// </summary>
        public static bool AdiShutdownUps(int delay)
        {
            return AdiLib.NativeMethods.AdiShutdownUps(delay);
        }

        /// <summary>
        /// The callback and the opaque param pointer go to the library untouched. This wrapper
        /// never reads param, so its meaning is whatever the caller and the callback agree on.
        /// </summary>
        public static bool AdiDownloadFile(string fileName, DeviceDataType dataType, AdiDownloadCallback callback, IntPtr param)
        {
            return AdiLib.NativeMethods.AdiDownloadFile(fileName, dataType, callback, param);
        }

        /// <summary>
        /// Mirrors AdiDownloadFile with an AdiUploadCallback. The file name and data type are
        /// passed without any check for null or existence.
        /// </summary>
        public static bool AdiUploadFile(string fileName, DeviceDataType dataType, AdiUploadCallback callback, IntPtr param)
        {
            return AdiLib.NativeMethods.AdiUploadFile(fileName, dataType, callback, param);
        }

        /// <summary>
        /// Reading and selecting a panel come in a plain form and an X form that takes a connection
        /// handle. The byte address is never compared with MaxPanels.
        /// </summary>
        public static bool AdiGetSelectedPanel(out byte panelAddress)
        {
            return AdiLib.NativeMethods.AdiGetSelectedPanel(out panelAddress);
        }

        public static bool AdiXGetSelectedPanel(IntPtr adiConnection, out byte panelAddress)
        {
            return AdiLib.NativeMethods.AdiXGetSelectedPanel(adiConnection, out panelAddress);
        }

        /// <summary>
        /// Any byte from 0 to 255 reaches the library. Whether the address is valid is decided only
        /// by the library's return value.
        /// </summary>
        public static bool AdiSelectPanel(byte panelAddress)
        {
            return AdiLib.NativeMethods.AdiSelectPanel(panelAddress);
        }

        public static bool AdiXSelectPanel(IntPtr adiConnection, byte panelAddress)
        {
            return AdiLib.NativeMethods.AdiXSelectPanel(adiConnection, panelAddress);
        }

        /// <summary>
        /// The lock flag and the PanelLockMode value are forwarded together in one call, with no
        /// conversion of the enum.
        /// </summary>
        public static bool AdiLockPanel(bool panelLock, PanelLockMode mode)
        {
            return AdiLib.NativeMethods.AdiLockPanel(panelLock, mode);
        }

        public static bool AdiIsPanelLocked(out bool locked)
        {
            return AdiLib.NativeMethods.AdiIsPanelLocked(out locked);
        }

        /// <summary>
        /// The lock time is an int read and written with no unit conversion. The set form passes
        /// negative values through as well.
        /// </summary>
        public static bool AdiGetPanelLockTime(out int lockTime)
        {
            return AdiLib.NativeMethods.AdiGetPanelLockTime(out lockTime);
        }

        public static bool AdiSetPanelLockTime(int lockTime)
        {
            return AdiLib.NativeMethods.AdiSetPanelLockTime(lockTime);
        }

        /// <summary>
        /// The KeyCfgValue id is cast to int before the call, and 1 is passed as the byte size of
        /// the bool result.
        /// </summary>
        public static bool AdiGetKeyCfgValue(KeyCfgValue valueId, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetKeyCfgValue(
                (int)valueId, out value, 1);
        }

        public static bool AdiGetKeyCfgValue(KeyCfgValue valueId, out string value)
        {
            // The buffer holds 88 characters. This is larger than the 40- and 32-character buffers
            // used by the other string getters.
            var buffer = new System.Text.StringBuilder(88);
            // The size argument counts two bytes for each of Capacity + 1 character slots, so 88
            // gives (88 + 1) * 2 = 178. The buffer is turned into a string only when the library
            // reports success.
            if (AdiLib.NativeMethods.AdiGetKeyCfgValue((int)valueId, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            // On failure the caller gets null rather than an empty string, so a null check tells
            // success from an empty reply.
            value = null;
            return false;
        }

        public static bool AdiDeleteKeyCfgFile()
        {
            return AdiLib.NativeMethods.AdiDeleteKeyCfgFile();
        }

        /// <summary>
        /// The key layer is a plain byte. It is not limited to MaxLayers here, in either the get or
        /// the set direction.
        /// </summary>
        public static bool AdiGetKeyLayer(out byte keyLayer)
        {
            return AdiLib.NativeMethods.AdiGetKeyLayer(out keyLayer);
        }

        public static bool AdiSetKeyLayer(byte keyLayer)
        {
            return AdiLib.NativeMethods.AdiSetKeyLayer(keyLayer);
        }

        public static bool AdiGetKeyLayerMode(out KeyLayerMode keyLayerMode)
        {
            return AdiLib.NativeMethods.AdiGetKeyLayerMode(out keyLayerMode);
        }

        /// <summary>
        /// Enabling and disabling go through one bool argument. AdiAreKeysEnabled reads the flag
        /// back through its own library call.
        /// </summary>
        public static bool AdiEnableKeys(bool enable)
        {
            return AdiLib.NativeMethods.AdiEnableKeys(enable);
        }

        public static bool AdiAreKeysEnabled(out bool enabled)
        {
            return AdiLib.NativeMethods.AdiAreKeysEnabled(out enabled);
        }

        /// <summary>
        /// The key number is forwarded unchecked. A number at or above MaxKeys still reaches the
        /// library, and only the bool result shows whether it was accepted.
        /// </summary>
        public static bool AdiGetKey(byte keyNumber, out bool keyState)
        {
            return AdiLib.NativeMethods.AdiGetKey(keyNumber, out keyState);
        }

        public static bool AdiGetKey(AdiTiKeys tiKey, out bool keyState)
        {
            // The AdiTiKeys value is cast to byte and sent to the same library function as the
            // byte overload. Both overloads therefore address keys through one number space.
            return AdiLib.NativeMethods.AdiGetKey((byte)tiKey, out keyState);
        }

        public static bool AdiGetKeyCount(out byte keyCount)
        {
            return AdiLib.NativeMethods.AdiGetKeyCount(out keyCount);
        }

        public static bool AdiGetKeyMatrix(byte[] keyMatrix)
        {
            // A null array is rejected before any library call. Without this, keyMatrix.Length on
            // the next line would throw a NullReferenceException instead.
            if (keyMatrix == null)
                throw new ArgumentNullException("keyMatrix");

            // The whole array length is passed as the size. An empty array is sent with size 0,
            // and an array longer than KeyMatrixSize is reported with its real length.
            return AdiLib.NativeMethods.AdiGetKeyMatrix(keyMatrix, keyMatrix.Length);
        }

        public static bool AdiGetKeySwitches(out byte keySwitches)
        {
            // Passes 1 as the size, so the switch state comes back as a single byte.
            return AdiLib.NativeMethods.AdiGetKeySwitches(out keySwitches, 1);
        }

        public static bool AdiGetLedCount(out byte ledCount)
        {
            return AdiLib.NativeMethods.AdiGetLedCount(out ledCount);
        }

        public static bool AdiGetLedMatrix(byte ledLayer, byte[] ledMatrix)
        {
            if (ledMatrix == null)
                throw new ArgumentNullException("ledMatrix");

            // Works like the key matrix read: null throws, and the array's own length is the size.
            // The layer byte goes to the library unchecked.
            return AdiLib.NativeMethods.AdiGetLedMatrix(ledLayer, ledMatrix, ledMatrix.Length);
        }

        public static bool AdiSetLedMatrix(byte ledLayer, byte[] ledMatrix)
        {
            if (ledMatrix == null)
                throw new ArgumentNullException("ledMatrix");

            // The caller's array is handed over for writing, with its own length as the size. A
            // shorter array than LedMatrixSize is therefore sent as a shorter matrix.
            return AdiLib.NativeMethods.AdiSetLedMatrix(ledLayer, ledMatrix, ledMatrix.Length);
        }

        public static bool AdiGetLed(byte ledLayer, byte ledNumber, out LedState ledState)
        {
            return AdiLib.NativeMethods.AdiGetLed(ledLayer, ledNumber, out ledState);
        }

        public static bool AdiGetLed(byte ledLayer, AdiTiLeds tiLed, out LedState ledState)
        {
            // The AdiTiLeds overloads cast the enum to byte and share the library calls of the
            // byte-numbered overloads.
            return AdiLib.NativeMethods.AdiGetLed(ledLayer, (byte)tiLed, out ledState);
        }

        public static bool AdiSetLed(byte ledLayer, byte ledNumber, LedState ledState)
        {
            // The LED state enum is passed straight through. The layer and number are not checked
            // against MaxLayers or MaxLeds.
            return AdiLib.NativeMethods.AdiSetLed(ledLayer, ledNumber, ledState);
        }

        public static bool AdiSetLed(byte ledLayer, AdiTiLeds tiLed, LedState ledState)
        {
            return AdiLib.NativeMethods.AdiSetLed(ledLayer, (byte)tiLed, ledState);
        }

        /// <summary>
        /// Obsolete without the error flag, so callers still compile with a warning. The call
        /// simply returns whatever AdiGetDisplayBrightness returns.
        /// </summary>
        [Obsolete("This method is no longer supported, use AdiGetDisplayBrightness instead.")]
        public static bool AdiGetDisplayDefaultBrightness(out byte percent)
        {
            return AdiGetDisplayBrightness(out percent);
        }

        /// <summary>
        /// Forwards to AdiSetDisplayBrightness, so the old and new names write the same setting.
        /// </summary>
        [Obsolete("This method is no longer supported, use AdiSetDisplayBrightness instead.")]
        public static bool AdiSetDisplayDefaultBrightness(byte percent)
        {
            return AdiSetDisplayBrightness(percent);
        }

        public static bool AdiGetDisplayBrightness(out byte percent)
        {
            return AdiLib.NativeMethods.AdiGetDisplayBrightness(out percent);
        }

        public static bool AdiSetDisplayBrightness(byte percent)
        {
            // The percent byte is forwarded without clamping. A value such as 150 reaches the
            // library and succeeds or fails there.
            return AdiLib.NativeMethods.AdiSetDisplayBrightness(percent);
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiGetDisplayDefaultContrast(out byte percent)
        {
            // Assigns 0 only because out parameters must be set. No call reaches the library.
            percent = 0;
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiSetDisplayDefaultContrast(byte percent)
        {
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiGetDisplayContrast(out byte percent)
        {
            percent = 0;
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiSetDisplayContrast(byte percent)
        {
            return false;
        }

        /// <summary>
        /// Both the auto flag and the equalizer value come back from one library call. The set form
        /// below writes both together, so changing one means supplying the other as well.
        /// </summary>
        public static bool AdiGetDisplayEqualizer(out bool auto, out byte equalizerValue)
        {
            return AdiLib.NativeMethods.AdiGetDisplayEqualizer(out auto, out equalizerValue);
        }

        public static bool AdiSetDisplayEqualizer(bool auto, byte equalizerValue)
        {
            return AdiLib.NativeMethods.AdiSetDisplayEqualizer(auto, equalizerValue);
        }

        public static bool AdiGetWatchdogValue(WatchdogValue valueId, out int value)
        {
            // The enum id is cast to int, as in AdiGetKeyCfgValue, and 4 bytes are passed for the
            // int result.
            return AdiLib.NativeMethods.AdiGetWatchdogValue(
                (int)valueId, out value, 4);
        }

        public static bool AdiSetWatchdogValue(WatchdogValue valueId, int value)
        {
            // The parameter is a by-value copy passed by ref, so the library receives its address.
            // Anything the library writes there never reaches the caller.
            return AdiLib.NativeMethods.AdiSetWatchdogValue(
                (int)valueId, ref value, 4);
        }

        public static bool AdiToggleWatchdog()
        {
            // Takes no arguments. Each call is one library request, and any watchdog timing stays
            // with the caller.
            return AdiLib.NativeMethods.AdiToggleWatchdog();
        }

        /// <summary>
        /// The handwheel and calibration members below are error-flagged Obsolete like the others.
        /// Their arguments are ignored and they return false.
        /// </summary>
        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiSetHandwheelValue(int value)
        {
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiCalibrateJoystick(int axis, int center, int min, int max, int range)
        {
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiCalibratePotentiometer(int min, int max, int range)
        {
            return false;
        }

        public static bool AdiGetFanValue(FanValue valueId, out byte value)
        {
            // Unlike the watchdog wrappers, the FanValue id is passed as the enum itself rather
            // than cast to int. 1 byte is given as the result size.
            return AdiLib.NativeMethods.AdiGetFanValue(
                valueId, out value, 1);
        }

        public static bool AdiSetFanValue(FanValue valueId, byte value)
        {
            // The byte goes by ref from the parameter's local copy, so a library write to it is
            // not seen by the caller.
            return AdiLib.NativeMethods.AdiSetFanValue(
                valueId, ref value, 1);
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiGetUserLed(out LedState ledState)
        {
            // LedState.Off is assigned only to satisfy the out rule, because the method never
            // calls the library.
            ledState = LedState.Off;
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiSetUserLed(LedState ledState)
        {
            return false;
        }

        /// <summary>
        /// The uint overloads carry CLSCompliant(false), and the int overloads give CLS languages
        /// the same call. No size argument is passed, so the library overload is chosen by the
        /// argument type alone.
        /// </summary>
        [CLSCompliant(false)]
        public static bool AdiGetUserSerialId(out uint id)
        {
            return AdiLib.NativeMethods.AdiGetUserSerialId(out id);
        }

        public static bool AdiGetUserSerialId(out int id)
        {
            return AdiLib.NativeMethods.AdiGetUserSerialId(out id);
        }

        [CLSCompliant(false)]
        public static bool AdiSetUserSerialId(uint id)
        {
            return AdiLib.NativeMethods.AdiSetUserSerialId(id);
        }

        public static bool AdiSetUserSerialId(int id)
        {
            return AdiLib.NativeMethods.AdiSetUserSerialId(id);
        }

        [CLSCompliant(false)]
        public static bool AdiGetTemperature(TemperatureValue valueId, out sbyte value)
        {
            // The sbyte and byte overloads both request 1 byte and differ only in how the bits are
            // read. The byte 0xFF comes out as -1 here and as 255 from the byte overload.
            return AdiLib.NativeMethods.AdiGetTemperature(
                valueId, out value, 1);
        }

        public static bool AdiGetTemperature(TemperatureValue valueId, out byte value)
        {
            return AdiLib.NativeMethods.AdiGetTemperature(
                valueId, out value, 1);
        }

        public static bool AdiGetTemperature(TemperatureValue valueId, out int value)
        {
            // Requests 4 bytes into an int. A value id that holds a single byte on the device is
            // still asked for with size 4.
            return AdiLib.NativeMethods.AdiGetTemperature(
                valueId, out value, 4);
        }

        public static bool AdiGetAlarm(AlarmValue alarmId, out bool value)
        {
            // The alarm flag is read as one byte into a bool.
            return AdiLib.NativeMethods.AdiGetAlarm(
                alarmId, out value, 1);
        }

        public static bool AdiGetVoltage(VoltageValue valueId, out int value)
        {
            // The voltage comes back as a raw int over 4 bytes. No scaling or unit conversion
            // happens in this wrapper.
            return AdiLib.NativeMethods.AdiGetVoltage(
                valueId, out value, 4);
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, byte[] buffer)
        {
            // A null buffer is rejected before the call. Otherwise the array length is the size,
            // so the caller's allocation decides how many bytes the library may fill.
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            return AdiLib.NativeMethods.AdiGetHardwareValue(
                valueId, buffer, buffer.Length);
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out byte value)
        {
            // The scalar overloads that follow pass 1 for byte and bool, 2 for short, and 4 for
            // int and uint. The out type the caller declares picks both the overload and the byte
            // count.
            return AdiLib.NativeMethods.AdiGetHardwareValue(
                valueId, out value, 1);
        }

        [CLSCompliant(false)]
        public static bool AdiGetHardwareValue(HardwareValue valueId, out uint value)
        {
            return AdiLib.NativeMethods.AdiGetHardwareValue(
                valueId, out value, 4);
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out short value)
        {
            return AdiLib.NativeMethods.AdiGetHardwareValue(
                valueId, out value, 2);
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out int value)
        {
            return AdiLib.NativeMethods.AdiGetHardwareValue(
                valueId, out value, 4);
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetHardwareValue(
                valueId, out value, 1);
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out string value)
        {
            // The buffer uses LedMatrixSize, 32 characters, so (32 + 1) * 2 = 66 bytes are passed.
            // The text is read only on success.
            var buffer = new System.Text.StringBuilder(LedMatrixSize);
            if (AdiLib.NativeMethods.AdiGetHardwareValue(
                valueId, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            // Null on failure, matching the other string getters.
            value = null;
            return false;
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out CpuBoardType value)
        {
            byte temp;
            // Reads through the byte overload above, so 1 byte is requested before the cast.
            if (AdiGetHardwareValue(valueId, out temp))
            {
                // The cast keeps whatever number was read, whether or not CpuBoardType names it.
                // Callers should not assume the value matches a declared member.
                value = (CpuBoardType)temp;
                return true;
            }

            // Unknown is returned on failure, so a false result never leaves a leftover board type
            // in value.
            value = CpuBoardType.Unknown;
            return false;
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out CmosBatteryState value)
        {
            int temp;
            // Calls the library directly with an int and size 4, which is the same request the int
            // overload would make.
            if (AdiLib.NativeMethods.AdiGetHardwareValue(valueId, out temp, 4))
            {
                value = (CmosBatteryState)temp;
                return true;
            }

            value = CmosBatteryState.Unknown;
            return false;
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out SmcStatus value)
        {
            int temp;
            // The SmcStatus and UpsStatus getters read through the int overload, so they request 4
            // bytes. Each falls back to its own Unknown member when the read fails.
            if (AdiGetHardwareValue(valueId, out temp))
            {
                value = (SmcStatus)temp;
                return true;
            }

            value = SmcStatus.Unknown;
            return false;
        }

        public static bool AdiGetHardwareValue(HardwareValue valueId, out UpsStatus value)
        {
            int temp;
            if (AdiGetHardwareValue(valueId, out temp))
            {
                value = (UpsStatus)temp;
                return true;
            }

            value = UpsStatus.Unknown;
            return false;
        }

        public static bool AdiSetHardwareValue(HardwareValue valueId, bool value)
        {
            // The setters copy their argument and pass it by ref with its size: 1 for bool, 2 for
            // short.
            return AdiLib.NativeMethods.AdiSetHardwareValue(
                valueId, ref value, 1);
        }

        public static bool AdiSetHardwareValue(HardwareValue valueId, short value)
        {
            return AdiLib.NativeMethods.AdiSetHardwareValue(
                valueId, ref value, 2);
        }

        public static bool AdiGetFirmwareValue(FirmwareValue valueId, out byte value)
        {
            // The firmware getters request 1 byte for byte and bool and 4 bytes for int. The value
            // id is passed as the enum.
            return AdiLib.NativeMethods.AdiGetFirmwareValue(
                valueId, out value, 1);
        }

        public static bool AdiGetFirmwareValue(FirmwareValue valueId, out int value)
        {
            return AdiLib.NativeMethods.AdiGetFirmwareValue(
                valueId, out value, 4);
        }

        public static bool AdiGetFirmwareValue(FirmwareValue valueId, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetFirmwareValue(
                valueId, out value, 1);
        }

        public static bool AdiGetFirmwareValue(FirmwareValue valueId, out string value)
        {
            // Uses the 32-character buffer, so 66 bytes are passed, as in the hardware string
            // getter.
            var buffer = new System.Text.StringBuilder(LedMatrixSize);
            if (AdiLib.NativeMethods.AdiGetFirmwareValue(
                valueId, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Obsolete without the error flag, so it still compiles and runs. It reads one byte
        /// through the byte overload and casts it.
        /// </summary>
        [Obsolete("This method is no longer supported.")]
        public static bool AdiGetFirmwareValue(FirmwareValue valueId, out FpgaBootStatus value)
        {
            byte temp;
            if (AdiGetFirmwareValue(valueId, out temp))
            {
                value = (FpgaBootStatus)temp;
                return true;
            }

            // Unlike the Unknown fallbacks elsewhere, failure here yields FirmwareNotFound. A
            // false return and a device that actually reports that status look the same in value.
            value = FpgaBootStatus.FirmwareNotFound;
            return false;
        }

        public static bool AdiGetFactoryValue(FactoryValue valueId, byte[] buffer)
        {
            // Same rule as the hardware buffer read: null throws, and the array length is the
            // size.
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            return AdiLib.NativeMethods.AdiGetFactoryValue(
                valueId, buffer, buffer.Length);
        }

        public static bool AdiGetFactoryValue(FactoryValue valueId, out byte value)
        {
            return AdiLib.NativeMethods.AdiGetFactoryValue(
                valueId, out value, 1);
        }

        /// <summary>
        /// The unsigned overloads request 2 bytes for ushort and 4 for uint. Their signed
        /// counterparts below request the same sizes for CLS languages.
        /// </summary>
        [CLSCompliant(false)]
        public static bool AdiGetFactoryValue(FactoryValue valueId, out ushort value)
        {
            return AdiLib.NativeMethods.AdiGetFactoryValue(
                valueId, out value, 2);
        }

        [CLSCompliant(false)]
        public static bool AdiGetFactoryValue(FactoryValue valueId, out uint value)
        {
            return AdiLib.NativeMethods.AdiGetFactoryValue(
                valueId, out value, 4);
        }

        public static bool AdiGetFactoryValue(FactoryValue valueId, out short value)
        {
            return AdiLib.NativeMethods.AdiGetFactoryValue(
                valueId, out value, 2);
        }

        public static bool AdiGetFactoryValue(FactoryValue valueId, out int value)
        {
            return AdiLib.NativeMethods.AdiGetFactoryValue(
                valueId, out value, 4);
        }

        public static bool AdiGetFactoryValue(FactoryValue valueId, out string value)
        {
            // The buffer holds 40 characters, so (40 + 1) * 2 = 82 bytes are passed. The module
            // and panel module factory string getters use the same size.
            var buffer = new System.Text.StringBuilder(40);
            if (AdiLib.NativeMethods.AdiGetFactoryValue(
                valueId, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            value = null;
            return false;
        }

        public static bool AdiGetFactoryValue(FactoryValue valueId, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetFactoryValue(
                valueId, out value, 1);
        }

        public static bool AdiSetFactoryValue(FactoryValue valueId, bool value)
        {
            // The only factory setter here writes a bool as 1 byte from a local copy passed by
            // ref.
            return AdiLib.NativeMethods.AdiSetFactoryValue(
                valueId, ref value, 1);
        }

        [CLSCompliant(false)]
        public static bool AdiGetStatisticsValue(StatisticsValue valueId, out ushort value)
        {
            // The statistics getters request 2 bytes for short and ushort and 4 for int, uint and
            // float. The float overload takes the 4 bytes as a float.
            return AdiLib.NativeMethods.AdiGetStatisticsValue(
                valueId, out value, 2);
        }

        [CLSCompliant(false)]
        public static bool AdiGetStatisticsValue(StatisticsValue valueId, out uint value)
        {
            return AdiLib.NativeMethods.AdiGetStatisticsValue(
                valueId, out value, 4);
        }

        public static bool AdiGetStatisticsValue(StatisticsValue valueId, out short value)
        {
            return AdiLib.NativeMethods.AdiGetStatisticsValue(
                valueId, out value, 2);
        }

        public static bool AdiGetStatisticsValue(StatisticsValue valueId, out int value)
        {
            return AdiLib.NativeMethods.AdiGetStatisticsValue(
                valueId, out value, 4);
        }

        public static bool AdiGetStatisticsValue(StatisticsValue valueId, out float value)
        {
            return AdiLib.NativeMethods.AdiGetStatisticsValue(
                valueId, out value, 4);
        }

        /// <summary>
        /// All four user logo overloads are error-flagged. Each assigns a fixed default (0, null or
        /// VesaMode.None) only so that its out parameter is set.
        /// </summary>
        [Obsolete("This function is no longer supported.", true)]
        public static bool AdiGetUserlogoValue(UserlogoValue valueId, out short value)
        {
            value = 0;
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiGetUserlogoValue(UserlogoValue valueId, out int value)
        {
            value = 0;
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiGetUserlogoValue(UserlogoValue valueId, out string value)
        {
            value = null;
            return false;
        }

        [Obsolete("This method is no longer supported.", true)]
        public static bool AdiGetUserlogoValue(UserlogoValue valueId, out VesaMode value)
        {
            value = VesaMode.None;
            return false;
        }

        /// <summary>
        /// Adds a ModuleNumber to the device download. The callback and param are forwarded
        /// untouched, as in AdiDownloadFile.
        /// </summary>
        public static bool AdiDownloadModuleFile(string fileName, ModuleDataType dataType, ModuleNumber moduleNumber, AdiDownloadCallback callback, IntPtr param)
        {
            return AdiLib.NativeMethods.AdiDownloadModuleFile(fileName, dataType, moduleNumber, callback, param);
        }

        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out string value)
        {
            // Module values are addressed by module and item number. Both are forwarded unchecked
            // against MaxModules and MaxItems, and this string uses the same 40-character buffer,
            // 82 bytes, as the factory string getter.
            var buffer = new System.Text.StringBuilder(40);
            if (AdiLib.NativeMethods.AdiGetModuleFactoryValue(
                valueId, moduleNumber, itemNumber, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            value = null;
            return false;
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out ushort value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFactoryValue(
                valueId, moduleNumber, itemNumber, out value, 2);
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFactoryValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out short value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFactoryValue(
                valueId, moduleNumber, itemNumber, out value, 2);
        }

        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, out int value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFactoryValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue valueId, ModuleNumber moduleNumber, byte itemNumber, byte[] buffer)
        {
            // The null check comes before the call, and buffer.Length sets how many bytes the
            // library may write for this module item.
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            return AdiLib.NativeMethods.AdiGetModuleFactoryValue(
                valueId, moduleNumber, itemNumber, buffer, buffer.Length);
        }

        public static bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out short value)
        {
            // The module fan getters pass 2 bytes for short and FanState, 1 for bool, 4 for int,
            // uint and float, and 16 for FanLog.
            return AdiLib.NativeMethods.AdiGetModuleFanValue(
                valueId, moduleNumber, itemNumber, out value, 2);
        }

        public static bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFanValue(
                valueId, moduleNumber, itemNumber, out value, 1);
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFanValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out int value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFanValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out float value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFanValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out FanLog value)
        {
            // The 16 is a literal, not Marshal.SizeOf of FanLog, so it does not follow any change
            // to that type's layout.
            return AdiLib.NativeMethods.AdiGetModuleFanValue(
                valueId, moduleNumber, itemNumber, out value, 16);
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleFanValue(ModuleFanValue valueId, ModuleNumber moduleNumber, byte itemNumber, out FanState value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFanValue(
                valueId, moduleNumber, itemNumber, out value, 2);
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleFanValueEx(ModuleFanValueEx valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value1, out float value2)
        {
            // The Ex form returns two values from one call, each with its own size: 4 bytes for
            // the uint and 4 for the float.
            return AdiLib.NativeMethods.AdiGetModuleFanValueEx(
                valueId, moduleNumber, itemNumber, out value1, 4, out value2, 4);
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleFanValueEx(ModuleFanValueEx valueId, ModuleNumber moduleNumber, byte itemNumber, out short value1, out FanState value2)
        {
            // This Ex overload pairs a 2-byte short with a 2-byte FanState. The overload is chosen
            // by the two out types together.
            return AdiLib.NativeMethods.AdiGetModuleFanValueEx(
                valueId, moduleNumber, itemNumber, out value1, 2, out value2, 2);
        }

        public static bool AdiGetModuleFirmwareValue(ModuleFirmwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, out string value)
        {
            // The module firmware string uses the 32-character buffer, so 66 bytes are passed.
            var buffer = new System.Text.StringBuilder(LedMatrixSize);
            if (AdiLib.NativeMethods.AdiGetModuleFirmwareValue(
                valueId, moduleNumber, itemNumber, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            value = null;
            return false;
        }

        public static bool AdiGetModuleFirmwareValue(ModuleFirmwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, out int value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFirmwareValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetModuleFirmwareValue(ModuleFirmwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetModuleFirmwareValue(
                valueId, moduleNumber, itemNumber, out value, 1);
        }

        public static bool AdiGetModuleHardwareValue(ModuleHardwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetModuleHardwareValue(
                valueId, moduleNumber, itemNumber, out value, 1);
        }

        /// <summary>
        /// Writes a bool for one module item from a local copy passed by ref, with a size of 1.
        /// </summary>
        public static bool AdiSetModuleHardwareValue(ModuleHardwareValue valueId, ModuleNumber moduleNumber, byte itemNumber, bool value)
        {
            return AdiLib.NativeMethods.AdiSetModuleHardwareValue(
                valueId, moduleNumber, itemNumber, ref value, 1);
        }

        /// <summary>
        /// A module name is addressed by module number alone, without an item number. It uses the
        /// 32-character buffer.
        /// </summary>
        public static bool AdiGetModuleName(ModuleNumber moduleNumber, out string value)
        {
            var buffer = new System.Text.StringBuilder(LedMatrixSize);
            if (AdiLib.NativeMethods.AdiGetModuleName(
                moduleNumber, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            value = null;
            return false;
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleStatisticsValue(ModuleStatisticsValue valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value)
        {
            // The module statistics getters request 4 bytes for each of uint, int and float.
            return AdiLib.NativeMethods.AdiGetModuleStatisticsValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetModuleStatisticsValue(ModuleStatisticsValue valueId, ModuleNumber moduleNumber, byte itemNumber, out int value)
        {
            return AdiLib.NativeMethods.AdiGetModuleStatisticsValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetModuleStatisticsValue(ModuleStatisticsValue valueId, ModuleNumber moduleNumber, byte itemNumber, out float value)
        {
            return AdiLib.NativeMethods.AdiGetModuleStatisticsValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleStatisticsValueEx(ModuleStatisticsValueEx valueId, ModuleNumber moduleNumber, byte itemNumber, out uint value1, out float value2)
        {
            // Returns a uint and a float from one call, with 4 bytes for each.
            return AdiLib.NativeMethods.AdiGetModuleStatisticsValueEx(
                valueId, moduleNumber, itemNumber, out value1, 4, out value2, 4);
        }


        public static bool AdiGetModuleTemperatureValue(ModuleTemperatureValue valueId, ModuleNumber moduleNumber, byte itemNumber, out float value)
        {
            // The module temperature getters request 4 bytes for float and 1 for bool. The state
            // and log overloads below request 2 and 20 bytes.
            return AdiLib.NativeMethods.AdiGetModuleTemperatureValue(
                valueId, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetModuleTemperatureValue(ModuleTemperatureValue valueId, ModuleNumber moduleNumber, byte itemNumber, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetModuleTemperatureValue(
                valueId, moduleNumber, itemNumber, out value, 1);
        }

        /// <summary>
        /// Upload counterpart of AdiDownloadModuleFile, with the callback and param passed through.
        /// </summary>
        public static bool AdiUploadModuleFile(string fileName, ModuleDataType dataType, ModuleNumber moduleNumber, AdiUploadCallback callback, IntPtr param)
        {
            return AdiLib.NativeMethods.AdiUploadModuleFile(fileName, dataType, moduleNumber, callback, param);
        }

        public static bool AdiGetModuleTemperatureValue(ModuleTemperatureValue valueId, ModuleNumber moduleNumber, byte itemNumber, out TemperatureState value)
        {
            return AdiLib.NativeMethods.AdiGetModuleTemperatureValue(
                valueId, moduleNumber, itemNumber, out value, 2);
        }

        [CLSCompliant(false)]
        public static bool AdiGetModuleTemperatureValue(ModuleTemperatureValue valueId, ModuleNumber moduleNumber, byte itemNumber, out TemperatureLog value)
        {
            // The 20 is a literal byte count for TemperatureLog, set here rather than taken from
            // the type's marshaled size.
            return AdiLib.NativeMethods.AdiGetModuleTemperatureValue(
                valueId, moduleNumber, itemNumber, out value, 20);
        }

        public static bool AdiGetModuleTemperatureValueEx(ModuleTemperatureValueEx valueId, ModuleNumber moduleNumber, byte itemNumber, out float value1, out TemperatureState value2)
        {
            // A float temperature of 4 bytes and a TemperatureState of 2 bytes come back together
            // from one call.
            return AdiLib.NativeMethods.AdiGetModuleTemperatureValueEx(
                valueId, moduleNumber, itemNumber, out value1, 4, out value2, 2);
        }

        /// <summary>
        /// Panel module calls add a panel number byte in front of the PanelModuleNumber. Neither is
        /// checked against MaxPanels or MaxPanelModules here.
        /// </summary>
        public static bool AdiDownloadPanelModuleFile(string fileName, ModuleDataType dataType, byte panelNumber, PanelModuleNumber moduleNumber, AdiDownloadCallback callback, IntPtr param)
        {
            return AdiLib.NativeMethods.AdiDownloadPanelModuleFile(fileName, dataType, panelNumber, moduleNumber, callback, param);
        }

        public static bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out string value)
        {
            // The same 40-character factory string buffer, 82 bytes, as the system-level module
            // form.
            var buffer = new System.Text.StringBuilder(40);
            if (AdiLib.NativeMethods.AdiGetPanelModuleFactoryValue(
                valueId, panelNumber, moduleNumber, itemNumber, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            value = null;
            return false;
        }

        [CLSCompliant(false)]
        public static bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out ushort value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleFactoryValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 2);
        }

        [CLSCompliant(false)]
        public static bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out uint value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleFactoryValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out short value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleFactoryValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 2);
        }

        public static bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out int value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleFactoryValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetPanelModuleFactoryValue(ModuleFactoryValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, byte[] buffer)
        {
            // Null throws before the call. Otherwise the array length is the size for this panel's
            // module item.
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            return AdiLib.NativeMethods.AdiGetPanelModuleFactoryValue(
                valueId, panelNumber, moduleNumber, itemNumber, buffer, buffer.Length);
        }

        public static bool AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out string value)
        {
            // The panel module firmware string uses the 32-character buffer, so 66 bytes are
            // passed.
            var buffer = new System.Text.StringBuilder(LedMatrixSize);
            if (AdiLib.NativeMethods.AdiGetPanelModuleFirmwareValue(
                valueId, panelNumber, moduleNumber, itemNumber, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            value = null;
            return false;
        }

        public static bool AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out int value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleFirmwareValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleFirmwareValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 1);
        }

        public static bool AdiGetPanelModuleHardwareValue(ModuleHardwareValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out bool value)
        {
            // A bool for one panel module item, read as 1 byte.
            return AdiLib.NativeMethods.AdiGetPanelModuleHardwareValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 1);
        }

        public static bool AdiGetPanelModuleName(byte panelNumber, PanelModuleNumber moduleNumber, out string value)
        {
            // Addressed by panel and module number, with no item number. The 32-character buffer
            // is used.
            var buffer = new System.Text.StringBuilder(LedMatrixSize);
            if (AdiLib.NativeMethods.AdiGetPanelModuleName(
                panelNumber, moduleNumber, buffer, (buffer.Capacity + 1) * 2))
            {
                value = buffer.ToString();
                return true;
            }

            value = null;
            return false;
        }

        [CLSCompliant(false)]
        public static bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out uint value)
        {
            // The panel module statistics getters request 4 bytes for uint, int and float, and the
            // Ex form asks for two 4-byte values.
            return AdiLib.NativeMethods.AdiGetPanelModuleStatisticsValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out int value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleStatisticsValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out float value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleStatisticsValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 4);
        }

        [CLSCompliant(false)]
        public static bool AdiGetPanelModuleStatisticsValueEx(ModuleStatisticsValueEx valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out uint value1, out float value2)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleStatisticsValueEx(
                valueId, panelNumber, moduleNumber, itemNumber, out value1, 4, out value2, 4);
        }

        public static bool AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out float value)
        {
            // The panel module temperature getters mirror the module ones: 4 bytes for float, 1
            // for bool, 2 for TemperatureState and 20 for TemperatureLog.
            return AdiLib.NativeMethods.AdiGetPanelModuleTemperatureValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 4);
        }

        public static bool AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out bool value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleTemperatureValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 1);
        }

        public static bool AdiUploadPanelModuleFile(string fileName, ModuleDataType dataType, byte panelNumber, PanelModuleNumber moduleNumber, AdiUploadCallback callback, IntPtr param)
        {
            return AdiLib.NativeMethods.AdiUploadPanelModuleFile(fileName, dataType, panelNumber, moduleNumber, callback, param);
        }

        public static bool AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out TemperatureState value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleTemperatureValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 2);
        }

        [CLSCompliant(false)]
        public static bool AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out TemperatureLog value)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleTemperatureValue(
                valueId, panelNumber, moduleNumber, itemNumber, out value, 20);
        }

        public static bool AdiGetPanelModuleTemperatureValueEx(ModuleTemperatureValueEx valueId, byte panelNumber, PanelModuleNumber moduleNumber, byte itemNumber, out float value1, out TemperatureState value2)
        {
            return AdiLib.NativeMethods.AdiGetPanelModuleTemperatureValueEx(
                valueId, panelNumber, moduleNumber, itemNumber, out value1, 4, out value2, 2);
        }

        public static bool AdiRestoreDefaultSettings()
        {
            // Takes no arguments. Its effect and its result both come entirely from the library
            // call.
            return AdiLib.NativeMethods.AdiRestoreDefaultSettings();
        }

        public static bool AdiWaitForTouchEvent()
        {
            // Adds no timeout of its own, so the caller waits for as long as the library call
            // takes before getting the bool. The X form does the same for one connection handle.
            return AdiLib.NativeMethods.AdiWaitForTouchEvent();
        }

        public static bool AdiXWaitForTouchEvent(IntPtr adiConnection)
        {
            return AdiLib.NativeMethods.AdiXWaitForTouchEvent(adiConnection);
        }

        [CLSCompliant(false)]
        public static bool AdiEnableTi(bool enable, AdiTiFlags flag)
        {
            // The enable flag and the AdiTiFlags value go through together, with no conversion of
            // the flags.
            return AdiLib.NativeMethods.AdiEnableTi(enable, flag);
        }

        public static bool AdiSetLanguage(LanguageValue language)
        {
            // Maps the enum to a Windows language identifier before calling SetThreadUILanguage.
            ushort languageValue;
            switch(language)
            {
                case LanguageValue.English:
                    languageValue = 1033;
                    break;

                case LanguageValue.German:
                    languageValue = 1031;
                    break;

                // Any language value besides English and German falls back to 1033, the same
                // identifier English uses. An unlisted value therefore switches the thread to
                // English rather than failing.
                default:
                    languageValue = 1033;
                    break;
            }

            // Success means the call returned exactly the requested identifier. For example,
            // asking for German counts as success only if 1031 comes back.
            return SetThreadUILanguage(languageValue) == languageValue;
        }
    }
}
