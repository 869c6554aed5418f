using System;
using System.IO;

namespace CacheIndexHelper
{
    /// <summary>
    /// Checks the browser engine's disk cache index under a cache folder before the engine opens it.
    /// </summary>
    public class CacheIndexValidator
    {
        private static readonly string[] IndexFiles = { "index", Path.Combine("Cache", "index") };

        private readonly string cachePath;

        public CacheIndexValidator(string cachePath)
        {
            this.cachePath = cachePath;
        }

        /// <summary>
        /// False, with the reason, when an index file is empty or cannot be read; a folder with no cache yet passes.
        /// </summary>
        public bool Validata(out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(cachePath))
                return true;
            foreach (string name in IndexFiles)
            {
                string path = Path.Combine(cachePath, name);
                if (!File.Exists(path))
                    continue;
                try
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        if (stream.Length == 0)
                        {
                            errorMessage = $"The cache index {path} is empty.";
                            return false;
                        }
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    errorMessage = $"The cache index {path} cannot be read: {ex.Message}";
                    return false;
                }
            }
            return true;
        }
    }
}
