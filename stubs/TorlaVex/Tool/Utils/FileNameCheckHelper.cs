// Stand-in for the TorlaVex SDK's FileNameCheckHelper: clean file names and free paths for new output.
using System.IO;
using System.Linq;

namespace TorlaVex.Tool.Utils
{
    public static class FileNameCheckHelper
    {
        // Characters Windows does not allow in a file name.
        private static readonly char[] InvalidChars = "\\/:*?\"<>|".ToCharArray();

        /// <summary>
        /// Drops the characters a file name may not hold (\ / : * ? " &lt; &gt; | and control characters).
        /// </summary>
        public static string RemoveSymbolsFromFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }
            return new string(fileName.Where(c => c >= ' ' && !InvalidChars.Contains(c)).ToArray());
        }

        /// <summary>
        /// Returns filePath when no file is there yet; otherwise the first free "name(n).ext" beside it.
        /// The path is kept as given (separators included).
        /// </summary>
        public static string GetNewPathForDupes(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return filePath;
            }
            string extension = Path.GetExtension(filePath);
            string stem = filePath.Substring(0, filePath.Length - extension.Length);
            int n = 1;
            string candidate;
            do
            {
                candidate = stem + "(" + n + ")" + extension;
                n++;
            }
            while (File.Exists(candidate));
            return candidate;
        }

        /// <summary>
        /// Returns folderPath when no folder is there yet; otherwise the first free "folder(n)".
        /// </summary>
        public static string GetFolderPath(string folderPath)
        {
            string trimmed = folderPath.TrimEnd('\\', '/');
            if (!Directory.Exists(trimmed))
            {
                return folderPath;
            }
            int n = 1;
            string candidate;
            do
            {
                candidate = trimmed + "(" + n + ")";
                n++;
            }
            while (Directory.Exists(candidate));
            return candidate;
        }
    }
}
