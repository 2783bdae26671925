// Stand-in for the maker's SysFramework.Tools library: message boxes and the writer list file.
using System.IO;
using System.Windows.Forms;

namespace SysFramework.Tools
{
    public enum Choice { OK, YesNo }

    public enum IconType { Information, Warning, Error }

    public static class SysUtil
    {
        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage, Choice p_objChoice, IconType p_objIcon)
        {
            MessageBoxButtons l_objButtons = p_objChoice == Choice.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
            MessageBoxIcon l_objIcon = p_objIcon == IconType.Error ? MessageBoxIcon.Error
                : p_objIcon == IconType.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
            return MessageBox.Show(p_strMessage, p_strTitle, l_objButtons, l_objIcon);
        }
    }

    public class FileProtection
    {
        /// <summary>
        /// The program ships the writer list as plain XML: returns its text.
        /// </summary>
        public string DecryptXMLFile(string p_strPath)
        {
            return File.ReadAllText(p_strPath);
        }
    }
}
