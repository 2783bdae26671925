/*
 * Checks that a segment stream begins with the fixed eight-byte EWF signature, seeking to offset 0
 * first so the stream's current position does not matter.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs
{
    internal class EWFStreamValidator 
    {
        private static readonly byte[] EWFSignature = { (byte)'E', (byte)'V', (byte)'F', 0x09, 0x0d, 0x0a, 0xff, 0x00 };
        private static readonly int EWFSignatureLength = EWFSignature.Length;
        private static readonly long EWFSignatureOffset = 0;

        /// <summary>
        /// The buffer is allocated once and overwritten on every call, so the exception below
        /// carries the bytes from the latest read.
        /// </summary>
        private byte[] signatureBuffer;

        [MethodImpl (MethodImplOptions.NoInlining)]
        public EWFStreamValidator () 
        {
            signatureBuffer = new byte[EWFSignatureLength];
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        internal void ValidateE01Signature (string segmentName, Stream stream) 
        {
            stream.Seek (EWFSignatureOffset, SeekOrigin.Begin);
            var nBytes = stream.Read (signatureBuffer, 0, EWFSignatureLength);
            // A single Read that returns fewer than eight bytes, such as on a file shorter than
            // eight bytes, is rejected the same way as a mismatch.
            if (nBytes < EWFSignatureLength) 
            {
                throw new EWFIOException ("Invalid EWF Segment stream signature", segmentName, EWFSignatureOffset, signatureBuffer, 0, nBytes);
            }

            for (var i = 0; i < EWFSignatureLength; i++) 
            {
                if (signatureBuffer[i] != EWFSignature[i]) 
                {
                    throw new EWFIOException ("Invalid EWF Segment stream signature", segmentName, EWFSignatureOffset, signatureBuffer, 0, nBytes);
                }
            }
        }
    }
}
