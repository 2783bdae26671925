/*
 * Opens EWF segment files from disk one at a time and works out the name of each following
 * segment. GetStream keeps a single open stream and the name it was opened for. Asking for a
 * different name closes the current stream, opens the new file read-only and checks its signature
 * through EWFStreamValidator before caching it. IsValidFirstSegmentName accepts names ending in
 * ".E01", and GetNextSegmentName steps the three-character extension forward, so callers can walk
 * a set of segments starting from its first file.
 */
using System.IO;
using System.Runtime.CompilerServices;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace QUABEVIK.Libewfcs
{
    public sealed class EWFSegmentFileStreamProvider : IEWFSegmentStreamProvider 
    {
        private readonly EWFStreamValidator ewfStreamValidator;
        private string cachedSegmentName;
        private Stream cachedStream;

        [MethodImpl (MethodImplOptions.NoInlining)]
        public EWFSegmentFileStreamProvider () 
        {
            ewfStreamValidator = new EWFStreamValidator ();
            cachedSegmentName = null;
            cachedStream = null;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public Stream GetStream (string segmentName) 
        {
            // Asking again for the cached name returns the same stream object without reopening or
            // revalidating it.
            if (segmentName != cachedSegmentName) 
            {
                Close ();
                var stream = File.OpenRead (segmentName);
                // If validation throws, the newly opened file is disposed before the exception is
                // rethrown, and the cache fields stay as Close left them.
                try 
                {
                    ewfStreamValidator.ValidateE01Signature (segmentName, stream);
                }
                catch 
                {
                    stream.Dispose ();
                    throw;
                }
                cachedStream = stream;
                cachedSegmentName = segmentName;
            }
            return cachedStream;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public void Close() 
        {
            if (cachedStream != null) 
            {
                cachedStream.Dispose ();
                cachedSegmentName = null;
            }
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        public bool IsValidFirstSegmentName (string segmentName)
        {
            var length = segmentName.Length;
            // The name needs at least four characters with a dot fourth from the end, and the
            // extension check is case-sensitive, so ".e01" returns false.
            if (length < 4 || segmentName[length-4] != '.') 
            {
                return false;
            }

            var chars = segmentName.ToCharArray (length-3, 3);
            if (chars[0] == 'E' && chars[1] == '0' && chars[2] == '1') 
            {
                return true;
            }

            return false;
        }
        [MethodImpl (MethodImplOptions.NoInlining)]
        public string GetNextSegmentName (string previousSegmentName)
        {
            var ewfLastValues = new[] { 'E', '9', '9' };
            var ewfNextAfterLastValues = new[] { 'E', 'A', 'A' };

            var length = previousSegmentName.Length;
            if ( length < 4 || previousSegmentName[length-4] != '.') 
            {
                throw new IOException ("Invalid E01 segment name: name too short: " + previousSegmentName);
            }

            var segmentNameRoot = previousSegmentName.Substring (0, length-4);
            var chars = previousSegmentName.ToCharArray (length-3, 3);
            // E99 is followed by EAA, and after that the last two places count with the letters A
            // to Z.
            if ( chars[0] == ewfLastValues[0] && chars[1] == ewfLastValues[1] && chars[2] == ewfLastValues[2]) 
            {
                chars[0] = ewfNextAfterLastValues[0];
                chars[1] = ewfNextAfterLastValues[1];
                chars[2] = ewfNextAfterLastValues[2];
            }
            else if (chars[1] >= '0' && chars[1] <= '9') 
            {
                // This is a decimal step with a carry, so E09 becomes E10.
                if (chars[2] == '9') 
                {
                    chars[2] = '0';
                    chars[1]++;
                } 
                else 
                {
                    chars[2]++;
                }
            } 
            else 
            {
                chars [2]++;
                // '[' is the character after 'Z', so it marks an overflow: EAZ becomes EBA and EZZ
                // becomes FAA.
                if (chars [2] == '[') 
                {
                    chars [2] = 'A';
                    chars [1]++;
                    if (chars [1] == '[') 
                    {
                        chars [1] = 'A';
                        chars [0]++;
                    }
                }
            }

            var nextSegmentName = segmentNameRoot + "." + new string (chars);
            return nextSegmentName;
        }
    }
}
