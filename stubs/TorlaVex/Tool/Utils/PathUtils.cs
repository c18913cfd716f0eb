// Stand-in for the TorlaVex SDK's PathUtils: per-user data file paths and plain text file writes.
using System.IO;
using TorlaVex.Config;

namespace TorlaVex.Tool.Utils
{
    public static class PathUtils
    {
        /// <summary>
        /// Path of a per-user file, AppDataPath\folderName\fileName; the folder is created.
        /// </summary>
        public static string CreatUserRoleFilePath(string fileName, string folderName)
        {
            string folder = Path.Combine(AccountConfig.AppDataPath, folderName);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// Replaces the file's text with content, creating the file and its folder when missing.
        /// </summary>
        public static void TxtFileOverwrite(string filePath, string content)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(filePath, content ?? string.Empty);
        }
    }
}
