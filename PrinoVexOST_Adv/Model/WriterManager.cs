/*
 * Drives the output side of a mailbox split or merge: it loads a writer plugin, routes folder and
 * item events to it, filters duplicates and tallies results into CSV reports. GetWriter resolves a
 * writer DLL and factory class from an encrypted XML catalog and stores the writer in
 * m_IWriterObj, hooked to its success, failure, drive-full and rename events. MailBoxFound and
 * EveFolderFound set per-mailbox and per-folder state; each Eve*Found handler then finds the
 * item's folder in the batch manager's map and calls AddItem according to the flags mergePst sets.
 * Duplicate keys accumulate in m_DupItemsDataTable, whose column CheckOutlookVersion must add
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Collections;

using log4net;
using Logger;
using CDT.Writer;
using CDT.Writer.SysWriterCommon;
using CDT.MailExaminerCommon;
using CDT.Reader;
using CDT.SysMessagingItems;
using CDT.MessagingHelper;
using RalvoVik.Classes;
using Microsoft.Win32;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SysFramework.Tools;
using System.Runtime.InteropServices;
using Redemption;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml;

namespace RalvoVik.Model
{
    /// <summary>
    /// Several calls depend on each other. CheckOutlookVersion must run before any duplicate check,
    /// because it adds the only column those checks read and write. mergePst sets the join and
    /// merge flags that every item handler tests. GetWriter must succeed before items arrive, since
    /// each AddItem call is skipped while m_IWriterObj is null. MailBoxFound sets m_strFinalPath
    /// and m_FinalPath, which the PDF, EML and MSG conversions build their output paths on. The
    /// report methods read lists that the callbacks and the AddReport methods fill.
    /// </summary>
    public class WriterManager
    {
        #region Variable Declaration

        /// <summary>
        /// Static, so every instance shares one logger; all methods log through it, including
        /// informational lines that are written at Error level.
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("WriterManager");
        private Logger.ExceptionLogger m_LogFileObj = new Logger.ExceptionLogger("WriterManager");
        private string CLASS_NAME = "WriterManager";
        /// <summary>
        /// Export folder made by the single-file GetWriter: the destination path plus a
        /// tool-specific subfolder, made unique by CheckExistance. It keeps its previous value,
        /// empty at first, when the Product Name setting matches neither of the two names GetWriter
        /// tests.
        /// </summary>
        private string CreateDirForExport = "";
        /// <summary>
        /// Both are filled by mergePst. m_strDestPstPath is overwritten whenever the writer raises
        /// its file-name-changed event, so after a rename it holds the file the writer is actually
        /// writing.
        /// </summary>
        public string m_strDestPstName = "", m_strDestPstPath = "";
        /// <summary>
        /// Read once from the Product Name app setting; GetWriter compares it with two exact
        /// strings to choose the export subfolder and the default PST file name.
        /// </summary>
        public string ToolName = System.Configuration.ConfigurationManager.AppSettings.Get("Product Name");
        private MainForm m_objMainForm = null;
        private ItemInfo m_objItemInfo = null;
        private CreateWriterParams m_objWriterParams = null;
        private Folder m_Folder = null;
        private BatchOSTManager m_objBatchOSTManager = null;
        private Mail m_objMail = null;
        /// <summary>
        /// Set by MailBoxFound to the destination root. The PDF, EML and MSG paths pass it as the
        /// short folder under which BRASATRO overflow folders are created when a path is too long.
        /// </summary>
        public string m_FinalPath = null;
        /// <summary>
        /// Writer created by GetWriterObj and also published through UserInput. Every AddItem and
        /// AddFolder call checks it for null first, so items that arrive before a successful
        /// GetWriter are dropped without any message.
        /// </summary>
        public CDT.Writer.IWriter m_IWriterObj = null;
        /// <summary>
        /// Set on every call of CheckIfFilePathIsLongEML and read straight afterwards by
        /// ConvertOstToEml to choose between the normal path branch and the shortened BRASATRO
        /// branch.
        /// </summary>
        private bool m_PathChanged = false;
        /// <summary>
        /// m_IsWrtObj is the value GetWriter returns, copied from m_IsWrtResult. Both are cleared
        /// at the start of each GetWriter call, so a failing call never reports an earlier success.
        /// </summary>
        public bool m_IsWrtObj = false;
        public bool m_IsWrtResult = false;
        private static bool m_DiskFullContinue = false;

        public string m_strPstName = null;

        /// <summary>
        /// Per-mailbox counters. The writer's success and failure callbacks bump them, MailBoxFound
        /// and resetToZero set them back to zero, and AddReportRecord turns them into one report
        /// row per mailbox.
        /// </summary>
        public int m_UpdateCount = 0;
        public int m_MailCnt = 0;
        public int m_ConCount = 0;
        public int m_CalCount = 0;
        public int m_TaskCnt = 0;
        public int m_NoteCnt = 0;
        public int m_JournalCnt = 0;
        public int m_DistListCnt = 0;
        public int m_FailCnt = 0;
        /// <summary>
        /// Per-folder counters, the lowercase set. The callbacks bump them next to the per-mailbox
        /// ones; AddFolderReportRecord writes them and only ResetFolderCount clears them, so one
        /// folder row covers everything exported since the last ResetFolderCount call.
        /// </summary>
        public int mailcount = 0;
        public int contactcount = 0;
        public int calendarcount = 0;
        public int taskcount = 0;
        public int notecount = 0;
        public int taskcnt = 0;
        public int journalcnt = 0;
        public int distcount = 0;
        public int totalcount = 0;
        public int failcount = 0;
        /// <summary>
        /// Duplicates skipped by the item handlers. m_FolderDuplicateCnt is cleared by MailBoxFound
        /// and resetToZero; m_FolderDuplicateCntGridV only by resetToZero, and it is the running
        /// value handed to updateDuplicateCount for display.
        /// </summary>
        public int m_FolderDuplicateCnt = 0;
        public int m_FolderDuplicateCntGridV = 0;
        /// <summary>
        /// Count feeds the CDTPLCOUNTER naming convention for mail: SelectNamingConvention uses it
        /// and then increments it, and the PDF, EML and MSG handlers put it back to 1 whenever the
        /// source folder changes, so numbering restarts at 1 in each folder.
        /// </summary>
        public int Count = 1, MailCount = 1;
        /// <summary>
        /// Reset to 0 by EveFolderFound at the start of every folder and incremented once per name
        /// clash in ConvertOstToPDF.
        /// </summary>
        public int m_iCount = 1;
        public int m_MailBoxNameCnt = 0;
        /// <summary>
        /// Convention index for appointment, journal and task names in SelectNamingConvention; mail
        /// and contact names use m_ConventionIndex instead, which the second GetWriter overload
        /// stores.
        /// </summary>
        public int m_NewConventionIndex = 0;

        public static int m_FolderCount = 0;
        public int m_AllItemcnt = 0;

        /// <summary>
        /// Items handled for the current mailbox by the PDF, EML and MSG paths. MailBoxFound resets
        /// it, each item adds one, ConvertOstToEml takes one back when a copy fails or is retried,
        /// and the value is sent to updateMailsCount.
        /// </summary>
        private int m_iMailCount = 0;
        private int m_ConventionIndex = 0;
        public string m_objExportAs = "";
        private string m_NamingConv = null;
        private string m_NamingConvSender = null;
        /// <summary>
        /// Source folder of the previous item. Comparing it with m_TempFolderPath, the current
        /// item's folder, is how the conversions notice a folder change and restart Count.
        /// </summary>
        private string m_FinalFolderPath = null;
        private string m_TempFolderPath = null;

        public string m_MailBoxName = null;
        public string FolderPath = null;

        private string m_NamingConvention = null;
        private string m_NewMailBoxName = null;
        /// <summary>
        /// Last destination passed to the second GetWriter overload; a call with a different
        /// destination clears f_objdict before recording the new one.
        /// </summary>
        private string m_strTempDest = null;
        /// <summary>
        /// Unique per-mailbox output folder chosen by MailBoxFound. PDF, EML and MSG destination
        /// folders are this value plus the item's folder path below the mailbox name. It is only
        /// reassigned when the destination root already exists.
        /// </summary>
        private string m_strFinalPath = null;
        /// <summary>
        /// Static, so it counts successful EML copies across every instance for the life of the
        /// process.
        /// </summary>
        public static int m_emlfileCount = 0;

        /// <summary>
        /// Mode flags set by mergePst from the form's radio buttons and check box. The item
        /// handlers test m_bIsMerge before m_bJoin; m_bMergeContacts stops EveFolderFound from
        /// adding folders and makes EveTaskFound skip tasks.
        /// </summary>
        public bool m_bJoin = false;
        public bool m_bIsMerge = false;
        private bool m_bMergeContacts = false;
        private bool m_bExcludeDeletedItems = false;
        private bool m_bRemoveDuplicates = false;
        /// <summary>
        /// Session and PST store opened by createNewMergePst for the merge target file.
        /// </summary>
        public RDOSession m_objDestRDOSession = null;
        public RDOPstStore m_objDestinationStore = null;

        /// <summary>
        /// Temporary folder under the roaming application-data directory. MailBoxFound creates it
        /// when missing, and EveCalFound builds the same path for the writer's temp storage.
        /// </summary>
        string TempApplicationPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BRASATRO\\PSTSplit\\";


        /// <summary>
        /// Delegate for Enable disaable maincontrol method
        /// </summary>        
        /// 
        public delegate void EnableOrDisableForm();

        /// <summary>
        /// Case-insensitive map that the second GetWriter overload clears whenever the destination
        /// path changes.
        /// </summary>
        Dictionary<string, int> f_objdict = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Case-insensitive map that EveFolderFound clears at the start of every folder.
        /// </summary>
        Dictionary<string, int> str_Mail = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Store of duplicate keys shared by every item type and every duplicate check.
        /// CheckOutlookVersion adds its single column, DuplicateStr. Rows are added but nothing in
        /// this class removes them, so a key seen in one folder or mailbox also marks later
        /// matching items anywhere in the run. Select filters on it compare text
        /// case-insensitively, the DataTable default.
        /// </summary>
        public DataTable m_DupItemsDataTable = new DataTable();

        #endregion

        #region Constructor

        /// <summary>
        /// Keeps the batch manager, which owns the folder maps, progress display and StopProcess,
        /// and the main form, whose flags and controls steer the export modes and which the
        /// drive-full handler disables.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WriterManager(BatchOSTManager p_objBatchOSTManager, MainForm p_objMainForm)
        {
            m_objBatchOSTManager = p_objBatchOSTManager;
            m_objMainForm = p_objMainForm;

        }

        #endregion

        #region Functions
        // for single file
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetWriter(string p_ExportType, string p_SrcPath, string p_DestPath, bool withoutlook, string p_OutlookProfileName)
        {
            // Builds the writer for a single PST output and returns true only when GetWriterObj
            // produced one. The export type is stored first because GetValidPath reads
            // m_objExportAs later. Exceptions anywhere in the setup are logged and give false.
            m_objExportAs = p_ExportType;
            string WriterDllName = null;
            string WriterFactoryClassName = null;
            string dest_file = null;
            object[] objParams = new object[1];
            // Loader that turns a DLL path, a factory class name and a parameter array into a
            // writer object; it is handed on to GetWriterObj.
            CDT.WriterManager.WriterManager objWriterManager = new CDT.WriterManager.WriterManager();



            try
            {
                // Cleared up front so that a failure anywhere below returns false rather than the
                // result of an earlier call.
                m_IsWrtObj = m_IsWrtResult = false;
                // Get WriterFactoryClass name from Xml file
                m_objWriterParams = null;
                m_objWriterParams = new CreateWriterParams();

                // Only the "pst" type is set up; for any other value m_IsWrtResult stays false and
                // the method returns false without touching the writer.
                if (p_ExportType == "pst")
                {
                    // Fills the factory class and DLL name from the catalog entry named "pst";
                    // both come back empty when the catalog file is missing, cannot be read or has
                    // no matching entry.
                    GetClassNameFromWriterXMLFile(p_ExportType, out WriterFactoryClassName, out WriterDllName, "");
                    // When withoutlook is false the catalog DLL is replaced by PAW.dll, keeping
                    // the catalog's factory class name.
                    if (!withoutlook)
                    {
                        WriterDllName = "PAW.dll";

                    }

                    // The profile name reaches the writer only when the form asks to merge into a
                    // profile, the catalog writer rather than PAW.dll is in use, and a non-empty
                    // name was given.
                    if (m_objMainForm.m_MergeInOutlookProfile && !WriterDllName.Equals("PAW.dll") && !string.IsNullOrEmpty(p_OutlookProfileName))
                    {
                        m_objWriterParams.OutlooProfileName = p_OutlookProfileName;
                    }

                    // Writer DLLs are looked for beside the running assembly, not on the search
                    // path.
                    string foldpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + WriterDllName;

                    // The product name decides the export subfolder under
                    // UserInput.DestinationPath. CheckExistance appends (1), (2) and so on when
                    // that folder exists, so each run writes into a fresh folder, for example
                    // Out\Name and then Out\Name(1).
                    if (ToolName == "PrinoVex OST Splitter")
                    {
                        CreateDirForExport = CheckExistance(UserInput.DestinationPath + "\\PrinoVex OST Splitter");
                    }
                    else if (ToolName == "PrinoVex Split PST")                          //Split PST
                    {
                        CreateDirForExport = CheckExistance(UserInput.DestinationPath + "\\PrinoVex Split PST");
                    }
                    // Created here because CheckExistance only picks a free name. The same folder
                    // is published as MessageClass.PathForWriter, under which the Create*Report
                    // methods later write their CSV files.
                    Directory.CreateDirectory(CreateDirForExport);
                    MessageClass.PathForWriter = CreateDirForExport;

                    // With the form's new-PST option the target is a fixed file name inside the
                    // fresh export folder; otherwise the caller's destination path is used exactly
                    // as passed.
                    if (m_objMainForm.m_newpstcreate)
                    {
                        if (ToolName == "PrinoVex OST Splitter")
                        {
                            dest_file = CreateDirForExport + "\\" + "SplitOSTFile.pst";
                        }
                        else if (ToolName == "PrinoVex Split PST")
                        {
                            dest_file = CreateDirForExport + "\\" + "SplitPSTFile.pst";
                        }
                    }
                    else
                    {
                        dest_file = p_DestPath;
                    }


                    // An existing target file is opened for appending; a missing one is created.
                    m_objWriterParams.p_strPath = dest_file;
                    if (File.Exists(dest_file))
                        m_objWriterParams.objMode = Mode.Append;
                    else
                        m_objWriterParams.objMode = Mode.Create;

                    // Limit in bytes; CheckOutlookVersion sets MessageClass.MaxPSTSize to the
                    // MaxPstSize setting times 1024 cubed.
                    m_objWriterParams.SizeLimit = MessageClass.MaxPSTSize;

                    // The factory receives the parameters as the single element of an object
                    // array.
                    objParams[0] = m_objWriterParams;

                    //Call to get Writer Object
                    m_IsWrtResult = GetWriterObj(p_ExportType, WriterFactoryClassName, foldpath, objWriterManager, objParams);
                }




                if (m_IsWrtResult)
                {
                    m_IsWrtObj = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->GetWriter", ex);
            }
            return m_IsWrtObj;

        }

        /// <summary>
        /// Returns the first of p_dirPath, p_dirPath(1), p_dirPath(2) and so on that does not exist
        /// as a directory; with Out\X and Out\X(1) present it returns Out\X(2). It only chooses the
        /// name and creates nothing, so the caller must create the folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CheckExistance(string p_dirPath)
        {
            string p_strdirPath;
            p_strdirPath = p_dirPath;

            short counter = 1;
            while (Directory.Exists(p_strdirPath))
            {
                p_strdirPath = p_dirPath + "(" + counter.ToString() + ")";
                counter++;
            }
            return p_strdirPath;
        }


        // for con
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetWriter(string p_ExportType, string p_SrcPath, string p_DestPath, string p_NamingConvention, int p_ConventionIndex)
        {
            // Overload for the naming-convention flow: there is no export-type filter, no PAW.dll
            // override and no export folder, and the caller's destination path is the target file.
            // It stores the convention and its index, which SelectNamingConvention and the
            // long-path helpers read later. Returns true only when GetWriterObj produced a writer.
            string FunctionName = "GetWriter";
            m_objExportAs = p_ExportType;
            string WriterDllName = null;
            string WriterFactoryClassName = null;
            string dest_file = null;
            m_NamingConvention = p_NamingConvention;
            m_ConventionIndex = p_ConventionIndex;
            object[] objParams = new object[1];

            // The first call only records the destination; a later call with a different
            // destination clears f_objdict and then records the new one.
            if (m_strTempDest == null)
            {
                m_strTempDest = p_DestPath;
            }

            if (m_strTempDest != p_DestPath)
            {
                f_objdict.Clear();
                m_strTempDest = p_DestPath;
            }

            CDT.WriterManager.WriterManager objWriterManager = new CDT.WriterManager.WriterManager();
            try
            {
                // Cleared so that a failure below returns false rather than the previous call's
                // result.
                m_IsWrtObj = m_IsWrtResult = false;
                // Get WriterFactoryClass name from Xml file
                m_objWriterParams = null;
                m_objWriterParams = new CreateWriterParams();

                {
                    // Looks up the catalog entry whose Name matches the export type, ignoring
                    // case; the DLL is then expected beside the running assembly.
                    GetClassNameFromWriterXMLFile(p_ExportType, out WriterFactoryClassName, out WriterDllName, "");
                    string foldpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + WriterDllName;
                    dest_file = p_DestPath;


                    m_objWriterParams.p_strPath = dest_file;
                    // Append when the target file exists, create otherwise; the size limit is
                    // taken from MessageClass.MaxPSTSize as in the single-file overload.
                    if (File.Exists(p_DestPath))
                        m_objWriterParams.objMode = Mode.Append;
                    else
                        m_objWriterParams.objMode = Mode.Create;

                    m_objWriterParams.SizeLimit = MessageClass.MaxPSTSize;

                    objParams[0] = m_objWriterParams;

                    //Call to get Writer Object
                    m_IsWrtResult = GetWriterObj(p_ExportType, WriterFactoryClassName, foldpath, objWriterManager, objParams);
                }


                if (m_IsWrtResult)
                {
                    m_IsWrtObj = true;
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
            return m_IsWrtObj;
        }

        /// <summary>
        /// GetWriter
        /// Used to Get Writer Object
        /// </summary>
        /// <param name="p_ExportType">String type Object indicating export type</param>
        /// <returns>bool: True when success</returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetWriterObj(string p_ExportType, string p_WriterFactoryClass, string p_WriterDllPath, CDT.WriterManager.WriterManager p_WriterManagerObj, object[] p_objParams)
        {
            // Asks the loader for a writer and wires it up. Returns true only when a non-null
            // writer came back. If the loader throws, the error is logged, false is returned and
            // m_IWriterObj keeps its earlier value; if the loader returns null, m_IWriterObj
            // becomes null.
            bool m_objRes = false;
            try
            {
                // Get IWriter object
                m_IWriterObj = (IWriter)p_WriterManagerObj.GetWriter(p_WriterDllPath, p_WriterFactoryClass, p_objParams);

                if (m_IWriterObj != null)
                {
                    // Starts as true; the drive-full handler sets it to false when the user
                    // chooses not to continue.
                    m_IWriterObj.DiskFullContinue = true;
                    // Each handler is removed before it is added, so calling this again with the
                    // same writer object does not register the handler a second time.
                    m_IWriterObj.OnExportDriveFull -= new ExportDriveFull(m_IWriterObj_OnExportDriveFull);
                    m_IWriterObj.OnExportDriveFull += new ExportDriveFull(m_IWriterObj_OnExportDriveFull);

                    m_IWriterObj.OnExportFailure -= new ExportFailure(m_IWriterObj_OnExportFailure);
                    m_IWriterObj.OnExportFailure += new ExportFailure(m_IWriterObj_OnExportFailure);

                    m_IWriterObj.OnExportSuccess -= new ExportSuccess(m_IWriterObj_OnExportSuccess);
                    m_IWriterObj.OnExportSuccess += new ExportSuccess(m_IWriterObj_OnExportSuccess);

                    // The rename handler keeps m_strDestPstPath in step with the file the writer
                    // is really writing to.
                    m_IWriterObj.onExportFileNameChanged += new ExportFileNameChanged(m_IWriterObj_OnFileNameChanged);

                    m_objRes = true;
                    // Published through UserInput so other parts of the program reach the same
                    // writer instance.
                    UserInput.IWriterObj = m_IWriterObj;
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetWriterObj()", Ex);
            }

            return m_objRes;
        }


        /// <summary>
        /// m_ObjWriter_OnFileNameChanged
        /// Called when exporting the files for changing the path
        /// </summary>
        /// <param name="p_objEptFileInfo">ExportFileInfo Object</param>        
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void m_IWriterObj_OnFileNameChanged(ExportFileInfo p_objEptFileInfo)
        {
            // Replaces whatever path mergePst computed with the name the writer reports.
            m_strDestPstPath = p_objEptFileInfo.ChangedFileName;
        }

        /// <summary>
        /// m_ObjWriter_OnExportSuccess
        /// Called when export is success. filename and type of the export is returned
        /// </summary>
        /// <param name="p_objItemInfo">ItemInfo Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void m_IWriterObj_OnExportSuccess(ItemInfo p_objItemInfo)
        {
            // Every success adds one to UserInput.DemoCount, even for a type not handled below. A
            // listed type then adds one to the run total, its per-folder counter, the per-mailbox
            // total and its per-mailbox counter, reports progress to the batch manager and deletes
            // the item's temporary EML file if it still exists.
            try
            {
                UserInput.DemoCount++;
                switch (p_objItemInfo.Type)
                {

                    case ItemType.Calendar:
                        totalcount++;
                        calendarcount++;
                        m_AllItemcnt++;
                        m_CalCount++;

                        // Only the calendar branch keeps the item information in the field.
                        m_objItemInfo = p_objItemInfo;
                        // m_AllItemcnt is the running per-mailbox total that the batch manager
                        // displays next to the mailbox name.
                        m_objBatchOSTManager.DisplayCount(m_AllItemcnt, p_objItemInfo, m_MailBoxName);
                        // The temporary EML is no longer needed once the writer has reported
                        // success for the item.
                        if (System.IO.File.Exists(p_objItemInfo.EmlPath))
                            System.IO.File.Delete(p_objItemInfo.EmlPath);
                        break;

                    case ItemType.Contact:
                        totalcount++;
                        contactcount++;
                        m_AllItemcnt++;
                        m_ConCount++;

                        m_objBatchOSTManager.DisplayCount(m_AllItemcnt, p_objItemInfo, m_MailBoxName);
                        if (System.IO.File.Exists(p_objItemInfo.EmlPath))
                            System.IO.File.Delete(p_objItemInfo.EmlPath);
                        break;

                    case ItemType.Journal:
                        totalcount++;
                        journalcnt++;
                        m_AllItemcnt++;
                        m_JournalCnt++;

                        m_objBatchOSTManager.DisplayCount(m_AllItemcnt, p_objItemInfo, m_MailBoxName);
                        if (System.IO.File.Exists(p_objItemInfo.EmlPath))
                            System.IO.File.Delete(p_objItemInfo.EmlPath);
                        break;

                    case ItemType.Mail:
                        totalcount++;
                        mailcount++;
                        m_AllItemcnt++;
                        m_MailCnt++;

                        m_objBatchOSTManager.DisplayCount(m_AllItemcnt, p_objItemInfo, m_MailBoxName);
                        if (System.IO.File.Exists(p_objItemInfo.EmlPath))
                            System.IO.File.Delete(p_objItemInfo.EmlPath);
                        break;

                    case ItemType.Task:
                        totalcount++;
                        taskcnt++;
                        m_AllItemcnt++;
                        m_TaskCnt++;

                        m_objBatchOSTManager.DisplayCount(m_AllItemcnt, p_objItemInfo, m_MailBoxName);
                        if (System.IO.File.Exists(p_objItemInfo.EmlPath))
                            System.IO.File.Delete(p_objItemInfo.EmlPath);
                        break;

                    case ItemType.DistList:
                        totalcount++;
                        distcount++;
                        m_AllItemcnt++;
                        m_DistListCnt++;

                        m_objBatchOSTManager.DisplayCount(m_AllItemcnt, p_objItemInfo, m_MailBoxName);
                        if (System.IO.File.Exists(p_objItemInfo.EmlPath))
                            System.IO.File.Delete(p_objItemInfo.EmlPath);
                        break;

                    case ItemType.Note:
                        totalcount++;
                        notecount++;
                        m_AllItemcnt++;
                        m_NoteCnt++;

                        m_objBatchOSTManager.DisplayCount(m_AllItemcnt, p_objItemInfo, m_MailBoxName);
                        if (System.IO.File.Exists(p_objItemInfo.EmlPath))
                            System.IO.File.Delete(p_objItemInfo.EmlPath);
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("WritingManger class : m_ObjWriter_OnExportSuccess() : " + ex.Message);
                m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// m_ObjWriter_OnExportFailure
        /// Called when export is failure. filename and type of the export is returned
        /// </summary>
        /// <param name="p_objItemInfo">ItemInfo Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void m_IWriterObj_OnExportFailure(ItemInfo p_objItemInfo)
        {
            // Counts the failure in both the per-folder and per-mailbox sets and queues a row for
            // CreateFailedReport. The label is the category text shown in that report; an item
            // type outside the listed ones gets an empty label.
            List<string> failReportRow = new List<string>();
            string type = string.Empty;
            try
            {
                failcount++;
                m_FailCnt++;

                switch (p_objItemInfo.Type)
                {
                    case ItemType.Mail:
                        type = "Mail";
                        break;

                    case ItemType.Calendar:
                        type = "Calendar";
                        break;

                    case ItemType.Contact:
                        type = "Contact";
                        break;

                    case ItemType.DistList:
                        type = "Contact Group";
                        break;

                    case ItemType.Journal:
                        type = "Journal";
                        break;

                    case ItemType.Task:
                        type = "Task";
                        break;

                    case ItemType.Note:
                        type = "Sticky Note";
                        break;
                }
                // Rows accumulate in UserInput.FailedReportList until CreateFailedReport reads
                // them or resetToZero replaces the list with a new one.
                UserInput.FailedReportList.Add(new FailedReport { FolderPath = p_objItemInfo.FolderPath, Type = type, Subject = p_objItemInfo.Subject });
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// m_ObjWriter_OnExportDriveFull
        /// Called when disk is full while exporting mails. Stop the execution
        /// </summary>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void m_IWriterObj_OnExportDriveFull()
        {
            // Raised by the writer when the target drive fills. The form is disabled only when
            // this runs off the UI thread, because both Invoke calls are skipped otherwise. Yes
            // leaves DiskFullContinue true so the writer can go on; No sets it to false and stops
            // the batch.
            try
            {
                if (m_objMainForm.InvokeRequired)
                {
                    m_objMainForm.Invoke(new EnableOrDisableForm(DisableForm));
                }
                if (SysUtil.ShowAlert(MessageClass.strAppName, " Please free up drive space and click YES to continue or NO to cancel process. ", Choice.YesNo, IconType.Error) == DialogResult.No)
                {
                    // Without a writer there is nothing to stop, so a No answer then changes
                    // nothing.
                    if (m_IWriterObj != null)
                    {
                        m_IWriterObj.DiskFullContinue = false;
                        m_objBatchOSTManager.StopProcess();
                    }
                }
                if (m_objMainForm.InvokeRequired)
                {
                    m_objMainForm.Invoke(new EnableOrDisableForm(EnableForm));
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Error("WritingManger class : m_ObjWriter_OnExportDriveFull() : " + ex.Message);
                m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// DisableForm
        /// Delegate method for disabling the maincontrol
        /// </summary>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableForm()
        {
            // Runs on the UI thread through the EnableOrDisableForm delegate from the drive-full
            // handler.
            m_objMainForm.Enabled = false;
        }

        /// <summary>
        /// EnableForm
        /// Delegate method for enabling the maincontrol
        /// </summary>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableForm()
        {
            m_objMainForm.Enabled = true;
        }
        /// <summary>
        /// MailBoxFound
        /// Called on event mailbox found while exporting the mails
        /// </summary>
        /// <param name="p_MailBoxInfo">MailBox Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MailBoxFound(Object p_MailBoxInfo, string p_SrcPath, string p_DestPath)
        {
            // Starts a new mailbox: records its name, sets m_FinalPath to the destination root,
            // chooses a unique output folder under it and zeroes the per-mailbox counters. The
            // per-folder counters and m_FolderDuplicateCntGridV are left untouched.
            m_iMailCount = 0;
            string FunctionName = "MailBoxFound";
            try
            {
                // Makes sure the roaming temp folder exists before any item of this mailbox is
                // handled.
                if (!Directory.Exists(TempApplicationPath))
                    Directory.CreateDirectory(TempApplicationPath);

                // The event object must be a Mailbox; any other type throws here, the error is
                // logged and no counter is reset.
                Mailbox p_objMailbox = (Mailbox)p_MailBoxInfo;
                m_MailBoxName = p_objMailbox.m_strMailboxName;

                string file = Path.GetFileNameWithoutExtension(p_SrcPath);

                m_iMailCount = 0;

                // The m_FinalPath value set in this block is replaced just below by p_DestPath, so
                // the lasting effect of the block is the mailbox name.
                try
                {
                    m_MailBoxName = p_objMailbox.m_strMailboxName;
                    m_FinalPath = p_DestPath + "\\" + file;
                }
                catch (Exception exp)
                {
                    m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, exp);
                }
                m_FinalPath = p_DestPath;
                if (Directory.Exists(m_FinalPath))
                {
                    int counter = 1;
                    string folderName = Path.GetFileNameWithoutExtension(p_SrcPath);
                    string checkdir = m_FinalPath + "\\" + folderName;
                    if (Directory.Exists(checkdir))
                    {
                        while (Directory.Exists(checkdir))
                        {
                            folderName = Path.GetFileNameWithoutExtension(m_MailBoxName);
                            checkdir = m_FinalPath + "\\" + folderName + "(" + counter + ")";
                            counter++;
                        }
                    }

                    m_strFinalPath = checkdir;
                    m_NewMailBoxName = Path.GetFileName(checkdir);
                }

                m_MailCnt = 0;
                m_ConCount = 0;
                m_CalCount = 0;
                m_TaskCnt = 0;
                m_NoteCnt = 0;
                m_JournalCnt = 0;
                m_DistListCnt = 0;
                m_FolderDuplicateCnt = 0;
                m_FailCnt = 0;
                m_AllItemcnt = 0;

            }
            catch (Exception Ex)
            {

                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetToZero()
        {
            // Clears the per-mailbox counters, including m_FolderDuplicateCntGridV, and gives
            // UserInput new, empty folder-report and failure lists for the next mailbox. Rows
            // collected for the previous mailbox must be written before this runs if they are to
            // appear in a report.
            m_MailCnt = 0;
            m_ConCount = 0;
            m_CalCount = 0;
            m_TaskCnt = 0;
            m_NoteCnt = 0;
            m_JournalCnt = 0;
            m_DistListCnt = 0;
            m_FolderDuplicateCnt = 0;
            m_FolderDuplicateCntGridV = 0;
            m_FailCnt = 0;
            m_AllItemcnt = 0;

            UserInput.FolderReportList = new ArrayList();
            UserInput.FailedReportList = new ArrayList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetFolderCount()
        {
            // Clears the per-folder counters; call it after AddFolderReportRecord so that the next
            // folder's row starts from zero.
            mailcount = 0;
            calendarcount = 0;
            contactcount = 0;
            taskcnt = 0;
            notecount = 0;
            journalcnt = 0;
            distcount = 0;
            totalcount = 0;
            failcount = 0;
        }
        /// <summary>
        /// EveFolderFound
        /// Called on event folder found while exporting the mails
        /// </summary>
        /// <param name="p_FldrFound">Folder Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EveFolderFound(Object p_FldrFound)
        {
            // Called once per source folder before its items. It clears per-folder state, closes
            // the previous mailbox's report row when the mailbox name changes and, depending on
            // the mode flags, creates the matching folder in the output through AddFolder.
            string FunctionName = "EveFolderFound";
            try
            {
                // m_iCount and str_Mail are per-folder state and restart for every folder.
                m_iCount = 0;
                str_Mail.Clear();

                // The event object must be a Folder; a cast failure is logged by the outer handler
                // and the folder is skipped.
                Folder p_objFolder = (Folder)p_FldrFound;
                // The field keeps the current folder; the item handlers declare their own local of
                // the same name and look their folder up again.
                m_Folder = p_objFolder;


                // The first folder seen sets the mailbox name. When a folder from another mailbox
                // arrives, the finished mailbox's counts go into the report under its old name,
                // counters and lists are reset, and only then is the new name stored; reversing
                // these steps would file the counts under the wrong mailbox.
                if (null == m_MailBoxName)
                    m_MailBoxName = p_objFolder.m_strMailboxName;
                else if (!m_MailBoxName.Equals(p_objFolder.m_strMailboxName))
                {
                    AddReportRecord(); resetToZero();
                    m_MailBoxName = p_objFolder.m_strMailboxName;
                }


                // Join mode adds the folder with its path unchanged; merge mode trims the store
                // root first; merge-contacts mode adds no folder at all.
                if (m_bJoin && !m_bIsMerge && !m_bMergeContacts)
                {
                    if (m_IWriterObj != null)
                    {
                        m_IWriterObj.AddFolder(p_objFolder);
                    }
                }
                else if (m_bIsMerge && !m_bMergeContacts)
                {
                    try
                    {
                        // Markers for the root of a personal store, an offline store and the raw
                        // IPM root, tested in that order; the first one found decides where the
                        // path is cut.
                        string topOfPersonalFolders = "Top of Personal Folders"; // pst
                        string topOfOutlookDataFile = "Top of Outlook data file"; // ost
                        string ipmRoot = "IPMRoot";

                        // Everything up to and including the marker is cut, so \Top of Personal
                        // Folders\Inbox becomes \Inbox. The path is changed on the folder object
                        // itself, not on a copy.
                        if (p_objFolder.m_folderPath.Contains(topOfPersonalFolders))
                        {
                            int length = topOfPersonalFolders.Length;
                            int startIndex = p_objFolder.m_folderPath.IndexOf(topOfPersonalFolders) + length;
                            p_objFolder.m_folderPath = p_objFolder.m_folderPath.Substring(startIndex);
                            // A path reduced to a lone backslash is the store root; it is not
                            // added, so the output gets no extra top-level folder.
                            if (p_objFolder.m_folderPath.Equals("\\"))
                                return;
                        }
                        else if (p_objFolder.m_folderPath.Contains(topOfOutlookDataFile))
                        {
                            int length = topOfOutlookDataFile.Length;
                            int startIndex = p_objFolder.m_folderPath.IndexOf(topOfOutlookDataFile) + length;
                            p_objFolder.m_folderPath = p_objFolder.m_folderPath.Substring(startIndex);
                            if (p_objFolder.m_folderPath.Equals("\\"))
                                return;
                        }
                        else if (p_objFolder.m_folderPath.Contains(ipmRoot))
                        {
                            int length = ipmRoot.Length;
                            int startIndex = p_objFolder.m_folderPath.IndexOf(ipmRoot) + length;
                            p_objFolder.m_folderPath = p_objFolder.m_folderPath.Substring(startIndex);
                            if (p_objFolder.m_folderPath.Equals("\\"))
                                return;
                        }

                        // Merge mode adds the folder with its trimmed path, so folders from
                        // several sources land in the same places in the output.
                        if (m_IWriterObj != null)
                        {
                            m_IWriterObj.AddFolder(p_objFolder);
                        }

                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, ex);
                    }

                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddReportRecord()
        {
            try
            {
                // Closes the current mailbox as one row for CreateReport. The source is the folder
                // of UserInput.SourcePath joined with the mailbox name, and the destination is
                // UserInput.DestinationPath joined with the mailbox name minus its extension;
                // counts are stored as text. Errors are swallowed, so a failure here just leaves
                // the row out.
                ReportClass ReportRecordObj = new ReportClass();
                ReportRecordObj.SourcePath = Path.GetDirectoryName(UserInput.SourcePath) + "\\" + m_MailBoxName;
                ReportRecordObj.Destination = UserInput.DestinationPath + "\\" + Path.GetFileNameWithoutExtension(m_MailBoxName);
                ReportRecordObj.MailCount = m_MailCnt.ToString();
                ReportRecordObj.CalendarCount = m_CalCount.ToString();
                ReportRecordObj.ContactCount = m_ConCount.ToString();
                ReportRecordObj.NoteCount = m_NoteCnt.ToString();
                ReportRecordObj.TaskCount = m_TaskCnt.ToString();
                ReportRecordObj.JournalCount = m_JournalCnt.ToString();
                ReportRecordObj.FailedCount = m_FailCnt.ToString();
                ReportRecordObj.AllCount = m_AllItemcnt.ToString();

                UserInput.ReportList.Add(ReportRecordObj);
            }
            catch (Exception ex)
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFolderReportRecord(string FolderPath)
        {
            try
            {
                // Adds one row for CreateFolderReport built from the per-folder counters; errors
                // are swallowed and the row is then missing.
                ReportClass ReportRecordObj = new ReportClass();
                ReportRecordObj.FolderPath = FolderPath;
                ReportRecordObj.MailCount = mailcount.ToString();
                ReportRecordObj.CalendarCount = calendarcount.ToString();
                ReportRecordObj.ContactCount = contactcount.ToString();
                ReportRecordObj.NoteCount = notecount.ToString();
                ReportRecordObj.TaskCount = taskcnt.ToString();
                ReportRecordObj.JournalCount = journalcnt.ToString();
                ReportRecordObj.FailedCount = failcount.ToString();
                ReportRecordObj.AllCount = totalcount.ToString();

                UserInput.FolderReportList.Add(ReportRecordObj);
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// EveMailFound
        /// Called on event MailFound while exporting all the mails
        /// </summary>
        /// <param name="p_MailFound">Mail Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EveMailFound(Object p_MailFound)
        {
            // Entry point for the mail-found event; cast and conversion errors are logged here so
            // that one bad item does not end the run.
            string FunctionName = "WriteMailFound";
            Mail p_objMail = null;

            try
            {
                p_objMail = (Mail)p_MailFound;
                ConvertOstToPst(p_objMail);
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }

        }

        /// <summary>
        /// ConvertOstToPst
        /// Adds a found mail to the writer
        /// </summary>
        /// <param name="p_MailFound">Mail Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOstToPst(Object p_MailFound)
        {
            // Sends one mail to the writer. It finds the target folder, trims the store root in
            // merge mode and, when duplicate removal is on, counts repeated mails instead of
            // writing them. The locals m_Folder and m_objMail hide the fields of the same names.
            // The temporary EML is deleted in the finally block, whatever happened.
            Folder m_Folder = null;
            Mail m_objMail = (Mail)p_MailFound;
            try
            {
                // Folder map key: outer backslashes trimmed and "IPMRoot\" removed, so
                // \IPMRoot\Inbox\ becomes Inbox. m_Folder stays null when the key is not in
                // m_FolderList.
                string folderPath = m_objMail.FolderPath.Trim('\\');
                //	For Top of the Personal Folders
                folderPath = folderPath.Replace("IPMRoot\\", "").Trim();

                if (m_objBatchOSTManager.m_FolderList.ContainsKey(folderPath))
                {
                    m_Folder = m_objBatchOSTManager.m_FolderList[folderPath];
                }

                // Temp storage is MessageClass.TempPath; the mail itself travels to the writer as
                // objGenericMsgItem.
                CreateParams objCreateParams = new CreateParams();
                objCreateParams.TempStorageFolderPath = MessageClass.TempPath;
                objCreateParams.objGenericMsgItem = m_objMail;
                // Merge mode trims the store root from the folder path as EveFolderFound does,
                // without the IPMRoot case, and writes into that folder object.
                if (m_bIsMerge)
                {
                    string topOfPersonalFolders = "Top of Personal Folders";
                    string topOfOutlookDataFile = "Top of Outlook data file";

                    if (m_Folder.m_folderPath.Contains(topOfPersonalFolders))
                    {
                        int length = topOfPersonalFolders.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfPersonalFolders) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }
                    else if (m_Folder.m_folderPath.Contains(topOfOutlookDataFile))
                    {
                        int length = topOfOutlookDataFile.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfOutlookDataFile) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }

                    // For mail, duplicate removal needs both the form flag and MessageClass.Mail;
                    // a true result from the check means the first occurrence of the key.
                    if (m_objMainForm.m_removeDuplicateFlag)
                    {
                        if (MessageClass.Mail)
                        {
                            bool b = removeDuplicateMailItemsCheck(m_objMail);
                            if (b)
                            {
                                if (m_IWriterObj != null)
                                    m_IWriterObj.AddItem(m_Folder, objCreateParams);
                            }
                            else
                            {
                                // A repeated mail is not written; both duplicate counters rise and
                                // the running count goes to the batch manager for display.
                                m_FolderDuplicateCnt++;
                                m_FolderDuplicateCntGridV++;
                                m_objBatchOSTManager.updateDuplicateCount(m_FolderDuplicateCntGridV, m_MailBoxName);
                            }
                        }
                        else
                        {
                            if (m_IWriterObj != null)
                                m_IWriterObj.AddItem(m_Folder, objCreateParams);
                        }
                    }
                    else
                    {
                        if (m_IWriterObj != null)
                            m_IWriterObj.AddItem(m_Folder, objCreateParams);

                    }

                }
                else if (m_bJoin)
                {
                    // Join mode: duplicate removal depends on the form flag alone here. With
                    // neither merge nor join set, the mail is not written at all.
                    if (m_objMainForm.m_removeDuplicateFlag)
                    {
                        bool b = removeDuplicateMailItemsCheck(m_objMail);
                        if (b)
                        {
                            if (m_IWriterObj != null)
                                m_IWriterObj.AddItem(m_Folder, objCreateParams);
                        }
                        else
                        {
                            m_FolderDuplicateCnt++;
                            m_FolderDuplicateCntGridV++;
                            m_objBatchOSTManager.updateDuplicateCount(m_FolderDuplicateCntGridV, m_MailBoxName);
                        }
                    }
                    else
                    {
                        if (m_IWriterObj != null)
                            m_IWriterObj.AddItem(m_Folder, objCreateParams);

                    }

                }

            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->ConvertOstToPst", Ex);

            }
            finally
            {
                // Runs even after an exception, so the temporary EML never outlives its item.
                if (!string.IsNullOrEmpty(m_objMail.m_strEMLFilePath))
                {
                    if (File.Exists(m_objMail.m_strEMLFilePath))
                        File.Delete(m_objMail.m_strEMLFilePath);
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool removeDuplicateMailItemsCheck(Mail p_Mail)
        {

            bool b = false;
            string toStr = "";
            string subjectStr = "";
            string fromStr = "";
            string sentOnStr = "";
            string cc = "";
            string sendername = "";
            string internetID = "";
            string bcc = "";
            string bodyStr = "";

            string str = "";

            if (MessageClass.Mail_Subject)
            {
                if (!string.IsNullOrEmpty(p_Mail.Subject))
                {
                    subjectStr = p_Mail.Subject.Trim();
                }
                str += subjectStr;
            }

            // The body enters as an MD5 hex hash of the text with spaces removed; HTMLBody is used
            // only when Body is empty, and nothing is added when both are empty.
            if (MessageClass.Mail_body)
            {
                if (string.IsNullOrEmpty(p_Mail.Body))
                {
                    bodyStr = "";
                    if (!string.IsNullOrEmpty(p_Mail.HTMLBody))
                    {
                        bodyStr = createMD5Hash(p_Mail.HTMLBody.Trim().Replace(" ", string.Empty));
                    }
                    else
                        bodyStr = "";

                }
                else
                {
                    bodyStr = createMD5Hash(p_Mail.Body.Trim().Replace(" ", string.Empty));
                }

                str += bodyStr;
            }


            if (MessageClass.Mail_To)
            {
                if (string.IsNullOrEmpty(p_Mail.To))
                {
                    toStr = "";
                }
                else
                {
                    toStr = p_Mail.To.Trim();
                }

                str += toStr;
            }

            if (MessageClass.Mail_From)
            {
                if (!string.IsNullOrEmpty(p_Mail.SenderEmailAddress))
                {
                    fromStr = p_Mail.SenderEmailAddress.Trim();
                }
                str += fromStr;
            }

            if (MessageClass.Mail_CC)
            {
                if (string.IsNullOrEmpty(p_Mail.CC))
                {
                    cc = "";
                }
                else
                {
                    cc = p_Mail.CC.Trim();
                }
                str += cc;
            }

            // Attachments add their count and then each non-empty file name followed by '-', with
            // the last '-' trimmed; no attachments, or a null collection, adds 0. Errors here are
            // ignored and leave the key as built so far.
            if (MessageClass.Mail_Attachment)
            {
                try
                {
                    if (p_Mail.Attachments != null)
                    {
                        if (p_Mail.Attachments.Count > 0)
                        {
                            str += p_Mail.Attachments.Count;
                            for (int i = 0; p_Mail.Attachments.Count > i; i++)
                            {
                                Attachment at = p_Mail.Attachments[i];
                                if (!string.IsNullOrEmpty(at.FileName))
                                {
                                    str += at.FileName + "-";
                                }
                            }
                            str = str.TrimEnd('-');
                        }
                        else
                        {
                            str += 0;
                            // Trim applies to the whole key built so far, not only to the added 0.
                            str = str.Trim();
                        }
                    }
                    else
                    {
                        str += 0;
                        str = str.Trim();
                    }
                }
                catch (Exception ex)
                {

                }
            }

            if (MessageClass.Mail_SenderName)
            {
                if (string.IsNullOrEmpty(p_Mail.SenderName))
                {
                    sendername = "";
                }
                else
                {
                    sendername = p_Mail.SenderName.Trim();
                }

                str += sendername;
            }

            if (MessageClass.Mail_InternetMsgId)
            {
                if (!string.IsNullOrEmpty(p_Mail.InternetMessageID))
                {
                    internetID = p_Mail.InternetMessageID.Trim();
                }
                str += internetID;
            }

            if (MessageClass.Mail_SendDateTime)
            {
                if (p_Mail.SentOn != null)
                {
                    // createDateTime takes day, month, second, minute, hour and year, in that
                    // order.
                    sentOnStr = createDateTime(p_Mail.SentOn.Day, p_Mail.SentOn.Month, p_Mail.SentOn.Second, p_Mail.SentOn.Minute, p_Mail.SentOn.Hour, p_Mail.SentOn.Year);
                }
                else
                {
                    sentOnStr = "";
                }

                str += sentOnStr;
            }

            if (MessageClass.Mail_BCC)
            {
                if (string.IsNullOrEmpty(p_Mail.BCC))
                {
                    bcc = "";
                }
                else
                {
                    bcc = p_Mail.BCC.Trim();
                }
                str += bcc;
            }

            // An empty key, or one that is only the 0 from the attachment step, cannot tell mails
            // apart, so the mail is kept and nothing is recorded.
            if (str.Equals("0") || str.Length == 0)
            {
                return true;
            }

            string actualValue = str;
            // Single quotes are doubled for the filter expression, while the row stores the
            // unescaped key, so the stored value and the query compare equal.
            str = str.Replace("'", "''");
            DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
            if (Results.Length < 1)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    // Column 0 is DuplicateStr, the only column, which CheckOutlookVersion
                    // creates.
                    DataRow dr = m_DupItemsDataTable.NewRow();
                    dr[0] = actualValue;
                    m_DupItemsDataTable.Rows.Add(dr);
                    b = true;
                }
            }
            else
            {
                b = false;
            }

            return b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string createDateTime(int p_iDay, int p_iMonth, int p_iSec, int p_iMin, int p_iHr, int p_iYear)
        {
            // Formats the parts as yyyy-MM-dd HH:mm:ss with two-digit fields and the year as
            // given. When seconds are 0 and minutes above 0, the minute is lowered by one: (5, 3,
            // 0, 7, 9, 2020) gives 2020-03-05 09:06:00, while (5, 3, 42, 7, 9, 2020) gives
            // 2020-03-05 09:07:42. Errors are swallowed and return an empty string.
            int iDay = 0; int iMonth = 0; int iHr = 0; int iMin = 0; int iSec = 0; int iSec1 = 0; string strSec = ""; string strDay = ""; string strMonth = ""; string strYear = ""; string strHr = "";
            string strMin = ""; string strDate = "";

            try
            {
                iDay = p_iDay;
                iMonth = p_iMonth;
                iSec = p_iSec;
                iMin = p_iMin;
                iHr = p_iHr;
                strYear = p_iYear.ToString();

                if (iSec > 0)
                {
                    iSec1 = iSec;
                    if (iSec1 < 10)
                    {
                        strSec = "0" + iSec1.ToString();
                    }
                    else
                    {
                        strSec = iSec1.ToString();
                    }
                }
                else
                {
                    iSec1 = iSec;
                    // Zero seconds always print as 00, whatever happens to the minute.
                    if (iMin > 0)
                    {
                        iMin = iMin - 1;
                    }
                    strSec = "0" + iSec1.ToString();
                }

                if (iMin < 10)
                {
                    strMin = "0" + iMin.ToString();
                }
                else
                {
                    strMin = iMin.ToString();
                }
                if (iHr < 10)
                {
                    strHr = "0" + iHr.ToString();
                }
                else
                {
                    strHr = iHr.ToString();
                }

                if (iDay < 10)
                {
                    strDay = "0" + iDay.ToString();
                }
                else
                {
                    strDay = iDay.ToString();
                }
                if (iMonth < 10)
                {
                    strMonth = "0" + iMonth.ToString();
                }
                else
                {
                    strMonth = iMonth.ToString();
                }
                // Every field is already two digits except the year, so the result is 19
                // characters for a four-digit year.
                StringBuilder strbuild = new StringBuilder(100);
                strbuild.AppendFormat("{0}-{1}-{2} {3}:{4}:{5}", strYear, strMonth, strDay, strHr, strMin, strSec);
                strDate = strbuild.ToString();
            }
            catch (Exception e)
            {

            }
            return strDate;

        }

        /// <summary>
        /// ConvertOSTtoPDF
        /// Preview and Export in PDF file format
        /// </summary>
        /// <param name="p_MailFound">Mail Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOstToPDF(Object p_MailFound)
        {
            // Turns one mail into a PDF under the mailbox output folder. It names the file per the
            // convention, maps the source folder to a folder below m_strFinalPath, avoids clashes
            // with a (n) suffix, shortens the name for the counter convention, sets fixed page and
            // header options, calls AddItem and then empties the item's temp folder. Errors are
            // logged and the item is skipped.
            string FunctionName = "ConvertOstToPDF";
            try
            {

                string DestinationFilePath = null;
                string DestinationFolderPath = null;
                string DestinationFileNameWithoutExtension = null;
                Mail objMail = (Mail)p_MailFound;
                // This path tracks folder changes through m_strFolderPath; the EML and MSG paths
                // use FolderPath instead.
                m_TempFolderPath = objMail.m_strFolderPath;
                Folder objFolder = null;
                int cnt = 1;



                // The first item only records its folder; a later item from another folder resets
                // the counter convention to 1.
                if (null == m_FinalFolderPath)
                {
                    m_FinalFolderPath = m_TempFolderPath;
                }
                if (m_TempFolderPath != m_FinalFolderPath)
                {
                    Count = 1;
                    m_FinalFolderPath = m_TempFolderPath;
                }

                // Sets m_NamingConv for the mail; characters not allowed in file names are then
                // replaced with '_'.
                SelectNamingConvention(objMail, "Mail");
                DestinationFileNameWithoutExtension = RemoveInvalidCharsFromFileName(m_NamingConv);

                DestinationFolderPath = objMail.FolderPath;



                DestinationFolderPath = DestinationFolderPath.TrimStart('\\');

                int mailBoxNameLength = m_MailBoxName.Length;
                DestinationFolderPath = DestinationFolderPath.Substring(mailBoxNameLength);
                DestinationFolderPath = m_strFinalPath + DestinationFolderPath;


                m_iMailCount++;

                // The writer's folder is found by folder ID in m_FolderInfo, not by path; it stays
                // null when the ID is unknown.
                string FolderId = objMail.m_objMail_ID.m_objFolderID.m_strFolderID;

                if (m_objBatchOSTManager.m_FolderInfo.ContainsKey(FolderId))
                {
                    objFolder = m_objBatchOSTManager.m_FolderInfo[FolderId];
                }

                CreateParams objCreateParams = new CreateParams();
                // The name is appended directly, so the folder is expected to end with a
                // backslash. Clashes become name(1).pdf, name(2).pdf and so on, and m_iCount
                // counts each step.
                DestinationFilePath = DestinationFolderPath + DestinationFileNameWithoutExtension + ".pdf";

                while (File.Exists(DestinationFilePath))
                {
                    DestinationFilePath = DestinationFolderPath + DestinationFileNameWithoutExtension + "(" + cnt.ToString() + ").pdf";
                    cnt++;
                    m_iCount++;
                }

                // Keeps any clash suffix in the base name passed to the writer.
                DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(DestinationFilePath);

                //FLAG FOR MAX PATH
                if (m_ConventionIndex == (int)NamingConventions.NamingConvention.CDTPLCOUNTER)
                {
                    // Counter convention only: when the destination folder path exceeds 250
                    // characters, the name becomes the next number inside a BRASATRO folder under
                    // m_FinalPath.
                    string returnScr = CheckIfFilePathIsLong(DestinationFolderPath, m_FinalPath, DestinationFileNameWithoutExtension);
                    DestinationFileNameWithoutExtension = returnScr;
                }
                objCreateParams.DestinationFileNameWithoutExtension = DestinationFileNameWithoutExtension;

                objCreateParams.DestinationFolderPath = DestinationFolderPath;

                objCreateParams.objGenericMsgItem = objMail;
                objCreateParams.ShortFolderPath = m_FinalPath;


                // Directory that holds the item's temporary EML; it is emptied after the writer
                // has been handed the item.
                string TempFolderPath = objMail.m_strEMLFilePath;
                TempFolderPath = Path.GetDirectoryName(TempFolderPath);


                // Fixed layout: margins of 2.0 on all sides, A4 landscape, MIME view on, and every
                // header part shown.
                PDFSettings pdfPageDetails = new PDFSettings();
                pdfPageDetails.Top_Margin = "2.0";
                pdfPageDetails.Left_Margin = "2.0";
                pdfPageDetails.Bottom_Margin = "2.0";
                pdfPageDetails.Right_Margin = "2.0";
                pdfPageDetails.Paper_Size = "A4";
                pdfPageDetails.Paper_Orientation = "Landscape";
                pdfPageDetails.MIMEView = true;

                objCreateParams.pdfPageDetails = pdfPageDetails;
                objCreateParams.TempStorageFolderPath = MessageClass.TempPath;
                objCreateParams.ShowSubject = true;
                objCreateParams.ShowCC = true;
                objCreateParams.ShowDate = true;
                objCreateParams.ShowImages = true;
                objCreateParams.ShowReceiver = true;
                objCreateParams.ShowAttachment = true;
                objCreateParams.ShowRfcHeaders = true;

                //For Preview Tab
                objCreateParams.HtmlContent = objMail.Body;
                objCreateParams.DestinationFileNameWithoutExtension = DestinationFileNameWithoutExtension;
                objCreateParams.DestinationFolderPath = DestinationFolderPath;
                objCreateParams.objGenericMsgItem = objMail;
                objCreateParams.ShortFolderPath = m_FinalPath;
                // ExportMode tells the writer to produce a PDF file rather than store the item in
                // a PST.
                objCreateParams.ExportMode = Export_Mode.PDF_File;

                if (m_IWriterObj != null)
                {

                    m_IWriterObj.AddItem(objFolder, objCreateParams);
                }
                // Removes the files and empty subfolders below the temp directory once AddItem has
                // returned.
                ProcessTempPath(TempFolderPath);

            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }


        }

        /// <summary>
        /// ConvertOstToEml
        /// Preview and Export in EML file format
        /// </summary>
        /// <param name="p_MailFound">Mail Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertOstToEml(Object p_MailFound)
        {
            // Writes one mail as an EML file by copying its temporary EML into the output tree and
            // then deleting the temp file. The target comes from the normal folder mapping,
            // cleaned and checked by GetValidPath, or, when the folder path exceeds 250
            // characters, from a BRASATRO folder; m_PathChanged picks the branch. Drive-full
            // errors ask the user and can run the whole item again.
            string FunctionName = "ConvertOstToEml";
            try
            {
                string DestinationFilePath = null;
                string DestinationFolderPath = null;
                string DestinationFileNameWithoutExtension = null;

                Mail objMail = (Mail)p_MailFound;
                // Temporary EML for this item: the source of the copy, and deleted at the end.
                string FilePath = objMail.m_strEMLFilePath;
                m_TempFolderPath = objMail.FolderPath;
                int cnt = 1;

                if (null == m_FinalFolderPath)
                {
                    m_FinalFolderPath = m_TempFolderPath;
                }
                if (m_TempFolderPath != m_FinalFolderPath)
                {
                    Count = 1;
                    m_FinalFolderPath = m_TempFolderPath;
                }

                SelectNamingConvention(objMail, "Mail");
                DestinationFileNameWithoutExtension = RemoveInvalidCharsFromFileName(m_NamingConv);

                DestinationFolderPath = objMail.FolderPath;

                // Same mapping as in ConvertOstToPDF: strip the leading backslash and the mailbox
                // name, then prefix m_strFinalPath.
                DestinationFolderPath = DestinationFolderPath.TrimStart('\\');

                int mailBoxNameLength = m_MailBoxName.Length;
                DestinationFolderPath = DestinationFolderPath.Substring(mailBoxNameLength);
                DestinationFolderPath = m_strFinalPath + DestinationFolderPath;

                m_iMailCount++;
                string returnScr;

                // Returns the folder unchanged when it is short enough, or a full BRASATRO file
                // path when it is not, and sets m_PathChanged to say which.
                returnScr = CheckIfFilePathIsLongEML(DestinationFolderPath, m_FinalPath, DestinationFileNameWithoutExtension);

                if (!m_PathChanged)
                {
                    try
                    {
                        if (!Directory.Exists(DestinationFolderPath))
                            Directory.CreateDirectory(DestinationFolderPath);
                    }
                    catch (Exception ex)
                    {
                        // The low 16 bits of the HRESULT hold the Win32 code; 39 and 112 are the
                        // codes this method handles as a full drive. Yes takes back this item's
                        // count and runs the whole item again; when that call returns, this call
                        // carries on with the steps below. No stops the batch.
                        int errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                        if (errorCode == 39 || errorCode == 112)
                        {

                            if (SysUtil.ShowAlert(MessageClass.strAppName, "Drive Full. Please free some space ", Choice.YesNo, IconType.Warning) == DialogResult.Yes)
                            {

                                m_iMailCount--;
                                ConvertOstToEml(p_MailFound);
                            }
                            else
                            {
                                m_objBatchOSTManager.StopProcess();
                            }

                        }
                    }
                    // The trailing backslash of the folder and trailing spaces of the name are
                    // removed before .EML is added; clashes become name(1).EML, name(2).EML and so
                    // on.
                    DestinationFilePath = DestinationFolderPath.TrimEnd('\\') + "\\" + DestinationFileNameWithoutExtension.TrimEnd(' ') + ".EML";

                    //FOR Duplicate EML file name
                    while (File.Exists(DestinationFilePath))
                    {

                        DestinationFilePath = Path.GetDirectoryName(DestinationFilePath) + "\\" + DestinationFileNameWithoutExtension + "(" + cnt.ToString() + ")" + ".EML";
                        cnt++;

                    }

                    // Creates the temporary EML from the mail object when it is not on disk yet,
                    // in place at the same path.
                    if (!File.Exists(objMail.m_strEMLFilePath))
                    {
                        MailManipulator objMailManipulator = new MailManipulator();
                        objMailManipulator.convertEmailItemToEml(ref objMail, FilePath, FilePath);
                    }

                    // Cleans the path, creates its folder and shortens it when over 254
                    // characters; the result is the copy target.
                    returnScr = GetValidPath(DestinationFolderPath, DestinationFilePath, m_FinalPath);
                }
                else
                {
                    // Shortened branch: only clash suffixes are added, starting from the BRASATRO
                    // file path.
                    while (File.Exists(returnScr))
                    {
                        returnScr = Path.GetDirectoryName(returnScr) + "\\" + DestinationFileNameWithoutExtension + "(" + cnt.ToString() + ")" + ".EML";
                        cnt++;
                    }

                    if (!File.Exists(objMail.m_strEMLFilePath))
                    {
                        MailManipulator objMailManipulator = new MailManipulator();
                        objMailManipulator.convertEmailItemToEml(ref objMail, FilePath, FilePath);
                    }
                }

                try
                {
                    // File.Copy does not overwrite, so the clash loops above must have found a
                    // free name. A drive-full error offers the same retry as before; any other
                    // error takes back the count and is logged.
                    File.Copy(FilePath, returnScr);
                    m_emlfileCount++;
                }
                catch (Exception ex)
                {
                    int errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                    if (errorCode == 39 || errorCode == 112)
                    {

                        if (SysUtil.ShowAlert(MessageClass.strAppName, "Drive Full. Please free some space ", Choice.YesNo, IconType.Warning) == DialogResult.Yes)
                        {
                            m_iMailCount--;
                            ConvertOstToEml(p_MailFound);

                        }
                        else
                        {
                            m_objBatchOSTManager.StopProcess();
                        }

                    }
                    else
                    {
                        // The item is not counted when its copy failed for a reason other than a
                        // full drive.
                        m_iMailCount--;
                        m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, ex);
                    }
                }

                // Reported after any decrement, so the display shows only items actually copied or
                // being retried.
                m_objBatchOSTManager.updateMailsCount(m_iMailCount, m_MailBoxName);

                // The temp EML is removed whether or not the copy worked; an error here is logged
                // by the outer handler.
                File.Delete(FilePath);
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }



     
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CheckIfBRASATRORequired(string f_strRootPath)
        {
            // Returns its argument unchanged.
            return f_strRootPath;

        }

        /// <summary>
        /// GetLastCounterFromDestination
        /// Gets the next counter from the number of files in the destination folder
        /// </summary>
        /// <param name="p_FilePath">
        /// Destination folder path
        /// </param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLastCounterFromDestination(string p_FilePath)
        {
            // Next number for counter names: files directly inside the folder plus one, as text,
            // so three files give "4". Unlike the other helpers it rethrows, for example when the
            // folder does not exist, so the caller's handler sees the error.
            int NoOfFiles = 0;
            try
            {

                NoOfFiles = Directory.GetFiles(p_FilePath).Length;
                NoOfFiles++;
            }
            catch (Exception e)
            {
                throw;
            }
            return NoOfFiles.ToString();
        }

        /// <summary>
        /// CheckIfFilePathIsLong
        /// Checks if the destination folder path is long and, if it exceeds, returns a counter name for the BRASATRO folder
        /// </summary>
        /// <param name="p_FilePath">
        /// Destination folder path 
        /// </param>
        /// <param name="p_ShortFolderPath">
        /// Short root folder path
        /// </param>
        /// <param name="f_FileNameFrmNmCn">
        /// Destination file name without extension
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CheckIfFilePathIsLong(string p_FilePath, string p_ShortFolderPath, string f_FileNameFrmNmCn)
        {
            // Returns the file name to use. A folder path of 250 characters or fewer returns the
            // name unchanged. A longer one switches to a BRASATRO folder under p_ShortFolderPath,
            // creating it, and the returned name becomes the next counter from that folder, "4"
            // when it holds three files. Errors are logged and give the name as it stood at that
            // point.
            string FunctionName = "CheckIfFilePathIsLong";
            try
            {
                if (p_FilePath.Length > 250)
                {
                    // BRASATRO is added only once; a short folder that already ends with it is
                    // used as is, after trailing backslashes are removed.
                    if (!p_ShortFolderPath.EndsWith("BRASATRO"))
                    {
                        p_ShortFolderPath = p_ShortFolderPath.TrimEnd('\\') + "\\BRASATRO";
                        p_FilePath = p_ShortFolderPath;
                    }
                    else
                        p_FilePath = p_ShortFolderPath;


                    if (!Directory.Exists(p_FilePath))
                        Directory.CreateDirectory(p_FilePath);

                    // Trims the name so folder, name and four characters fit in 250: folder 200
                    // and name 60 give i = 14 and keep 42 characters. The counter from the next
                    // line then takes the name's place.
                    if (p_FilePath.Length + f_FileNameFrmNmCn.Length + 4 > 250)
                    {
                        int i = p_FilePath.Length + f_FileNameFrmNmCn.Length + 4 - 250;
                        f_FileNameFrmNmCn = f_FileNameFrmNmCn.Substring(0, (f_FileNameFrmNmCn.Length - i - 4));
                    }
                    f_FileNameFrmNmCn = GetLastCounterFromDestination(p_FilePath);
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
            return f_FileNameFrmNmCn;

        }

        //Only For BRASATROCounter for Max Path
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CheckIfFilePathIsLongEML(string p_FilePath, string p_ShortFolderPath, string f_FileNameFrmNmCn)
        {
            // EML form of the check. It clears m_PathChanged; for a folder path over 250
            // characters it sets the flag, picks the BRASATRO folder, trims the name and returns
            // folder\name.eml; otherwise it returns the folder path unchanged. ConvertOstToEml
            // reads the flag right after this call, so nothing may run in between.
            string FunctionName = "CheckIfFilePathIsLongEML";
            try
            {
                m_PathChanged = false;
                if (p_FilePath.Length > 250)
                {
                    m_PathChanged = true;
                    if (!p_ShortFolderPath.EndsWith("BRASATRO"))
                    {
                        p_ShortFolderPath = p_ShortFolderPath.TrimEnd('\\') + "\\BRASATRO";
                        p_FilePath = p_ShortFolderPath;
                    }
                    else
                        p_FilePath = p_ShortFolderPath;


                    if (!Directory.Exists(p_FilePath))
                        Directory.CreateDirectory(p_FilePath);

                    // A trimmed name keeps 242 minus the folder length characters, so a trimmed
                    // result is always 247 characters long; folder 30 and name 230 keep 212. A
                    // folder over 242 characters makes Substring throw, which is logged, and the
                    // BRASATRO folder path is returned.
                    if (p_FilePath.Length + f_FileNameFrmNmCn.Length + 4 > 250)
                    {
                        int i = p_FilePath.Length + f_FileNameFrmNmCn.Length + 4 - 250;
                        f_FileNameFrmNmCn = f_FileNameFrmNmCn.Substring(0, (f_FileNameFrmNmCn.Length - i - 4));
                    }
                    p_FilePath = p_FilePath + "\\" + f_FileNameFrmNmCn + ".eml";
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
            return p_FilePath;

        }

        /// <summary>
        /// ConvertOstToMSG
        /// Convert OST to MSG file format
        /// </summary>
        /// <param name="p_MailFound">Mail Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOstToMSG(Object p_MailFound)
        {
            // MSG counterpart of ConvertOstToPDF: the same folder mapping and counter handling,
            // but the counter-convention shortening runs before the clash check and no page
            // settings are passed. The writer receives the folder found by ID and the item, and
            // the temp folder is emptied afterwards.
            string FunctionName = "ConvertOstToEml";
            try
            {

                string DestinationFilePath = null;
                string DestinationFolderPath = null;
                string ShortFolderPath = null;
                string DestinationFileNameWithoutExtension = null;
                Mail objMail = (Mail)p_MailFound;
                m_TempFolderPath = objMail.FolderPath;
                Folder objFolder = null;
                int cnt = 1;



                if (null == m_FinalFolderPath)
                {
                    m_FinalFolderPath = m_TempFolderPath;
                }
                if (m_TempFolderPath != m_FinalFolderPath)
                {
                    Count = 1;
                    m_FinalFolderPath = m_TempFolderPath;
                }

                SelectNamingConvention(objMail, "Mail");
                DestinationFileNameWithoutExtension = RemoveInvalidCharsFromFileName(m_NamingConv);

                DestinationFolderPath = objMail.FolderPath;



                DestinationFolderPath = DestinationFolderPath.TrimStart('\\');

                int mailBoxNameLength = m_MailBoxName.Length;
                DestinationFolderPath = DestinationFolderPath.Substring(mailBoxNameLength);
                DestinationFolderPath = m_strFinalPath + DestinationFolderPath;


                m_iMailCount++;

                // Counter convention only; the returned value replaces the file name before
                // clashes are checked.
                if (m_ConventionIndex == (int)NamingConventions.NamingConvention.CDTPLCOUNTER)
                {

                    ShortFolderPath = CheckIfFilePathIsLong(DestinationFolderPath, m_FinalPath, DestinationFileNameWithoutExtension);
                    DestinationFileNameWithoutExtension = ShortFolderPath;
                }


                string FolderId = objMail.m_objMail_ID.m_objFolderID.m_strFolderID;

                if (m_objBatchOSTManager.m_FolderInfo.ContainsKey(FolderId))
                {
                    objFolder = m_objBatchOSTManager.m_FolderInfo[FolderId];
                }

                CreateParams objCreateParams = new CreateParams();
                DestinationFilePath = DestinationFolderPath + DestinationFileNameWithoutExtension + ".msg";

                // Clashes become name(1).msg, name(2).msg and so on.
                while (File.Exists(DestinationFilePath))
                {
                    DestinationFilePath = DestinationFolderPath + DestinationFileNameWithoutExtension + "(" + cnt.ToString() + ").msg";
                    cnt++;
                }
                DestinationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(DestinationFilePath);


                objCreateParams.DestinationFileNameWithoutExtension = DestinationFileNameWithoutExtension;

                objCreateParams.DestinationFolderPath = DestinationFolderPath;

                objCreateParams.objGenericMsgItem = objMail;
                objCreateParams.ShortFolderPath = m_FinalPath;


                string TempFolderPath = objMail.m_strEMLFilePath;
                TempFolderPath = Path.GetDirectoryName(TempFolderPath);


                if (m_IWriterObj != null)
                {

                    m_IWriterObj.AddItem(objFolder, objCreateParams);
                }
                ProcessTempPath(TempFolderPath);
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }

        }

        /// <summary>
        /// EveCalFound
        /// Called on event AppointmentItemFound while writing all the items
        /// </summary>
        /// <param name="p_AppointmentItem">Appointment Item Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EveCalFound(Object p_AppointmentItem)
        {
            // Appointment counterpart of ConvertOstToPst: the same folder lookup and merge-mode
            // root trimming. Duplicate removal needs the form flag and MessageClass.Calendar, and
            // join mode always writes without checking. Temp storage is the roaming
            // BRASATRO\PSTSplit folder rather than MessageClass.TempPath.
            string FunctionName = "EveCalFound";
            Folder m_Folder = null;
            AppointmentItem objAppointmentItem = (AppointmentItem)p_AppointmentItem;
            try
            {
                string folderPath = objAppointmentItem.FolderPath.Trim('\\');
                //	For Top of the Personal Folders
                folderPath = folderPath.Replace("IPMRoot\\", "").Trim();

                // Same key normalisation as for mail: outer backslashes trimmed and "IPMRoot\"
                // removed.
                if (m_objBatchOSTManager.m_FolderList.ContainsKey(folderPath))
                {
                    m_Folder = m_objBatchOSTManager.m_FolderList[folderPath];
                }

                CreateParams objCreateParams = new CreateParams();
                objCreateParams.TempStorageFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\BRASATRO\\PSTSplit\\";
                objCreateParams.objGenericMsgItem = objAppointmentItem;

                if (m_bIsMerge)
                {
                    string topOfPersonalFolders = "Top of Personal Folders";
                    string topOfOutlookDataFile = "Top of Outlook data file";

                    if (m_Folder.m_folderPath.Contains(topOfPersonalFolders))
                    {
                        int length = topOfPersonalFolders.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfPersonalFolders) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }
                    else if (m_Folder.m_folderPath.Contains(topOfOutlookDataFile))
                    {
                        int length = topOfOutlookDataFile.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfOutlookDataFile) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }

                    // A true result means the appointment's key was new and has been recorded;
                    // false counts it as a duplicate.
                    if (m_objMainForm.m_removeDuplicateFlag)
                    {
                        if (MessageClass.Calendar)
                        {
                            bool b = removeDuplicateAppointmentItemsCheck(objAppointmentItem);
                            if (b)
                            {
                                if (m_IWriterObj != null)
                                    m_IWriterObj.AddItem(m_Folder, objCreateParams);
                            }
                            else
                            {
                                m_FolderDuplicateCnt++;
                                m_FolderDuplicateCntGridV++;
                                m_objBatchOSTManager.updateDuplicateCount(m_FolderDuplicateCntGridV, m_MailBoxName);
                            }
                        }
                        else
                        {
                            if (m_IWriterObj != null)
                                m_IWriterObj.AddItem(m_Folder, objCreateParams);
                        }
                    }
                    else
                    {
                        if (m_IWriterObj != null)
                            m_IWriterObj.AddItem(m_Folder, objCreateParams);

                    }

                }
                else if (m_bJoin)
                {
                    // Join mode writes every appointment; duplicate removal is not applied here.
                    if (m_IWriterObj != null)
                        m_IWriterObj.AddItem(m_Folder, objCreateParams);
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool removeDuplicateAppointmentItemsCheck(AppointmentItem f_objAppointment)
        {
            // Returns true to keep an appointment, whose key is new and now recorded, and false
            // for a repeat. Key order: subject, start, end, attachments, categories, To, CC, BCC,
            // sender name, location, each only when its MessageClass flag is set. Empty text
            // fields add a fixed placeholder word instead of nothing, except sender name.
            bool b = false;

            string subjectStr = "";
            string startDateStr = "";
            string endDateStr = "";
            string categories = "";
            string toStr = "";
            string cc = "";
            string bcc = "";
            string sendername = "";
            string locationStr = "";

            string str = "";

            if (MessageClass.Calender_Subject)
            {
                if (string.IsNullOrEmpty(f_objAppointment.Subject))
                {
                    subjectStr = "apposubject";
                    str += subjectStr;
                    str = str.Trim();
                }
                else
                {
                    subjectStr = f_objAppointment.Subject.Trim();
                    str += subjectStr;
                }
            }

            if (MessageClass.Calender_StartDate)
            {
                // Dates go through createDateTime, so they share its format and its minute rule
                // for zero seconds.
                startDateStr = createDateTime(f_objAppointment.Start.Day, f_objAppointment.Start.Month, f_objAppointment.Start.Second, f_objAppointment.Start.Minute, f_objAppointment.Start.Hour, f_objAppointment.Start.Year);
                str += startDateStr;
            }

            if (MessageClass.Calender_EndDate)
            {
                endDateStr = createDateTime(f_objAppointment.End.Day, f_objAppointment.End.Month, f_objAppointment.End.Second, f_objAppointment.End.Minute, f_objAppointment.End.Hour, f_objAppointment.End.Year);
                str += endDateStr;
            }

            if (MessageClass.Calender_Attachment)
            {
                try
                {
                    if (f_objAppointment.Attachments != null)
                    {
                        if (f_objAppointment.Attachments.Count > 0)
                        {
                            // Count first, then each non-empty file name followed by '-', with the
                            // last '-' trimmed; none adds 0.
                            str += f_objAppointment.Attachments.Count;
                            for (int i = 0; f_objAppointment.Attachments.Count > i; i++)
                            {
                                Attachment at = f_objAppointment.Attachments[i];
                                if (!string.IsNullOrEmpty(at.FileName))
                                {
                                    str += at.FileName + "-";
                                }
                            }
                            str = str.TrimEnd('-');
                        }
                        else
                        {
                            str += 0;
                            str = str.Trim();
                        }
                    }
                    else
                    {
                        str += 0;
                        str = str.Trim();
                    }
                }
                catch (Exception ex)
                {

                }
            }

            if (MessageClass.Calender_Categories)
            {
                if (!string.IsNullOrEmpty(f_objAppointment.Categories))
                {
                    categories = f_objAppointment.Categories.Trim();
                    str += categories;
                }
                else
                {
                    categories = "appocat";
                    str += categories;
                    str = str.Trim();
                }
            }

            if (MessageClass.Calender_To)
            {
                if (!string.IsNullOrEmpty(f_objAppointment.To))
                {
                    toStr = f_objAppointment.To.Trim();
                    str += toStr;
                }
                else
                {
                    toStr = "appoto";
                    str += toStr;
                    str = str.Trim();
                }

            }

            if (MessageClass.Calender_CC)
            {
                if (!string.IsNullOrEmpty(f_objAppointment.CC))
                {
                    cc = f_objAppointment.CC.Trim();
                    str += cc;
                }
                else
                {
                    cc = "appocc";
                    str += cc;
                    str = str.Trim();
                }
            }

            if (MessageClass.Calender_Bcc)
            {
                if (!string.IsNullOrEmpty(f_objAppointment.BCC))
                {
                    bcc = f_objAppointment.BCC.Trim();
                    str += bcc;
                }
                else
                {
                    bcc = "appobcc";
                    str += bcc;
                    str = str.Trim();
                }

            }

            if (MessageClass.Calender_SenderName)
            {
                if (!string.IsNullOrEmpty(f_objAppointment.SenderName))
                {
                    sendername = f_objAppointment.SenderName.Trim();
                }
                str += sendername;
            }

            if (MessageClass.Calender_Location)
            {
                if (!string.IsNullOrEmpty(f_objAppointment.Location))
                {
                    locationStr = f_objAppointment.Location.Trim();
                    str += locationStr;
                }
                else
                {
                    locationStr = "apploc";
                    str += locationStr;
                    str = str.Trim();
                }
            }

            // A key that is exactly one placeholder, or the 0 for no attachments, means only one
            // empty field was selected; the item is kept and not recorded. Two or more
            // placeholders together, such as appoccapploc, form an ordinary key, so later items
            // empty in the same fields count as repeats.
            if ((str.Equals("0")) || (str.Equals("apploc")) || (str.Equals("appobcc")) || (str.Equals("appocc")) || (str.Equals("appoto")) || (str.Equals("appocat")) || (str.Equals("apposubject")))
            {
                return true;
            }

            string actualValue = str;
            str = str.Replace("'", "''");
            // Quotes are doubled for the filter while the stored value keeps the original text. An
            // empty key, as when no Calendar flag is set, matches no row and is not stored, so the
            // method returns false for it.
            DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
            if (Results.Length < 1)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    DataRow dr = m_DupItemsDataTable.NewRow();
                    dr[0] = actualValue;
                    m_DupItemsDataTable.Rows.Add(dr);
                    b = true;
                }
            }
            else
            {
                b = false;
            }

            return b;

        }

        /// <summary>
        /// EveContFound
        /// Called on event ContactItemFound while writing all the items
        /// </summary>
        /// <param name="p_ContactItem">Contact Item Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EveContFound(Object p_ContactItem)
        {
            // Contact counterpart of ConvertOstToPst; the item's path comes from its FoldePath
            // property. Duplicate removal needs the form flag and MessageClass.Contact; join mode
            // writes without checking.
            string FunctionName = "EveContFound";
            Folder m_Folder = null;
            ContactItem objContactItem = (ContactItem)p_ContactItem;
            try
            {
                // Same key normalisation as for mail before the folder map lookup.
                string folderPath = objContactItem.FoldePath.Trim('\\');
                //	For Top of the Personal Folders
                folderPath = folderPath.Replace("IPMRoot\\", "").Trim();

                if (m_objBatchOSTManager.m_FolderList.ContainsKey(folderPath))
                {
                    m_Folder = m_objBatchOSTManager.m_FolderList[folderPath];
                }


                CreateParams objCreateParams = new CreateParams();
                objCreateParams.TempStorageFolderPath = MessageClass.TempPath;
                objCreateParams.objGenericMsgItem = objContactItem;

                if (m_bIsMerge)
                {
                    //	For Top of the Personal Folders
                    string topOfPersonalFolders = "Top of Personal Folders";
                    string topOfOutlookDataFile = "Top of Outlook data file";

                    if (m_Folder.m_folderPath.Contains(topOfPersonalFolders))
                    {
                        int length = topOfPersonalFolders.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfPersonalFolders) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }
                    else if (m_Folder.m_folderPath.Contains(topOfOutlookDataFile))
                    {
                        int length = topOfOutlookDataFile.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfOutlookDataFile) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }

                    if (m_objMainForm.m_removeDuplicateFlag)
                    {
                        if (MessageClass.Contact)
                        {
                            bool b1 = removeDuplicateContactItemsCheck(objContactItem);
                            if (b1)
                            {
                                if (m_IWriterObj != null)
                                    m_IWriterObj.AddItem(m_Folder, objCreateParams);
                            }
                            else
                            {
                                m_FolderDuplicateCnt++;
                                m_FolderDuplicateCntGridV++;
                                m_objBatchOSTManager.updateDuplicateCount(m_FolderDuplicateCntGridV, m_MailBoxName);
                            }
                        }
                        else
                        {
                            if (m_IWriterObj != null)
                                m_IWriterObj.AddItem(m_Folder, objCreateParams);
                        }
                    }
                    else
                    {
                        if (m_IWriterObj != null)
                            m_IWriterObj.AddItem(m_Folder, objCreateParams);
                    }
                }

                else if (m_bJoin)
                {
                    if (m_IWriterObj != null)
                        m_IWriterObj.AddItem(m_Folder, objCreateParams);
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool removeDuplicateContactItemsCheck(ContactItem f_objContactItem)
        {
            // Returns true to keep a contact, false for a repeat. Key order: full name, first
            // e-mail address, mobile number, job title, categories, company, birthday; each
            // selected field that is empty adds its placeholder word.
            bool b = false;

            string fullname = "";
            string email = "";
            string mobileNo = "";
            string jobtitle = "";
            string cat = "";
            string company = "";
            string birthdaystr = "";

            string str = "";

            if (MessageClass.Contact_FullName)
            {
                if (string.IsNullOrEmpty(f_objContactItem.FullName))
                {
                    fullname = "fullname";
                    str += fullname;
                    str = str.Trim();
                }
                else
                {
                    fullname = f_objContactItem.FullName.Trim();
                    str += fullname;
                }
            }


            if (MessageClass.Contact_MailAddress)
            {
                // The e-mail placeholder is added without the Trim that the other placeholders
                // get, which makes no difference since it has no spaces.
                if (string.IsNullOrEmpty(f_objContactItem.Email1Address))
                {
                    email = "contmailingadd";
                }
                else
                {
                    email = f_objContactItem.Email1Address.Trim();
                }
                str += email;
            }

            if (MessageClass.Contact_MobileNo)
            {
                if (string.IsNullOrEmpty(f_objContactItem.MobileTelephoneNumber))
                {
                    mobileNo = "mobile";
                    str += mobileNo;
                    str = str.Trim();
                }
                else
                {
                    mobileNo = f_objContactItem.MobileTelephoneNumber.Trim();
                    str += mobileNo;
                }
            }

            if (MessageClass.Contact_JobTitles)
            {
                if (string.IsNullOrEmpty(f_objContactItem.JobTitle))
                {
                    jobtitle = "jobtitle";
                    str += jobtitle;
                    str = str.Trim();
                }
                else
                {
                    jobtitle = f_objContactItem.JobTitle.Trim();
                    str += jobtitle;
                }
            }

            if (MessageClass.Contact_Category)
            {
                if (string.IsNullOrEmpty(f_objContactItem.Categories))
                {
                    cat = "cat";
                    str += cat;
                    str = str.Trim();
                }
                else
                {
                    cat = f_objContactItem.Categories.Trim();
                    str += cat;
                }
            }

            if (MessageClass.Contact_Company)
            {
                if (string.IsNullOrEmpty(f_objContactItem.CompanyName))
                {
                    company = "company";
                    str += company;
                    str = str.Trim();
                }
                else
                {
                    company = f_objContactItem.CompanyName.Trim();
                    str += company;
                }
            }

            if (MessageClass.Contact_BirthDay)
            {
                if (f_objContactItem.Birthday != null)
                {
                    // Birthday is formatted by createDateTime, sharing its format with the other
                    // date fields.
                    birthdaystr = createDateTime(f_objContactItem.Birthday.Day, f_objContactItem.Birthday.Month, f_objContactItem.Birthday.Second, f_objContactItem.Birthday.Minute, f_objContactItem.Birthday.Hour, f_objContactItem.Birthday.Year);
                    str += birthdaystr;
                }
                else
                {
                    birthdaystr = "birthday";
                    str += birthdaystr;
                    str = str.Trim();
                }
            }




            // As in the appointment check, a key made of one placeholder alone keeps the contact
            // unrecorded, while several placeholders together form a normal key. An empty key,
            // when no Contact flag is set, matches nothing, is not stored and gives false.
            if ((str.Equals("cat")) || (str.Equals("company")) || (str.Equals("fullname")) || (str.Equals("birthday")) || (str.Equals("jobtitle")) || (str.Equals("mobile")) || (str.Equals("contmailingadd")))
            {
                return true;
            }

            string actualValue = str;
            str = str.Replace("'", "''");
            DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
            if (Results.Length < 1)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    DataRow dr = m_DupItemsDataTable.NewRow();
                    dr[0] = actualValue;
                    m_DupItemsDataTable.Rows.Add(dr);
                    b = true;
                }

            }
            else
            {
                b = false;
            }

            return b;
        }

        /// <summary>
        /// EveNoteFound
        /// Called on event NoteItemFound while exporting all the mails
        /// </summary>
        /// <param name="p_NoteItem">NoteItem Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EveNoteFound(Object p_NoteItem)
        {
            // Note counterpart of ConvertOstToPst; duplicate removal needs the form flag and
            // MessageClass.Notes, and join mode writes without checking.
            string FunctionName = "EveNoteFound";
            NoteItem objNoteItem = (NoteItem)p_NoteItem;
            Folder m_Folder = null;
            try
            {
                string folderPath = objNoteItem.FolderPath.Trim('\\');
                //	For Top of the Personal Folders
                folderPath = folderPath.Replace("IPMRoot\\", "").Trim();

                // Same key normalisation as for mail: outer backslashes trimmed and "IPMRoot\"
                // removed.
                if (m_objBatchOSTManager.m_FolderList.ContainsKey(folderPath))
                {
                    m_Folder = m_objBatchOSTManager.m_FolderList[folderPath];
                }
                CreateParams objCreateParams = new CreateParams();
                objCreateParams.TempStorageFolderPath = MessageClass.TempPath;
                objCreateParams.objGenericMsgItem = objNoteItem;

                if (m_bIsMerge)
                {
                    string topOfPersonalFolders = "Top of Personal Folders";
                    string topOfOutlookDataFile = "Top of Outlook data file";

                    if (m_Folder.m_folderPath.Contains(topOfPersonalFolders))
                    {
                        int length = topOfPersonalFolders.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfPersonalFolders) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }
                    else if (m_Folder.m_folderPath.Contains(topOfOutlookDataFile))
                    {
                        int length = topOfOutlookDataFile.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfOutlookDataFile) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }

                    if (m_objMainForm.m_removeDuplicateFlag)
                    {
                        if (MessageClass.Notes)
                        {
                            bool b = removeDuplicateNotesItemsCheck(objNoteItem);
                            if (b)
                            {
                                if (m_IWriterObj != null)
                                    m_IWriterObj.AddItem(m_Folder, objCreateParams);
                            }
                            else
                            {
                                m_FolderDuplicateCnt++;
                                m_FolderDuplicateCntGridV++;
                                m_objBatchOSTManager.updateDuplicateCount(m_FolderDuplicateCntGridV, m_MailBoxName);
                            }
                        }
                        else
                        {
                            if (m_IWriterObj != null)
                                m_IWriterObj.AddItem(m_Folder, objCreateParams);
                        }
                    }
                    else
                    {
                        if (m_IWriterObj != null)
                            m_IWriterObj.AddItem(m_Folder, objCreateParams);

                    }

                }
                else if (m_bJoin)
                {
                    if (m_IWriterObj != null)
                        m_IWriterObj.AddItem(m_Folder, objCreateParams);
                }


            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool removeDuplicateNotesItemsCheck(NoteItem f_objNoteItem)
        {
            // Returns true to keep a note, false for a repeat. Key order: body hash from Body or
            // else HTMLBody, categories or notescat, creation time, size when above zero. Only a
            // key equal to notescat skips the lookup; an empty key, as when no Notes flag is set,
            // matches nothing, is not stored and returns false, so the caller counts the note as a
            // duplicate.
            bool b = false;

            string sizeStr = "";
            string categories = "";
            string bodyStr = "";
            string creationtimeStr = "";

            string str = "";

            if (MessageClass.Notes_Body)
            {
                if (!string.IsNullOrEmpty(f_objNoteItem.Body))
                {
                    bodyStr = createMD5Hash(f_objNoteItem.Body.Trim().Replace(" ", string.Empty));
                }
                else if (!string.IsNullOrEmpty(f_objNoteItem.HTMLBody))
                {
                    bodyStr = createMD5Hash(f_objNoteItem.HTMLBody.Trim().Replace(" ", string.Empty));
                }
                str += bodyStr;
            }

            if (MessageClass.Notes_Categories)
            {
                if (!string.IsNullOrEmpty(f_objNoteItem.Categories))
                {
                    categories = f_objNoteItem.Categories.Trim();
                    str += categories;
                }
                else
                {
                    categories = "notescat";
                    str += categories;
                    str = str.Trim();
                }
            }

            if (MessageClass.Notes_CreationTime)
            {
                creationtimeStr = createDateTime(f_objNoteItem.CreationTime.Day, f_objNoteItem.CreationTime.Month, f_objNoteItem.CreationTime.Second, f_objNoteItem.CreationTime.Minute, f_objNoteItem.CreationTime.Hour, f_objNoteItem.CreationTime.Year);
                str += creationtimeStr;
            }

            if (MessageClass.Notes_Size)
            {
                // A size of zero or less adds nothing to the key.
                if (f_objNoteItem.Size > 0)
                {
                    sizeStr = f_objNoteItem.Size.ToString();
                }
                str += sizeStr;
            }

            if (str.Equals("notescat"))
            {
                return true;
            }

            string actualValue = str;
            str = str.Replace("'", "''");
            DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
            if (Results.Length < 1)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    DataRow dr = m_DupItemsDataTable.NewRow();
                    dr[0] = actualValue;
                    m_DupItemsDataTable.Rows.Add(dr);
                    b = true;
                }
            }
            else
            {
                b = false;
            }

            return b;
        }
        /// <summary>
        /// EveJrnlFound
        /// Called on event JournalItemFound while exporting all the mails
        /// </summary>
        /// <param name="p_JrnlItem">JournalItem Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EveJrnlFound(Object p_JrnlItem)
        {
            // Journal counterpart of ConvertOstToPst; duplicate removal needs the form flag and
            // MessageClass.Journal, and join mode writes without checking.
            string FunctionName = "EveJrnlFound";
            JournalItem objJrnlItem = (JournalItem)p_JrnlItem;
            Folder m_Folder = null;
            try
            {
                string folderPath = objJrnlItem.FolderPath.Trim('\\');
                //	For Top of the Personal Folders
                folderPath = folderPath.Replace("IPMRoot\\", "").Trim();

                // Same key normalisation as for mail before the folder map lookup.
                if (m_objBatchOSTManager.m_FolderList.ContainsKey(folderPath))
                {
                    m_Folder = m_objBatchOSTManager.m_FolderList[folderPath];
                }

                CreateParams objCreateParams = new CreateParams();
                objCreateParams.TempStorageFolderPath = MessageClass.TempPath;
                objCreateParams.objGenericMsgItem = objJrnlItem;
                if (m_bIsMerge)
                {
                    //	For Top of the Personal Folders
                    string topOfPersonalFolders = "Top of Personal Folders";
                    string topOfOutlookDataFile = "Top of Outlook data file";

                    if (m_Folder.m_folderPath.Contains(topOfPersonalFolders))
                    {
                        int length = topOfPersonalFolders.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfPersonalFolders) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }
                    else if (m_Folder.m_folderPath.Contains(topOfOutlookDataFile))
                    {
                        int length = topOfOutlookDataFile.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfOutlookDataFile) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }

                    if (m_objMainForm.m_removeDuplicateFlag)
                    {
                        if (MessageClass.Journal)
                        {
                            bool b = removeDuplicateJournalsItemsCheck(objJrnlItem);
                            if (b)
                            {
                                if (m_IWriterObj != null)
                                    m_IWriterObj.AddItem(m_Folder, objCreateParams);
                            }
                            else
                            {
                                m_FolderDuplicateCnt++;
                                m_FolderDuplicateCntGridV++;
                                m_objBatchOSTManager.updateDuplicateCount(m_FolderDuplicateCntGridV, m_MailBoxName);
                            }
                        }
                        else
                        {
                            if (m_IWriterObj != null)
                                m_IWriterObj.AddItem(m_Folder, objCreateParams);
                        }
                    }
                    else
                    {
                        if (m_IWriterObj != null)
                            m_IWriterObj.AddItem(m_Folder, objCreateParams);
                    }
                }
                else if (m_bJoin)
                {
                    if (m_IWriterObj != null)
                        m_IWriterObj.AddItem(m_Folder, objCreateParams);
                }


            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool removeDuplicateJournalsItemsCheck(JournalItem f_objJrnlItem)
        {
            // Returns true to keep a journal entry, false for a repeat. Key order: subject, start
            // time, attachments (count and names, or jouratt), body hash, categories or
            // journalcat, EntryID under the Journal_EntryType flag, companies or journalcompny. A
            // key that is only one placeholder is kept unrecorded; an empty key gives false.
            bool b = false;

            string subjectStr = "";
            string startStr = "";
            string bodyStr = "";
            string categories = "";
            string entrytype = "";
            string companies = "";

            string str = "";

            if (MessageClass.Journal_Subject)
            {
                if (!string.IsNullOrEmpty(f_objJrnlItem.Subject))
                {
                    subjectStr = f_objJrnlItem.Subject.Trim();
                }
                str += subjectStr;
            }

            if (MessageClass.Journal_Start)
            {
                startStr = createDateTime(f_objJrnlItem.Start.Day, f_objJrnlItem.Start.Month, f_objJrnlItem.Start.Second, f_objJrnlItem.Start.Minute, f_objJrnlItem.Start.Hour, f_objJrnlItem.Start.Year);
                str += startStr;
            }

            if (MessageClass.Journal_Attachment)
            {
                try
                {
                    if (f_objJrnlItem.Attachments != null)
                    {
                        if (f_objJrnlItem.Attachments.Count > 0)
                        {
                            str += f_objJrnlItem.Attachments.Count;
                            for (int i = 0; f_objJrnlItem.Attachments.Count > i; i++)
                            {
                                Attachment at = f_objJrnlItem.Attachments[i];
                                if (!string.IsNullOrEmpty(at.FileName))
                                {
                                    str += at.FileName + "-";
                                }
                            }
                            str = str.TrimEnd('-');
                        }
                        else
                        {
                            str += "jouratt";
                            str = str.Trim();
                        }
                    }
                    else
                    {
                        str += "jouratt";
                        str = str.Trim();
                    }
                }
                catch (Exception ex)
                {

                }
            }

            if (MessageClass.Journal_Body)
            {
                if (!string.IsNullOrEmpty(f_objJrnlItem.Body))
                {
                    bodyStr = createMD5Hash(f_objJrnlItem.Body.Trim().Replace(" ", string.Empty));
                }
                else if (!string.IsNullOrEmpty(f_objJrnlItem.HTMLBody))
                {
                    bodyStr = createMD5Hash(f_objJrnlItem.HTMLBody.Trim().Replace(" ", string.Empty));
                }
                str += bodyStr;
            }

            if (MessageClass.Journal_Categories)
            {
                if (!string.IsNullOrEmpty(f_objJrnlItem.Categories))
                {
                    categories = f_objJrnlItem.Categories.Trim();
                    str += categories;
                }
                else
                {
                    categories = "journalcat";
                    str += categories;
                    str = str.Trim();
                }
            }

            if (MessageClass.Journal_EntryType)
            {
                // The Journal_EntryType flag adds the item's EntryID to the key.
                if (!string.IsNullOrEmpty(f_objJrnlItem.EntryID))
                {
                    entrytype = f_objJrnlItem.EntryID.Trim();
                }
                str += entrytype;
            }

            if (MessageClass.Journal_Companies)
            {
                if (!string.IsNullOrEmpty(f_objJrnlItem.Companies))
                {
                    companies = f_objJrnlItem.Companies.Trim();
                    str += companies;
                }
                else
                {
                    companies = "journalcompny";
                    str += companies;
                    str = str.Trim();
                }
            }


            if ((str.Equals("jouratt")) || (str.Equals("journalcompny")) || (str.Equals("journalcat")))
            {
                return true;
            }

            string actualValue = str;
            str = str.Replace("'", "''");
            DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
            if (Results.Length < 1)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    DataRow dr = m_DupItemsDataTable.NewRow();
                    dr[0] = actualValue;
                    m_DupItemsDataTable.Rows.Add(dr);
                    b = true;
                }
            }
            else
            {
                b = false;
            }

            return b;
        }
        /// <summary>
        /// EveTaskFound
        /// Called on event TaskItemFound while exporting all the mails
        /// </summary>
        /// <param name="p_TaskItem">TaskItem Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EveTaskFound(Object p_TaskItem)
        {
            // Task counterpart of ConvertOstToPst, skipped entirely in merge-contacts mode.
            // Duplicate removal needs the form flag and MessageClass.Task; join mode writes
            // without checking.
            string FunctionName = "EveTaskFound";
            TaskItem objTaskItem = (TaskItem)p_TaskItem;
            Folder m_Folder = null;
            try
            {
                // In merge-contacts mode tasks are neither written nor counted.
                if (!m_bMergeContacts)
                {
                    string folderPath = objTaskItem.FolderPath.Trim('\\');
                    //	For Top of the Personal Folders
                    folderPath = folderPath.Replace("IPMRoot\\", "").Trim();

                    if (m_objBatchOSTManager.m_FolderList.ContainsKey(folderPath))
                    {
                        m_Folder = m_objBatchOSTManager.m_FolderList[folderPath];
                    }

                    CreateParams objCreateParams = new CreateParams();
                    objCreateParams.TempStorageFolderPath = MessageClass.TempPath;
                    objCreateParams.objGenericMsgItem = objTaskItem;
                    if (m_bIsMerge)
                    {
                        string topOfPersonalFolders = "Top of Personal Folders";
                        string topOfOutlookDataFile = "Top of Outlook data file";

                        if (m_Folder.m_folderPath.Contains(topOfPersonalFolders))
                        {
                            int length = topOfPersonalFolders.Length;
                            int startIndex = m_Folder.m_folderPath.IndexOf(topOfPersonalFolders) + length;
                            m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                        }
                        else if (m_Folder.m_folderPath.Contains(topOfOutlookDataFile))
                        {
                            int length = topOfOutlookDataFile.Length;
                            int startIndex = m_Folder.m_folderPath.IndexOf(topOfOutlookDataFile) + length;
                            m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                        }

                        if (m_objMainForm.m_removeDuplicateFlag)
                        {
                            if (MessageClass.Task)
                            {
                                bool b = removeDuplicateTaskItemsCheck(objTaskItem);
                                if (b)
                                {
                                    if (m_IWriterObj != null)
                                        m_IWriterObj.AddItem(m_Folder, objCreateParams);
                                }
                                else
                                {
                                    m_FolderDuplicateCnt++;
                                    m_FolderDuplicateCntGridV++;
                                    m_objBatchOSTManager.updateDuplicateCount(m_FolderDuplicateCntGridV, m_MailBoxName);
                                }
                            }
                            else
                            {
                                if (m_IWriterObj != null)
                                    m_IWriterObj.AddItem(m_Folder, objCreateParams);
                            }
                        }
                        else
                        {
                            if (m_IWriterObj != null)
                                m_IWriterObj.AddItem(m_Folder, objCreateParams);

                        }

                    }
                    else if (m_bJoin)
                    {
                        if (m_IWriterObj != null)
                            m_IWriterObj.AddItem(m_Folder, objCreateParams);
                    }


                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool removeDuplicateTaskItemsCheck(TaskItem f_objTaskItem)
        {
            // Returns true to keep a task, false for a repeat. Key order: subject, start date,
            // body hash, due date, categories or taskcat, companies or taskcompany, status name,
            // attachments or taskatt. A key that is only one placeholder is kept unrecorded; an
            // empty key gives false.
            bool b = false;

            string subjectStr = "";
            string startStr = "";
            string bodyStr = "";
            string dueDateStr = "";
            string categories = "";
            string companies = "";
            string str = "";

            int intStatus = 0;

            if (MessageClass.Task_Subject)
            {
                if (!string.IsNullOrEmpty(f_objTaskItem.Subject))
                {
                    subjectStr = f_objTaskItem.Subject.Trim();
                }
                str += subjectStr;
            }

            if (MessageClass.Task_StartDate)
            {
                // Start and due dates go through createDateTime like the other date fields.
                startStr = createDateTime(f_objTaskItem.StartDate.Day, f_objTaskItem.StartDate.Month, f_objTaskItem.StartDate.Second, f_objTaskItem.StartDate.Minute, f_objTaskItem.StartDate.Hour, f_objTaskItem.StartDate.Year);
                str += startStr;
            }

            if (MessageClass.Task_Body)
            {
                if (!string.IsNullOrEmpty(f_objTaskItem.Body))
                {
                    bodyStr = createMD5Hash(f_objTaskItem.Body.Trim().Replace(" ", string.Empty));
                }
                else if (!string.IsNullOrEmpty(f_objTaskItem.HTMLBody))
                {
                    bodyStr = createMD5Hash(f_objTaskItem.HTMLBody.Trim().Replace(" ", string.Empty));
                }
                str += bodyStr;
            }

            if (MessageClass.Task_DueDate)
            {
                dueDateStr = createDateTime(f_objTaskItem.DueDate.Day, f_objTaskItem.DueDate.Month, f_objTaskItem.DueDate.Second, f_objTaskItem.DueDate.Minute, f_objTaskItem.DueDate.Hour, f_objTaskItem.DueDate.Year);
                str += dueDateStr;
            }

            if (MessageClass.Task_Categories)
            {
                if (!string.IsNullOrEmpty(f_objTaskItem.Categories))
                {
                    categories = f_objTaskItem.Categories.Trim();
                    str += categories;
                }
                else
                {
                    categories = "taskcat";
                    str += categories;
                    str = str.Trim();
                }
            }

            if (MessageClass.Task_Companies)
            {
                if (!string.IsNullOrEmpty(f_objTaskItem.Companies))
                {
                    companies = f_objTaskItem.Companies.Trim();
                    str += companies;
                }
                else
                {
                    companies = "taskcompany";
                    str += companies;
                    str = str.Trim();
                }
            }

            if (MessageClass.Task_status)
            {
                try
                {
                    // The status enters as its enum member name through ToString; a negative
                    // underlying value adds stat0 instead. Errors leave the key as it was.
                    intStatus = (int)f_objTaskItem.Status;
                    if (intStatus >= 0)
                    {
                        try
                        {
                            Status s = f_objTaskItem.Status;
                            string st = s.ToString().Trim('"');
                            str += st;
                            str = str.Trim();
                        }
                        catch (Exception ex)
                        {

                        }

                    }
                    else
                    {
                        str += "stat0";
                    }
                }
                catch (Exception ex)
                {

                }
            }

            if (MessageClass.Task_Attachment)
            {
                try
                {
                    if (f_objTaskItem.Attachments != null)
                    {
                        if (f_objTaskItem.Attachments.Count > 0)
                        {
                            str += f_objTaskItem.Attachments.Count;
                            for (int i = 0; f_objTaskItem.Attachments.Count > i; i++)
                            {
                                Attachment at = f_objTaskItem.Attachments[i];
                                if (!string.IsNullOrEmpty(at.FileName))
                                {
                                    str += at.FileName + "-";
                                }
                            }
                            str = str.TrimEnd('-');
                        }
                        else
                        {
                            str += "taskatt";
                            str = str.Trim();
                        }
                    }
                    else
                    {
                        str += "taskatt";
                        str = str.Trim();
                    }
                }
                catch (Exception ex)
                {

                }
            }

            // A key that is exactly one placeholder, meaning a single selected field was empty, is
            // kept without recording.
            if ((str.Equals("taskatt")) || (str.Equals("taskcompany")) || (str.Equals("taskcat")))
            {
                return true;
            }

            string actualValue = str;
            str = str.Replace("'", "''");
            DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
            if (Results.Length < 1)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    DataRow dr = m_DupItemsDataTable.NewRow();
                    dr[0] = actualValue;
                    m_DupItemsDataTable.Rows.Add(dr);
                    b = true;
                }
            }
            else
            {
                b = false;
            }

            return b;
        }

        /// <summary>
        /// EveDistListItemFound
        /// Called on event DistListItemFound while writing all the items
        /// </summary>
        /// <param name="p_objDistList">DistList Object</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EveDistListItemFound(Object p_objDistList)
        {
            // Contact-group counterpart of ConvertOstToPst without any duplicate check: merge mode
            // trims the store root and writes, join mode writes as is.
            string FunctionName = "EveDistListItemFound";
            Folder m_Folder = null;
            DistListItem objDistList = (DistListItem)p_objDistList;
            try
            {
                // Same key normalisation as for mail before the folder map lookup.
                string folderPath = objDistList.FolderPath.Trim('\\');
                //	For Top of the Personal Folders
                folderPath = folderPath.Replace("IPMRoot\\", "").Trim();

                if (m_objBatchOSTManager.m_FolderList.ContainsKey(folderPath))
                {
                    m_Folder = m_objBatchOSTManager.m_FolderList[folderPath];
                }


                CreateParams objCreateParams = new CreateParams();
                objCreateParams.TempStorageFolderPath = MessageClass.TempPath;
                objCreateParams.objGenericMsgItem = objDistList;

                if (m_bIsMerge)
                {
                    string topOfPersonalFolders = "Top of Personal Folders";
                    string topOfOutlookDataFile = "Top of Outlook data file";

                    if (m_Folder.m_folderPath.Contains(topOfPersonalFolders))
                    {
                        int length = topOfPersonalFolders.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfPersonalFolders) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }
                    else if (m_Folder.m_folderPath.Contains(topOfOutlookDataFile))
                    {
                        int length = topOfOutlookDataFile.Length;
                        int startIndex = m_Folder.m_folderPath.IndexOf(topOfOutlookDataFile) + length;
                        m_Folder.m_folderPath = m_Folder.m_folderPath.Substring(startIndex);
                    }

                    // Merge mode writes every group; no duplicate check is applied to contact
                    // groups here.
                    if (m_IWriterObj != null)
                        m_IWriterObj.AddItem(m_Folder, objCreateParams);

                }
                else if (m_bJoin)
                {
                    if (m_IWriterObj != null)
                        m_IWriterObj.AddItem(m_Folder, objCreateParams);
                }


            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        /// <summary>
        /// SelectNamingConvention
        /// Naming Conventions
        /// </summary>
        ///  <param name="p_MailType">Mail Object</param>
        ///  <param name="p_NamingConvention">String object indicating naming convention</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectNamingConvention(object p_MailType, string p_NamingConvention)
        {
            // Sets m_NamingConv, the base file name, from the item's subject, sender and received
            // date. Mail and Contact pick the pattern by m_ConventionIndex; Appointment, Journal
            // and Task by m_NewConventionIndex. It acts only when the object is exactly the named
            // type and its Subject is not null; otherwise m_NamingConv keeps the previous item's
            // value. Date parts are not zero-padded.
            string FunctionName = "SelectNamingConvention";
            try
            {
                switch (p_NamingConvention)
                {
                    //Mail
                    case "Mail":

                        if (p_MailType.GetType() == typeof(Mail) && ((Mail)p_MailType).Subject != null)
                        {
                            // Day, month and year as unpadded numbers: 5 March 2021 gives 5, 3 and
                            // 2021.
                            string day = (((Mail)p_MailType).ReceivedDateTime).Day.ToString();
                            string month = (((Mail)p_MailType).ReceivedDateTime).Month.ToString();
                            string year = (((Mail)p_MailType).ReceivedDateTime).Year.ToString();

                            m_NamingConv = ((Mail)p_MailType).Subject;
                            m_NamingConvSender = ((Mail)p_MailType).SenderName;

                            // For subject Report, sender Ann and 5 March 2021: DDMMYYYYHHMMSSSUB
                            // gives Report_5_3_2021, SUBJECTDDMMYYYYHHMMSS Ann_Report_2021_3_5,
                            // DDMMYYYYHHMMSSSENDERSUB 5_3_2021_Ann_Report, YYYYMMDDHHMMSSSENDERSUB
                            // 2021_3_5_Ann_Report, YYYYMMDDHHMMSSSUBSENDER 3_5_2021_Report_Ann,
                            // YYYYMMDDHHMMSS 2021_3_5_Report. No pattern adds a time of day.
                            switch (m_ConventionIndex)
                            {
                                case (int)NamingConventions.NamingConvention.SUBJECT:
                                    m_NamingConv = ((Mail)p_MailType).Subject;
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = "NO SUBJECT";
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSUB:
                                    // An empty subject falls back to the date alone, giving
                                    // 5_3_2021.
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((Mail)p_MailType).Subject + "_" + day + "_" + month + "_" + year;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.SUBJECTDDMMYYYYHHMMSS:
                                    // The tests compare with "" only; a null sender reaches the
                                    // last branch and concatenates as empty, giving
                                    // _Report_2021_3_5.
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = ((Mail)p_MailType).SenderName + "_" +
                 year + "_" + month + "_" + day;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = ((Mail)p_MailType).Subject + "_" +
                 year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((Mail)p_MailType).SenderName + "_" +
                 ((Mail)p_MailType).Subject + "_" +
                 year + "_" + month + "_" + day;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((Mail)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
 "_" + ((Mail)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((Mail)p_MailType).SenderName + "_" +
                 ((Mail)p_MailType).Subject;
                                    }

                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSENDERSUB:
                                    // In this pattern an empty sender still takes the
                                    // sender-and-subject form, giving 2021_3_5__Report.
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((Mail)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((Mail)p_MailType).SenderName + "_" +
               ((Mail)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((Mail)p_MailType).SenderName + "_" +
               ((Mail)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSUBSENDER:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
              "_" + ((Mail)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((Mail)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((Mail)p_MailType).Subject + "_" +
             ((Mail)p_MailType).SenderName;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
                  "_" + ((Mail)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.CDTPLCOUNTER:
                                    // Mail counter names run 1, 2, 3 from Count, which the
                                    // conversions set back to 1 for each source folder.
                                    m_NamingConv = (Count++).ToString();
                                    break;

                                default:
                                    // An index outside the known patterns names the file No
                                    // Subject.
                                    m_NamingConv = "No Subject";
                                    break;
                            }
                        }
                        break;

                    //Appointment
                    case "Appointment":

                        if (p_MailType.GetType() == typeof(AppointmentItem) && ((AppointmentItem)p_MailType).Subject != null)
                        {
                            string day = (((AppointmentItem)p_MailType).ReceivedTime).Day.ToString();
                            string month = (((AppointmentItem)p_MailType).ReceivedTime).Month.ToString();
                            string year = (((AppointmentItem)p_MailType).ReceivedTime).Year.ToString();

                            m_NamingConv = ((AppointmentItem)p_MailType).Subject;
                            m_NamingConvSender = ((AppointmentItem)p_MailType).SenderName;

                            // Non-mail kinds use m_NewConventionIndex; the patterns are the same
                            // as for mail but take the date from ReceivedTime.
                            switch (m_NewConventionIndex)
                            {
                                case (int)NamingConventions.NamingConvention.SUBJECT:
                                    m_NamingConv = ((AppointmentItem)p_MailType).Subject;
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = "NO SUBJECT";
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((AppointmentItem)p_MailType).Subject + "_" + day + "_" + month + "_" + year;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.SUBJECTDDMMYYYYHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = ((AppointmentItem)p_MailType).SenderName + "_" +
                 year + "_" + month + "_" + day;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = ((AppointmentItem)p_MailType).Subject + "_" +
year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((AppointmentItem)p_MailType).SenderName + "_" +
 ((AppointmentItem)p_MailType).Subject + "_" +
 year + "_" + month + "_" + day;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((AppointmentItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
 "_" + ((AppointmentItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((AppointmentItem)p_MailType).SenderName + "_" +
                 ((AppointmentItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((AppointmentItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
              "_" + ((AppointmentItem)p_MailType).SenderName + "_" +
              ((AppointmentItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((AppointmentItem)p_MailType).SenderName + "_" +
               ((AppointmentItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSUBSENDER:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
              "_" + ((AppointmentItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
              "_" + ((AppointmentItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((AppointmentItem)p_MailType).Subject + "_" +
              ((AppointmentItem)p_MailType).SenderName;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
                 "_" + ((AppointmentItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.CDTPLCOUNTER:
                                    // Counter names here come from the number of files in the
                                    // m_FinalFolderPath directory plus one;
                                    // GetLastCounterFromDestination throws when that directory is
                                    // missing, and the outer handler logs it and leaves
                                    // m_NamingConv unchanged.
                                    string getCounter = WriterManager.GetLastCounterFromDestination(m_FinalFolderPath);
                                    m_NamingConv = getCounter;
                                    break;

                                default:
                                    m_NamingConv = "No Subject";
                                    break;

                            }
                        }
                        break;

                    //JournalItem
                    case "Journal":

                        if (p_MailType.GetType() == typeof(JournalItem) && ((JournalItem)p_MailType).Subject != null)
                        {
                            string day = (((JournalItem)p_MailType).ReceivedTime).Day.ToString();
                            string month = (((JournalItem)p_MailType).ReceivedTime).Month.ToString();
                            string year = (((JournalItem)p_MailType).ReceivedTime).Year.ToString();

                            m_NamingConv = ((JournalItem)p_MailType).Subject;
                            m_NamingConvSender = ((JournalItem)p_MailType).SenderName;

                            switch (m_NewConventionIndex)
                            {
                                case (int)NamingConventions.NamingConvention.SUBJECT:
                                    m_NamingConv = ((JournalItem)p_MailType).Subject;
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = "NO SUBJECT";
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((JournalItem)p_MailType).Subject + "_" + day + "_" + month + "_" + year;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.SUBJECTDDMMYYYYHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = ((JournalItem)p_MailType).SenderName + "_" +
                 year + "_" + month + "_" + day;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = ((JournalItem)p_MailType).Subject + "_" +
year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((JournalItem)p_MailType).SenderName + "_" +
 ((JournalItem)p_MailType).Subject + "_" +
 year + "_" + month + "_" + day;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((JournalItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
 "_" + ((JournalItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((JournalItem)p_MailType).SenderName + "_" +
                 ((JournalItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((JournalItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
              "_" + ((JournalItem)p_MailType).SenderName + "_" +
              ((JournalItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((JournalItem)p_MailType).SenderName + "_" +
               ((JournalItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSUBSENDER:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
              "_" + ((JournalItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((JournalItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((JournalItem)p_MailType).Subject + "_" +
            ((JournalItem)p_MailType).SenderName;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
                  "_" + ((JournalItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.CDTPLCOUNTER:
                                    string getCounter = WriterManager.GetLastCounterFromDestination(m_FinalFolderPath);
                                    m_NamingConv = getCounter;
                                    break;

                                default:
                                    m_NamingConv = "No Subject";
                                    break;
                            }
                        }
                        break;

                    //TaskItem
                    case "Task":

                        if (p_MailType.GetType() == typeof(TaskItem) && ((TaskItem)p_MailType).Subject != null)
                        {
                            string day = (((TaskItem)p_MailType).ReceivedTime).Day.ToString();
                            string month = (((TaskItem)p_MailType).ReceivedTime).Month.ToString();
                            string year = (((TaskItem)p_MailType).ReceivedTime).Year.ToString();

                            m_NamingConv = ((TaskItem)p_MailType).Subject;
                            m_NamingConvSender = ((TaskItem)p_MailType).SenderName;

                            switch (m_NewConventionIndex)
                            {
                                case (int)NamingConventions.NamingConvention.SUBJECT:
                                    m_NamingConv = ((TaskItem)p_MailType).Subject;
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = "NO SUBJECT";
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((TaskItem)p_MailType).Subject + "_" + day + "_" + month + "_" + year;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.SUBJECTDDMMYYYYHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = ((TaskItem)p_MailType).SenderName + "_" +
                 year + "_" + month + "_" + day;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = ((TaskItem)p_MailType).Subject + "_" +
year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((TaskItem)p_MailType).SenderName + "_" +
 ((TaskItem)p_MailType).Subject + "_" +
 year + "_" + month + "_" + day;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((TaskItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
 "_" + ((TaskItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((TaskItem)p_MailType).SenderName + "_" +
                 ((TaskItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((TaskItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
              "_" + ((TaskItem)p_MailType).SenderName + "_" +
              ((TaskItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((TaskItem)p_MailType).SenderName + "_" +
               ((TaskItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSUBSENDER:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
              "_" + ((TaskItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((TaskItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((TaskItem)p_MailType).Subject + "_" +
              ((TaskItem)p_MailType).SenderName;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
                 "_" + ((TaskItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.CDTPLCOUNTER:
                                    string getCounter = WriterManager.GetLastCounterFromDestination(m_FinalFolderPath);
                                    m_NamingConv = getCounter;
                                    break;

                                default:
                                    m_NamingConv = "No Subject";
                                    break;
                            }
                        }
                        break;

                    //Contact
                    case "Contact":

                        if (p_MailType.GetType() == typeof(ContactItem) && ((ContactItem)p_MailType).Subject != null)
                        {
                            string day = (((ContactItem)p_MailType).ReceivedTime).Day.ToString();
                            string month = (((ContactItem)p_MailType).ReceivedTime).Month.ToString();
                            string year = (((ContactItem)p_MailType).ReceivedTime).Year.ToString();

                            m_NamingConv = ((ContactItem)p_MailType).Subject;
                            m_NamingConvSender = ((ContactItem)p_MailType).SenderName;

                            // Contacts use m_ConventionIndex like mail, but their counter name
                            // comes from the folder's file count rather than from Count.
                            switch (m_ConventionIndex)
                            {
                                case (int)NamingConventions.NamingConvention.SUBJECT:
                                    m_NamingConv = ((ContactItem)p_MailType).Subject;
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = "NO SUBJECT";
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((ContactItem)p_MailType).Subject + "_" + day + "_" + month + "_" + year;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.SUBJECTDDMMYYYYHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = ((ContactItem)p_MailType).SenderName + "_" +
                 year + "_" + month + "_" + day;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = ((ContactItem)p_MailType).Subject + "_" +
year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = ((ContactItem)p_MailType).SenderName + "_" +
 ((ContactItem)p_MailType).Subject + "_" +
 year + "_" + month + "_" + day;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.DDMMYYYYHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((ContactItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
 "_" + ((ContactItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = day + "_" + month + "_" + year +
                 "_" + ((ContactItem)p_MailType).SenderName + "_" +
                 ((ContactItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSENDERSUB:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((ContactItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
              "_" + ((ContactItem)p_MailType).SenderName + "_" +
              ((ContactItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
               "_" + ((ContactItem)p_MailType).SenderName + "_" +
               ((ContactItem)p_MailType).Subject;
                                    }

                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSSSUBSENDER:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
              "_" + ((ContactItem)p_MailType).SenderName;
                                    }
                                    else if (m_NamingConvSender == "")
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((ContactItem)p_MailType).Subject;
                                    }
                                    else
                                    {
                                        m_NamingConv = month + "_" + day + "_" + year +
             "_" + ((ContactItem)p_MailType).Subject + "_" +
             ((ContactItem)p_MailType).SenderName;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.YYYYMMDDHHMMSS:
                                    if (m_NamingConv == "")
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day;
                                    }
                                    else
                                    {
                                        m_NamingConv = year + "_" + month + "_" + day +
                  "_" + ((ContactItem)p_MailType).Subject;
                                    }
                                    break;

                                case (int)NamingConventions.NamingConvention.CDTPLCOUNTER:
                                    string getCounter = WriterManager.GetLastCounterFromDestination(m_FinalFolderPath);
                                    m_NamingConv = getCounter;
                                    break;

                                default:
                                    m_NamingConv = "No Subject";
                                    break;
                            }
                        }
                        break;

                    // Any other kind string leaves m_NamingConv unchanged.
                    default:
                        break;

                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        /// <summary>
        /// RemoveSpecialChars
        /// Removes special characters from a given string
        /// </summary>
        ///  <param name="str">String to remove characters from</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RemoveSpecialChars(string str)
        {
            // Replaces each character from Path.GetInvalidPathChars with '_'. A null input makes
            // Replace throw; the error is logged and null is returned.
            string FunctionName = "RemoveSpecialChars";
            try
            {

                char[] removeChars = Path.GetInvalidPathChars();
                foreach (char Ch in removeChars)
                {
                    str = str.Replace(Ch, '_');
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
            return str;
        }

        /// <summary>
        /// ProcessTempPath
        /// Processes temporary folder path and deletes all the created folders and files
        /// </summary>
        ///  <param name="p_strTempPath">Temporary Path</param>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessTempPath(string p_strTempPath)
        {
            // Empties a temp tree: it recurses into each subfolder, whose own final loop deletes
            // that subfolder's files, then deletes the subfolder once it holds no files or
            // folders, and finally deletes this folder's files. The folder passed in is kept. The
            // first error stops the walk and is logged.
            string FunctionName = "ProcessTempPath";
            try
            {
                DirectoryInfo objDir = new DirectoryInfo(p_strTempPath);
                foreach (DirectoryInfo objSubDir in objDir.GetDirectories())
                {
                    string strSubDir = objSubDir.FullName;
                    if (Directory.Exists(strSubDir))
                    {
                        ProcessTempPath(strSubDir);
                    }
                    // File.Exists is false for a directory path, so subfolder files are removed by
                    // the recursive call rather than by this loop.
                    if (File.Exists(strSubDir))
                    {
                        foreach (FileInfo objFile in objSubDir.GetFiles())
                        {
                            objFile.Delete();
                        }
                    }
                    // Checked after the recursion so that a subfolder emptied by it is removed in
                    // the same pass.
                    if (Directory.GetFiles(strSubDir).Length == 0 && Directory.GetDirectories(strSubDir).Length == 0)
                    {
                        objSubDir.Delete();
                    }
                }
                foreach (FileInfo objFile in objDir.GetFiles())
                {
                    objFile.Delete();
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ProcessLongPath(string p_Path, string p_DestPath)
        {
            // Fits an EML path into length limits. A base name over 260 characters is cut to 260
            // in the same folder; when everything but the base name is longer than 248, the file
            // moves to p_DestPath\BRASATRO, created if needed. Clashes get (1), (2) and so on. A
            // result longer than 248 is shortened by ProcessFinalPath; when neither limit applies,
            // p_Path comes back unchanged. Errors inside are ignored.
            int StartNum = 1;
            string FilePath = null;
            string FileName = null;
            string DestinationFilePath = null;
            string ShortFolderPath = null;

            try
            {
                FilePath = p_Path;
                ShortFolderPath = p_DestPath;
                FileName = Path.GetFileNameWithoutExtension(FilePath);
                if (FileName.Length > 260)
                {
                    StartNum = 1;
                    string DestinationFolderPath = Path.GetDirectoryName(FilePath);
                    FileName = FileName.Substring(0, 260);
                    DestinationFilePath = DestinationFolderPath + "\\" + FileName + ".EML";

                    //FOR Duplicate EML file name
                    while (File.Exists(DestinationFilePath))
                    {

                        DestinationFilePath = DestinationFolderPath + "\\" + FileName + "(" + StartNum++ + ")" + ".EML";
                    }
                }

                // Uses FileName after any cut above; a 300-character path with a 40-character name
                // leaves 260, which exceeds 248, so the file goes to BRASATRO.
                if (p_Path.Length - FileName.Length > 248)
                {
                    StartNum = 1;
                    ShortFolderPath = ShortFolderPath + "\\BRASATRO";

                    if (!Directory.Exists(ShortFolderPath))
                        Directory.CreateDirectory(ShortFolderPath);

                    DestinationFilePath = ShortFolderPath + "\\" + FileName + ".EML";

                    //FOR Duplicate EML file name
                    while (File.Exists(DestinationFilePath))
                    {
                        DestinationFilePath = ShortFolderPath + "\\" + FileName + "(" + StartNum++ + ")" + ".EML";
                    }
                }
            }
            catch (Exception Ex) { }

            // DestinationFilePath is set only when one of the two limits applied; otherwise the
            // input path is returned as it was.
            if (!string.IsNullOrEmpty(DestinationFilePath))
            {
                int length = DestinationFilePath.Length;

                if (length > 248)
                {
                    DestinationFilePath = ProcessFinalPath(DestinationFilePath, ShortFolderPath);
                    return DestinationFilePath;
                }
                else return DestinationFilePath;
            }
            else
            {
                DestinationFilePath = p_Path;
                return DestinationFilePath;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ProcessFinalPath(string p_FinalPath, string p_DestPath)
        {
            // Cuts the file name, extension included, by the number of characters the path exceeds
            // 248, then adds .EML under p_DestPath; a 260-character path with a 30-character name
            // keeps 18 characters. Any error, such as a name shorter than the overflow, returns
            // the path unchanged.
            string FinalPath = p_FinalPath;

            try
            {
                string FileName = Path.GetFileName(FinalPath);
                String ShortFolderPath = p_DestPath;
                int fileNameLen = FileName.Length;
                int pathLen = FinalPath.Length;
                pathLen = pathLen - 248;

                fileNameLen = fileNameLen - pathLen;
                FileName = FileName.Substring(0, fileNameLen);
                FinalPath = ShortFolderPath + "\\" + FileName + ".EML";
            }
            catch (Exception ex) { }
            return FinalPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetValidPath(string DestinationFolderPath, string DestinationFilePath, string ShortFolderPath)
        {
            // Returns the path to copy an EML to. It cleans invalid characters from the path and
            // the file name, makes sure the folder exists and, when the result is over 254
            // characters, shortens the name with GetShortFilePath; if that is still too long it
            // falls back to BRASATRO under m_FinalPath, numbered for EML with the counter
            // convention. The returned value is DestinationFolderPath, set to the chosen path on
            // the branches that assign it and otherwise the argument as passed.
            string FileExtension = string.Empty;
            string FileName = string.Empty;
            string DestinationFolder = string.Empty;
            string FileNameWithoutExtension = string.Empty;
            string uniqueFileName = string.Empty;
            int counter = 0;

            DestinationFilePath = RemoveInvalidCharsFromFilePath(DestinationFilePath);


            // The extension is taken from the last dot in the whole path and the folder from the
            // last backslash, so the path must contain both; trailing spaces and dots are then
            // stripped from the base name.
            FileExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));
            FileName = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('\\') + 1);
            DestinationFolder = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf("\\"));
            FileNameWithoutExtension = FileName.Substring(0, FileName.LastIndexOf('.')).Trim();
            FileNameWithoutExtension = FileNameWithoutExtension.Trim('.');

            FileNameWithoutExtension = RemoveInvalidCharsFromFileName(FileNameWithoutExtension);

            uniqueFileName = DestinationFolder + "\\" + FileNameWithoutExtension + FileExtension;


            // CheckIfFolderIsPresent creates the folder if needed; when that fails the argument is
            // returned untouched.
            if (CheckIfFolderIsPresent(uniqueFileName))
            {
                bool returns = IsLongFilePath(uniqueFileName);
                if (returns)
                {
                    uniqueFileName = GetShortFilePath(DestinationFolder, FileNameWithoutExtension, FileExtension);
                    if (IsLongFilePath(uniqueFileName))
                    {
                        if (!string.IsNullOrEmpty(ShortFolderPath))
                        {
                            if (m_objExportAs == "EML" && m_ConventionIndex == (int)NamingConventions.NamingConvention.CDTPLCOUNTER)
                            {
                                uniqueFileName = m_FinalPath + "\\" + "BRASATRO";
                                if (!Directory.Exists(uniqueFileName))
                                    Directory.CreateDirectory(uniqueFileName);
                                // Counter name: files already in BRASATRO plus one, so three
                                // existing files give 4.EML.
                                counter = Directory.GetFiles(uniqueFileName).Length;
                                counter = counter + 1;
                                uniqueFileName = m_FinalPath + "\\" + "BRASATRO" + "\\" + counter + FileExtension;
                            }
                            else
                            {
                                uniqueFileName = m_FinalPath + "\\" + "BRASATRO" + FileNameWithoutExtension + FileExtension;
                                DestinationFolderPath = uniqueFileName;
                            }
                        }
                    }
                    else
                        DestinationFolderPath = uniqueFileName;
                }
                else
                    DestinationFolderPath = uniqueFileName;
            }
            return DestinationFolderPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetShortFilePath(string ShortFolderPath, string FileNameWithoutExtension, string FileExtension)
        {
            // Drops characters from the end of the name until folder\name is at most 242
            // characters or a single character is left, then adds the extension. A 230-character
            // folder and a 20-character name keep 11 characters, giving 242 plus the extension. A
            // path already within 242 returns unchanged with the extension.
            string OutPath = null;
            try
            {
                OutPath = ShortFolderPath.TrimEnd('\\') + "\\" + FileNameWithoutExtension;
                int len = FileNameWithoutExtension.Length;

                if (OutPath.Length > 242)
                {
                    while (OutPath.Length > 242)
                    {
                        if (len == 1)
                        {
                            break;
                        }
                        OutPath = ShortFolderPath.TrimEnd('\\') + "\\" + FileNameWithoutExtension.Substring(0, len - 1);
                        len--;
                    }
                }
                else
                {
                    return OutPath + FileExtension;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetShortFilePath :: " + ex.Message);
                m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                ShortFolderPath = null;
                FileNameWithoutExtension = null;
            }

            return OutPath + FileExtension;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsLongFilePath(string DestinationFilePath)
        {
            // True only for a non-empty path longer than 254 characters; null or empty gives
            // false.
            bool IsLong = false;
            try
            {
                if (!string.IsNullOrEmpty(DestinationFilePath))
                {
                    if (DestinationFilePath.Length > 254)
                    {
                        IsLong = true;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->IsLongFilePath :: ", ex);
            }
            finally
            {
                DestinationFilePath = null;
            }
            return IsLong;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckIfFolderIsPresent(string DestinationFilePath)
        {
            // Takes everything before the last backslash as the folder and creates it when
            // missing; true when the folder exists afterwards. A null, empty or backslash-free
            // path, or a failed creation, gives false, the latter two with a logged error.
            bool IsPresent = false;
            try
            {
                if (!string.IsNullOrEmpty(DestinationFilePath))
                {
                    string DestinationFolder = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf("\\"));
                    if (Directory.Exists(DestinationFolder))
                    {
                        IsPresent = true;
                    }
                    else
                    {
                        Directory.CreateDirectory(DestinationFolder);
                        IsPresent = true;
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(CLASS_NAME + " ->CheckIfFolderIsPresent", e);
            }
            return IsPresent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RemoveInvalidCharsFromFileName(string filename)
        {
            // Replaces each character from Path.GetInvalidFileNameChars, backslash and colon
            // included, with '_', so a:b?c gives a_b_c. A null name is logged and returned as
            // null.
            string cleanName = filename;
            try
            {
                char[] removecharacters = Path.GetInvalidFileNameChars();
                foreach (char c in removecharacters)
                {
                    cleanName = cleanName.Replace(c, '_');
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(CLASS_NAME + " ->RemoveInvalidCharsFromFileName", e);
            }
            return cleanName;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RemoveInvalidCharsFromFilePath(string p_strFilePath)
        {
            // Cleans everything from the first backslash on and leaves the part before it, such as
            // the drive C:, untouched so its colon survives; C:\Out\a:b?.EML becomes
            // C:\Out\a_b_.EML. Besides the invalid path characters it replaces * " ? / > < and :.
            // A path with no backslash is logged and comes back as an empty string.
            string p_strOutputFileName = p_strFilePath;
            string p_strTempOutputFileName = null;
            string DriveLetter = null;

            try
            {
                DriveLetter = p_strFilePath.Substring(0, p_strFilePath.IndexOf("\\", 0));
                p_strTempOutputFileName = p_strFilePath.Substring(p_strFilePath.IndexOf("\\", 0));

                char[] removechars = Path.GetInvalidPathChars();
                foreach (char c in removechars)
                {
                    p_strTempOutputFileName = p_strTempOutputFileName.Replace(c, '_');
                }
                p_strTempOutputFileName = p_strTempOutputFileName.Replace("*", "_");
                p_strTempOutputFileName = p_strTempOutputFileName.Replace("\"", "_");
                p_strTempOutputFileName = p_strTempOutputFileName.Replace("?", "_");
                p_strTempOutputFileName = p_strTempOutputFileName.Replace("/", "_");
                p_strTempOutputFileName = p_strTempOutputFileName.Replace(">", "_");
                p_strTempOutputFileName = p_strTempOutputFileName.Replace("<", "_");
                p_strTempOutputFileName = p_strTempOutputFileName.Replace(":", "_");
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->RemoveInvalidCharsFromFilePath", ex);
            }

            return DriveLetter + p_strTempOutputFileName;
        }


        /// <summary>
        /// GetClassNameFromWriterXMLFile
        /// Gets the class names of Writer and Writer Factory class from XML file
        /// </summary>
        /// <param name="p_WriterName">Writer Name requested by and user</param>
        /// <param name="p_FactoryClassName">Class Name of Writer Factory</param>
        /// <param name="p_DllName">Dll name of Writer</param>
        /// <param name="p_Version">Version number of writer</param>
        /// 
        //Extract from XML File
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetClassNameFromWriterXMLFile(string p_WriterName, out string p_FactoryClassName, out string p_DllName, string p_Version)
        {

            // Looks up a writer in the catalog under the executable's XML folder, named by
            // MessageClass.WriterXmlFilePath. The file is decrypted by FileProtection and parsed,
            // and the first element with the writer tag and Name, Dll and ClassName attributes
            // whose Name matches p_WriterName, ignoring case, wins. Both outputs stay empty when
            // the file is missing, decrypts to nothing, cannot be parsed or has no match.
            p_FactoryClassName = string.Empty;
            p_DllName = string.Empty;

            FileProtection objFileProtection = null;
            XmlDocument objXmlDoc = null;
            XmlNodeList WriterNodes = null;

            try
            {
                string strXMLFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\XML\\" + MessageClass.WriterXmlFilePath;
                if (File.Exists(strXMLFilePath))
                {
                    objFileProtection = new FileProtection();
                    string strXMLValue = objFileProtection.DecryptXMLFile(strXMLFilePath);
                    if (false == string.IsNullOrEmpty(strXMLValue))
                    {
                        objXmlDoc = new XmlDocument();
                        objXmlDoc.LoadXml(strXMLValue);
                        WriterNodes = objXmlDoc.GetElementsByTagName(MessageClass.WriterXMLTagName);
                        foreach (XmlNode writerNode in WriterNodes)
                        {
                            if (null != writerNode && true == (writerNode.Name.ToLower() == MessageClass.WriterXMLTagName.ToLower())
                                && null != writerNode.Attributes[RdrWriXMlAttributes.Name]
                                && null != writerNode.Attributes[RdrWriXMlAttributes.Dll]
                                && null != writerNode.Attributes[RdrWriXMlAttributes.ClassName])
                            {
                                // With a version given, the Version attribute must match too and
                                // p_DllName is then set to the catalog file's own path; both
                                // callers here pass an empty version.
                                if (string.Empty == p_Version)
                                {
                                    if (writerNode.Attributes[RdrWriXMlAttributes.Name].Value.ToLower() == p_WriterName.ToLower())
                                    {
                                        p_FactoryClassName = writerNode.Attributes[RdrWriXMlAttributes.ClassName].Value;
                                        p_DllName = writerNode.Attributes[RdrWriXMlAttributes.Dll].Value;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (writerNode.Attributes[RdrWriXMlAttributes.Name].Value.ToLower() == p_WriterName.ToLower() &&
                                         writerNode.Attributes[RdrWriXMlAttributes.Version].Value.ToLower() == p_Version.ToLower())
                                    {
                                        p_FactoryClassName = writerNode.Attributes[RdrWriXMlAttributes.ClassName].Value;
                                        p_DllName = writerNode.Attributes[RdrWriXMlAttributes.Dll].Value;
                                        p_DllName = strXMLFilePath;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetClassNameFromWriterXMLFile: ", e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void mergePst()
        {
            // Reads the export mode from the form and works out the merge PST's name and path.
            // Join sets m_bJoin, merge sets m_bIsMerge, merge-contacts sets m_bMergeContacts;
            // m_bJoin is never cleared here, and the item handlers test merge first. The name
            // comes from the form or the OutputFileName setting, is cleaned, shortened to fit and
            // made unique in MainForm.m_strfoldrPath.
            try
            {
                // (Join save all data in one pst) (Merge save data as per date wise)
                m_bIsMerge = m_bMergeContacts = false;
                if (m_objMainForm.radioButtonJoin.Checked)
                {
                    m_bIsMerge = false;
                    m_bJoin = true;
                }
                if (m_objMainForm.radioButtonMerge.Checked)
                {
                    m_bIsMerge = true;
                }

                if (m_objMainForm.radioButtonMergecontact.Checked)
                {
                    m_bMergeContacts = true;
                }

                if (m_objMainForm.chkBox_RemoveDuplicates.Checked)
                {
                    m_bRemoveDuplicates = true;
                }

                if (m_objMainForm.chkBox_RemoveDuplicates.Checked)
                {
                    m_bExcludeDeletedItems = true;
                }
                try
                {
                    // A name typed on the form wins over the OutputFileName setting.
                    if (m_objMainForm.m_strnwPSTUsername != null)
                    {
                        m_strDestPstName = m_objMainForm.m_strnwPSTUsername;
                    }
                    else
                    {
                        m_strDestPstName = ConfigurationSettings.AppSettings["OutputFileName"];
                    }
                    // Each invalid file-name character becomes '_', so Q1/Q2 gives Q1_Q2;
                    // Regex.Escape keeps characters such as the backslash literal inside the
                    // character class.
                    char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                    string invalidNameRegEx = Regex.Escape(new string(invalidFileNameChars));
                    m_strDestPstName = Regex.Replace(m_strDestPstName, "[" + invalidNameRegEx + "]", "_");
                }
                catch (Exception ex)
                {
                    m_objLogFile.Error(" WriterManager - mergePst() : " + ex.Message);
                    m_objLogFile.Error("Stacktrace : " + ex.StackTrace);
                }
                // The path is folder\name.pst; when it exceeds 250 characters the name is cut to
                // 240 minus the folder length, so a 200-character folder keeps 40 characters and
                // the path becomes 245 characters.
                m_strDestPstPath = MainForm.m_strfoldrPath + "\\" + m_strDestPstName + ".pst";

                //Max path
                if (m_strDestPstPath.Length > 250)
                {
                    m_strDestPstName = m_strDestPstName.Substring(0, (240 - (MainForm.m_strfoldrPath.Length)));
                    m_strDestPstPath = MainForm.m_strfoldrPath + "\\" + m_strDestPstName + ".pst";
                }

                // From here on m_strDestPstName includes the .pst extension.
                m_strDestPstName = m_strDestPstName + ".pst";
                m_strDestPstName.Trim();

                try
                {
                    //If File already exists in destination folder
                    if (File.Exists(m_strDestPstPath))
                    {
                        string dest_file = m_strDestPstPath;
                        string fname = string.Empty;
                        int count = 1;
                        while (File.Exists(dest_file))
                        {
                            fname = Path.GetFileNameWithoutExtension(m_strDestPstPath);
                            fname = fname + "(" + count++ + ")" + ".pst";
                            dest_file = Path.GetDirectoryName(m_strDestPstPath);
                            dest_file = dest_file + Path.DirectorySeparatorChar + fname;
                        }
                        m_strDestPstPath = dest_file;
                        m_strDestPstName = fname;
                    }
                }
                catch (Exception ex)
                {

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" WriterManager - mergePst() : " + ex.Message);
                m_objLogFile.Error("Stacktrace : " + ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool createNewMergePst(string p_strDestPstPath)
        {
            // Opens or creates a Unicode PST at the given path through an RDO session, with
            // m_strDestPstName as the store's display name, and keeps both objects in fields.
            // Returns true when no exception was raised; errors are logged and give false.
            bool b = false;
            try
            {
                p_strDestPstPath.Trim();
                m_objDestRDOSession = new RDOSession();
                m_objDestinationStore = m_objDestRDOSession.LogonPstStore(p_strDestPstPath, rdoStoreType.olStoreUnicode, m_strDestPstName, null, null);
                b = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" RedemptionClass - createNewMergePst() : " + ex.Message);
                m_objLogFile.Error("Stacktrace : " + ex.StackTrace);
            }

            return b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckDuplicateItems(Mail f_objMail)
        {
            try
            {
                // Builds a comma-prefixed key from the subject, sorted To and CC lists and the
                // sender address, each when its MessageClass flag is set, and clears b when a
                // selected field is empty; single quotes in subject and sender are doubled.
                string str = "";
                string subjectStr = "";
                string fromStr = "";
                bool b = true;
                if (MessageClass.Subject)
                {
                    if (string.IsNullOrEmpty(f_objMail.Subject))
                    {
                        subjectStr = "";
                        b = false;
                    }
                    else
                    {
                        subjectStr = f_objMail.Subject;
                        subjectStr = subjectStr.Trim();
                        subjectStr = subjectStr.Replace("'", "''");
                    }
                    str += "," + subjectStr;
                }
                if (MessageClass.To_Property)
                {
                    if (!string.IsNullOrEmpty(f_objMail.To))
                    {
                        str += "," + GetEmailIDsSorted(f_objMail.To.Replace(" ", string.Empty));
                    }
                    else
                        b = false;
                }
                if (MessageClass.CC_Property)
                {
                    if (!string.IsNullOrEmpty(f_objMail.CC))
                    {
                        str += "," + GetEmailIDsSorted(f_objMail.CC.Replace(" ", string.Empty));
                    }
                    else
                        b = false;
                }
                if (MessageClass.From_Property)
                {
                    if (string.IsNullOrEmpty(f_objMail.SenderEmailAddress))
                    {
                        fromStr = "";
                        b = false;
                    }
                    else
                    {
                        fromStr = GetEmailIDsSorted(f_objMail.SenderEmailAddress);
                        fromStr = fromStr.Replace("'", "''");
                    }
                    str += "," + fromStr;
                }
            }
            catch (Exception ex)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEmailIDsSorted(string p_EmailIds)
        {
            // Puts a semicolon-separated list in a fixed order so recipient order does not change
            // a key: split on ';', drop empty entries, sort, join with ';'. b@x;a@x; gives
            // a@x;b@x. Input without ';', including null or empty, is returned unchanged.
            string strEmailIds = "";
            string[] EmailIds = null;
            try
            {
                if (!string.IsNullOrEmpty(p_EmailIds) && p_EmailIds.Contains(";"))
                {
                    char[] separators = { ';' };
                    EmailIds = p_EmailIds.Split(separators, StringSplitOptions.RemoveEmptyEntries);

                    Array.Sort(EmailIds);

                    foreach (string email in EmailIds)
                    {
                        strEmailIds = strEmailIds + email + ";";
                    }
                    strEmailIds = strEmailIds.TrimEnd(';');
                }
                else
                {
                    return p_EmailIds;
                }
            }
            catch (Exception ex)

            { }
            return strEmailIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool mergeMailItems(Folder p_ObjRDOFolder, Mail objEmailItem)
        {
            // Duplicate test for merging into a PST, with the opposite sense to the
            // removeDuplicate checks: it returns true when the mail's key was seen before and logs
            // that mail to the CSV writer, and false when the key is new. The key starts with the
            // folder path and adds, comma-separated, the parts selected in MessageClass. Disk-full
            // errors recognised from the message text ask whether to continue.
            string DestFolderPath;
            bool b = true;

            bool returns = false;
            try
            {
                string attachDisplayName = "";

                string str = "";

                DestFolderPath = p_ObjRDOFolder.m_folderPath;

                if (string.IsNullOrEmpty(DestFolderPath))
                {
                    DestFolderPath = p_ObjRDOFolder.m_folderPath;
                }

                // The folder path is part of the key, so the same mail in two different folders is
                // not a duplicate.
                str += p_ObjRDOFolder.m_folderPath;

                string subjectStr = "";
                string fromStr = "";
                string bodyText;


                // Body hash by BodyFormat: 1 uses Body, 2 HTMLBody, 3 RTFBody; any other value
                // hashes each of the three that is present, comma-separated.
                if (MessageClass.Body_Property)
                {
                    if (objEmailItem.BodyFormat == 1)
                    {
                        if (!string.IsNullOrEmpty(objEmailItem.Body))
                        {
                            bodyText = objEmailItem.Body.Trim();
                            str += createMD5Hash(bodyText.Replace(" ", string.Empty));
                        }
                    }
                    else if (objEmailItem.BodyFormat == 2)
                    {
                        if (!string.IsNullOrEmpty(objEmailItem.HTMLBody))
                        {
                            bodyText = objEmailItem.HTMLBody.Trim();
                            str += createMD5Hash(bodyText.Replace(" ", string.Empty));
                        }
                    }
                    else if (objEmailItem.BodyFormat == 3)
                    {
                        if (!string.IsNullOrEmpty(objEmailItem.RTFBody))
                        {
                            bodyText = objEmailItem.RTFBody.Trim();
                            str += createMD5Hash(bodyText.Replace(" ", string.Empty));
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(objEmailItem.Body))
                        {
                            bodyText = objEmailItem.Body.Trim();
                            str += createMD5Hash(bodyText.Replace(" ", string.Empty));
                        }
                        if (!string.IsNullOrEmpty(objEmailItem.HTMLBody))
                        {
                            bodyText = objEmailItem.HTMLBody.Trim();
                            str += "," + createMD5Hash(bodyText.Replace(" ", string.Empty));
                        }
                        if (!string.IsNullOrEmpty(objEmailItem.RTFBody))
                        {
                            bodyText = objEmailItem.RTFBody.Trim();
                            str += "," + createMD5Hash(bodyText.Replace(" ", string.Empty));
                        }
                    }
                }

                // The transport header adds its hash; an error reading it is ignored.
                if (MessageClass.Transport_Message_Property)
                {
                    string tsmTempString = string.Empty;
                    try
                    {
                        tsmTempString = objEmailItem.TransportMessageHeader;
                        if (!string.IsNullOrEmpty(tsmTempString))
                            str += "," + createMD5Hash(tsmTempString.Replace(" ", string.Empty));
                    }
                    catch (Exception e)
                    {
                    }
                }

                // Recipient lists go in sorted and with spaces removed, so their order and spacing
                // do not matter.
                if (MessageClass.To_Property)
                {
                    if (!string.IsNullOrEmpty(objEmailItem.To))
                    {
                        str += "," + GetEmailIDsSorted(objEmailItem.To.Replace(" ", string.Empty));
                    }
                }

                if (MessageClass.CC_Property)
                {
                    if (!string.IsNullOrEmpty(objEmailItem.CC))
                    {
                        str += "," + GetEmailIDsSorted(objEmailItem.CC.Replace(" ", string.Empty));
                    }
                }

                if (MessageClass.BCC_Property)
                {
                    if (!string.IsNullOrEmpty(objEmailItem.BCC))
                    {
                        str += "," + GetEmailIDsSorted(objEmailItem.BCC.Replace(" ", string.Empty));
                    }
                }



                // The Subject flag adds a comma even for an empty subject, so the key then differs
                // from the bare folder path.
                if (MessageClass.Subject)
                {
                    if (!string.IsNullOrEmpty(objEmailItem.Subject))
                    {
                        subjectStr = objEmailItem.Subject;
                        subjectStr = subjectStr.Trim();
                        subjectStr = subjectStr.Replace("'", "''");
                    }
                    str += "," + subjectStr;
                }
                if (MessageClass.From_Property)
                {
                    if (!string.IsNullOrEmpty(objEmailItem.SenderEmailAddress))
                    {
                        fromStr = GetEmailIDsSorted(objEmailItem.SenderEmailAddress);
                        fromStr = fromStr.Replace("'", "''");
                    }
                    str += "," + fromStr;
                }

                if (MessageClass.Message_ID)
                {
                    string messageIdStr = string.Empty;
                    if (!string.IsNullOrEmpty(objEmailItem.InternetMessageID))
                    {
                        messageIdStr = GetEmailIDsSorted(objEmailItem.InternetMessageID);
                        messageIdStr = messageIdStr.Replace("'", "''");
                    }
                    str += "," + messageIdStr;
                }

                // Attachments add their count and display names joined by '-', only when at least
                // one name is non-empty.
                if (MessageClass.Attachment)
                {
                    if (objEmailItem.Attachments != null)
                    {
                        foreach (Attachment attach in objEmailItem.Attachments)
                        {
                            attachDisplayName = attachDisplayName + attach.DisplayName + "-";

                        }

                        attachDisplayName = attachDisplayName.TrimEnd('-');


                        if (!string.IsNullOrEmpty(attachDisplayName))
                            str += "," + objEmailItem.Attachments.Count + "," + attachDisplayName.Trim();
                                                                                                          
                    }

                }

                // When no selected field added anything, the hash of the internet message ID is
                // appended; without an ID, b is cleared so the key is never stored.
                if (str == DestFolderPath)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(objEmailItem.InternetMessageID))
                            str += "," + createMD5Hash(objEmailItem.InternetMessageID.Replace(" ", string.Empty));
                        else
                            b = false;
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // The query is quote-escaped and lowered while stored rows keep the original text;
                // DataTable compares case-insensitively by default, so they still match.
                string origVal = str;
                str = str.Replace("'", "''");
                str = str.ToLower();
                DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
                if (Results.Length < 1)
                {
                    // A new key is stored only while b is still true, and never when it is empty
                    // or equal to the bare folder path.
                    if (!string.IsNullOrEmpty(str) && str != p_ObjRDOFolder.m_folderPath)
                    {
                        DataRow dr = m_DupItemsDataTable.NewRow();
                        dr[0] = origVal;
                        if (b)
                            m_DupItemsDataTable.Rows.Add(dr);
                    }
                }
                else
                {
                    try
                    {
                        // Repeat: commas in the source path, folder, subject and sender become '_'
                        // so the CSV line keeps four columns. The subject and sender are changed
                        // on the mail object itself and the source path on the batch manager.
                        returns = true;
                        if(null !=m_objBatchOSTManager.m_SrcPath)
                        {
                            if (m_objBatchOSTManager.m_SrcPath.Contains(","))
                            {
                                m_objBatchOSTManager.m_SrcPath = m_objBatchOSTManager.m_SrcPath.Replace(',', '_');
                            }
                            
                        }
                        if (null != DestFolderPath)
                        {
                            if (DestFolderPath.Contains(","))
                            {
                                DestFolderPath = DestFolderPath.Replace(',', '_');
                            }
                        }
                        if (null != objEmailItem.Subject)
                        {
                            if (objEmailItem.Subject.Contains(","))
                            {
                                objEmailItem.Subject = objEmailItem.Subject.Replace(',', '_');
                            }
                        }
                        if (null != objEmailItem.SenderEmailAddress)
                        {
                            if (objEmailItem.SenderEmailAddress.Contains(","))
                            {
                                objEmailItem.SenderEmailAddress = objEmailItem.SenderEmailAddress.Replace(',', '_');
                            }
                        }
                        // Flushed after every line so the CSV on disk stays current even if the
                        // run stops.
                        MainForm.m_strmwrFile.WriteLine(m_objBatchOSTManager.m_SrcPath  + "," + DestFolderPath + "," + objEmailItem.Subject + "," + objEmailItem.SenderEmailAddress);
                        MainForm.m_strmwrFile.Flush();                        
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.Error("CSV Entering" + ex.Message);
                        m_objLogFile.Error(" RedemptionLibrary class -> mergeMailItems() : " + ex.Message);
                        m_objLogFile.Error("StackTrace:" + ex.StackTrace);

                    }
                }





            }
            catch (Exception ex)
            {

                m_objLogFile.Error(" RedemptionLibrary class -> mergeMailItems() : " + ex.Message);
                m_objLogFile.Error("StackTrace:" + ex.StackTrace);
                // Disk-full is recognised from the exception message; No stops the batch, Yes just
                // returns the current result.
                if (ex.Message.Contains("STG_E_MEDIUMFULL") || ex.Message.Contains("MAPI_E_NOT_ENOUGH_DISK"))
                {
                    if (SysUtil.ShowAlert(MessageClass.strAppName, "Please free up drive space and click YES to continue or NO to cancel.", Choice.YesNo, IconType.Error) == DialogResult.No)
                    {
                        m_objBatchOSTManager.StopProcess();
                    }
                }

            }

            return returns;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string createMD5Hash(string input)
        {
            // Lowercases the input, hashes its UTF-8 bytes with MD5 and returns 32 uppercase
            // hexadecimal characters, so texts differing only in letter case give the same hash.
            MD5 md = MD5.Create();
            byte[] bytes = Encoding.UTF8.GetBytes(input.ToLower());

            byte[] hashBytes = md.ComputeHash(bytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckOutlookVersion()
        {
            try
            {
                // Runs only when MessageClass.SetMaxPSTFileSize is false: reads MaxPstSize from
                // the app settings, stores it and its size in bytes, adds the DuplicateStr column
                // that every duplicate check needs and writes the value back to the config file.
                // Any error is swallowed.
                long MaxOutLookpst = 0;

                string MaxPstSize = ConfigurationManager.AppSettings["MaxPstSize"];

                if (MessageClass.SetMaxPSTFileSize == false)
                {
                    // Convert.ToInt16 limits the setting to the 16-bit range; a missing setting
                    // parses as 0, and a non-numeric one throws into the empty handler, which also
                    // skips adding the column.
                    MaxOutLookpst = Convert.ToInt16(MaxPstSize);
                    MessageClass.Max_sizeSupportedByOutlook = MaxOutLookpst;
                    // Value times 1024 cubed in long arithmetic, so 45 gives 48318382080 bytes.
                    MessageClass.MaxPSTSize = MaxOutLookpst * 1024 * 1024 * 1024;
                    m_DupItemsDataTable.Columns.Add("DuplicateStr", typeof(string));

                    // Writes the parsed value back into the executable's own config file.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    configuration.AppSettings.Settings["MaxPstSize"].Value = MaxOutLookpst.ToString();
                    configuration.Save();
                }
            }
            catch (Exception ex)
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMaxPstSize()
        {
            // Maps the detected version year to a size value: 2000 and 2002 give 2, 2003 and 2007
            // give 19, 2010 to 2016 give 45, 2019 gives 50, and 1000 (not detected) or any other
            // year keeps 500. Stores the year in MessageClass.OutlookVersion and logs the size at
            // Error level.
            int outlookVersion;
            int maxPstSize = 500;
            try
            {
                try
                {
                    outlookVersion = GetOutlookVersion();

                    switch (outlookVersion)
                    {
                        case 2000: //outlook 2000
                            maxPstSize = 2;
                            break;
                        case 2002: //outlook 2002
                            maxPstSize = 2;
                            break;
                        case 2003: //outlook 2003
                            maxPstSize = 19;
                            break;
                        case 2007: //outlook 2007
                            maxPstSize = 19;
                            break;
                        case 2010: //outlook 2010
                            maxPstSize = 45;
                            break;
                        case 2013: //outlook 2013
                            maxPstSize = 45;
                            break;
                        case 2016: //outlook 2016
                            maxPstSize = 45;
                            break;
                        case 2019: //outlook 2019
                            maxPstSize = 50;
                            break;
                        case 1000: //no outlook
                            maxPstSize = 500;
                            break;

                    }

                    MessageClass.OutlookVersion = outlookVersion;
                    m_objLogFile.Error(" Model.WriterManager ->GetMaxPstSize=====Max Size = " + maxPstSize);
                }
                catch (Exception e)
                {
                    m_objLogFile.Error(" RedemptionClass -GetMaxPstSize", e);
                }
            }
            finally
            {
            }
            return maxPstSize;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetOutlookVersion()
        {
            // Reads the default value of HKEY_CLASSES_ROOT\Outlook.Application\CurVer, keeps the
            // text after its last dot and maps it to a year: 9 to 2000, 10 to 2002, 11 to 2003, 12
            // to 2007, 14 to 2010, 15 to 2013, 16 to 2016, 19 to 2019. Outlook.Application.16
            // gives 2016. A missing key, an unlisted number or an error gives 1000.
            RegistryKey o = null;

            try
            {
                // The registry location of Outlook and its version
                o = Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer", false);

                if (o != null)
                {
                    // A missing default value falls back to Outlook.Application.9, which maps to
                    // 2000; the key is closed before parsing.
                    string outlookVersionString = o.GetValue("", "Outlook.Application.9").ToString();

                    o.Close();

                    int index = outlookVersionString.LastIndexOf(".");
                    if (index >= 0)
                    {
                        // Remove from id i.e "Outlook.Application.X", retains "X"
                        outlookVersionString = outlookVersionString.Remove(0, index + 1);

                        if (outlookVersionString.Equals("9"))
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + outlookVersionString);
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + 2000);
                            return 2000;
                        }
                        else if (outlookVersionString.Equals("10"))
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + outlookVersionString);
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + 2002);
                            return 2002;
                        }
                        else if (outlookVersionString.Equals("11"))
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + outlookVersionString);
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + 2003);
                            return 2003;
                        }
                        else if (outlookVersionString.Equals("12"))
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + outlookVersionString);
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + 2007);
                            return 2007;
                        }
                        else if (outlookVersionString.Equals("14"))
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + outlookVersionString);
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + 2010);
                            return 2010;
                        }
                        else if (outlookVersionString.Equals("15"))
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + outlookVersionString);
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + 2013);
                            return 2013;
                        }
                        else if (outlookVersionString.Equals("16"))
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + outlookVersionString);
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + 2016);
                            return 2016;
                        }
                        else if (outlookVersionString.Equals("19"))
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + outlookVersionString);
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version => :: " + 2019);
                            return 2019;
                        }
                        else
                        {
                            m_objLogFile.Error(" RedemptionClass -GetOutlookVersion===========Outlook Version :: " + outlookVersionString);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (o != null)
                    o.Close();
                {
                    m_objLogFile.Error(" RedemptionClass -GetOutlookVersion", e);
                }
            }

            //CASE : COULD NOT DETECT OUTLOOK VERSION
            return 1000;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool mergeContactItems(ContactItem ObjContact, Folder ObjFolder)
        {
            // Merge-time duplicate test for contacts, with the same sense as mergeMailItems: true
            // for a repeat, which is logged to the CSV writer, false otherwise. Key: the folder
            // path without trailing backslash, then, comma-separated, first and last name, up to
            // three sorted e-mail addresses, FileAs, company and IM address as selected in
            // MessageClass.
            string firstName = null;
            string lastName = null;
            string EmailID;
            string EmailID2 = "";
            string EmailID3 = "";
            string fileAs = "";
            string company = "";
            string IMAddress = "";
            string str = null;
            string origVal = null;

            string folderPath = null;
            bool b = true;
            bool returns = false;

            try
            {
                folderPath = ObjFolder.m_folderPath.TrimEnd('\\');
                str = folderPath;

                if (MessageClass.FirstName)
                {
                    if (!string.IsNullOrEmpty(ObjContact.FirstName))
                    {
                        firstName = ObjContact.FirstName;
                        str = str + "," + firstName.Replace("'", "''");
                    }
                }

                if (MessageClass.LastName)
                {
                    if (!string.IsNullOrEmpty(ObjContact.LastName))
                    {
                        lastName = ObjContact.LastName;
                        str = str + "," + lastName.Replace("'", "''");
                    }
                }

                // E-mail and IM addresses go through GetEmailIDsSorted so that lists in a
                // different order give the same key.
                if (MessageClass.EmailID)
                {
                    if (!string.IsNullOrEmpty(ObjContact.Email1Address))
                    {
                        EmailID = GetEmailIDsSorted(ObjContact.Email1Address);
                        str = str + "," + EmailID.Replace("'", "''");
                    }
                }

                if (MessageClass.EmailID2)
                {
                    if (!string.IsNullOrEmpty(ObjContact.Email2Address))
                    {
                        EmailID2 = GetEmailIDsSorted(ObjContact.Email2Address);
                        str = str + "," + EmailID2.Replace("'", "''");
                    }
                }

                if (MessageClass.EmailID3)
                {
                    if (!string.IsNullOrEmpty(ObjContact.Email3Address))
                    {
                        EmailID3 = GetEmailIDsSorted(ObjContact.Email3Address);
                        str = str + "," + EmailID3.Replace("'", "''");
                    }
                }

                if (MessageClass.FileAs)
                {
                    if (!string.IsNullOrEmpty(ObjContact.FileAs))
                    {
                        fileAs = ObjContact.FileAs;
                        str = str + "," + fileAs.Replace("'", "''");
                    }
                }

                if (MessageClass.CompanyName)
                {
                    if (!string.IsNullOrEmpty(ObjContact.CompanyName))
                    {
                        company = ObjContact.CompanyName;
                        str = str + "," + company.Replace("'", "''");
                    }
                }

                if (MessageClass.IMAddress)
                {
                    if (!string.IsNullOrEmpty(ObjContact.IMAddress))
                    {
                        IMAddress = GetEmailIDsSorted(ObjContact.IMAddress);
                        str = str + "," + IMAddress.Replace("'", "''");
                    }
                }

                // A key holding only the folder path is not stored, so a contact without any
                // selected field never blocks another.
                if (folderPath == str)
                {
                    b = false;
                }



                if (null == str)
                    return true;

                origVal = str;
                str = str.Replace("'", "''");
                str = str.ToLower();
                // Escaped and lowered like the mail key; the case-insensitive table compare still
                // matches stored original-case rows.
                DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
                if (Results.Length < 1)
                {
                    if (!string.IsNullOrEmpty(str) && str != ObjContact.FoldePath)
                    {
                        DataRow dr = m_DupItemsDataTable.NewRow();
                        dr[0] = origVal;
                        if (b)
                            m_DupItemsDataTable.Rows.Add(dr);
                    }
                }
                else
                {
                    try
                    {
                        returns = true;
                        if (null != m_objBatchOSTManager.m_SrcPath)
                        {
                            if (m_objBatchOSTManager.m_SrcPath.Contains(","))
                            {
                                m_objBatchOSTManager.m_SrcPath = m_objBatchOSTManager.m_SrcPath.Replace(',', '_');
                            }

                        }
                        if (null != folderPath)
                        {
                            if (folderPath.Contains(","))
                            {
                                folderPath = folderPath.Replace(',', '_');
                            }
                        }
                        if (null != ObjContact.Subject)
                        {
                            if (ObjContact.Subject.Contains(","))
                            {
                                ObjContact.Subject = ObjContact.Subject.Replace(',', '_');
                            }
                        }
                        if (null != ObjContact.SenderEmailAddress)
                        {
                            if (ObjContact.SenderEmailAddress.Contains(","))
                            {
                                ObjContact.SenderEmailAddress = ObjContact.SenderEmailAddress.Replace(',', '_');
                            }
                        }
                        if (null != firstName)
                        {
                            if (firstName.Contains(","))
                                firstName = firstName.Replace(',', '_');

                        }
                        // The CSV line is source path, folder and subject, with commas in the
                        // folder replaced and the subject changed on the contact itself.
                        MainForm.m_strmwrFile.WriteLine(m_objBatchOSTManager.m_SrcPath + "," + ObjContact.FoldePath.Replace(',', '_') + "," + ObjContact.Subject);
                        MainForm.m_strmwrFile.Flush();                        
                    }
                    catch (Exception ex)
                    {

                        m_objLogFile.Error(" RedemptionLibrary class -> mergeContactItems() : " + ex.Message);
                        m_objLogFile.Error("StackTrace:" + ex.StackTrace);

                    }


                }
            }
            catch (Exception ex)
            {

                m_objLogFile.Error(" RedemptionLibrary class -> mergecontactItems() : " + ex.Message);
                m_objLogFile.Error("StackTrace:" + ex.StackTrace);

                if (ex.Message.Contains("STG_E_MEDIUMFULL") || ex.Message.Contains("MAPI_E_NOT_ENOUGH_DISK"))
                {
                    if (SysUtil.ShowAlert(MessageClass.strAppTitle, "Please free up drive space and click YES to continue or NO to cancel.", Choice.YesNo, IconType.Error) == DialogResult.No)
                    {
                        m_objBatchOSTManager.StopProcess();
                    }
                }

            }
            return returns;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool mergeDistributionItems(DistListItem ObjDistList, Folder ObjFolder)
        {
            // Merge-time duplicate test for contact groups, true for a repeat, which is logged to
            // the CSV writer. Key: folder path, group name, then each member as name plus e-mail
            // address.
            string str = null;
            string origVal = null;
            string folderPath = null;
            bool b = true;
            bool returns = false;
            try
            {
                folderPath = ObjFolder.m_folderPath.TrimEnd('\\');
                str = folderPath;

                if (MessageClass.GroupName)
                {
                    if (!string.IsNullOrEmpty(ObjDistList.DLName))
                        str = str + "," + ObjDistList.DLName;
                }

                if (MessageClass.GroupMembers)
                {
                    string memberOne = string.Empty;
                    string memberTwo = string.Empty;
                    if (ObjDistList.Members != null)
                    {
                        // One entry per member, name followed by address; sorting them before
                        // appending makes the key independent of member order.
                        string[] nMembers = new string[ObjDistList.Members.Count];
                        int index = 0;
                        foreach (DistListEntry member in ObjDistList.Members)
                        {
                            if (!string.IsNullOrEmpty(member.Name))
                                memberOne = member.Name;

                            if (!string.IsNullOrEmpty(member.EmailID))
                                memberTwo = member.EmailID;

                            nMembers[index] = memberOne + memberTwo;
                            index++;
                        }
                        Array.Sort(nMembers);
                        foreach (string getMemberdetails in nMembers)
                        {
                            if (!string.IsNullOrEmpty(getMemberdetails))
                                str = str + "," + getMemberdetails;
                        }
                    }
                }


                // A key holding only the folder path is not stored.
                if (str == folderPath)
                {
                    b = false;
                }

                if (null == str)
                    return true;

                origVal = str;

                str = str.Replace("'", "''");
                str = str.ToLower();
                DataRow[] Results = m_DupItemsDataTable.Select("DuplicateStr='" + str + "'");
                if (Results.Length < 1)
                {
                    if (!string.IsNullOrEmpty(str) && str != ObjDistList.FolderPath)
                    {
                        DataRow dr = m_DupItemsDataTable.NewRow();
                        dr[0] = origVal;
                        if (b)
                            m_DupItemsDataTable.Rows.Add(dr);
                    }
                }
                else
                {
                    try
                    {
                        returns = true;
                        if (null != m_objBatchOSTManager.m_SrcPath)
                        {
                            if (m_objBatchOSTManager.m_SrcPath.Contains(","))
                            {
                                m_objBatchOSTManager.m_SrcPath = m_objBatchOSTManager.m_SrcPath.Replace(',', '_');
                            }

                        }
                        if (null != folderPath)
                        {
                            if (folderPath.Contains(","))
                            {
                                folderPath = folderPath.Replace(',', '_');
                            }
                        }
                        // The CSV line is source path, group folder and group name, each with
                        // commas replaced by '_'.
                        MainForm.m_strmwrFile.WriteLine(m_objBatchOSTManager.m_SrcPath + "," + ObjDistList.FolderPath.Replace(',', '_') + "," + (ObjDistList.DLName ?? "").Replace(',', '_'));
                        MainForm.m_strmwrFile.Flush();                        
                    }
                    catch (Exception ex)
                    {

                        m_objLogFile.Error(" RedemptionLibrary class -> mergeContactItems() : " + ex.Message);
                        m_objLogFile.Error("StackTrace:" + ex.StackTrace);

                    }


                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" RedemptionLibrary class -> mergecontactItems() : " + ex.Message);
                m_objLogFile.Error("StackTrace:" + ex.StackTrace);
                if (ex.Message.Contains("STG_E_MEDIUMFULL") || ex.Message.Contains("MAPI_E_NOT_ENOUGH_DISK"))
                {
                    if (SysUtil.ShowAlert(MessageClass.strAppTitle, "Please free up drive space and click YES to continue or NO to cancel.", Choice.YesNo, IconType.Error) == DialogResult.No)
                    {
                        m_objBatchOSTManager.StopProcess();
                    }
                }

            }
            return returns;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> ReportColumns()
        {
            // Header of the mailbox report; its order must match the row order built in
            // CreateReport.
            List<string> columns = null;
            try
            {
                columns = new List<string>
                {
                    "Source User", "Destination User", "TotalSuccessCount", "Mail Count", "Contact Count", "Calendar Count", "Task Count", "Note Count", "Jornal Count","Fail Count"
                };
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" Model.WriterManager ->ReportColumns", ex);
            }
            return columns;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateReport()
        {
            // Writes one CSV row per mailbox from UserInput.ReportList to
            // Report\FinalReport_<timestamp>.csv under MessageClass.PathForWriter, then clears the
            // list. The timestamp pattern is dd_MM_yyyy_hh_mm_ss, with hh a 12-hour hour.
            StringBuilder stringBuilder_csv = null;
            List<string> ReportRow = null;
            string ReportPath = null;

            try
            {
                CreateCSVIfNotPresent_addData(ref stringBuilder_csv, ReportColumns());

                // Creating the SuccessReport folder also creates Report, which is where this file
                // goes.
                if (!Directory.Exists(MessageClass.PathForWriter + "\\Report\\SuccessReport\\"))
                    Directory.CreateDirectory(MessageClass.PathForWriter + "\\Report\\SuccessReport\\");

                ReportPath = MessageClass.PathForWriter + "\\Report\\FinalReport_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".csv";

                foreach (ReportClass ReportClassObj in UserInput.ReportList)
                {
                    ReportRow = new List<string>();
                    ReportRow.Add(ReportClassObj.SourcePath);
                    ReportRow.Add(ReportClassObj.Destination);
                    ReportRow.Add(ReportClassObj.AllCount);
                    ReportRow.Add(ReportClassObj.MailCount);
                    ReportRow.Add(ReportClassObj.ContactCount);
                    ReportRow.Add(ReportClassObj.CalendarCount);
                    ReportRow.Add(ReportClassObj.TaskCount);
                    ReportRow.Add(ReportClassObj.NoteCount);
                    ReportRow.Add(ReportClassObj.JournalCount);
                    ReportRow.Add(ReportClassObj.FailedCount);

                    CreateCSVIfNotPresent_addData(ref stringBuilder_csv, ReportRow);
                }

                // File.WriteAllText replaces any existing file of the same name.
                File.WriteAllText(ReportPath, stringBuilder_csv.ToString());

                stringBuilder_csv.Clear();

                UserInput.ReportList.Clear();
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" Model.WriterManager ->CreateReport", e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> FolderReportColumns()
        {
            // Header of the folder report; its order must match the row order in
            // CreateFolderReport.
            List<string> columns = null;
            try
            {
                columns = new List<string>
                {
                    "Folder Path", "TotalSuccessCount", "Mail Count", "Contact Count", "Calendar Count", "Task Count", "Note Count", "Jornal Count","Fail Count"
                };
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" Model.WriterManager ->ReportColumns", ex);
            }
            return columns;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateFolderReport()
        {
            // Writes the per-folder rows to Report\SuccessReport\<source file
            // name>_<timestamp>.csv and clears UserInput.FolderReportList.
            StringBuilder stringBuilder_csv = null;
            List<string> ReportRow = null;
            string ReportPath = null;

            try
            {
                CreateCSVIfNotPresent_addData(ref stringBuilder_csv, FolderReportColumns());

                if (!Directory.Exists(MessageClass.PathForWriter + "\\Report\\SuccessReport\\"))
                    Directory.CreateDirectory(MessageClass.PathForWriter + "\\Report\\SuccessReport\\");

                ReportPath = MessageClass.PathForWriter + "\\Report\\SuccessReport\\" + Path.GetFileNameWithoutExtension(UserInput.SourcePath) + "_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".csv";

                foreach (ReportClass ReportClassObj in UserInput.FolderReportList)
                {
                    ReportRow = new List<string>();
                    ReportRow.Add(ReportClassObj.FolderPath);
                    ReportRow.Add(ReportClassObj.AllCount);
                    ReportRow.Add(ReportClassObj.MailCount);
                    ReportRow.Add(ReportClassObj.ContactCount);
                    ReportRow.Add(ReportClassObj.CalendarCount);
                    ReportRow.Add(ReportClassObj.TaskCount);
                    ReportRow.Add(ReportClassObj.NoteCount);
                    ReportRow.Add(ReportClassObj.JournalCount);
                    ReportRow.Add(ReportClassObj.FailedCount);

                    CreateCSVIfNotPresent_addData(ref stringBuilder_csv, ReportRow);
                }

                File.WriteAllText(ReportPath, stringBuilder_csv.ToString());

                stringBuilder_csv.Clear();

                UserInput.FolderReportList.Clear();
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" Model.WriterManager ->CreateReport", e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> FailedReportColumns()
        {
            // Header of the failure report: folder path, category label and subject, in the order
            // CreateFailedReport adds them.
            List<string> columns = null;
            try
            {
                columns = new List<string>
                {
                    "Folder Path", "Category Type","Subject"
                };
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" Model.WriterManager ->FailedReportColumns", ex);
            }
            return columns;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateFailedReport()
        {
            StringBuilder stringBuilder_csv = null;
            List<string> ReportRow = null;
            string ReportPath = null;

            try
            {
                
                CreateCSVIfNotPresent_addData(ref stringBuilder_csv, FailedReportColumns());
                if (UserInput.FailedReportList.Count != 0)
                {
                    if (!Directory.Exists(MessageClass.PathForWriter + "\\Report\\Fail Report\\"))
                        Directory.CreateDirectory(MessageClass.PathForWriter + "\\Report\\Fail Report\\");

                    ReportPath = MessageClass.PathForWriter + "\\Report\\Fail Report\\" + Path.GetFileNameWithoutExtension(UserInput.SourcePath) + "_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".csv";

                    foreach (FailedReport ReportClassObj in UserInput.FailedReportList)
                    {
                        ReportRow = new List<string>();
                        ReportRow.Add(ReportClassObj.FolderPath);
                        ReportRow.Add(ReportClassObj.Type);
                        ReportRow.Add(ReportClassObj.Subject);

                        CreateCSVIfNotPresent_addData(ref stringBuilder_csv, ReportRow);
                    }

                    File.WriteAllText(ReportPath, stringBuilder_csv.ToString());
                }
                stringBuilder_csv.Clear();
            }
            catch (Exception e)
            {
                m_objLogFile.Error(" Model.WriterManager ->CreateFailedReport", e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateCSVIfNotPresent_addData(ref StringBuilder stringBuilder_csv, List<string> columns)
        {
            // Appends one CSV row and creates the builder on first use, which is why it is passed
            // by ref. A value with a comma, quote, CR or LF is wrapped in quotes with inner quotes
            // doubled, so say "hi", ok becomes "say ""hi"", ok"; null becomes empty. Every value,
            // the last one too, is followed by a comma, and rows end with a bare CR.
            try
            {
                if (stringBuilder_csv == null)
                    stringBuilder_csv = new StringBuilder();
                for (int i = 0; i < columns.Count; i++)
                {
                    string l_strValue = columns[i] ?? "";
                    if (l_strValue.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
                        l_strValue = "\"" + l_strValue.Replace("\"", "\"\"") + "\"";
                    stringBuilder_csv.Append(l_strValue + ",");
                }

                stringBuilder_csv.Append("\r");
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" Model.WriterManager ->CreateCSVIfNotPresent_addData", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetPercentage()
        {
            // Clears the batch manager's progress, drops its reader references and empties the
            // reader and writer lists before the next file. A null anywhere along the chain
            // throws, is logged, and skips the remaining steps.
            try
            {
                m_objBatchOSTManager.m_iPercentage = 0;
                m_objBatchOSTManager.fileCount = 0;
                m_objBatchOSTManager.m_FolderCompleted = 0;
                m_objBatchOSTManager.m_objReader = null;
                m_objBatchOSTManager.m_objReaderManager.ReaderList.Clear();
                m_objBatchOSTManager.m_objReaderManager.m_objReader = null;
                m_objBatchOSTManager.ObjSplitManager.m_objDicWriterList.Clear();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" Model.WriterManager ->ResetPercentage", ex);
            }

        }
        #endregion
    }
}
