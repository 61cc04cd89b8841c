// Stand-in for the vendor's common library (Zalnonor.Common): file helpers of the shell.
using System;
using System.Diagnostics;
using System.IO;

namespace Zalnonor.Common
{
    public static class Files
    {
        /// <summary>
        /// Opens the folder of the file in the system's file manager (selecting the file where the
        /// system can).
        /// </summary>
        public static void OpenInExplorerAndSelect(string path)
        {
            ProcessStartInfo info = Environment.OSVersion.Platform == PlatformID.Win32NT
                ? new ProcessStartInfo("explorer.exe", "/select,\"" + path + "\"")
                : new ProcessStartInfo(Path.GetDirectoryName(Path.GetFullPath(path))) { UseShellExecute = true };
            using (Process.Start(info))
            {
            }
        }

        /// <summary>
        /// The path as shown to the user: absolute, with the system's separators. (Windows shells
        /// give special folders localized names; a plain file system has none.)
        /// </summary>
        public static string GetFolderLocalizedPath(string path)
        {
            return Path.GetFullPath(path);
        }
    }
}
