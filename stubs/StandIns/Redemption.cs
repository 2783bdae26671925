// Stand-in for Redemption (an Outlook/MAPI library): LogonPstStore creates a new empty store file,
// in the stand-in store format (an empty file is an empty store), that the PST writer then appends to.
using System.IO;

namespace Redemption
{
    public enum rdoStoreType { olStoreUnicode }

    public class RDOPstStore
    {
    }

    public class RDOSession
    {
        public RDOPstStore LogonPstStore(string p_strPath, rdoStoreType p_objFormat, string p_strDisplayName, object p_objPassword, object p_objEncryption)
        {
            File.Create(p_strPath).Dispose();
            return new RDOPstStore();
        }
    }
}
