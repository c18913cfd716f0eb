// Stand-in for SetDefaultAppLib: per-user file association in the registry under HKCU\Software\Classes (the members AppAssociationsHelper calls).
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace SetDefaultAppLib
{
    public class AppAssociations
    {
        private const string ClassesRoot = @"Software\Classes";
        private const string UserChoiceRoot = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts";

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        private static string OpenCommand(string appPath) => $"\"{appPath}\" \"%1\"";

        /// <summary>
        /// Writes the ProgId (description, icon, open command) and lists it under the extension's OpenWithProgids.
        /// </summary>
        public void RegistryAppForCurrentUser(string appPath, string iconPath, string extension, string progId, string description)
        {
            using (RegistryKey prog = Registry.CurrentUser.CreateSubKey($@"{ClassesRoot}\{progId}"))
            {
                prog.SetValue("", description ?? "");
                using (RegistryKey icon = prog.CreateSubKey("DefaultIcon"))
                    icon.SetValue("", iconPath);
                using (RegistryKey command = prog.CreateSubKey(@"shell\open\command"))
                    command.SetValue("", OpenCommand(appPath));
            }
            using (RegistryKey openWith = Registry.CurrentUser.CreateSubKey($@"{ClassesRoot}\{extension}\OpenWithProgids"))
                openWith.SetValue(progId, new byte[0], RegistryValueKind.None);
        }

        /// <summary>
        /// True when the ProgId holds this description, icon and open command and the extension lists it.
        /// </summary>
        public bool IsRegistryAppForCurrentUser(string appPath, string iconPath, string extension, string progId, string description)
        {
            using (RegistryKey prog = Registry.CurrentUser.OpenSubKey($@"{ClassesRoot}\{progId}"))
            using (RegistryKey icon = Registry.CurrentUser.OpenSubKey($@"{ClassesRoot}\{progId}\DefaultIcon"))
            using (RegistryKey command = Registry.CurrentUser.OpenSubKey($@"{ClassesRoot}\{progId}\shell\open\command"))
            using (RegistryKey openWith = Registry.CurrentUser.OpenSubKey($@"{ClassesRoot}\{extension}\OpenWithProgids"))
            {
                if (prog == null || icon == null || command == null || openWith == null)
                    return false;
                return Equals(prog.GetValue(""), description ?? "")
                    && string.Equals(icon.GetValue("") as string, iconPath, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(command.GetValue("") as string, OpenCommand(appPath), StringComparison.OrdinalIgnoreCase)
                    && Array.IndexOf(openWith.GetValueNames(), progId) >= 0;
            }
        }

        /// <summary>
        /// Points the extension at the ProgId.
        /// </summary>
        public void SetAppAsDefaultForCurrentUser(string extension, string progId)
        {
            using (RegistryKey ext = Registry.CurrentUser.CreateSubKey($@"{ClassesRoot}\{extension}"))
                ext.SetValue("", progId);
        }

        /// <summary>
        /// The user's choice in Explorer wins when there is one; otherwise the extension's ProgId under Classes.
        /// </summary>
        public bool IsDefaultAppForCurrentUser(string extension, string progId)
        {
            using (RegistryKey choice = Registry.CurrentUser.OpenSubKey($@"{UserChoiceRoot}\{extension}\UserChoice"))
            {
                if (choice?.GetValue("ProgId") is string chosen)
                    return string.Equals(chosen, progId, StringComparison.OrdinalIgnoreCase);
            }
            using (RegistryKey ext = Registry.CurrentUser.OpenSubKey($@"{ClassesRoot}\{extension}"))
                return string.Equals(ext?.GetValue("") as string, progId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes the ProgId, its entry under the extension, and the extension's default when it is this ProgId.
        /// </summary>
        public void UnregistryAppForCurrentUser(string extension, string progId)
        {
            Registry.CurrentUser.DeleteSubKeyTree($@"{ClassesRoot}\{progId}", false);
            using (RegistryKey ext = Registry.CurrentUser.OpenSubKey($@"{ClassesRoot}\{extension}", true))
            {
                if (ext == null)
                    return;
                if (string.Equals(ext.GetValue("") as string, progId, StringComparison.OrdinalIgnoreCase))
                    ext.DeleteValue("", false);
                using (RegistryKey openWith = ext.OpenSubKey("OpenWithProgids", true))
                    openWith?.DeleteValue(progId, false);
            }
        }

        /// <summary>
        /// Tells Explorer that file associations changed (SHCNE_ASSOCCHANGED).
        /// </summary>
        public void UpdateExplorerCache()
        {
            SHChangeNotify(0x08000000, 0x0000, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
