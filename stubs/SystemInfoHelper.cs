// Stand-in for the maker's Perfect.Utils.System2.SystemInfoHelper, which is not to be had here.
// GetSystemInfo joins the machine facts readable on this system with the software's key, so that
// the machine code stays the same at every start on one machine.
using System;
using System.IO;
using Perfect.Utils.Security2;

namespace Perfect.Utils.System2
{
    public static class SystemInfoHelper
    {
        private static readonly Func<string>[] m_Facts =
        {
            () => Environment.MachineName,
            () => Environment.ProcessorCount.ToString(),
            () => Environment.OSVersion.Platform.ToString(),
            () => Environment.Is64BitOperatingSystem.ToString(),
            () => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : ""
        };

        // The facts read here are fixed, so the default set is always in use: nothing to put back.
        public static void SetDefault()
        {
        }

        public static string GetSoftware(string title)
        {
            return new MyEncryption().MD5Encrypt(title);
        }

        public static string GetSystemInfo(string softKey)
        {
            string[] values = Array.ConvertAll(m_Facts, fact => fact());
            return string.Join("|", values) + "|" + softKey;
        }
    }
}
