using System.IO;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Folder paths built as strings that end with a separator, so a file name can be appended.
    /// </summary>
    public static class PathExtensions
    {
        /// <summary>
        /// The folder path with the named folder added; an empty name leaves the folder as it is.
        /// </summary>
        public static string PushDirectory(this string folder, string name)
        {
            string path = string.IsNullOrEmpty(name) ? folder : Path.Combine(folder, name);
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Creates the folder when it is missing and returns its path.
        /// </summary>
        public static string CheckIfOrCreateDirectoryExist(this string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public static string AppendLine(this string text, string lineEnd)
        {
            return text + lineEnd;
        }
    }
}
