// Stand-in for the maker's Logger library: the program only creates an ExceptionLogger and logs through log4net.
namespace Logger
{
    public class ExceptionLogger
    {
        public ExceptionLogger(string p_strClassName)
        {
        }
    }
}
