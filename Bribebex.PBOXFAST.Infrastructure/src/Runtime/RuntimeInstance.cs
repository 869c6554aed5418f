using System;
using System.IO;

namespace Bribebex.PBOXFAST.Infrastructure.Runtime
{
    /// <summary>
    /// The running program's platform configuration: where its folders lie.
    /// </summary>
    public static class RuntimeInstance
    {
        private static readonly PlatformConfig platformConfig = new PlatformConfig(AppDomain.CurrentDomain.BaseDirectory);

        public static PlatformConfig PlatformConfig
        {
            get { return platformConfig; }
        }
    }

    /// <summary>
    /// Folders of the program under its base directory; every folder path ends with a separator.
    /// </summary>
    public class PlatformConfig
    {
        private readonly string baseDirectory;

        public PlatformConfig(string baseDirectory)
        {
            this.baseDirectory = baseDirectory;
        }

        /// <summary>
        /// The log folder shared by all users ("log" under the base directory), or the named folder
        /// inside it.
        /// </summary>
        public string GetRuntimeCommonLogFolder(string subFolder)
        {
            return this.baseDirectory.PushDirectory("log").PushDirectory(subFolder);
        }
    }
}
