// Stand-in for the maker's UtilsStandard library (not available): facts about the running program.
using System.Reflection;

namespace UtilsStandard
{
    public static class SysHelper
    {
        /// <summary>Name and version of the running program, e.g. "Tool 1.2.0.0".</summary>
        public static string GetSwNameVersion()
        {
            AssemblyName n = (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName();
            return n.Name + " " + n.Version;
        }
    }
}
