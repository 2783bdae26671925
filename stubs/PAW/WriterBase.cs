// Part of the stand-in writer plug-in PAW.dll: what the PST, MSG and PDF writers share,
// the IWriter events and the export of one item with its success, failure and drive-full events.
using System;
using System.IO;
using CDT.SysMessagingItems;
using CDT.Writer;
using CDT.Writer.SysWriterCommon;

namespace PAW
{
    public abstract class WriterBase : IWriter
    {
        public bool DiskFullContinue { get; set; }

        public event ExportDriveFull OnExportDriveFull;
        public event ExportFailure OnExportFailure;
        public event ExportSuccess OnExportSuccess;
        public event ExportFileNameChanged onExportFileNameChanged;

        public abstract void AddFolder(Folder p_objFolder);

        public abstract void AddItem(Folder p_objFolder, CreateParams p_objCreateParams);

        protected void FileNameChanged(string p_strFileName)
        {
            ExportFileInfo l_objFileInfo = new ExportFileInfo();
            l_objFileInfo.ChangedFileName = p_strFileName;
            onExportFileNameChanged?.Invoke(l_objFileInfo);
        }

        /// <summary>
        /// Runs p_objWrite for the item and raises OnExportSuccess or OnExportFailure.
        /// On a full disk it raises OnExportDriveFull and, if DiskFullContinue is still true, tries once more.
        /// </summary>
        protected bool Export(GenericMessageItem p_objItem, Action p_objWrite)
        {
            try
            {
                try
                {
                    p_objWrite();
                }
                catch (IOException ex) when ((ex.HResult & 0xFFFF) == 39 || (ex.HResult & 0xFFFF) == 112)
                {
                    OnExportDriveFull?.Invoke();
                    if (!DiskFullContinue)
                        throw;
                    p_objWrite();
                }
            }
            catch (Exception)
            {
                OnExportFailure?.Invoke(GetItemInfo(p_objItem));
                return false;
            }
            OnExportSuccess?.Invoke(GetItemInfo(p_objItem));
            return true;
        }

        private static ItemInfo GetItemInfo(GenericMessageItem p_objItem)
        {
            ItemInfo l_objItemInfo = new ItemInfo();
            l_objItemInfo.Type = p_objItem is AppointmentItem ? ItemType.Calendar
                : p_objItem is ContactItem ? ItemType.Contact
                : p_objItem is TaskItem ? ItemType.Task
                : p_objItem is NoteItem ? ItemType.Note
                : p_objItem is JournalItem ? ItemType.Journal
                : p_objItem is DistListItem ? ItemType.DistList
                : ItemType.Mail;
            l_objItemInfo.EmlPath = p_objItem is Mail ? ((Mail)p_objItem).m_strEMLFilePath : null;
            l_objItemInfo.FolderPath = p_objItem.FolderPath;
            l_objItemInfo.Subject = p_objItem.Subject;
            return l_objItemInfo;
        }
    }
}
