/*
 * Reads 32-bit chunk table entries from a table section of a segment file and splits each entry
 * into a chunk offset and a compressed flag. GetChunkTableEntry keeps the table of the last
 * section it was asked for in one reusable buffer. It reloads the buffer through the
 * EWFSegmentFileReader only when a different section prefix arrives. GetChunkTable checks the
 * section size against the entry count, then reads the table either with its trailing Adler-32
 * through ReadAdler32 or without one through ReadRaw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs
{
    internal class OptimizedChunkTableReader 
    {
        /// <summary>
        /// The top bit of an entry flags a compressed chunk and the lower 31 bits hold the offset,
        /// so 0x80001234 means a compressed chunk at offset 0x1234.
        /// </summary>
        private const uint IsCompressedMask = 0x80000000;
        private const int ChunkTableOffsetEntrySize = 4;
        /// <summary>
        /// Table entries start this many bytes after the section's file offset.
        /// </summary>
        private const int SectionDataSize = 100;

        private EWFSegmentFileReader ewfSegmentFileReader;
        private SectionPrefix cachedChunkTablePrefix;
        /// <summary>
        /// 0x40000 bytes holds at most 65536 four-byte entries, or 65535 entries when the four
        /// checksum bytes must also fit.
        /// </summary>
        private byte[] cachedChunkTableBytes = new byte[0x40000];

        [MethodImpl (MethodImplOptions.NoInlining)]
        internal OptimizedChunkTableReader (EWFSegmentFileReader ewfSegmentFileReader) 
        { 
            this.ewfSegmentFileReader = ewfSegmentFileReader;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        internal long GetChunkStartOffset (SectionPrefix sectionPrefix, int chunkTableIndex) 
        {
            var entry = GetChunkTableEntry (sectionPrefix, chunkTableIndex);
            var chunkOffset = entry & 0x7fffffff;
            return chunkOffset;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        internal bool IsCompressedChunk (SectionPrefix sectionPrefix, int chunkTableIndex) 
        {
            var entry = GetChunkTableEntry (sectionPrefix, chunkTableIndex);
            var isCompressed = (entry & IsCompressedMask) != 0;
            return isCompressed;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        private uint GetChunkTableEntry (SectionPrefix sectionPrefix, int chunkTableIndex) 
        {
            // The index must lie in 0 to ChunkCount - 1, and it is checked before any table is
            // loaded.
            if (chunkTableIndex < 0 || chunkTableIndex >= sectionPrefix.ChunkCount) 
            {
                throw new IOException ("Invalid chunk index requested: " + chunkTableIndex);
            }

            if (sectionPrefix != cachedChunkTablePrefix) 
            {
                // The prefix is cleared first so that a read that throws leaves no prefix claiming
                // the half-filled buffer.
                cachedChunkTablePrefix = null;
                GetChunkTable (ewfSegmentFileReader, sectionPrefix, cachedChunkTableBytes);
                cachedChunkTablePrefix = sectionPrefix;
            }

            var entry =  EWFSegmentFileReader.BytesToUInt (cachedChunkTableBytes, chunkTableIndex * ChunkTableOffsetEntrySize);
            return entry;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        private void GetChunkTable (EWFSegmentFileReader ewfSegmentFileReader, SectionPrefix sectionPrefix, byte[] bytes) 
        {
            var segmentName = sectionPrefix.SegmentName;
            var fileOffset = sectionPrefix.FileOffset;
            var sectionSize = sectionPrefix.SectionSize;
            var chunkCount = sectionPrefix.ChunkCount;
            if (sectionPrefix.SectionType != SectionTypeValue.Table) 
            {
                throw new ApplicationException ("Invalid section type");
            }

            if (chunkCount < 0 || (long) chunkCount * ChunkTableOffsetEntrySize > bytes.Length) 
            {
                throw new IOException ("invalid chunk count for chunk table: " + chunkCount + " in section prefix " + sectionPrefix);
            }

            // For ten entries the minimum size is 100 + 40 = 140 bytes. Exactly 140 means there is
            // no checksum, 144 or more means a checksum follows, and 141 to 143 fall through to
            // the final exception.
            if (sectionSize < SectionDataSize + chunkCount * ChunkTableOffsetEntrySize) 
            {
                throw new IOException ("table section chunk table size is too small" + sectionSize + " in section prefix " + sectionPrefix);
            }
            var chunkTableFileBytesOffset = fileOffset + SectionDataSize;

            if (sectionSize >= SectionDataSize + (chunkCount * ChunkTableOffsetEntrySize) + 4) 
            {
                // Standard EWF chunk table: contains chunkTable data followed by an Adler32:
                var tableBytesToRead = chunkCount * ChunkTableOffsetEntrySize + 4;
                if (tableBytesToRead > bytes.Length) 
                {
                    throw new IOException ("invalid chunk count for chunk table: " + chunkCount + " in section prefix " + sectionPrefix);
                }
                ewfSegmentFileReader.ReadAdler32 (segmentName, chunkTableFileBytesOffset, tableBytesToRead, bytes, 0);
                // Larger sections are still accepted: only the entries plus four checksum bytes
                // are read, and the surplus is only traced.
                if (sectionSize != SectionDataSize + (chunkCount * ChunkTableOffsetEntrySize) + 4) 
                {
                    System.Diagnostics.Trace.TraceInformation ("OptimizedChunkTableReader.ChunkTable: Note: E01 Segment file " + segmentName + " chunk table contains extra bytes at section " + sectionPrefix);
                }
            } 
            else if (sectionSize == SectionDataSize + (chunkCount * ChunkTableOffsetEntrySize)) 
            {
                var tableBytesToRead = chunkCount * ChunkTableOffsetEntrySize;
                ewfSegmentFileReader.ReadRaw (segmentName, chunkTableFileBytesOffset, tableBytesToRead, bytes, 0);
                System.Diagnostics.Trace.TraceInformation ("OptimizedChunkTableReader.ChunkTable: Note: E01 Segment file " + segmentName + " does not use an offset array Adler32 checksum at section " + sectionPrefix);
            } 
            else 
            {
                throw new IOException ("invalid table section size for chunk table: " + sectionSize + " in section prefix " + sectionPrefix);
            }        
        }
    }
}
