/*
 * Maps a global chunk index to bytes of image data. GetChunkIndexedSectionPrefix picks the table
 * section whose chunk range holds the index, and it caches the last match so reads within one
 * table skip the list scan. ReadChunk takes the chunk's start from the chunk table reader. It
 * takes the chunk's end from the next chunk's start or, for the last chunk of a table, from the
 * end of the section that contains the start. It then either inflates that byte range or reads it
 * raw with its trailing Adler32 checksum. The section list is the same instance the image reader
 * fills, so it must be loaded before the first read.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs
{
    /// <summary>
    /// EWF-E01 Compressed Chunk Reader.
    /// </summary>
    internal class EWFChunkReader
    {
        private readonly EWFSegmentFileReader ewfSegmentFileReader;
        
        /// <summary>
        /// Shared with the image reader and scanned in list order, so the first matching entry
        /// wins.
        /// </summary>
        private readonly List<SectionPrefix> sectionPrefixArray;

        /// <summary>
        /// Last section found by GetChunkIndexedSectionPrefix. It is null until the first lookup
        /// and is replaced each time a lookup misses it.
        /// </summary>
        private SectionPrefix cachedChunkIndexedSectionPrefix;

        private readonly OptimizedChunkTableReader optimizedChunkTableReader;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal EWFChunkReader(EWFSegmentFileReader ewfSegmentFileReader, List<SectionPrefix> sectionPrefixArray)
        {
            this.ewfSegmentFileReader = ewfSegmentFileReader;
            this.sectionPrefixArray = sectionPrefixArray;
            this.optimizedChunkTableReader = new OptimizedChunkTableReader(ewfSegmentFileReader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int ReadChunk(int chunkIndex, byte[] bytes, int offset)
        {
            // Note: In the general case, chunkIndex is named globalChunkIndex
            //       and is greater than zero, pointing to a chunk in any segment of segmented image.
            SectionPrefix chunkIndexedSectionPrefix = GetChunkIndexedSectionPrefix(chunkIndex);

            string segmentName = chunkIndexedSectionPrefix.SegmentName;
            long tableBaseOffset = chunkIndexedSectionPrefix.ChunkTableBaseOffset;
            // A non-zero base is only traced here; it is still added to every table offset below.
            if (tableBaseOffset != 0)
            {
                Trace.TraceInformation("EWFChunkReader.ReadChunk non-zero tableBaseOffset: {0}", tableBaseOffset);
            }

            // zero-based chunk index within the table section
            int sectionChunkIndex = chunkIndex - chunkIndexedSectionPrefix.ChunkIndex;

            // get SegmentFile offset
            long relativeSegmentOffset = this.optimizedChunkTableReader.GetChunkStartOffset(chunkIndexedSectionPrefix, sectionChunkIndex);
            bool isChunkCompressed = this.optimizedChunkTableReader.IsCompressedChunk(chunkIndexedSectionPrefix, sectionChunkIndex);


            // Note: Uncompressed Image Chunk data include the 4-byte Adler32 checksum
            if (isChunkCompressed == false)
            {
                Trace.TraceInformation("EWFChunkReader.ReadChunk: No compression at index {0}", chunkIndex.ToString("G"));
            }


            long segmentOffset = relativeSegmentOffset + tableBaseOffset;

            // Determine compressed chunk size

            long pastChunkAddress = 0;
            // NextChunkIndex is global like chunkIndex, so this asks whether another entry of the
            // same table follows. Example: for a table with ChunkIndex 100 and NextChunkIndex 150,
            // chunk 148 takes this branch and chunk 149 takes the else branch.
            if (chunkIndex + 1 < chunkIndexedSectionPrefix.NextChunkIndex)
            {
                long relativePastSegmentOffset = this.optimizedChunkTableReader.GetChunkStartOffset(chunkIndexedSectionPrefix, sectionChunkIndex + 1);
                pastChunkAddress = relativePastSegmentOffset + tableBaseOffset;
            }
            else
            {
                // Use Next Prefix Address
                pastChunkAddress = GetNextSectionAddress(segmentName, segmentOffset);
            }

            // avoid 64 bit IO operations

            long chunkByteRange = pastChunkAddress - segmentOffset;
            // A negative range means the end lies before the start. A range above int.MaxValue
            // cannot be passed to the 32-bit read calls.
            if (chunkByteRange > int.MaxValue || chunkByteRange < 0)
            {
                throw new IOException("Invalid image chunk size at section " + chunkIndexedSectionPrefix.ToString());
            }

            int requestedChunkSize = (int) chunkByteRange;


            if (isChunkCompressed)
            {
                // Returns the inflated length, not the length of the compressed range.
                int actualChunkSize = this.ewfSegmentFileReader.ReadZlib(segmentName, segmentOffset, requestedChunkSize, bytes, offset);
                return actualChunkSize;
            }

            this.ewfSegmentFileReader.ReadAdler32(segmentName, segmentOffset, requestedChunkSize, bytes, offset);
            return requestedChunkSize - 4; // substract 4 byte Adler32 checksum
        }

        /// <summary>
        /// Finds the section of the same segment whose span strictly surrounds the address, with
        /// FileOffset and NextOffset both exclusive, and returns that NextOffset as the section's
        /// end. An address exactly at a section start matches nothing and throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private long GetNextSectionAddress(string segmentName, long segmentAddress)
        {
            foreach (SectionPrefix sectionPrefix in this.sectionPrefixArray)
            {
                if (sectionPrefix.SegmentName == segmentName
                    && sectionPrefix.FileOffset < segmentAddress
                    && sectionPrefix.NextOffset > segmentAddress)
                {
                    return sectionPrefix.NextOffset;
                }
            }
            throw new IOException("Section surrounding address " + segmentAddress.ToString("G") + " cannot be found.");
        }


        /// <summary>
        /// Ranges are half-open, from ChunkIndex inclusive to NextChunkIndex exclusive. Non-table
        /// sections have both values equal, so they never match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SectionPrefix GetChunkIndexedSectionPrefix(int chunkIndex)
        {
            if (this.cachedChunkIndexedSectionPrefix != null)
            {
                if (chunkIndex >= this.cachedChunkIndexedSectionPrefix.ChunkIndex 
                    && chunkIndex < this.cachedChunkIndexedSectionPrefix.NextChunkIndex)
                {
                    return this.cachedChunkIndexedSectionPrefix;
                }
            }

            foreach (SectionPrefix sectionPrefix in this.sectionPrefixArray)
            {
                if (chunkIndex >= sectionPrefix.ChunkIndex 
                    && chunkIndex < sectionPrefix.NextChunkIndex)
                {
                    this.cachedChunkIndexedSectionPrefix = sectionPrefix;
                    return this.cachedChunkIndexedSectionPrefix;
                }
            }
            // Reached for a negative index or one at or past the last table's NextChunkIndex.
            throw new IOException("Section for chunk index " + chunkIndex + " cannot be found.");
        }
    }
}
