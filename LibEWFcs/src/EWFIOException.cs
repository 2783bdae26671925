/*
 * An IOException that records the segment file, the file offset and a copy of the bytes involved.
 * Its message ends with a line of printable characters and a line of hex for those bytes. The
 * public constructor copies the given slice first and then chains to the private one, which builds
 * the message from that copy.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace QUABEVIK.Libewfcs
{
    /// <summary>
    /// EWF IO Exception
    /// </summary>
    public class EWFIOException : IOException
    {
        public readonly string File;
        public readonly long Address;
        /// <summary>
        /// Holds the copy made by CopyBytes, never the caller's array.
        /// </summary>
        public readonly byte[] Bytes;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EWFIOException(string message, string file, long address, byte[] bytes, int offset, int count)
            : this(message, file, address, CopyBytes(bytes, offset, count))
        {
        }

        /// <summary>
        /// Passes the full copy length as maxCount, so every copied byte appears in the message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EWFIOException(string message, string file, long address, byte[] bytes)
            : base(DumpBytes(message + " in file " + file + " at address " + address, bytes, bytes.Length))
        {
            File = file;
            Address = address;
            Bytes = bytes;
        }

        /// <summary>
        /// The copy lets the exception keep its bytes when the caller reuses its buffer afterwards,
        /// as the static read buffers in SectionPrefix and TableSection are reused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] CopyBytes(byte[] bytes, int offset, int count)
        {
            byte[] copy = new byte[count];
            Array.Copy(bytes, offset, copy, 0, count);
            return copy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DumpBytes(string message, byte[] bytes, int maxCount)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(message);
            stringBuilder.AppendLine(", size: " + bytes.Length);
            int index;
            byte value;
            // At most maxCount bytes are dumped; a larger maxCount is clamped to the array length.
            int maxIndex = (maxCount < bytes.Length) ? maxCount : bytes.Length;
            for (index = 0; index < maxIndex; index++)
            {
                value = bytes[index];
                // Only printable ASCII, 32 through 126, is shown as a character; every other byte
                // prints as a dot.
                if (((31 < value) && (value < 127)))
                {
                    stringBuilder.Append((char) value);
                }
                else
                {
                    stringBuilder.Append(".");
                }
            }
            stringBuilder.Append("\n");
            for (index = 0; index < maxIndex; index++)
            {
                value = bytes[index];
                stringBuilder.AppendFormat("{0:x2} ", value);
            }
            stringBuilder.Append("\n");
            return stringBuilder.ToString();
        }
    }
}
