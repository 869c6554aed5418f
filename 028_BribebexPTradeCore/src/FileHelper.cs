using System;
using System.IO;
using System.IO.Compression;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// File tasks of the trading screens: unpacking downloads.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Unpacks a zip file into a folder, overwriting files that are already there.
        /// </summary>
        public static Reply ExtractZip(string zipFile, string directory)
        {
            try
            {
                var zipPath = Path.IsPathRooted(zipFile) ? zipFile : Path.Combine(directory, zipFile);
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var target = Path.GetFullPath(Path.Combine(directory, entry.FullName));
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
                return new Reply();
            }
            catch (Exception ex)
            {
                return new Reply(Reply.S_ERROR, ex.Message);
            }
        }
    }
}
