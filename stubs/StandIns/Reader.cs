// Stand-in for the maker's CDT.Reader library, the OST/PST parser (no served package reads them).
// It reads a store in the stand-in store format (class Store: one XML file, folders by path, each with its
// items) and raises, in file order, an event for the mailbox, then for each folder the folder and its items.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using CDT.SysMessagingItems;

namespace CDT.Reader
{
    public delegate void ItemFound(object p_objItem);

    public class Reader
    {
        private readonly string m_strSourcePath;
        private bool m_bStop;

        /// <summary>
        /// The number of folders of the store, known once Read has started.
        /// </summary>
        public int FolderCount;

        public event ItemFound OnMailBoxFound;
        public event ItemFound OnFolderFound;
        public event ItemFound OnItemFound;

        public Reader(string p_strSourcePath)
        {
            m_strSourcePath = p_strSourcePath;
        }

        /// <summary>
        /// Reads the whole store, raising the events; Stop ends it between items.
        /// </summary>
        public void Read()
        {
            Store l_objStore = Store.Load(m_strSourcePath);
            FolderCount = l_objStore.Folders.Count;
            string l_strMailboxName = Path.GetFileName(m_strSourcePath);
            string l_strTempFolder = Path.Combine(Path.GetTempPath(), "CDT.Reader");
            Directory.CreateDirectory(l_strTempFolder);

            Mailbox l_objMailbox = new Mailbox();
            l_objMailbox.m_strMailboxName = l_strMailboxName;
            OnMailBoxFound?.Invoke(l_objMailbox);

            int l_iFolderIndex = 0;
            foreach (StoreFolder l_objStoreFolder in l_objStore.Folders)
            {
                Folder l_objFolder = new Folder();
                l_objFolder.m_folderPath = "\\" + l_strMailboxName + "\\" + l_objStoreFolder.Path + "\\";
                l_objFolder.m_strMailboxName = l_strMailboxName;
                l_objFolder.m_objFolderID.m_strFolderID = (++l_iFolderIndex).ToString();
                string l_strFolderPath = l_objFolder.m_folderPath; // the program may change m_folderPath
                if (m_bStop)
                    return;
                OnFolderFound?.Invoke(l_objFolder);

                int l_iItemIndex = 0;
                foreach (GenericMessageItem l_objItem in l_objStoreFolder.Items)
                {
                    l_objItem.FolderPath = l_strFolderPath;
                    Mail l_objMail = l_objItem as Mail;
                    if (l_objMail != null)
                    {
                        l_objMail.m_strFolderPath = l_strFolderPath;
                        l_objMail.m_objMail_ID.m_objFolderID.m_strFolderID = l_objFolder.m_objFolderID.m_strFolderID;
                        l_objMail.m_strEMLFilePath = Path.Combine(l_strTempFolder, l_iFolderIndex + "_" + (++l_iItemIndex) + ".eml");
                    }
                    if (m_bStop)
                        return;
                    OnItemFound?.Invoke(l_objItem);
                }
            }
        }

        public void Stop()
        {
            m_bStop = true;
        }
    }

    public class ReaderManager
    {
        public List<Reader> ReaderList = new List<Reader>();
        public Reader m_objReader;

        public Reader GetReader(string p_strSourcePath)
        {
            m_objReader = new Reader(p_strSourcePath);
            ReaderList.Add(m_objReader);
            return m_objReader;
        }
    }

    /// <summary>
    /// The stand-in store format, read by the reader and written by the PST writer:
    /// &lt;Store&gt;&lt;Folder Path="Top of Outlook data file\Inbox"&gt;&lt;Mail&gt;...&lt;/Mail&gt;&lt;/Folder&gt;&lt;/Store&gt;.
    /// </summary>
    [XmlRoot("Store")]
    public class Store
    {
        private static readonly XmlSerializer s_objSerializer = new XmlSerializer(typeof(Store));

        [XmlElement("Folder")]
        public List<StoreFolder> Folders = new List<StoreFolder>();

        /// <summary>
        /// Loads a store file; an empty file is an empty store.
        /// </summary>
        public static Store Load(string p_strPath)
        {
            if (new FileInfo(p_strPath).Length == 0)
                return new Store();
            using (FileStream l_objStream = File.OpenRead(p_strPath))
                return (Store)s_objSerializer.Deserialize(l_objStream);
        }

        public void Save(string p_strPath)
        {
            using (FileStream l_objStream = File.Create(p_strPath))
                s_objSerializer.Serialize(l_objStream, this);
        }

        /// <summary>
        /// The folder at that path, created when missing.
        /// </summary>
        public StoreFolder GetFolder(string p_strPath)
        {
            StoreFolder l_objFolder = Folders.Find(f => f.Path == p_strPath);
            if (l_objFolder == null)
            {
                l_objFolder = new StoreFolder();
                l_objFolder.Path = p_strPath;
                Folders.Add(l_objFolder);
            }
            return l_objFolder;
        }
    }

    public class StoreFolder
    {
        [XmlAttribute]
        public string Path;

        [XmlElement(typeof(Mail)), XmlElement(typeof(AppointmentItem)), XmlElement(typeof(ContactItem)),
         XmlElement(typeof(TaskItem)), XmlElement(typeof(NoteItem)), XmlElement(typeof(JournalItem)),
         XmlElement(typeof(DistListItem))]
        public List<GenericMessageItem> Items = new List<GenericMessageItem>();
    }
}
