// Stand-in for the maker's Perfect.Utils.App.MyAssembly, which is not to be had here: the title
// and version of the running program (the entry assembly, or this one when there is none).
using System.Reflection;

namespace Perfect.Utils.App
{
    public static class MyAssembly
    {
        private static Assembly Program
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(MyAssembly).Assembly; }
        }

        public static string AssemblyTitle
        {
            get
            {
                AssemblyTitleAttribute title = Program.GetCustomAttribute<AssemblyTitleAttribute>();
                if (title != null && title.Title.Length > 0)
                    return title.Title;
                return Program.GetName().Name;
            }
        }

        public static string AssemblyVersion
        {
            get { return Program.GetName().Version.ToString(); }
        }
    }
}
