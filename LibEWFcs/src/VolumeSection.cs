/*
 * Reads the volume section content after its prefix and exposes four little-endian counts from it.
 * These are the chunk count, sectors per chunk, bytes per sector and sector count, at content
 * offsets 4, 8, 12 and 16. The content is 1052 bytes, whose last 4 are the Adler32 checksum of the
 * rest. Each count is read unsigned and rejected when above int.MaxValue, because the fields are
 * int.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs
{
    internal class VolumeSection
    {
        internal readonly int VolumeChunkCount;
        /// <summary>
        /// EWFImageReader multiplies this by BytesPerSector to get the chunk size.
        /// </summary>
        internal readonly int SectorsPerChunk;
        internal readonly int BytesPerSector;
        internal readonly int SectorCount;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal VolumeSection(EWFSegmentFileReader ewfSegmentFileReader, SectionPrefix sectionPrefix)
        {
            string segmentName = sectionPrefix.SegmentName;
            long fileOffset = sectionPrefix.FileOffset;
            long sectionSize = sectionPrefix.SectionSize;
            if (!(sectionPrefix.SectionType.Equals(SectionTypeValue.Volume)))
            {
                // Note: Values other than Volume are filtered by 
                // SectionPrefix, so this should never happen. 
                throw new ApplicationException("Invalid section type");
            }

            // 1128 is the 76-byte prefix plus the 1052-byte content.
            if (sectionSize < 1128)
            {
                throw new IOException("Invalid small Volume Section size " + sectionSize + " in section prefix " + sectionPrefix);
            }

            // Actual volume content is appended after Section prefix
            long sectionOffset = fileOffset + 76;


            const int sectionContentSize = 1052;
            byte[] bytes = new byte[sectionContentSize];
            ewfSegmentFileReader.ReadAdler32(segmentName, sectionOffset, sectionContentSize, bytes, 0);
            // ignore media type tracloader first_sector uint32 cylinders
            // ignore heads preSectors offset
            uint chunkCount = EWFSegmentFileReader.BytesToUInt(bytes, 4);
            if (chunkCount > int.MaxValue)
            {
                throw new IOException("Invalid chunk count " + chunkCount + " in section prefix " + sectionPrefix);
            }
            VolumeChunkCount = (int) chunkCount;

            uint sectorsPerChunk = EWFSegmentFileReader.BytesToUInt(bytes, 8);
            if (sectorsPerChunk > int.MaxValue)
            {
                throw new IOException("Invalid sectors per chunk " + sectorsPerChunk + " in section prefix " + sectionPrefix);
            }
            SectorsPerChunk = (int) sectorsPerChunk;

            uint bytesPerSector = EWFSegmentFileReader.BytesToUInt(bytes, 12);
            if (bytesPerSector > int.MaxValue)
            {
                throw new IOException("Invalid bytes per sector " + bytesPerSector + " in section prefix " + sectionPrefix);
            }
            BytesPerSector = (int) bytesPerSector;

            uint sectorCount = EWFSegmentFileReader.BytesToUInt(bytes, 16);
            if (sectorCount > int.MaxValue)
            {
                throw new IOException("Invalid sector count " + sectorCount + " in section prefix " + sectionPrefix);
            }
            SectorCount = (int) sectorCount;
        }
    }
}
