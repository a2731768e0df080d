// Stand-in for the maker's Perfect.Utils.Lib.MyLib, which is not to be had here: SignSoft gives a
// short sign of the running software, fit for a file name, from the letters and digits of its title.
using System.Linq;
using Perfect.Utils.App;

namespace Perfect.Utils.Lib
{
    public static class MyLib
    {
        public static string SignSoft()
        {
            string sign = new string(MyAssembly.AssemblyTitle.Where(char.IsLetterOrDigit).Take(8).ToArray());
            return sign.Length > 0 ? sign.ToUpperInvariant() : "SOFT";
        }
    }
}
