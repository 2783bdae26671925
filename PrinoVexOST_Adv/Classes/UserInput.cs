using System.Collections;
using CDT.Writer;

namespace RalvoVik.Classes
{
    /// <summary>
    /// What the user asked for in the current run, and the report records it collects.
    /// </summary>
    public static class UserInput
    {
        public static string SourcePath = null;
        public static string DestinationPath = null;
        /// <summary>
        /// ReportList spans the whole run and is cleared by CreateReport. The folder and failed
        /// lists are replaced for each source by resetToZero.
        /// </summary>
        public static ArrayList ReportList = new ArrayList();
        public static ArrayList FolderReportList = new ArrayList();
        public static ArrayList FailedReportList = new ArrayList();
        public static IWriter IWriterObj = null;
        public static int DemoCount = 0;
    }
}
