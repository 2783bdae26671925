// Stand-in for the maker's CDT.Writer library: the writer interface that the writer plug-ins
// (PAW.dll) implement, its events and the parameters of one item.
using CDT.SysMessagingItems;
using CDT.Writer.SysWriterCommon;

namespace CDT.Writer
{
    public delegate void ExportDriveFull();
    public delegate void ExportFailure(ItemInfo p_objItemInfo);
    public delegate void ExportSuccess(ItemInfo p_objItemInfo);
    public delegate void ExportFileNameChanged(ExportFileInfo p_objExportFileInfo);

    public interface IWriter
    {
        bool DiskFullContinue { get; set; }

        event ExportDriveFull OnExportDriveFull;
        event ExportFailure OnExportFailure;
        event ExportSuccess OnExportSuccess;
        event ExportFileNameChanged onExportFileNameChanged;

        void AddFolder(Folder p_objFolder);
        void AddItem(Folder p_objFolder, CreateParams p_objCreateParams);
    }
}

// The parameters of one item. The program's code names it beside System.Windows.Forms.CreateParams
// without ambiguity, so it stands in the global namespace.
public class CreateParams
{
    public GenericMessageItem objGenericMsgItem;
    public string TempStorageFolderPath;
    public string DestinationFolderPath;
    public string DestinationFileNameWithoutExtension;
    public string ShortFolderPath;
    public string HtmlContent;
    public PDFSettings pdfPageDetails;
    public Export_Mode ExportMode;
    public bool ShowSubject;
    public bool ShowCC;
    public bool ShowDate;
    public bool ShowImages;
    public bool ShowReceiver;
    public bool ShowAttachment;
    public bool ShowRfcHeaders;
}

namespace CDT.Writer.SysWriterCommon
{
    public enum Mode { Create, Append }

    public enum ItemType { Mail, Calendar, Contact, Task, Note, Journal, DistList }

    public enum Export_Mode { PDF_File }

    public class CreateWriterParams
    {
        public string p_strPath;
        public Mode objMode;
        public long SizeLimit;
        public string OutlooProfileName;
    }

    public class ItemInfo
    {
        public ItemType Type;
        public string EmlPath;
        public string FolderPath;
        public string Subject;
    }

    public class ExportFileInfo
    {
        public string ChangedFileName;
    }

    public class PDFSettings
    {
        public string Top_Margin;
        public string Left_Margin;
        public string Bottom_Margin;
        public string Right_Margin;
        public string Paper_Size;
        public string Paper_Orientation;
        public bool MIMEView;
    }

    /// <summary>
    /// The attribute names of the writer list XML.
    /// </summary>
    public static class RdrWriXMlAttributes
    {
        public const string Name = "Name";
        public const string Dll = "Dll";
        public const string ClassName = "ClassName";
        public const string Version = "Version";
    }
}
