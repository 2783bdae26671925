// Part of the stand-in writer plug-in PAW.dll: a plain stand-in for the PST writer (no served package
// writes PST). It writes the store file in the stand-in store format (CDT.Reader.Store), saved after every item,
// and goes on in name_1.pst, name_2.pst, ... once a file is larger than the size limit.
using System.IO;
using CDT.Reader;
using CDT.SysMessagingItems;
using CDT.Writer.SysWriterCommon;

namespace PAW
{
    public class PSTWriter : WriterBase
    {
        private readonly string m_strFirstPath;
        private readonly long m_lSizeLimit;
        private string m_strPath;
        private Store m_objStore;
        private int m_iFileIndex;
        private bool m_bSplitPending;

        public PSTWriter(CreateWriterParams p_objParams)
        {
            m_strFirstPath = p_objParams.p_strPath;
            m_strPath = m_strFirstPath;
            m_lSizeLimit = p_objParams.SizeLimit;
            m_objStore = p_objParams.objMode == Mode.Append ? Store.Load(m_strPath) : new Store();
        }

        public override void AddFolder(Folder p_objFolder)
        {
            m_objStore.GetFolder(p_objFolder.m_folderPath.Trim('\\'));
            m_objStore.Save(m_strPath);
        }

        public override void AddItem(Folder p_objFolder, CreateParams p_objCreateParams)
        {
            GenericMessageItem l_objItem = p_objCreateParams.objGenericMsgItem;
            if (p_objFolder == null)
            {
                Export(l_objItem, () => { throw new DirectoryNotFoundException("No folder for the item"); });
                return;
            }
            if (m_bSplitPending)
            {
                m_bSplitPending = false;
                m_iFileIndex++;
                m_strPath = Path.Combine(Path.GetDirectoryName(m_strFirstPath),
                    Path.GetFileNameWithoutExtension(m_strFirstPath) + "_" + m_iFileIndex + Path.GetExtension(m_strFirstPath));
                m_objStore = new Store();
                FileNameChanged(m_strPath);
            }

            StoreFolder l_objFolder = m_objStore.GetFolder(p_objFolder.m_folderPath.Trim('\\'));
            l_objFolder.Items.Add(l_objItem);
            if (!Export(l_objItem, () => m_objStore.Save(m_strPath)))
                l_objFolder.Items.Remove(l_objItem);
            else if (m_lSizeLimit > 0 && new FileInfo(m_strPath).Length > m_lSizeLimit)
                m_bSplitPending = true;
        }
    }
}
