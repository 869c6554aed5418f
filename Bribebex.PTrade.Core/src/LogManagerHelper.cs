using System;
using System.IO;
using System.IO.Compression;
using TORREBEX.Log;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Keeps the log folder of the shared logger small: older daily logs are compressed into its
    /// Archive folder, and logs and archives past the kept days are deleted.
    /// </summary>
    public static class LogManagerHelper
    {
        private const string ArchiveFolder = "Archive";

        /// <summary>Deletes the log files and archives last written more than <paramref name="days"/> days ago.</summary>
        public static void DeleteLogs(int days)
        {
            DateTime limit = DateTime.Now.Date.AddDays(-days);
            string dir = HsLogger.Instance.LogDir;
            DeleteOlder(dir, "*.log", limit);
            DeleteOlder(Path.Combine(dir, ArchiveFolder), "*.gz", limit);
        }

        /// <summary>Moves every log file but today's into the Archive folder, gzip-compressed.</summary>
        public static void MoveAndCompressLogs()
        {
            string dir = HsLogger.Instance.LogDir;
            if (!Directory.Exists(dir))
            {
                return;
            }
            string archive = Path.Combine(dir, ArchiveFolder);
            string current = Path.GetFullPath(HsLogger.Instance.CurrentFile);
            foreach (string file in Directory.GetFiles(dir, "*.log"))
            {
                if (string.Equals(Path.GetFullPath(file), current, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                try
                {
                    Directory.CreateDirectory(archive);
                    string target = Path.Combine(archive, Path.GetFileName(file) + ".gz");
                    using (FileStream source = File.OpenRead(file))
                    using (FileStream output = File.Create(target))
                    using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                    {
                        source.CopyTo(zip);
                    }
                    File.SetLastWriteTime(target, File.GetLastWriteTime(file));
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        private static void DeleteOlder(string dir, string pattern, DateTime limit)
        {
            if (!Directory.Exists(dir))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(dir, pattern))
            {
                try
                {
                    if (File.GetLastWriteTime(file) < limit)
                    {
                        File.Delete(file);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
