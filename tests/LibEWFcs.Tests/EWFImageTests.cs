/*
 * Builds EWF images by piping generated bytes into the ewfacquirestream tool, which Process.Start
 * looks up on the PATH, then opens them with EWFImageReader over an EWFSegmentFileStreamProvider
 * and compares what comes back with the source bytes. Each test object gets its own temporary
 * directory, made in the constructor and deleted with its images in Dispose. The tests cover image
 * properties, reads across chunk borders, the seeking stream wrapper, images split over several
 * segment files, segment naming, and the errors raised by corrupted files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QUABEVIK.Libewfcs;
using QUABEVIK.Libewfcs.StreamService;
using Xunit;

namespace LibEWFcs.Tests
{
    public class EWFImageTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. xUnit creates a new instance for
        /// each test, so tests never share a directory.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "ewftests-" + Guid.NewGuid().ToString("N"));

        public EWFImageTests()
        {
            Directory.CreateDirectory(directory);
        }

        public void Dispose()
        {
            Directory.Delete(directory, true);
        }

        // Data that compresses (a repeated text) after data that doesn't (pseudo-random bytes).
        private static byte[] MakeData(int size)
        {
            var data = new byte[size];
            // The fixed seed gives the same bytes on every run. The loop then overwrites the
            // second half with text indexed by the absolute position, so for size 200000, index
            // 100000 takes text[100000 % 44], which is text[32].
            new Random(7).NextBytes(data);
            var text = System.Text.Encoding.ASCII.GetBytes("the quick brown fox jumps over the lazy dog ");
            for (int i = size / 2; i < size; i++)
            {
                data[i] = text[i % text.Length];
            }
            return data;
        }

        // Acquires data with ewfacquirestream; returns the first segment's path.
        private string Acquire(byte[] data, string compression, string extraArguments = "")
        {
            // Compression names such as "deflate:best" hold a colon, so the target becomes
            // "imagedeflate_best". The tool adds ".E01" itself, which is why the method returns
            // target + ".E01".
            var target = Path.Combine(directory, "image" + compression.Replace(':', '_'));
            var startInfo = new ProcessStartInfo("ewfacquirestream",
                "-q -c " + compression + " -C CASE-4711 " + extraArguments + " -t " + target)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(startInfo))
            {
                // The bytes are written to the base stream so no text encoding changes them.
                // Closing standard input ends the tool's input.
                process.StandardInput.BaseStream.Write(data, 0, data.Length);
                process.StandardInput.Close();
                // Standard output is read asynchronously while standard error is read to its end,
                // so a full pipe on one cannot stall the tool while the test waits on the other.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output.Result + error);
            }
            return target + ".E01";
        }

        private static EWFImageReader Open(string firstSegment)
        {
            return new EWFImageReader(new EWFSegmentFileStreamProvider(), firstSegment);
        }

        [Fact]
        public void ImagePropertiesHoldSizesAndCaseNumber()
        {
            var data = MakeData(200000);
            var reader = Open(Acquire(data, "deflate:best"));

            Assert.Equal(data.Length, reader.ImageSize);
            // The test expects 32768 bytes per chunk, the size the tool uses when no chunk size is
            // given.
            Assert.Equal(32768, reader.ChunkSize);
            var properties = reader.GetImageProperties();
            Assert.Contains("Image size: 200000", properties);
            Assert.Contains("CASE-4711", properties);
            reader.Close();
        }

        [Theory]
        [InlineData("deflate:best")]
        [InlineData("none")]
        public void UnalignedReadsSpanningChunksEqualTheSource(string compression)
        {
            var data = MakeData(300000);
            var reader = Open(Acquire(data, compression));

            // The addresses cover the start, an odd offset, the last byte of chunk 0 (32767), a
            // point inside chunk 1, one byte past the random/text border at 150000, and a point 10
            // bytes from the end.
            foreach (var address in new long[] { 0, 1, 32767, 40000, 150001, 299990 })
            {
                // A 70000-byte read is longer than two chunks (65536), so every read crosses at
                // least two chunk borders. At 299990 the count is clamped to 10.
                var count = (int)Math.Min(70000, data.Length - address);
                var buffer = new byte[count];
                Assert.Equal(count, reader.ReadImageBytes(address, buffer, 0, count));
                Assert.True(data.Skip((int)address).Take(count).SequenceEqual(buffer), "at " + address);
            }
            reader.Close();
        }

        [Fact]
        public void ImageStreamSeeksReadsAndCopiesTheWholeImage()
        {
            var data = MakeData(250000);
            var stream = new EWFImageStream(Open(Acquire(data, "deflate:best")));

            Assert.Equal(data.Length, stream.Length);
            Assert.Equal(100000, stream.Seek(100000, SeekOrigin.Begin));
            var buffer = new byte[50010];
            // The read fills the buffer from offset 10, so buffer.Skip(10) is compared. The
            // position then moves from 100000 to 150000.
            Assert.Equal(50000, stream.Read(buffer, 10, 50000));
            Assert.True(data.Skip(100000).Take(50000).SequenceEqual(buffer.Skip(10)));
            Assert.Equal(150000, stream.Position);
            // Seek returns the new position: 250000 - 10 = 249990.
            Assert.Equal(data.Length - 10, stream.Seek(-10, SeekOrigin.End));

            stream.Seek(0, SeekOrigin.Begin);
            var copy = new MemoryStream();
            stream.OptimizedCopyTo(copy);
            Assert.Equal(data, copy.ToArray());
            stream.Close();
        }

        [Fact]
        public void MultiSegmentImageReadsEndToEnd()
        {
            var data = MakeData(3 * 1024 * 1024);
            var first = Acquire(data, "none", "-S 1048576");
            // A segment size of 1 MiB spreads 3 MiB of data, plus each segment's own sections,
            // over at least three files, so .E03 must exist.
            Assert.True(File.Exists(Path.ChangeExtension(first, ".E03")));

            var reader = Open(first);
            var buffer = new byte[data.Length];
            Assert.Equal(data.Length, reader.ReadImageBytes(0, buffer, 0, buffer.Length));
            Assert.Equal(data, buffer);
            reader.Close();

            var provider = new EWFSegmentFileStreamProvider();
            Assert.Equal("a.E10", provider.GetNextSegmentName("a.E09"));
            // After E99 the names go on with letters. The last letter counts up first, so EAZ is
            // followed by EBA.
            Assert.Equal("a.EAA", provider.GetNextSegmentName("a.E99"));
            Assert.Equal("a.EBA", provider.GetNextSegmentName("a.EAZ"));
        }

        [Fact]
        public void IntegrityErrorsAreReported()
        {
            var notEwf = Path.Combine(directory, "other.E01");
            File.WriteAllText(notEwf, "this is not an EWF segment file");
            var signatureError = Assert.Throws<EWFIOException>(() => Open(notEwf));
            Assert.Contains("signature", signatureError.Message);
            Assert.Equal(notEwf, signatureError.File);
            File.Open(notEwf, FileMode.Open, FileAccess.Write).Dispose(); // the refused file is no longer open

            var data = MakeData(100000);
            var first = Acquire(data, "none");
            var image = File.ReadAllBytes(first);
            var marker = data.Skip(40000).Take(64).ToArray();
            // With no compression the data is stored as it is, so the 64 bytes at image offset
            // 40000, taken from the random half, can be found in the segment file. Flipping the
            // first byte found corrupts that chunk.
            var position = Enumerable.Range(0, image.Length - 64).First(i => image.Skip(i).Take(64).SequenceEqual(marker));
            image[position] ^= 0xff;
            File.WriteAllBytes(first, image);

            var reader = Open(first);
            var buffer = new byte[100];
            var checksumError = Assert.Throws<EWFIOException>(() => reader.ReadImageBytes(40000, buffer, 0, 100));
            Assert.Contains("Adler32", checksumError.Message);

            reader.DisableAdler32Validation = true;
            // With Adler32 checks off, the corrupted byte is returned as stored: buffer[0] equals
            // data[40000] ^ 0xff, and the other 99 bytes match.
            Assert.Equal(100, reader.ReadImageBytes(40000, buffer, 0, 100));
            Assert.Equal((byte)(data[40000] ^ 0xff), buffer[0]);
            Assert.True(data.Skip(40001).Take(99).SequenceEqual(buffer.Skip(1)));
            reader.Close();

            // No file exists at this extensionless path. Assert.Throws accepts only exactly
            // IOException, not a derived type.
            Assert.Throws<IOException>(() => Open(Path.Combine(directory, "image")));

            // a broken compressed chunk fails each time it is read
            var compressed = Acquire(MakeData(200000).Skip(100000).ToArray(), "deflate:best");
            image = File.ReadAllBytes(compressed);
            image[SectionOffset(image, "sectors") + 76 + 20] ^= 0xff; // past the 76-byte section prefix, inside the first chunk
            File.WriteAllBytes(compressed, image);
            reader = Open(compressed);
            Assert.ThrowsAny<Exception>(() => reader.ReadImageBytes(0, buffer, 0, 100));
            Assert.ThrowsAny<Exception>(() => reader.ReadImageBytes(0, buffer, 0, 100));
            reader.Close();

            // a broken chunk table in the second segment leaves the first segment's table readable
            data = MakeData(3 * 1024 * 1024);
            first = Acquire(data, "none", "-S 1048576");
            var second = Path.ChangeExtension(first, ".E02");
            image = File.ReadAllBytes(second);
            image[SectionOffset(image, "table") + 100 + 1] ^= 0xff; // past the section prefix and table header, in the first entry
            File.WriteAllBytes(second, image);
            reader = Open(first);
            Assert.Equal(100, reader.ReadImageBytes(0, buffer, 0, 100));
            // With 1 MiB segments, offset 1500000 lies in the second segment, whose table was
            // damaged. Reading offset 0 again afterwards shows that the failure left the first
            // segment readable and its data intact.
            Assert.Throws<EWFIOException>(() => reader.ReadImageBytes(1500000, buffer, 0, 100));
            Assert.Equal(100, reader.ReadImageBytes(0, buffer, 0, 100));
            Assert.True(data.Take(100).SequenceEqual(buffer));
            reader.Close();
        }

        // The start of the first section of that type in a segment file.
        private static int SectionOffset(byte[] segment, string type)
        {
            // Code page 28591 maps each byte to one character, so the string index equals the byte
            // offset. The type name followed by two zero bytes matches the zero-padded type field
            // of a section.
            return System.Text.Encoding.GetEncoding(28591).GetString(segment).IndexOf(type + "\0\0", StringComparison.Ordinal);
        }
    }
}
