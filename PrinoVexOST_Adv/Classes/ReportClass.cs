namespace RalvoVik.Classes
{
    /// <summary>
    /// One row of the final report (per mailbox) or of the folder report (per folder).
    /// </summary>
    public class ReportClass
    {
        /// <summary>
        /// Counts are kept as text so a row goes to CSV as it is. FolderPath is set only on folder
        /// rows, SourcePath and Destination only on mailbox rows.
        /// </summary>
        public string SourcePath;
        public string Destination;
        public string FolderPath;
        public string AllCount;
        public string MailCount;
        public string ContactCount;
        public string CalendarCount;
        public string TaskCount;
        public string NoteCount;
        public string JournalCount;
        public string FailedCount;
    }
}
