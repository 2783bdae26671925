/*
 * Command-line tool that opens an EWF image from its first segment file and prints the reader's
 * image properties. When a second argument names an output file, it also streams the full image
 * into that newly created file.
 */
using System;
using System.IO;
using QUABEVIK.Libewfcs;
using QUABEVIK.Libewfcs.StreamService;

namespace QUABEVIK.Libewfcs.Example
{
    /// <summary>
    /// EwfInfo &lt;first segment .E01&gt; [output raw file]:
    /// prints the image properties and, given an output path, copies the whole image there.
    /// </summary>
    internal static class EwfInfo
    {
        private static int Main(string[] args)
        {
            // Without a path it writes the usage to standard error and exits with code 1.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: EwfInfo <first segment .E01> [output raw file]");
                return 1;
            }

            EWFImageReader ewfImageReader = new EWFImageReader(new EWFSegmentFileStreamProvider(), args[0]);
            Console.WriteLine(ewfImageReader.GetImageProperties());
            if (args.Length > 1)
            {
                using (EWFImageStream ewfImageStream = new EWFImageStream(ewfImageReader))
                using (FileStream outputStream = File.Create(args[1]))
                {
                    ewfImageStream.OptimizedCopyTo(outputStream);
                }
                Console.WriteLine("Copied " + ewfImageReader.ImageSize + " bytes to " + args[1]);
            }
            // The reader is closed only after the using block has disposed the stream built on it.
            ewfImageReader.Close();
            return 0;
        }
    }
}
