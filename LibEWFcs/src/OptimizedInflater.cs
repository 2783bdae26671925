/*
 * Inflates compressed chunks with the SharpZipLib Inflater and remembers the last compressed input
 * together with its output. GetDecompressedBytes compares the incoming bytes with that input byte
 * by byte and inflates only when they differ. Reading the same chunk again therefore just copies
 * the cached result into the caller's buffer.
 */
using ICSharpCode.SharpZipLib.Zip.Compression;
using System;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs
{
    internal class OptimizedInflater 
    {
        private const int MaxCompressedChunkSize = 32768;
        /// <summary>
        /// The output buffer is one byte larger than the input buffer, and SetCacheSize keeps the
        /// same relation for other sizes.
        /// </summary>
        private const int MaxDecompressedChunkSize = 32769;

        private readonly Inflater inflater = new Inflater ();
        private byte[] cachedCompressedBytes = new byte[MaxCompressedChunkSize]; 
        private int cachedNumCompressedBytes = 0; 
        private byte[] cachedDecompressedBytes = new byte[MaxDecompressedChunkSize]; 
        private int cachedNumDecompressedBytes = 0; 

        [MethodImpl (MethodImplOptions.NoInlining)]
        internal int GetDecompressedBytes (byte[] compressedBytes, int numCompressedBytes, byte[] bytes, int offset) 
        {
            if (!CompressionMatches (compressedBytes, numCompressedBytes)) 
            {
                Decompress (compressedBytes, numCompressedBytes);
            }
            // The caller's buffer needs room for the whole decompressed chunk from offset onwards.
            Array.Copy (cachedDecompressedBytes, 0, bytes, offset, cachedNumDecompressedBytes);
            return cachedNumDecompressedBytes;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        internal void SetCacheSize (int cacheSize) 
        {
            cachedCompressedBytes = new byte[cacheSize]; 
            cachedNumCompressedBytes = 0; 
            cachedDecompressedBytes = new byte[cacheSize+1]; 
            cachedNumDecompressedBytes = 0; 
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        private bool CompressionMatches (byte[] compressedBytes, int numCompressedBytes) 
        {
            if (numCompressedBytes != cachedNumCompressedBytes) 
            {
                return false;
            }
            for (var i = 0; i < numCompressedBytes; i++) 
            {
                if (compressedBytes [i] != cachedCompressedBytes [i]) 
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        private void Decompress (byte[] compressedBytes, int numCompressedBytes) 
        {
            inflater.Reset ();
            inflater.SetInput (compressedBytes);
            // The count is marked invalid while inflating. If Inflate or the check below throws,
            // the old compressed bytes then no longer match and no stale output is reused.
            cachedNumCompressedBytes = -1;
            cachedNumDecompressedBytes = inflater.Inflate (cachedDecompressedBytes, 0, cachedDecompressedBytes.Length);

            // Output that does not end within the buffer, or truncated input, leaves the inflater
            // unfinished and is rejected.
            if (!inflater.IsFinished) 
            {
                throw new ApplicationException ("Inflater not finished: " + inflater.TotalIn + " in, " + inflater.TotalOut + " out, " + inflater.RemainingInput + " remaining.  Needs input = " + inflater.IsNeedingInput);
            }
            Array.Copy (compressedBytes, 0, cachedCompressedBytes, 0, numCompressedBytes);
            cachedNumCompressedBytes = numCompressedBytes;
        }
    }
}
