/*
 * Reads and checks one 76-byte section prefix, resolves its type string through a fixed table, and
 * records where the next prefix starts. Each prefix receives the running chunk count. A table
 * section therefore carries a global chunk range from ChunkIndex to NextChunkIndex, which the
 * chunk reader searches, and every other section gets an empty range at the same index. For a
 * table, the constructor also reads the table header through TableSection to get the chunk count
 * and base offset.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace QUABEVIK.Libewfcs
{
    /// <summary>
    /// Holds a Segment File Section descriptor.
    /// 
    /// A descriptor prefix is 76 bytes long:   
    /// an ASCII section type string of up to 16 bytes,
    /// a 64-bit next section offset (8 bytes),
    /// a 64-bit section size (8 bytes), plus
    /// a four byte ADLER32 checksum at the end.
    /// 
    /// The Next Section Offset sets the offset of the next prefix, 
    /// which is the end of this section. 
    /// 
    /// Strings and multi-byte sequences are stored in EWF format 
    /// which is LittleEndian.
    /// </summary>
    internal class SectionPrefix
    {
        /// <summary>
        /// Keys are the lowercase type strings as stored; matching is exact and case-sensitive,
        /// since the dictionary uses the default comparer.
        /// </summary>
        private readonly static Dictionary<string, SectionTypeValue> sectionTypeLookup = new Dictionary<string, SectionTypeValue>
                                                                                             {
                                                                                                 {"header", SectionTypeValue.Header},
                                                                                                 {"volume", SectionTypeValue.Volume},
                                                                                                 {"table", SectionTypeValue.Table},
                                                                                                 {"next", SectionTypeValue.Next},
                                                                                                 {"done", SectionTypeValue.Done},

                                                                                                 // placeholders extracted from libewf
                                                                                                 {"header2", SectionTypeValue.Header2},
                                                                                                 {"disk", SectionTypeValue.Disk},
                                                                                                 {"data", SectionTypeValue.Data},
                                                                                                 {"sectors", SectionTypeValue.Sectors},
                                                                                                 {"table2", SectionTypeValue.Table2},
                                                                                                 {"ltree", SectionTypeValue.LTree},
                                                                                                 {"digest", SectionTypeValue.Digest},
                                                                                                 {"hash", SectionTypeValue.Hash}
                                                                                             };


        internal readonly SectionTypeValue SectionType;
        internal readonly string SegmentName;
        internal readonly long FileOffset;
        internal readonly long NextOffset;
        internal readonly long SectionSize;

// Table section members that rely on Chunk Count
        internal readonly int ChunkIndex;
        /// <summary>
        /// Exclusive end of the global chunk range; equal to ChunkIndex for non-table sections.
        /// </summary>
        internal readonly int NextChunkIndex;
        internal readonly int ChunkCount;
        /// <summary>
        /// Base value from the table header, which the chunk reader adds to every chunk offset.
        /// </summary>
        internal readonly long ChunkTableBaseOffset;

        /// <summary>
        /// Shared by all instances and reused for each prefix. Values are parsed out before the
        /// constructor returns, and EWFIOException copies the bytes it reports.
        /// </summary>
        private static byte[] tempBytes = new byte[76];


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SectionPrefix(EWFSegmentFileReader ewfSegmentFileReader, string segmentName, long fileOffset,
                               int previousChunkCount)
        {
            SegmentName = segmentName;
            FileOffset = fileOffset;

            // A bad checksum or short read throws here, before any field other than SegmentName
            // and FileOffset is set.
            ewfSegmentFileReader.ReadAdler32(segmentName, fileOffset, 76, tempBytes, 0);

            // Note: prefix strings are all lowercase
            string sectionPrefixTypeString = EWFSegmentFileReader.BytesToString(tempBytes, 0, 16);
            SectionTypeValue sectionTypeValue;

            // An unknown string does not throw in TryGetValue; it leaves sectionTypeValue at the
            // enum's default, and only NotValid is rejected below.
            sectionTypeLookup.TryGetValue(sectionPrefixTypeString, out sectionTypeValue);
            SectionType = sectionTypeValue;
            if (SectionType == SectionTypeValue.NotValid)
            {
                throw new EWFIOException("Invalid section type identifier: '" + sectionPrefixTypeString + "'",
                                         SegmentName, fileOffset, tempBytes, 0, 76);
            }

            NextOffset = EWFSegmentFileReader.BytesToLong(tempBytes, 16);
            SectionSize = EWFSegmentFileReader.BytesToLong(tempBytes, 24);

            // Example: after tables totalling 100 chunks, a table of 50 gets ChunkIndex 100 and
            // NextChunkIndex 150, covering global chunks 100 to 149.
            ChunkIndex = previousChunkCount;
            if (SectionType == SectionTypeValue.Table)
            {
                // Calcualte dependent Table section members
                TableSection tableSection = new TableSection(ewfSegmentFileReader, this);
                ChunkCount = tableSection.TableChunkCount;
                NextChunkIndex = ChunkIndex + ChunkCount;
                ChunkTableBaseOffset = tableSection.TableBaseOffset;
            }
            else
            {
                NextChunkIndex = ChunkIndex;
                ChunkCount = 0;
                ChunkTableBaseOffset = 0;
            }
        }

        /// <summary>
        /// Used in exception messages; the text spans two lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            string formatString = "{0:g}";
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("SectionPrefixType ");
            stringBuilder.Append(SectionType);
            stringBuilder.Append(" of E01 Segment file ");
            stringBuilder.AppendLine(SegmentName);
            stringBuilder.Append("offset ");
            stringBuilder.AppendFormat(formatString, FileOffset);
            stringBuilder.Append(" size ");
            stringBuilder.AppendFormat(formatString, SectionSize);

            stringBuilder.Append(" chunk index ");
            stringBuilder.AppendFormat(formatString, ChunkIndex);
            stringBuilder.Append(" chunk count ");
            stringBuilder.AppendFormat(formatString, ChunkCount);

            return stringBuilder.ToString();
        }
    }
}
