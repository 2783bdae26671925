/*
 * Contract for opening segment streams, recognising a first segment name and deriving each
 * following name.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace QUABEVIK.Libewfcs { 
    public interface IEWFSegmentStreamProvider 
    {
        Stream GetStream (string segmentName);
        bool IsValidFirstSegmentName (string segmentName);
        string GetNextSegmentName (string previousSegmentName);
        void Close ();
    }
}
