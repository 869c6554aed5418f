using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace TORREBEX.Tools
{
    /// <summary>How an HTTP update is fetched.</summary>
    public enum UpdateMode
    {
        AutoUpdateMode,
        FullAndAll
    }

    /// <summary>How the server asks the client to take a version.</summary>
    public enum FileUpdateMode
    {
        CancelAUpdate,
        WholeDirMust
    }

    public class UpdaterStartInfo
    {
        public bool UseUpdateServer { get; set; }
        public string ConfigFile { get; set; }
        public string ConfigFileTemp { get; set; }
        public string MainAppName { get; set; }
        public string UpdaterAppName { get; set; }
        public string ThemeName { get; set; }
        public string LogDir { get; set; }
        public bool IsForceUpdate { get; set; }
        public string CertPwd { get; set; }
        public string HttpServer { get; set; }
        public UpdateMode UpdateMode { get; set; }
        public string WorkingPath { get; set; }
        public string DownLoadPath { get; set; }
        public bool IsVersionNumberCompare { get; set; }
    }

    /// <summary>A version that an update server offers.</summary>
    public class UpdateVersion
    {
        public string Version { get; set; }
        public FileUpdateMode UpdateMode { get; set; }
    }

    /// <summary>The outcome of one update check; the callback may cancel the update.</summary>
    public class UpdateCheckResult
    {
        public UpdateVersion Version { get; set; }
        public Exception ErrorInfo { get; set; }
        public bool IsCanceled { get; set; }
    }

    public delegate void HttpUpdateCallback(UpdateCheckResult result);

    /// <summary>Asked whether to update from currentVersion to serverVersion: 1 updates, 0 skips.</summary>
    public delegate int UpdateEventHandler(string currentVersion, string serverVersion);

    /// <summary>
    /// Checks an update server for a newer version of the program and, when one is taken, starts the
    /// updater program with the start settings. Over T2 the server answers function 
    /// <see cref="VersionFunction"/> with its "version" field; over HTTP it serves
    /// "&lt;server&gt;/&lt;MainAppName&gt;/version" as "version[;FileUpdateMode]".
    /// </summary>
    public static class AutoUpdater
    {
        public const int VersionFunction = 100;

        public static event UpdateEventHandler OnUpdate;

        // The running program's version does not change, so it is read once.
        private static readonly Lazy<string> currentVersion =
            new Lazy<string>(() => (Process.GetCurrentProcess().MainModule?.FileVersionInfo.FileVersion) ?? "0.0.0.0");

        public static string CurrentVersion
        {
            get { return currentVersion.Value; }
        }

        public static void Start(UpdaterStartInfo info, IT2DataHandler handler, int timeout)
        {
            Task.Run(() =>
            {
                uint wait = timeout < 0 ? T2DataHandler.DefaultTimeout : (uint)timeout;
                if (!handler.Connected) handler.Connect(wait);
                IT2Packer packer = handler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("app_name", 'S', 255, 4);
                packer.AddField("version", 'S', 255, 4);
                packer.AddStr(info.MainAppName);
                packer.AddStr(CurrentVersion);
                packer.EndPack();
                IT2ESBMessage message = handler.GetT2Esbmsg(VersionFunction);
                message.MsgBody = packer.PackerBuffer;
                handler.SyncSend(ref message, wait);
                IT2UnPacker answer = handler.GetT2UnPacker(message.MsgBody);
                string serverVersion = answer.GetStr("version");
                if (!IsNewer(serverVersion, CurrentVersion, true)) return;
                if (info.IsForceUpdate || OnUpdate?.Invoke(CurrentVersion, serverVersion) == 1) RunUpdater(info);
            });
        }

        public static void StartHttpUpdate(UpdaterStartInfo info, HttpUpdateCallback callback, int timeout)
        {
            Task.Run(() =>
            {
                var result = new UpdateCheckResult();
                try
                {
                    string server = info.HttpServer.StartsWith("http") ? info.HttpServer : "http://" + info.HttpServer;
                    var request = WebRequest.Create(server.TrimEnd('/') + "/" + info.MainAppName + "/version");
                    request.Timeout = timeout;
                    string[] text;
                    using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        text = reader.ReadToEnd().Trim().Split(';');
                    }
                    result.Version = new UpdateVersion
                    {
                        Version = text[0],
                        UpdateMode = text.Length > 1 ? (FileUpdateMode)Enum.Parse(typeof(FileUpdateMode), text[1]) : FileUpdateMode.CancelAUpdate
                    };
                    if (!IsNewer(result.Version.Version, CurrentVersion, info.IsVersionNumberCompare)) return;
                }
                catch (Exception ex)
                {
                    result = new UpdateCheckResult { ErrorInfo = ex };
                }
                callback(result);
                if (result.ErrorInfo == null && !result.IsCanceled) RunUpdater(info);
            });
        }

        public static bool IsNewer(string serverVersion, string currentVersion, bool compareNumbers)
        {
            if (string.IsNullOrEmpty(serverVersion)) return false;
            if (!compareNumbers) return serverVersion != currentVersion;
            return Version.TryParse(serverVersion, out var server) && Version.TryParse(currentVersion, out var current) && server > current;
        }

        private static void RunUpdater(UpdaterStartInfo info)
        {
            Process.Start(new ProcessStartInfo(info.UpdaterAppName, $"\"{info.MainAppName}\" \"{info.ConfigFileTemp ?? info.WorkingPath}\"")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
        }
    }
}
