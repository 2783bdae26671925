/*
 * Reads the header section's text: the zlib data after the 76-byte prefix is inflated into a 64
 * KiB buffer and decoded as UTF-8 up to the first NUL. The compressed length is the section size
 * minus the prefix, so a section under 78 bytes fails in ReadZlib.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs
{
    internal class HeaderSection
    {
        internal readonly string HeaderText;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal HeaderSection(EWFSegmentFileReader ewfSegmentFileReader, SectionPrefix sectionPrefix)
        {
            string segmentName = sectionPrefix.SegmentName;
            long fileOffset = sectionPrefix.FileOffset;
            long sectionSize = sectionPrefix.SectionSize;
            if (!(sectionPrefix.SectionType.Equals(SectionTypeValue.Header)))
            {
                // Note: Values other than Header are filtered by 
                // SectionPrefix, so this should never happen. 
                throw new ApplicationException("Invalid section type");
            }

            // The size is cast to int below, so values outside 0 to int.MaxValue are rejected
            // first.
            if (sectionSize > int.MaxValue || sectionSize < 0)
            {
                throw new IOException("Invalid Header Section size: " + sectionSize + " in section prefix " + sectionPrefix.ToString());
            }

            byte[] bytes;
            // Actual header content is appended after Section prefix
            long sectionContentOffset = fileOffset + 76;
            int compressedSize = ((int) sectionSize) - 76;
            // Fixed output capacity; the section size does not limit the inflated length.
            int uncompressedSize = 65536;
            bytes = new byte[uncompressedSize];
            int decompressedSize = ewfSegmentFileReader.ReadZlib(segmentName, sectionContentOffset, compressedSize, bytes, 0);
            HeaderText = EWFSegmentFileReader.BytesToString(bytes, 0, decompressedSize);
        }
    }
}
