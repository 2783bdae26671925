/*
 * Reads the 24-byte table header that follows a table section's prefix, with its first 20 bytes
 * checked against a trailing Adler32 checksum. It exposes the chunk count at offset 0 and the
 * 64-bit base offset at offset 8.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs
{
    /// <summary>
    /// EWF-E01 Table section.
    /// </summary>
    internal struct TableSection
    {
        internal readonly int TableChunkCount;
        internal readonly long TableBaseOffset;

        /// <summary>
        /// Static and shared by every instance; the fields are copied out before the constructor
        /// returns.
        /// </summary>
        private static byte[] bytes = new byte[24];

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TableSection(EWFSegmentFileReader ewfSegmentFileReader, SectionPrefix sectionPrefix)
        {
            string segmentName = sectionPrefix.SegmentName;
            long fileOffset = sectionPrefix.FileOffset;
            long sectionSize = sectionPrefix.SectionSize;
            if (!sectionPrefix.SectionType.Equals(SectionTypeValue.Table))
            {
                // Note: Values other than Table are filtered by 
                // SectionPrefix, so this should never happen. 
                throw new ApplicationException("Invalid section type");
            }

            // The section must hold at least the 76-byte prefix plus the 24-byte header.
            if (sectionSize < (24 + 76))
            {
                throw new IOException("table section chunk count size is too small " + sectionSize + " in section prefix " + sectionPrefix.ToString());
            }

            long tableContentOffset = fileOffset + 76;
            int tablesHeaderSize = 24;
            ewfSegmentFileReader.ReadAdler32(segmentName, tableContentOffset, tablesHeaderSize, bytes, 0);

            // content starts with chunk count.
            uint chunkCount = EWFSegmentFileReader.BytesToUInt(bytes, 0);
            // Counts above int.MaxValue are rejected because chunk indices are int.
            if (chunkCount > int.MaxValue)
            {
                throw new IOException("Invalid chunk count " + chunkCount + " in section prefix " + sectionPrefix.ToString());
            }
            TableChunkCount = (int) chunkCount;

            TableBaseOffset = EWFSegmentFileReader.BytesToLong(bytes, 8); 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return "TableSection: tableChunkCount: " + TableChunkCount + " tableBaseOffset: " + TableBaseOffset;
        }
    }
}
