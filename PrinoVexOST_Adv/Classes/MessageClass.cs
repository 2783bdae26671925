/*
 * Keeps program-wide settings as public static fields that any class can read or overwrite at any
 * time. They cover the application name and title, where writers put output, a temporary folder,
 * PST size limits, the Outlook version, the names used for the writer list XML, and a set of
 * boolean flags. StartProcess and MainForm_Load assign several of these at the start of each run,
 * so their values describe the run in progress.
 */
using System.IO;

namespace RalvoVik.Classes
{
    /// <summary>
    /// The program's settings, and the criteria that make two items duplicates (each one counts, by default).
    /// </summary>
    public static class MessageClass
    {
        public static string strAppName = "PrinoVex OST Splitter";
        public static string strAppTitle = "PrinoVex OST Splitter";
        /// <summary>
        /// Starts null. StartProcess sets it to the destination folder only for PDF and MSG
        /// exports, and ConversionEnded shows it in the status line.
        /// </summary>
        public static string PathForWriter = null;
        /// <summary>
        /// A folder named PrinoVexOSTSplitter inside the user's temp directory. StartProcess
        /// creates it, and merged contacts pass it to the writer as temporary storage.
        /// </summary>
        public static string TempPath = Path.Combine(Path.GetTempPath(), "PrinoVexOSTSplitter");
        /// <summary>
        /// Split limit in bytes, set at the start of each run. When splitting is on it is the split
        /// size in MB times 1024 × 1024, so 1024 MB gives 1,073,741,824. Otherwise it is
        /// Max_sizeSupportedByOutlook times 1024³.
        /// </summary>
        public static long MaxPSTSize = 0;
        /// <summary>
        /// StartProcess multiplies this by 1024³ when splitting is off, so a value of 50 yields a
        /// MaxPSTSize of 53,687,091,200 bytes, and the initial 0 yields 0.
        /// </summary>
        public static long Max_sizeSupportedByOutlook = 0;
        /// <summary>
        /// MainForm_Load sets it false, and each run copies the split checkbox into it before
        /// MaxPSTSize is computed.
        /// </summary>
        public static bool SetMaxPSTFileSize = false;
        /// <summary>
        /// StartProcess only compares it with 1000 and hands the result to GetWriter as a bool when
        /// the output is PST.
        /// </summary>
        public static int OutlookVersion = 0;
        public static string WriterXmlFilePath = "WriterList.xml";
        public static string WriterXMLTagName = "Writer";

        /// <summary>
        /// Every flag from here on starts true. The names join an item type (Mail, Calender,
        /// Contact, Journal, Notes, Task) with a property, besides general ones such as Subject,
        /// Attachment and EmailID.
        /// </summary>
        public static bool Attachment = true;
        public static bool BCC_Property = true;
        public static bool Body_Property = true;
        public static bool CC_Property = true;
        public static bool Calendar = true;
        public static bool Calender_Attachment = true;
        public static bool Calender_Bcc = true;
        public static bool Calender_CC = true;
        public static bool Calender_Categories = true;
        public static bool Calender_EndDate = true;
        public static bool Calender_Location = true;
        public static bool Calender_SenderName = true;
        public static bool Calender_StartDate = true;
        public static bool Calender_Subject = true;
        public static bool Calender_To = true;
        public static bool CompanyName = true;
        public static bool Contact = true;
        public static bool Contact_BirthDay = true;
        public static bool Contact_Category = true;
        public static bool Contact_Company = true;
        public static bool Contact_FullName = true;
        public static bool Contact_JobTitles = true;
        public static bool Contact_MailAddress = true;
        public static bool Contact_MobileNo = true;
        public static bool EmailID = true;
        public static bool EmailID2 = true;
        public static bool EmailID3 = true;
        public static bool FileAs = true;
        public static bool FirstName = true;
        public static bool From_Property = true;
        public static bool GroupMembers = true;
        public static bool GroupName = true;
        public static bool IMAddress = true;
        public static bool Journal = true;
        public static bool Journal_Attachment = true;
        public static bool Journal_Body = true;
        public static bool Journal_Categories = true;
        public static bool Journal_Companies = true;
        public static bool Journal_EntryType = true;
        public static bool Journal_Start = true;
        public static bool Journal_Subject = true;
        public static bool LastName = true;
        public static bool Mail = true;
        public static bool Mail_Attachment = true;
        public static bool Mail_BCC = true;
        public static bool Mail_CC = true;
        public static bool Mail_From = true;
        public static bool Mail_InternetMsgId = true;
        public static bool Mail_SendDateTime = true;
        public static bool Mail_SenderName = true;
        public static bool Mail_Subject = true;
        public static bool Mail_To = true;
        public static bool Mail_body = true;
        public static bool Message_ID = true;
        public static bool Notes = true;
        public static bool Notes_Body = true;
        public static bool Notes_Categories = true;
        public static bool Notes_CreationTime = true;
        public static bool Notes_Size = true;
        public static bool Subject = true;
        public static bool Task = true;
        public static bool Task_Attachment = true;
        public static bool Task_Body = true;
        public static bool Task_Categories = true;
        public static bool Task_Companies = true;
        public static bool Task_DueDate = true;
        public static bool Task_StartDate = true;
        public static bool Task_Subject = true;
        public static bool Task_status = true;
        public static bool To_Property = true;
        public static bool Transport_Message_Property = true;
    }
}
