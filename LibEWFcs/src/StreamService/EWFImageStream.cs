/*
 * Exposes the image rebuilt by an EWFImageReader as a read-only, seekable Stream. The stream
 * itself only tracks a position. Each Read asks the reader for bytes at that position and advances
 * by the count returned, and Close closes the reader. OptimizedCopyTo copies from the current
 * position to the end in chunk-sized pieces aligned to chunk boundaries.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs.StreamService {
    public class EWFImageStream : Stream 
    {
        private readonly EWFImageReader ewfImageReader;
        /// <summary>
        /// Taken once from ImageSize at construction.
        /// </summary>
        private readonly long length;
        private long position; 

        [MethodImpl (MethodImplOptions.NoInlining)]
        public EWFImageStream (EWFImageReader ewfImageReader) 
        {
            this.ewfImageReader = ewfImageReader;
            length = ewfImageReader.ImageSize;
            position = 0;
        }

        public override long Position 
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get { return position; }
            [MethodImpl (MethodImplOptions.NoInlining)]
            set { position = value; }
        }

        public override long Length { 
            [MethodImpl (MethodImplOptions.NoInlining)]
            get { return length; } 
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void SetLength (long value) { }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void Flush () { }
 
        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void Close () 
        {
            ewfImageReader.Close ();
        }
 
        [MethodImpl (MethodImplOptions.NoInlining)]
        public override long Seek (long offset, SeekOrigin origin) 
        {
            // The position is not clamped: with a length of 1000, Seek(-10, End) gives 990, and
            // values past either end are kept as given.
            switch (origin) 
            {
                case SeekOrigin.Begin:
                    position = offset;
                    break;
                case SeekOrigin.Current:
                    position += offset;
                    break;
                case SeekOrigin.End:
                    position = length + offset;
                    break;
                default:
                    throw new ApplicationException ("Unsupported SeekOrigin");
            }
            return position;
        }
 
        [MethodImpl (MethodImplOptions.NoInlining)]
        public override int Read (byte[] buffer, int offset, int count) 
        {
            // Whatever count the reader returns, including zero at the end of the image, moves the
            // position by exactly that much.
            var nBytes = ewfImageReader.ReadImageBytes (position, buffer, offset, count);
            position += nBytes;
            return nBytes;
        }
 
        [MethodImpl (MethodImplOptions.NoInlining)]
        public override void Write (byte[] buffer, int offset, int count) { }
 
        public override bool CanRead { 
            [MethodImpl (MethodImplOptions.NoInlining)]
            get { return true; } 
        }

        public override bool CanWrite {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get { return false; } 
        }
    
        public override bool CanSeek { 
            [MethodImpl (MethodImplOptions.NoInlining)]
            get { return true; } 
        }

        public override bool CanTimeout {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get { return false; } 
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public void OptimizedCopyTo(Stream destinationStream) 
        {
            var chunkSize = ewfImageReader.ChunkSize;
            var bytes = new byte[chunkSize];

            // The first read stops at the next chunk boundary: with a chunk size of 32768 and
            // position 40000, it reads 25536 bytes and leaves the position at 65536.
            var offsetFromChunkStart = (int) (position % chunkSize);
            var numBytesFirstCopy = chunkSize - offsetFromChunkStart;
            int numBytesCopied = Read (bytes, 0, numBytesFirstCopy);
            destinationStream.Write (bytes, 0, numBytesCopied);

            // Copies whole chunks until Read returns 0.
            while (0 != (numBytesCopied = Read (bytes, 0, chunkSize)))
            {
                destinationStream.Write (bytes, 0, numBytesCopied);                    
            }
        }
    }
}
