using System.Collections.Generic;
using CDT.Writer;

namespace RalvoVik.Model
{
    /// <summary>
    /// Holds the writers of the current run, by export type.
    /// </summary>
    public class SplitManager
    {
        /// <summary>
        /// Keyed by lower-case export type. StartProcess stores the run's writer here, and
        /// ResetPercentage clears the map after the run.
        /// </summary>
        public Dictionary<string, IWriter> m_objDicWriterList = new Dictionary<string, IWriter>();
    }
}
