/*
 * Opens an EWF image from its first segment and serves reads by image address. The constructor
 * normalises the file extension and checks the first segment name with the stream provider. It
 * then walks every section prefix across all segments into one list, derives the chunk size from
 * the volume section, and derives the image size from the last chunk. That list is the instance
 * handed to the chunk reader, so it must be filled before any chunk is read. ReadImageBytes splits
 * a request into chunk reads: partial chunks go through a scratch buffer, and whole chunks are
 * read straight into the caller's buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace QUABEVIK.Libewfcs
{
    /// <summary>
    /// EWF-E01 Image Reader
    /// </summary>
    public class EWFImageReader
    {
        public const string VersionDate = "20111209";

        /// <summary>
        /// Bytes per chunk: bytes per sector times sectors per chunk from the first volume section,
        /// or 32768 when there is none.
        /// </summary>
        public readonly int ChunkSize;

        /// <summary>
        /// Total image length, computed from the actual length of the last chunk.
        /// </summary>
        public readonly long ImageSize;

        private readonly IEWFSegmentStreamProvider ewfSegmentStreamProvider;

        private readonly EWFSegmentFileReader ewfSegmentFileReader;

        private readonly EWFChunkReader ewfChunkReader;

        private readonly string firstSegmentName;

        /// <summary>
        /// Filled once by LoadSectionPrefixArray, in file order, across all segments.
        /// </summary>
        private List<SectionPrefix> sectionPrefixArray = new List<SectionPrefix>();

        // should equal ChunkSize
        private byte[] tempBytes = new byte[32768];




        [MethodImpl(MethodImplOptions.NoInlining)]
        public EWFImageReader(IEWFSegmentStreamProvider ewfSegmentStreamProvider, string segmentName)
        {
            // Example: "disk.e01" becomes "disk.E01".
            segmentName = UpdateExtension(segmentName, ".e01"); 
            this.ewfSegmentStreamProvider = ewfSegmentStreamProvider;
            ewfSegmentFileReader = new EWFSegmentFileReader(ewfSegmentStreamProvider);
            // The chunk reader gets the list while it is still empty; it sees the entries once
            // LoadSectionPrefixArray fills the same instance.
            ewfChunkReader = new EWFChunkReader(ewfSegmentFileReader, sectionPrefixArray);

            // Note: Setup state to load a valid sectionPrefixArray
            if (!ewfSegmentStreamProvider.IsValidFirstSegmentName(segmentName))
            {
                throw new IOException("Invalid first EWF segment file name: " + segmentName);
            }
            firstSegmentName = segmentName;
            LoadSectionPrefixArray();

            // The chunk size must be known before the scratch buffers are resized and before
            // ReadImageSize reads the last chunk into tempBytes.
            ChunkSize = ReadChunkSize();
            tempBytes = new byte[ChunkSize];
            ewfSegmentFileReader.SetCacheSize(ChunkSize);

            ImageSize = ReadImageSize();
        }

        /// <summary>
        /// Replaces everything from the last dot with the upper-cased extension, so "a.b.c" with
        /// ".e01" gives "a.b.E01". A null or empty name, or one without a dot, comes back
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string UpdateExtension(string p_strFileName, string p_strExt)
        {
            if (string.IsNullOrEmpty(p_strFileName) == false && p_strFileName.Contains("."))
            {
                string l_strResult = p_strFileName.Substring(0, p_strFileName.LastIndexOf("."));
                l_strResult += p_strExt.ToUpper();
                p_strFileName = l_strResult;
            }

            return p_strFileName;
        }


        /// <summary>
        /// Disable Adler32 Validation.
        /// Setting DisableChecksumValidation to be true
        /// allow to open files which have a wrong checksum.
        /// </summary>
        public bool DisableAdler32Validation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.ewfSegmentFileReader.DisableAdler32Validation; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.ewfSegmentFileReader.DisableAdler32Validation = value; }
        }

        /// <summary>
        /// Returns the number of bytes copied, which stops at count or at the end of the image. The
        /// head step handles a start address that falls inside a chunk, and the loop then reads
        /// chunk by chunk. Example with ChunkSize 32768, imageAddress 40000 and count 100: the
        /// offset into chunk 1 is 7232, 100 bytes are copied from tempBytes, and the loop does not
        /// run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ReadImageBytes(long imageAddress, byte[] buffer, int offset, int count)
        {
            int bufferIndex = 0;

            int remainingChunkOffset = (int) (imageAddress % ChunkSize);
            if (remainingChunkOffset != 0)
            {
                int headChunkIndex = (int) (imageAddress/ChunkSize);
                int headChunkReadCount = this.ewfChunkReader.ReadChunk(headChunkIndex, tempBytes, 0);
                int availableBytesInHeadChunk = headChunkReadCount - remainingChunkOffset;
                int copyCount = (availableBytesInHeadChunk > count) ? count : availableBytesInHeadChunk;
                Array.Copy(tempBytes, remainingChunkOffset, buffer, offset + bufferIndex, copyCount);
                bufferIndex = copyCount;
            }

            // The ImageSize check stops at the end of the image even when count asks for more.
            while (bufferIndex < count && imageAddress + bufferIndex < ImageSize)
            {
                int chunkIndex = (int) ((imageAddress + bufferIndex)/ChunkSize);

                // A chunk that would overrun count goes through tempBytes, and only the needed
                // part is copied. Otherwise the chunk is read directly into buffer.
                if (bufferIndex + ChunkSize > count)
                {
                    // full chunk not available
                    int partialReadCount = this.ewfChunkReader.ReadChunk(chunkIndex, tempBytes, 0);
                    int availableBytesInChunk = count - bufferIndex;
                    int copyCount = (availableBytesInChunk > partialReadCount) ? partialReadCount : availableBytesInChunk;

                    Array.Copy(tempBytes, 0, buffer, offset + bufferIndex, copyCount);
                    bufferIndex += copyCount;
                }
                else
                {
                    int readCount = this.ewfChunkReader.ReadChunk(chunkIndex, buffer, offset + bufferIndex);
                    // Advances by the chunk's actual length rather than by ChunkSize.
                    bufferIndex += readCount;
                }
            }
            return bufferIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            this.ewfSegmentStreamProvider.Close();
        }

        /// <summary>
        /// The Section Prefix list is small enough to keep in RAM.
        /// If this turns out to be a problem store the prefix list 
        /// to a database file and access as needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadSectionPrefixArray()
        {
            // Each prefix's NextOffset gives the next position. Chunk indices run on across
            // segments because previousChunkCount is never reset.
            string segmentName = firstSegmentName;
            // Adjust start position for E01 segment prefix identifier, segment Number, and End Section Last
            long nextOffset = 13; // start after EVF/LVF header
            int previousChunkCount = 0;

            while (true)
            {
                SectionPrefix sectionPrefix = new SectionPrefix(ewfSegmentFileReader, segmentName, nextOffset,
                                                                    previousChunkCount);

                this.sectionPrefixArray.Add(sectionPrefix);

                nextOffset = sectionPrefix.NextOffset;
                previousChunkCount = sectionPrefix.NextChunkIndex;
                // A Next section switches to the following segment and restarts at offset 13,
                // replacing the NextOffset taken above.
                if (sectionPrefix.SectionType == SectionTypeValue.Next)
                {
                    // move to the next segment file
                    segmentName = this.ewfSegmentStreamProvider.GetNextSegmentName(segmentName);
                    nextOffset = 13; // start after EVF/LVF header
                }

                // Only a Done section ends the walk; apart from an exception, the loop has no
                // other exit.
                if (sectionPrefix.SectionType == SectionTypeValue.Done)
                {
                    break;
                }
            }
        }


        /// <summary>
        /// Example: 512 bytes per sector and 64 sectors per chunk give 32768.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadChunkSize()
        {
            int chunkSize;

            SectionPrefix volumeSectionPrefix = GetFirstTypedSectionPrefix(SectionTypeValue.Volume);
            if (volumeSectionPrefix != null)
            {
                VolumeSection volumeSection = new VolumeSection(this.ewfSegmentFileReader, volumeSectionPrefix);
                chunkSize = volumeSection.BytesPerSector*volumeSection.SectorsPerChunk;
                Trace.TraceInformation("EWFImageReader.ReadChunkSize Chunk size: {0}", chunkSize);
            }
            else
            {
                // default chunk size to EWF standard
                chunkSize = 32768;
                Trace.TraceInformation("EWFImageReader.ReadChunkSize: This media image has no Volume Section.");
            }

            return chunkSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private long ReadImageSize()
        {
            if (this.sectionPrefixArray.Count == 0)
            {
                throw new IOException("No Section Prefix entries.");
            }
            long imageSize;
            SectionPrefix sectionPrefix = this.sectionPrefixArray[this.sectionPrefixArray.Count - 1];
            // The last entry is the Done section, whose NextChunkIndex carries over from the last
            // table, so this is the index of the final chunk. A value of -1 means no table held
            // any chunks.
            int lastChunkIndex = sectionPrefix.NextChunkIndex - 1;
            if (lastChunkIndex == -1)
            {
                throw new IOException("No image chunks.");
            }

            // The final chunk is read in full only to learn its length. Example: lastChunkIndex 9,
            // ChunkSize 32768 and readCount 1000 give 9 * 32768 + 1000 = 295912.
            int readCount = this.ewfChunkReader.ReadChunk(lastChunkIndex, tempBytes, 0);

            // lastChunkIndex points to the last whole chunk.
            // add readCount to get the imageSize.
            imageSize = (long) lastChunkIndex*ChunkSize + readCount;
            Trace.TraceInformation("EWFImageReader.ReadImageSize: lastChunkIndex: {0}, ChunkSize: {1}, last chunk length: {2}, final size: {3}", lastChunkIndex, ChunkSize, tempBytes.Length, imageSize);

            return imageSize;
        }

        /// <summary>
        /// Builds a newline-separated summary; ReadHeaderInformation inflates the header section
        /// again on every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetImageProperties()
        {
            StringBuilder stringBuilder = new StringBuilder();
            string formatString = "{0:g}";
            stringBuilder.Append("EWF segment file name: ");
            stringBuilder.Append(firstSegmentName); // First segment name
            stringBuilder.Append("\n");
            stringBuilder.Append("Image size: ");
            stringBuilder.AppendFormat(formatString, ImageSize);
            stringBuilder.Append("\n");
            stringBuilder.Append("Chunk size: " + ChunkSize.ToString("g"));
            stringBuilder.Append("\n");
            stringBuilder.Append("Volume header information:\n");
            stringBuilder.Append(ReadHeaderInformation());
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadHeaderInformation()
        {
            SectionPrefix headerSectionPrefix = GetFirstTypedSectionPrefix(SectionTypeValue.Header);
            if (headerSectionPrefix != null)
            {
                HeaderSection headerSection = new HeaderSection(this.ewfSegmentFileReader, headerSectionPrefix);
                return headerSection.HeaderText;
            }
            Trace.TraceInformation("EWFImageReader.ReadHeaderInformation: This media image has no Header Section.");
            return "This media image has no Header Section.";
        }

        /// <summary>
        /// Returns the first match in list order, so across several segments the earliest section
        /// of that type is used. Returns null when no section of that type exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SectionPrefix GetFirstTypedSectionPrefix(SectionTypeValue sectionType)
        {
            foreach (SectionPrefix sectionPrefix in this.sectionPrefixArray)
            {
                if (sectionPrefix.SectionType == sectionType)
                {
                    return sectionPrefix;
                }
            }

            return null;
        }
    }
}
