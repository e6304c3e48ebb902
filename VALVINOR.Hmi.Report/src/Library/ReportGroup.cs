/*
 * Defines the base for report sections: each subclass supplies a Name and a Create method that
 * writes through the ReportWriter given to the constructor. The constructor also asks the hardware
 * for its panel count. Static helpers format raw bytes or marshaled structures as an
 * offset-labeled hex dump, and map byte arrays back onto structures.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Hmi.Report.Library
{
  internal abstract class ReportGroup
  {
    /// <summary>
    /// Writer that subclasses use in Create; the constructor rejects null, so it is always set.
    /// </summary>
    protected ReportWriter report;

    public abstract String Name { get; protected set; }
    public Boolean AutomationPanelsSupported { get; private set; } = true;

    public ReportGroup(ReportWriter report)
    {
      this.report = report ?? throw new ArgumentNullException(nameof(report));

      // A failed query and a count of zero are treated alike, so AutomationPanelsSupported stays
      // true only when the hardware reports at least one panel.
      if (!NativeMethods.AdiGetHardwareValue(HardwareValue.NumberOfSupportedPanels, out Byte value) || value == 0)
      {
        AutomationPanelsSupported = false;
      }
    }

    public abstract void Create();

    /// <summary>
    /// Reads Marshal.SizeOf(value) bytes from the pinned object's address, then formats them with
    /// the byte-array overload.
    /// </summary>
    protected static String ConvertToHex<T>(T value, Boolean showPrintable)
    {
      Byte[] rawData = new Byte[Marshal.SizeOf(value)];
      GCHandle handle = GCHandle.Alloc(value, GCHandleType.Pinned);
      Marshal.Copy(handle.AddrOfPinnedObject(), rawData, 0, rawData.Length);
      handle.Free();

      return ConvertToHex(rawData, showPrintable);
    }

    /// <summary>
    /// Writes a header row, then one row per 16 bytes, each starting with a six-digit hex offset
    /// such as 000020 for byte 32.
    /// </summary>
    protected static String ConvertToHex(Byte[] rawData, Boolean showPrintable)
    {
      Int32 numberOf0xffBytes = 0;
      Int32 numberOf0x00Bytes = 0;
      Int32 length = rawData.Length;
      // Only data longer than 256 bytes is trimmed, and trimming stops at offset 256. Example: 300
      // bytes whose last 20 are FF print 280 bytes plus the note about 20 remaining FF bytes.
      if (length > 256)
      {
        for (Int32 i = length - 1; i >= 256; i--)
        {
          if (rawData[i] != 0xFF)
          {
            break;
          }

          numberOf0xffBytes++;
          length = i;
        }
      }
      // A trailing run of 00 bytes is trimmed only when no FF run was cut, so at most one kind of
      // tail is summarized.
      if (length > 256 && numberOf0xffBytes == 0)
      {
        for (Int32 i = length - 1; i >= 256; i--)
        {
          if (rawData[i] != 0x00)
          {
            break;
          }

          numberOf0x00Bytes++;
          length = i;
        }
      }

      StringBuilder result = new StringBuilder();
      StringBuilder line = new StringBuilder();
      StringBuilder chars = new StringBuilder();
      if (showPrintable)
      {
        result.Append("Offset 00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F 0123456789ABCDEF");
      }
      else
      {
        result.Append("Offset 00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F");
      }
      Int32 j;
      for (j = 0; j < length; j++)
      {
        if (j % 16 == 0)
        {
          if (line.Length > 0)
          {
            if (result.Length > 0)
            {
              result.Append(Environment.NewLine);
            }
            result.Append(line);
            if (showPrintable)
            {
              result.Append(chars);
            }
          }
          line.Clear();
          line.AppendFormat(CultureInfo.CurrentCulture, "{0:X6}", j);
          if (showPrintable)
          {
            chars.Clear();
            chars.Append(' ');
          }
        }
        line.AppendFormat(CultureInfo.CurrentCulture, " {0:X2}", rawData[j]);
        // Control characters, whitespace and bytes of 0x80 or above show as a dot, so the ASCII
        // column keeps one character per byte.
        chars.Append(Char.IsControl((Char)rawData[j]) || Char.IsWhiteSpace((Char)rawData[j]) || rawData[j] >= 0x80 ? '.' : (Char)rawData[j]);
      }
      if (showPrintable)
      {
        // Pads the unfinished last row with three spaces per missing byte so its ASCII column
        // lines up. For 20 bytes, offsets 20 through 31 add 12 pads, and a full final row adds
        // none.
        while (j++ % 16 != 0)
        {
          line.Append("   ");
        }
      }
      // Flushes the last row, which the loop never writes because it emits a row only when the
      // next one starts.
      if (result.Length > 0)
      {
        result.Append(Environment.NewLine);
      }
      result.Append(line);
      if (showPrintable)
      {
        result.Append(chars);
      }
      if (numberOf0xffBytes != 0)
      {
        result.Append(Environment.NewLine);
        result.AppendFormat(CultureInfo.CurrentCulture, "(remaining {0} bytes are FF)", numberOf0xffBytes);
      }
      else if (numberOf0x00Bytes != 0)
      {
        result.Append(Environment.NewLine);
        result.AppendFormat(CultureInfo.CurrentCulture, "(remaining {0} bytes are 00)", numberOf0x00Bytes);
      }

      return result.ToString();
    }

    /// <summary>
    /// Pins the array so its address stays fixed while PtrToStructure builds a T from the bytes at
    /// its start.
    /// </summary>
    protected static T ByteToStruct<T>(Byte[] data)
    {
      GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
      T result = Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
      handle.Free();
      return result;
    }
  }
}
