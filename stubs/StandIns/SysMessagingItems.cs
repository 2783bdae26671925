// Stand-in for the maker's CDT.SysMessagingItems library: the mailbox items that the reader hands on
// and the writers write. Plain classes with the members the program uses; XmlSerializer stores them
// in the stand-in store format (see CDT.Reader.Store). Derived members (folder paths, ids) are not stored.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CDT.SysMessagingItems
{
    public enum Status { NotStarted, InProgress, Completed, Waiting, Deferred }

    public class Attachment
    {
        public string FileName;
        public string DisplayName;
    }

    public class FolderID
    {
        public string m_strFolderID;
    }

    public class MailID
    {
        public FolderID m_objFolderID = new FolderID();
    }

    public class Mailbox
    {
        public string m_strMailboxName;
    }

    public class Folder
    {
        public string m_folderPath;
        public string m_strMailboxName;
        public FolderID m_objFolderID = new FolderID();
    }

    public class GenericMessageItem
    {
        public string Subject;
        public string SenderName;
        public string SenderEmailAddress;
        public string Body;
        public string HTMLBody;
        public string Categories;
        public string EntryID;
        public DateTime ReceivedTime;
        public List<Attachment> Attachments = new List<Attachment>();

        [XmlIgnore]
        public string FolderPath;
    }

    public class Mail : GenericMessageItem
    {
        public string To;
        public string CC;
        public string BCC;
        public string RTFBody;
        public int BodyFormat;
        public string InternetMessageID;
        public string TransportMessageHeader;
        public DateTime SentOn;
        public DateTime ReceivedDateTime;

        [XmlIgnore]
        public string m_strFolderPath;
        [XmlIgnore]
        public string m_strEMLFilePath;
        [XmlIgnore]
        public MailID m_objMail_ID = new MailID();
    }

    public class AppointmentItem : GenericMessageItem
    {
        public string To;
        public string CC;
        public string BCC;
        public string Location;
        public DateTime Start;
        public DateTime End;
    }

    public class ContactItem : GenericMessageItem
    {
        public string FirstName;
        public string LastName;
        public string FullName;
        public string FileAs;
        public string CompanyName;
        public string JobTitle;
        public string Email1Address;
        public string Email2Address;
        public string Email3Address;
        public string IMAddress;
        public string MobileTelephoneNumber;
        public DateTime Birthday;

        [XmlIgnore]
        public string FoldePath
        {
            get { return FolderPath; }
            set { FolderPath = value; }
        }
    }

    public class TaskItem : GenericMessageItem
    {
        public string Companies;
        public DateTime StartDate;
        public DateTime DueDate;
        public Status Status;
    }

    public class NoteItem : GenericMessageItem
    {
        public DateTime CreationTime;
        public int Size;
    }

    public class JournalItem : GenericMessageItem
    {
        public string Companies;
        public DateTime Start;
    }

    public class DistListEntry
    {
        public string Name;
        public string EmailID;
    }

    public class DistListItem : GenericMessageItem
    {
        public string DLName;
        public List<DistListEntry> Members = new List<DistListEntry>();
    }
}
