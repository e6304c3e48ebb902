/*
 * Base class for one section of the report. Each subclass writes its section through the
 * ReportWriter passed to the constructor when Create is called, and exposes Name so the generator
 * can show which section is running. Helpers cover device data: ConvertToHex formats raw bytes, or
 * the bytes of a struct, as a hex dump, and ByteToStruct reads a struct back from a byte array.
 */
#region Using Directives
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

#endregion

namespace VALVINOR.Hmi.Report.Lib
{
    /// <summary>
    /// Subclasses set Name and implement Create; the generator makes one instance per section and
    /// calls Create on it.
    /// </summary>
    internal abstract class ReportGroup
    {
        /// <summary>
        /// Writer shared by every group of one report, which the groups fill in the order the
        /// generator runs them.
        /// </summary>
        protected ReportWriter report;

        public abstract string Name { get; protected set; }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void Create();
        /// <summary>
        /// A null writer throws ArgumentNullException.
        /// </summary>
        public ReportGroup(ReportWriter report)
        {
            if (report == null)
                throw new ArgumentNullException();

            this.report = report;
        }

        /// <summary>
        /// Copies the raw memory of value into a byte array and dumps it. value is boxed and
        /// pinned, so T must be a blittable struct, and Marshal.SizeOf gives the unmanaged size
        /// used for the buffer.
        /// </summary>
        protected string ConvertToHex<T>(T value, bool showPrintable)
        {
            byte[] buffer = new byte[Marshal.SizeOf(value)];
            var handle = GCHandle.Alloc(value, GCHandleType.Pinned);
            Marshal.Copy(handle.AddrOfPinnedObject(), buffer, 0, buffer.Length);
            handle.Free();
            return ConvertToHex(buffer, showPrintable);
        }

        /// <summary>
        /// Builds a header row, then rows of 16 bytes, each a six-digit hex offset followed by the
        /// byte values. With showPrintable a text column is added, where control characters, white
        /// space and bytes of 0x80 or more show as a dot. The first 256 bytes are always shown; a
        /// trailing run of 0xFF past them, or else of 0x00, is cut and counted in a closing line.
        /// For example, 512 bytes whose last 200 are 0xFF print 312 bytes in 20 rows, then
        /// (remaining 200 bytes are FF).
        /// </summary>
        protected string ConvertToHex(byte[] rawData, bool showPrintable)
        {
            // skip all ending 0xff bytes
            int numberOf0xffBytes = 0;
            int numberOf0x00Bytes = 0;
            int length = rawData.Length;

            for (int i = rawData.Length - 1; i >= 256; i--)
            {
                if (rawData[i] != 0xff)
                    break;

                numberOf0xffBytes++;
                length = i;
            }

            // Zeros are trimmed only when no 0xFF bytes were, so at most one of the two counts is
            // non-zero.
            if (rawData.Length > 256 && numberOf0xffBytes == 0)
            {
                for (int i = rawData.Length - 1; i >= 256; i--)
                {
                    if (rawData[i] != 0x00)
                        break;

                    numberOf0x00Bytes++;
                    length = i;
                }
            }

            var result = new StringBuilder();
            var line = new StringBuilder();
            var printable = new StringBuilder();

            if (showPrintable)
                result.Append("Offset 00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F 0123456789ABCDEF");
            else
                result.Append("Offset 00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F");
            int j;
            for (j = 0; j < length; j++)
            {
                // A new row starts every 16 bytes. The previous row is flushed first, after a line
                // break, since the header is already in result.
                if (j % 16 == 0)
                {
                    if (line.Length > 0)
                    {
                        if (result.Length > 0)
                            result.Append(Environment.NewLine);
                        result.Append(line);
                        if (showPrintable)
                            result.Append(printable);
                    }

                    line.Clear();
                    line.AppendFormat("{0:X6}", j);

                    if (showPrintable)
                    {
                        printable.Clear();
                        printable.Append(" ");
                    }
                }

                line.AppendFormat(" {0:X2}", rawData[j]);
                // The text column is built even without showPrintable, but it is only appended
                // when that flag is set.
                printable.Append(Char.IsControl((char)rawData[j]) || Char.IsWhiteSpace((char)rawData[j]) || rawData[j] >= 0x80
                    ? '.'
                    : (char)rawData[j]);
            }

            if (showPrintable)
            {
                // Pads a short last line so its text column lines up; j is past its limit after
                // this and is not used again.
                while (j++ % 16 != 0)
                {
                    // For 20 bytes, j is 20 on entry and 12 padding cells are added, one for each
                    // missing byte up to 32.
                    line.Append("   ");
                }
            }

            // Flushes the last, possibly short row; when rawData is empty this adds only an empty
            // line.
            if (result.Length > 0)
                result.Append(Environment.NewLine);
            result.Append(line);
            if (showPrintable)
                result.Append(printable);

            if (numberOf0xffBytes != 0)
            {
                result.Append(Environment.NewLine);
                result.AppendFormat("(remaining {0} bytes are FF)", numberOf0xffBytes);
            }
            else if (numberOf0x00Bytes != 0)
            {
                result.Append(Environment.NewLine);
                result.AppendFormat("(remaining {0} bytes are 00)", numberOf0x00Bytes);
            }

            return result.ToString();
        }

        /// <summary>
        /// Reads a T from the start of data, which must hold at least Marshal.SizeOf of T bytes.
        /// The array is pinned only for the read.
        /// </summary>
        protected T ByteToStruct<T>(byte[] data)
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            var structure = Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            handle.Free();
            return structure;
        }
    }
}
