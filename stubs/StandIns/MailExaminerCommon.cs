// Stand-in for the maker's CDT.MailExaminerCommon library: the naming conventions of exported files.
namespace CDT.MailExaminerCommon
{
    public class NamingConventions
    {
        public enum NamingConvention
        {
            SUBJECT,
            DDMMYYYYHHMMSSSUB,
            SUBJECTDDMMYYYYHHMMSS,
            DDMMYYYYHHMMSSSENDERSUB,
            YYYYMMDDHHMMSSSENDERSUB,
            YYYYMMDDHHMMSSSUBSENDER,
            YYYYMMDDHHMMSS,
            CDTPLCOUNTER
        }
    }
}
