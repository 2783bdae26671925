/*
 * Drives one conversion run on the worker thread that MainForm starts. StartProcess takes the
 * options from the form's controls, prepares the destination, the temp folder and a duplicates
 * CSV, and asks WriterManager for a single writer that serves every source. Each source then gets
 * a reader from ReaderManager, and its mailbox, folder and item events are routed to WriterManager
 * by item type and export mode. Folders have no end event, so a folder is closed when the next one
 * is found or after Read returns; that is when its folder report row and the progress bar are
 * updated. Every touch of the grid or progress bar goes through OnForm to reach the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CDT.MailExaminerCommon;
using CDT.Reader;
using CDT.SysMessagingItems;
using CDT.Writer.SysWriterCommon;
using log4net;
using RalvoVik.Classes;

namespace RalvoVik.Model
{
    /// <summary>
    /// Runs a conversion over all the source mailboxes of the main window: reads each one
    /// and hands its mailbox, folders and items on to the WriterManager.
    /// </summary>
    public class BatchOSTManager
    {
        /// <summary>
        /// Shared by all instances; entries carry CLASS_NAME and the method name.
        /// </summary>
        private static ILog m_objLogFile = LogManager.GetLogger("BatchOSTManager");
        private string CLASS_NAME = "BatchOSTManager";

        private MainForm m_objMainForm = null;
        public WriterManager m_objWriterManager = null;
        public ReaderManager m_objReaderManager = new ReaderManager();
        /// <summary>
        /// Reader of the source now being read. It is replaced for each source and used by
        /// StopProcess and FolderEnded.
        /// </summary>
        public Reader m_objReader = null;
        /// <summary>
        /// Its dictionary maps the lower-cased export type to the writer of the current run.
        /// </summary>
        public SplitManager ObjSplitManager = new SplitManager();

        // by folder path trimmed of '\' without "IPMRoot\", and by folder id
        public Dictionary<string, Folder> m_FolderList = new Dictionary<string, Folder>();
        /// <summary>
        /// Both maps are cleared at the start of each source, and a later folder with the same key
        /// replaces the earlier one.
        /// </summary>
        public Dictionary<string, Folder> m_FolderInfo = new Dictionary<string, Folder>();

        public string m_SrcPath = null;
        /// <summary>
        /// Overall progress across all sources, computed by FolderEnded.
        /// </summary>
        public int m_iPercentage = 0;
        /// <summary>
        /// 1-based number of the source being read, counted up as each source starts; FolderEnded
        /// uses it for progress.
        /// </summary>
        public int fileCount = 0;
        public int m_FolderCompleted = 0;
        /// <summary>
        /// Cleared when a run starts and set by StopProcess; it is checked before each source.
        /// </summary>
        public bool m_bStopped = false;

        private string m_strExportType = null;
        private int m_iSourceCount = 0;
        /// <summary>
        /// Path of the folder whose items are still arriving, or null when no folder is open.
        /// </summary>
        private string m_strCurrentFolderPath = null;
        /// <summary>
        /// The single \Contacts\ folder that every kept contact and distribution list goes to in
        /// Merge contacts mode.
        /// </summary>
        private Folder m_objContactsFolder = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BatchOSTManager(MainForm p_objMainForm)
        {
            m_objMainForm = p_objMainForm;
            m_objWriterManager = new WriterManager(this, p_objMainForm);
        }

        /// <summary>
        /// One run over all the sources of the main window, with its options.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartProcess()
        {
            string FunctionName = "StartProcess";
            try
            {
                // Empty entries are dropped, so a.ost;;b.ost; gives two sources. Text of only ';'
                // gives none, and reading l_arrSources[0] below then throws into the outer catch,
                // which logs and ends the run.
                string[] l_arrSources = m_objMainForm.m_txtSourcePath.Text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Trailing slashes are removed so the CSV path below gets a single separator:
                // D:\Out\ becomes D:\Out.
                string l_strDestPath = m_objMainForm.m_txtDestinationPath.Text.Trim().TrimEnd('\\', '/');
                int l_iConventionIndex = m_objMainForm.m_cmbNamingConvention.SelectedIndex;
                m_strExportType = m_objMainForm.m_cmbExportType.Text.ToLower();
                m_objMainForm.m_newpstcreate = m_objMainForm.radioButtonJoin.Checked;
                m_objMainForm.m_strnwPSTUsername = m_objMainForm.m_txtPstName.Text.Trim() == "" ? null : m_objMainForm.m_txtPstName.Text.Trim();
                MessageClass.SetMaxPSTFileSize = m_objMainForm.m_chkSplit.Checked;
                // The decimal box value is cast to long before multiplying, so the byte count is
                // computed in 64-bit arithmetic: 1024 MB gives 1,073,741,824.
                MessageClass.MaxPSTSize = MessageClass.SetMaxPSTFileSize ? (long)m_objMainForm.m_numSplitSizeMB.Value * 1024 * 1024
                    : MessageClass.Max_sizeSupportedByOutlook * 1024 * 1024 * 1024;
                m_iSourceCount = l_arrSources.Length;
                m_bStopped = false;

                // The duplicates table is cleared once per run, not per source.
                m_objWriterManager.m_DupItemsDataTable.Rows.Clear();
                // This goes through OnForm because the method runs on the worker thread.
                OnForm(() => { m_objMainForm.m_gridMailboxes.Rows.Clear(); m_objMainForm.m_progressBar.Value = 0; });
                Directory.CreateDirectory(l_strDestPath);
                Directory.CreateDirectory(MessageClass.TempPath);
                UserInput.DestinationPath = l_strDestPath;
                MainForm.m_strfoldrPath = l_strDestPath;
                // The timestamp uses hh, the 12-hour clock, and StreamWriter overwrites an
                // existing file of the same name.
                MainForm.m_strmwrFile = new StreamWriter(l_strDestPath + "\\DuplicateItems_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".csv");
                MainForm.m_strmwrFile.WriteLine("Source File,Folder,Subject,Sender");

                // For PST, the merge is prepared first. Outside Join mode a new merge PST is
                // created at m_strDestPstPath, and then one writer for that path is requested
                // using the first source.
                if (m_strExportType == "pst")
                {
                    m_objWriterManager.mergePst();
                    if (!m_objMainForm.m_newpstcreate)
                        m_objWriterManager.createNewMergePst(m_objWriterManager.m_strDestPstPath);
                    m_objWriterManager.GetWriter("pst", l_arrSources[0], m_objWriterManager.m_strDestPstPath, MessageClass.OutlookVersion == 1000, null);
                    // In Merge contacts mode a single Contacts folder is added to the writer
                    // before reading, and Reader_OnItemFound puts every kept contact and
                    // distribution list into it.
                    if (m_objMainForm.radioButtonMergecontact.Checked && m_objWriterManager.m_IWriterObj != null)
                    {
                        m_objContactsFolder = new Folder();
                        m_objContactsFolder.m_folderPath = "\\Contacts\\";
                        m_objWriterManager.m_IWriterObj.AddFolder(m_objContactsFolder);
                    }
                }
                else
                {
                    // For PDF and MSG the writer targets the destination folder directly and
                    // receives the naming convention both as a name and as its index.
                    MessageClass.PathForWriter = l_strDestPath;
                    m_objWriterManager.GetWriter(m_strExportType, l_arrSources[0], l_strDestPath,
                        ((NamingConventions.NamingConvention)l_iConventionIndex).ToString(), l_iConventionIndex);
                }
                // Registered under the export type, replacing the writer of an earlier run of the
                // same type.
                ObjSplitManager.m_objDicWriterList[m_strExportType] = m_objWriterManager.m_IWriterObj;

                foreach (string l_strSource in l_arrSources)
                {
                    // A stop is noticed here only between sources; within a source, StopProcess
                    // asks the reader itself to stop.
                    if (m_bStopped)
                        break;
                    UserInput.SourcePath = l_strSource.Trim();
                    m_SrcPath = UserInput.SourcePath;
                    fileCount++;
                    // Per-source state is reset before reading, so folder maps, counters and the
                    // mailbox name never carry over from the previous source.
                    m_FolderCompleted = 0;
                    m_strCurrentFolderPath = null;
                    m_FolderList.Clear();
                    m_FolderInfo.Clear();
                    m_objWriterManager.resetToZero();
                    m_objWriterManager.m_MailBoxName = null;
                    string l_strStatus = "Completed";

                    m_objReader = m_objReaderManager.GetReader(m_SrcPath);
                    // Handlers are attached before Read, and the code after Read treats every
                    // event as already delivered once it returns.
                    m_objReader.OnMailBoxFound += Reader_OnMailBoxFound;
                    m_objReader.OnFolderFound += Reader_OnFolderFound;
                    m_objReader.OnItemFound += Reader_OnItemFound;
                    try
                    {
                        m_objReader.Read();
                    }
                    catch (Exception Ex)
                    {
                        m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName + " reading " + m_SrcPath, Ex);
                        // A read error marks the source Failed. Its last folder is still closed,
                        // and its reports are still written if a mailbox was seen.
                        l_strStatus = "Failed";
                    }
                    // The last folder has no following folder event to close it, so it is closed
                    // here.
                    if (m_strCurrentFolderPath != null)
                        FolderEnded();

                    if (m_objWriterManager.m_MailBoxName == null)
                    {
                        // the source could not be read at all: a row for it, no reports
                        OnForm(() => m_objMainForm.m_gridMailboxes.Rows.Add(Path.GetFileName(m_SrcPath), 0, 0, l_strStatus));
                        // Skipping the reports leaves such a source only as a grid row.
                        continue;
                    }
                    // Per source, the mailbox report record comes first, then the folder report,
                    // then the failed-items report.
                    m_objWriterManager.AddReportRecord();
                    m_objWriterManager.CreateFolderReport();
                    m_objWriterManager.CreateFailedReport();
                    // Stopped outranks Failed and Completed in the status column.
                    SetGridCell(m_objWriterManager.m_MailBoxName, 3, m_bStopped ? "Stopped" : l_strStatus);
                }

                // The overall report is written once after the loop, also when the run was
                // stopped.
                m_objWriterManager.CreateReport();
                m_objWriterManager.ResetPercentage();
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
            finally
            {
                try
                {
                    // The finally closes the CSV even after an exception and clears the static
                    // field so the next run starts without it.
                    if (MainForm.m_strmwrFile != null)
                        MainForm.m_strmwrFile.Close();
                }
                catch (Exception Ex)
                {
                    m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName + " closing the duplicates file", Ex);
                }
                MainForm.m_strmwrFile = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reader_OnMailBoxFound(object p_objMailbox)
        {
            Mailbox l_objMailbox = (Mailbox)p_objMailbox;
            m_objWriterManager.MailBoxFound(l_objMailbox, m_SrcPath, UserInput.DestinationPath);
            // The row is keyed by mailbox name; later count and status updates find it through
            // SetGridCell.
            OnForm(() => m_objMainForm.m_gridMailboxes.Rows.Add(l_objMailbox.m_strMailboxName, 0, 0, "Converting"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reader_OnFolderFound(object p_objFolder)
        {
            Folder l_objFolder = (Folder)p_objFolder;
            // A new folder event means the previous folder is complete.
            if (m_strCurrentFolderPath != null)
                FolderEnded();
            m_strCurrentFolderPath = l_objFolder.m_folderPath;
            // Mails are matched to their folder by this key in Reader_OnItemFound.
            m_FolderList[GetFolderKey(l_objFolder.m_folderPath)] = l_objFolder;
            m_FolderInfo[l_objFolder.m_objFolderID.m_strFolderID] = l_objFolder;
            m_objWriterManager.EveFolderFound(l_objFolder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FolderEnded()
        {
            m_objWriterManager.AddFolderReportRecord(m_strCurrentFolderPath);
            m_objWriterManager.ResetFolderCount();
            m_FolderCompleted++;
            // Each finished source counts 100, and the current one adds its share of folders,
            // averaged over the sources with integer division. For source 2 of 4 with 5 of 10
            // folders done, that gives (100 + 50) / 4 = 37. Math.Max avoids dividing by zero.
            m_iPercentage = ((fileCount - 1) * 100 + m_FolderCompleted * 100 / Math.Max(1, m_objReader.FolderCount)) / Math.Max(1, m_iSourceCount);
            // Capped at 100 because a ProgressBar rejects values above its default Maximum of 100.
            OnForm(() => m_objMainForm.m_progressBar.Value = Math.Min(100, m_iPercentage));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reader_OnItemFound(object p_objItem)
        {
            string FunctionName = "Reader_OnItemFound";
            try
            {
                // For PDF and MSG only Mail items are exported; items of any other type are
                // skipped.
                if (m_strExportType == "pdf" || m_strExportType == "msg")
                {
                    if (p_objItem is Mail && m_strExportType == "pdf")
                        m_objWriterManager.ConvertOstToPDF(p_objItem);
                    else if (p_objItem is Mail)
                        m_objWriterManager.ConvertOstToMSG(p_objItem);
                }
                else if (m_objMainForm.radioButtonMergecontact.Checked)
                {
                    // Only contacts and distribution lists can be written in this mode. Every
                    // other type is treated as true and skipped, and a contact or list is added to
                    // the Contacts folder only when the merge call returns false.
                    bool l_bDuplicate = p_objItem is ContactItem ? m_objWriterManager.mergeContactItems((ContactItem)p_objItem, m_objContactsFolder)
                        : p_objItem is DistListItem ? m_objWriterManager.mergeDistributionItems((DistListItem)p_objItem, m_objContactsFolder)
                        : true;
                    if (!l_bDuplicate && m_objWriterManager.m_IWriterObj != null)
                    {
                        CreateParams l_objCreateParams = new CreateParams();
                        l_objCreateParams.TempStorageFolderPath = MessageClass.TempPath;
                        l_objCreateParams.objGenericMsgItem = (GenericMessageItem)p_objItem;
                        m_objWriterManager.m_IWriterObj.AddItem(m_objContactsFolder, l_objCreateParams);
                    }
                }
                else if (p_objItem is Mail)
                {
                    Folder l_objFolder = null;
                    m_FolderList.TryGetValue(GetFolderKey(((Mail)p_objItem).FolderPath), out l_objFolder);
                    // mergeMailItems runs only in Merge mode with duplicate removal on and a known
                    // folder. When it returns true the mail is not passed on; in every other case
                    // EveMailFound gets it.
                    if (!(m_objMainForm.radioButtonMerge.Checked && m_objMainForm.m_removeDuplicateFlag && l_objFolder != null
                        && m_objWriterManager.mergeMailItems(l_objFolder, (Mail)p_objItem)))
                        m_objWriterManager.EveMailFound(p_objItem);
                }
                else if (p_objItem is AppointmentItem)
                    m_objWriterManager.EveCalFound(p_objItem);
                else if (p_objItem is ContactItem)
                    m_objWriterManager.EveContFound(p_objItem);
                else if (p_objItem is TaskItem)
                    m_objWriterManager.EveTaskFound(p_objItem);
                else if (p_objItem is NoteItem)
                    m_objWriterManager.EveNoteFound(p_objItem);
                else if (p_objItem is JournalItem)
                    m_objWriterManager.EveJrnlFound(p_objItem);
                else if (p_objItem is DistListItem)
                    m_objWriterManager.EveDistListItemFound(p_objItem);
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetFolderKey(string p_strFolderPath)
        {
            // Leading and trailing '\' are trimmed before IPMRoot\ is removed, so
            // \IPMRoot\Inbox\Sub\ becomes Inbox\Sub. Folder paths and mail paths thus map to the
            // same key.
            return p_strFolderPath.Trim('\\').Replace("IPMRoot\\", "").Trim();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisplayCount(int p_iCount, ItemInfo p_objItemInfo, string p_strMailboxName)
        {
            // Sets the Items exported column of each row whose mailbox name matches;
            // updateMailsCount writes the same column.
            SetGridCell(p_strMailboxName, 1, p_iCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateDuplicateCount(int p_iCount, string p_strMailboxName)
        {
            // Sets the Duplicates column of each matching row.
            SetGridCell(p_strMailboxName, 2, p_iCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateMailsCount(int p_iCount, string p_strMailboxName)
        {
            SetGridCell(p_strMailboxName, 1, p_iCount);
        }

        /// <summary>
        /// Stops the run after the current item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopProcess()
        {
            // The flag is checked before the next source and decides the Stopped labels, while
            // Stop asks the current reader to end its Read.
            m_bStopped = true;
            if (m_objReader != null)
                m_objReader.Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetGridCell(string p_strMailboxName, int p_iColumn, object p_objValue)
        {
            OnForm(() =>
            {
                // Every row whose first cell equals the name is updated; with no match nothing
                // changes.
                foreach (DataGridViewRow l_objRow in m_objMainForm.m_gridMailboxes.Rows)
                {
                    if (Equals(l_objRow.Cells[0].Value, p_strMailboxName))
                        l_objRow.Cells[p_iColumn].Value = p_objValue;
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnForm(MethodInvoker p_objAction)
        {
            try
            {
                // From the worker thread the action runs on the UI thread via Invoke, which waits
                // for it. Any exception, including one from the action, is logged instead of
                // rethrown.
                if (m_objMainForm.InvokeRequired)
                    m_objMainForm.Invoke(p_objAction);
                else
                    p_objAction();
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->OnForm", Ex);
            }
        }
    }
}
