/*
 * Performs low-level reads from segment streams, obtained by name from the provider. It offers
 * exact-length raw reads, reads checked against a trailing little-endian Adler32 checksum, and
 * zlib reads inflated into the caller's buffer. Compressed bytes are staged in one buffer that
 * SetCacheSize resizes together with the inflater's cache, so SetCacheSize is called with the
 * chunk size before chunk reads begin. Static helpers decode little-endian integers and
 * NUL-terminated UTF-8 strings from section bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace QUABEVIK.Libewfcs
{
    /// <summary>
    /// Read EWF-E01 from .E01 file
    /// </summary>
    internal class EWFSegmentFileReader
    {
        private readonly IEWFSegmentStreamProvider ewfSegmentStreamProvider;

        /// <summary>
        /// When true, ReadAdler32 skips both the checksum computation and the read of the trailing
        /// four bytes.
        /// </summary>
        internal bool DisableAdler32Validation = false;

        private readonly OptimizedInflater optimizedInflater = new OptimizedInflater();

        /// <summary>
        /// Sized by SetCacheSize; ReadZlib reads each compressed range into it starting at index 0.
        /// </summary>
        private byte[] compressedBytes = new byte[32768];


        // fourByteBuffer holds the 4 bytes for the LittleEndian Adler 32 checksum
        private byte[] fourByteBuffer = new byte[4];

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal EWFSegmentFileReader(IEWFSegmentStreamProvider ewfSegmentStreamProvider)
        {
            this.ewfSegmentStreamProvider = ewfSegmentStreamProvider;
        }

        /// <summary>
        /// Seeks to an absolute offset and requires a single Read call to return exactly
        /// imageReadSize bytes. Any shortfall throws, with the bytes that did arrive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadRaw(string segmentName, long segmentFileOffset, int imageReadSize, byte[] bytes, int offset)
        {
            Stream stream = this.ewfSegmentStreamProvider.GetStream(segmentName);
            stream.Seek(segmentFileOffset, SeekOrigin.Begin);
            int bytesRead = stream.Read(bytes, offset, imageReadSize);
            if (bytesRead != imageReadSize)
            {
                throw new EWFIOException("Segment File EOF read error: expected " + imageReadSize + " bytes but read " + bytesRead + " bytes", segmentName, segmentFileOffset, bytes, offset, bytesRead);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCacheSize(int cacheSize)
        {
            this.compressedBytes = new byte[cacheSize];
            this.optimizedInflater.SetCacheSize(cacheSize);
        }

        /// <summary>
        /// imageReadSize includes the trailing checksum, so only imageReadSize - 4 bytes land in
        /// bytes. Example: a 76-byte prefix yields 72 content bytes, checked against the 4 bytes at
        /// file offset + 72.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadAdler32(string segmentName, long segmentFileOffset, int imageReadSize, byte[] bytes, int offset)
        {
            if (imageReadSize < 4)
            {
                throw new EWFIOException("Invalid minimum bytes for ReadAdler32: " + imageReadSize, segmentName,
                                         segmentFileOffset, bytes, 0, 0);
            }

            // Size without trailing checksum
            int contentReadSize = imageReadSize - 4;

            ReadRaw(segmentName, segmentFileOffset, contentReadSize, bytes, offset);


            // Calculate the actual checksum and compare it with the trailing checksum
            if (!DisableAdler32Validation)
            {
                uint calculatedChecksum = GetAdler32Checksum(bytes, offset, contentReadSize);

                // read trailing checksum after raw bytes
                long trailingChecksumSegmentFileOffset = segmentFileOffset + contentReadSize;
                // The checksum goes into a separate buffer, so the caller's array past the content
                // is left untouched.
                ReadRaw(segmentName, trailingChecksumSegmentFileOffset, 4, this.fourByteBuffer, 0);
                uint expectedChecksum = EWFSegmentFileReader.BytesToUInt(this.fourByteBuffer, 0);

                if (calculatedChecksum != expectedChecksum)
                {
                    throw new EWFIOException(
                        "Invalid Adler32 checksum: Calculated value " + calculatedChecksum.ToString("x") +
                        " is not equal to expected value " + expectedChecksum.ToString("x") + ".", segmentName,
                        segmentFileOffset, bytes, offset, contentReadSize);
                }
            }
        }

        /// <summary>
        /// Adler32: sum1 starts at 1 and sum2 adds sum1 after each byte, both reduced modulo 65521.
        /// The result puts sum2 in the high 16 bits and sum1 in the low 16. The main loop takes 16
        /// bytes per step while at least 16 remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private uint GetAdler32Checksum(byte[] bytes, int offset, int count)
        {
            uint sum1 = 1;
            uint sum2 = 0;
            int n;
            // The modulus is applied periodically so that sum1 and sum2 cannot overflow.

            // Process max manageable never overflow size as a 16 word block, then cap with modulus
            int i;
            // When count is under 16, loopCount is negative, so the block loop is skipped and i
            // stays at offset for the tail loop.
            int loopCount = count - 16;
            for (i = offset; i <= (offset + loopCount); i+= 16)
            {
                    sum1 += bytes[i + 0];
                    sum2 += sum1;

                    sum1 += bytes[i + 1];
                    sum2 += sum1;

                    sum1 += bytes[i + 2];
                    sum2 += sum1;

                    sum1 += bytes[i + 3];
                    sum2 += sum1;

                    sum1 += bytes[i + 4];
                    sum2 += sum1;

                    sum1 += bytes[i + 5];
                    sum2 += sum1;

                    sum1 += bytes[i + 6];
                    sum2 += sum1;

                    sum1 += bytes[i + 7];
                    sum2 += sum1;

                    sum1 += bytes[i + 8];
                    sum2 += sum1;

                    sum1 += bytes[i + 9];
                    sum2 += sum1;

                    sum1 += bytes[i + 10];
                    sum2 += sum1;

                    sum1 += bytes[i + 11];
                    sum2 += sum1;

                    sum1 += bytes[i + 12];
                    sum2 += sum1;

                    sum1 += bytes[i + 13];
                    sum2 += sum1;

                    sum1 += bytes[i + 14];
                    sum2 += sum1;

                    sum1 += bytes[i + 15];
                    sum2 += sum1;

                    // Reduction inside the loop happens only when bits 4 to 11 of i are all zero;
                    // the final reduction below always runs.
                    if ((i & 0xff0) == 0)
                    {
                        sum1 %= 65521u;
                        sum2 %= 65521u;
                    }
            }

            // Process remaining bytes if any
            for (n = i; n < offset + count; n++)
            {
                // Covers what the block loop left, which is fewer than 16 bytes.
                sum1 += bytes[n];
                sum2 += sum1;
            }

            // Process remainder
            sum1 %= 65521u;
            sum2 %= 65521u;

            // Return checksum
            uint checksum = (sum2 << 16) | sum1;
            return checksum;
        }

        /// <summary>
        /// Returns the inflater's output length. imageReadSize is the compressed length, and the
        /// minimum of 2 rejects ranges too short to hold a zlib header.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int ReadZlib(string segmentName, long segmentFileOffset, int imageReadSize, byte[] bytes, int offset)
        {
            if (imageReadSize < 2)
            {
                throw new EWFIOException("Invalid minimum bytes for ReadZlib: " + imageReadSize, segmentName,
                                         segmentFileOffset, bytes, 0, 0);
            }

            // Read compressed data from segment file
            // Note: imageReadSize is compressed image size.
            // Size will grow after after decompression
            ReadRaw(segmentName, segmentFileOffset, imageReadSize, this.compressedBytes, 0);

            // decompress
            int actualChunkSize;
            try
            {
                // Inflater exceptions are rethrown as EWFIOException carrying the compressed
                // bytes, so the message shows the data that failed.
                actualChunkSize = this.optimizedInflater.GetDecompressedBytes(compressedBytes, imageReadSize, bytes,
                                                                              offset);
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new EWFIOException("Invalid decompression buffer for compressed bytes: " + imageReadSize,
                                         segmentName, segmentFileOffset, compressedBytes, 0, imageReadSize);
            }
            catch (FormatException)
            {
                throw new EWFIOException("Invalid zlib format: " + imageReadSize, segmentName, segmentFileOffset,
                                         compressedBytes, 0, imageReadSize);
            }
            catch (ApplicationException)
            {
                throw new EWFIOException("Inflater error", segmentName, segmentFileOffset, compressedBytes, 0,
                                         imageReadSize);
            }

            return actualChunkSize;
        }

        /// <summary>
        /// Little-endian: bytes[arrayOffset] is the lowest byte. Example: 01 02 00 00 00 00 00 00
        /// gives 0x0201 = 513.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long BytesToLong(byte[] bytes, int arrayOffset)
        {
            long longValue = bytes[arrayOffset] |
                             ((long) bytes[arrayOffset + 1] << 8) |
                             ((long) bytes[arrayOffset + 2] << 16) |
                             ((long) bytes[arrayOffset + 3] << 24) |
                             ((long) bytes[arrayOffset + 4] << 32) |
                             ((long) bytes[arrayOffset + 5] << 40) |
                             ((long) bytes[arrayOffset + 6] << 48) |
                             ((long) bytes[arrayOffset + 7] << 56);
            return longValue;
        }

        /// <summary>
        /// Little-endian, like BytesToLong, over four bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint BytesToUInt(byte[] bytes, int arrayOffset)
        {
            uint integerValue = bytes[arrayOffset] |
                                ((uint) bytes[arrayOffset + 1] << 8) |
                                ((uint) bytes[arrayOffset + 2] << 16) |
                                ((uint) bytes[arrayOffset + 3] << 24);
            return integerValue;
        }

        /// <summary>
        /// Convert EWF byte[] string to .NET string
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="arrayOffset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BytesToString(byte[] bytes, int arrayOffset, int length)
        {
            // Stops at the first NUL within length, so a zero-padded fixed-size field decodes
            // without its padding. When there is no NUL, all length bytes are decoded.
            int stringLength = 0;
            for (; stringLength < length; stringLength++)
            {
                if (bytes[arrayOffset + stringLength] == 0) break;
            }
            return Encoding.UTF8.GetString(bytes, arrayOffset, stringLength);
        }
    }
}
