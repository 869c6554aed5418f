using System;
using System.IO;

namespace Bribebex.WPF.Core.Model
{
    /// <summary>
    /// Folders of the program.
    /// </summary>
    public static class AppPath
    {
        /// <summary>
        /// The data folder beside the program, where user data such as per-account settings is kept.
        /// </summary>
        public static readonly string DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
    }
}
