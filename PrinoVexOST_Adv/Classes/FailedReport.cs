namespace RalvoVik.Classes
{
    /// <summary>
    /// One row of the failed-items report.
    /// </summary>
    public class FailedReport
    {
        /// <summary>
        /// One row per failed item. Fields stay null until set.
        /// </summary>
        public string FolderPath;
        public string Type;
        public string Subject;
    }
}
