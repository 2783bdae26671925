// Stand-in for the maker's CDT.WriterManager library: loads a writer plug-in by path.
using System;
using System.IO;
using System.Reflection;

namespace CDT.WriterManager
{
    public class WriterManager
    {
        /// <summary>
        /// Loads the plug-in assembly at p_strDllPath and creates p_strClassName with p_objParams.
        /// </summary>
        public object GetWriter(string p_strDllPath, string p_strClassName, object[] p_objParams)
        {
            Assembly l_objAssembly = Assembly.LoadFrom(p_strDllPath.Replace('\\', Path.DirectorySeparatorChar));
            return Activator.CreateInstance(l_objAssembly.GetType(p_strClassName, true), p_objParams);
        }
    }
}
