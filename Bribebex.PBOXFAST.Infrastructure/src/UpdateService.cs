/*
 * Starts the application's self-update, choosing a path from the UpdateMode attribute of the
 * APPUPDATE config item. The "HTTP" mode runs the T2 path, which fills the shared static handler
 * from T2_SERVER_CONFIG, saves that configuration to a temp file, optionally hooks the OnUpdate
 * prompt and starts AutoUpdater. The "HTTP_MANUAL" mode first moves a leftover config.xml aside,
 * then starts an HTTP update whose results go to UpdateProcess. Both callbacks show their dialogs
 * on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Tools;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.License;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class UpdateService
    {
        /// <summary>
        /// Static fields are created once, when the class is first used, and are shared by every
        /// call, so repeated T2 updates reuse and overwrite the same handler configuration.
        /// </summary>
        private static readonly IT2DataHandler _updateHandler = new T2DataHandler();
        private static readonly Global _tGlobal = (Global)IoC.Get<IGlobal>();

        /// <summary>
        /// 自动更新包括软件更新和许可文件的更新
        /// </summary>
        public static void AutoUpdateService(bool isXCForceUpdate = false)
        {
            try
            {
                // An exception thrown while reading the config or starting the T2 update is logged
                // by the catch below and does not reach the caller.
                string updateMode = _tGlobal.SystemConfig.GetItem("APPUPDATE")
                                            .GetAttribute("UpdateMode");
                // The comparison ignores case, so "http" and "Http" also select T2. Any other mode
                // value starts no update.
                if (updateMode.ToUpper() == "HTTP")
                {
                    UpdateT2(isXCForceUpdate);
                }
                else if (updateMode.ToUpper() == "HTTP_MANUAL")
                {
                    // The HTTP update runs on the thread pool and is not awaited, so this method
                    // returns at once and the catch below does not see its exceptions.
                    Task.Run(() =>
                    {
                        HttpUpdate();
                    });
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex,
                                        "SplashView.Adapter.AutoUpdateService: ");
            }
        }

        /// <summary>
        /// T2升级
        /// </summary>
        private static void UpdateT2(bool isXCForceUpdate)
        {
            // The handler is initialised from Updater.xml before its Configuration properties are
            // overwritten below.
            _updateHandler.Init("Updater.xml", false);
            UpdaterStartInfo info = new UpdaterStartInfo();

            info.UseUpdateServer = false;
            info.ConfigFile = "Updater.xml";
            info.ConfigFileTemp = "Updater_temp.xml";
            info.MainAppName = "UFX.Win.Trader.exe";
            info.UpdaterAppName = @"updater.exe";
            info.ThemeName = @"Theme\DevExpress_CoreDark";
            info.LogDir = @"log\update";

            //静默升级
            info.IsForceUpdate = SettingService.Read<bool>("ForceUpdate");

            var uc = _tGlobal.SystemConfig.GetItem("T2_SERVER_CONFIG");
            var serverInfo = uc.GetAttribute("servers");
            var licenseFile = uc.GetAttribute("licenseFile");
            var safeLevel = uc.GetAttribute("SafeLevel");
            
            _updateHandler.Configuration.Servers = string.Format("tcp://{0}", serverInfo);
            _updateHandler.Configuration.LicenseFile = licenseFile;
            // An empty SafeLevel is stored as LEVEL1. The branches below test the raw value, so an
            // empty value sets neither a password nor a certificate.
            _updateHandler.Configuration.SafeLevel = string.IsNullOrEmpty(safeLevel) ? "LEVEL1" : safeLevel;
            if (safeLevel == "LEVEL2")
            {
                // LEVEL2通讯口令
                _updateHandler.Configuration.CommPwd = uc.GetAttribute("CommPwd");
            }
            else if (safeLevel == "LEVEL3")
            {
                // LEVEL3配置中心客户端的数字证书文件
                _updateHandler.Configuration.CertFile = uc.GetAttribute("CertFile");
                // LEVEL3配置中心客户端的数字证书密码
                _updateHandler.Configuration.CertPwd = LicenseHelper.Decrypt(uc.GetAttribute("CertPwd"));
                // The certificate password is decrypted once for the handler and once for the
                // start info, because both need it.
                info.CertPwd = LicenseHelper.Decrypt(uc.GetAttribute("CertPwd"));
            }

            // A forced update limits the handler to the AppConf directory, forces the update and
            // deletes both Updater files under config. A deletion failure is only logged, and the
            // update still goes ahead.
            if (isXCForceUpdate)
            {
                _updateHandler.Configuration.UpdateFilterDir = "AppConf";
                info.IsForceUpdate = true;

                //强制升级时，删除掉config目录下的Updater文件
                try
                {
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                    string updaterFile1 = System.IO.Path.Combine(baseDir, "config/Updater.xml");
                    string updaterFile2 = System.IO.Path.Combine(baseDir, "config/Updater_temp.xml");
                    if (System.IO.File.Exists(updaterFile1))
                    {
                        System.IO.File.Delete(updaterFile1);
                    }
                    if (System.IO.File.Exists(updaterFile2))
                    {
                        System.IO.File.Delete(updaterFile2);
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex, "供强制升级删除Updater异常");
                }                
            }
            // The configuration is written to the temp file name that info.ConfigFileTemp also
            // holds.
            _updateHandler.SaveConfiguration(true, info.ConfigFileTemp);
            // The handler is unsubscribed first so that repeated calls never attach OnUpdate
            // twice. In a forced update it stays detached, so no prompt is shown.
            AutoUpdater.OnUpdate -= OnUpdate;
            if (!isXCForceUpdate)
            {
                AutoUpdater.OnUpdate += OnUpdate;
            }
            AutoUpdater.Start(info, _updateHandler, -1);
        }

        //升级回调
        private static int OnUpdate(string currentVersion, string yourServerVersion)
        {
            // The callback returns 1 only if the user confirms. When the ForceUpdate setting is
            // true it returns 0 without asking.
            int isUpdate = 0;
            if (!SettingService.Read<bool>("ForceUpdate"))
            {
                // The calling thread blocks on the event until the UI-thread dialog has been
                // answered, which lets the dialog result feed the return value.
                var are = new AutoResetEvent(false);
                Execute.OnUIThread(() =>
                {
                    if(MessageBox.Confirm("产品发现新版本,是否立即更新？", "产品更新") == MessageBoxResult.Yes)
                    {
                        isUpdate = 1;
                    }
                    are.Set();
                });
                are.WaitOne();
            }
            return isUpdate;
        }

        // HTTP升级模块开始//
        private static void HttpUpdate()
        {
            // The stale config.xml is moved aside before the HTTP update starts, as the comment on
            // that helper requires.
            RemoveStaleConfigFileIfExist();
            string upServer = _tGlobal.SystemConfig.GetItem("APPUPDATE").GetAttribute("servers");

            //启动升级线程
            AutoUpdater.StartHttpUpdate(new UpdaterStartInfo
            {
                HttpServer = upServer,
                UpdateMode = UpdateMode.AutoUpdateMode,
                MainAppName = "UFX.Win.Trader.exe",
                UpdaterAppName = @"updater.exe",
                LogDir = @"log\update",
                WorkingPath = @"http_maindir_update",
                DownLoadPath = @"http_downloads",
                ThemeName = @"Theme\DevExpress_CoreDark", //loading皮肤
                IsVersionNumberCompare = true //是否比较版本号升级
            }, UpdateProcess, 30000);
        }

        private static void UpdateProcess(UpdateCheckResult result)
        {
            // In CancelAUpdate mode the user is asked to choose. Answering No sets IsCanceled on
            // the result, and the calling thread waits for that answer before returning, so the
            // error check below is skipped.
            if (result != null && result.Version.UpdateMode == FileUpdateMode.CancelAUpdate)
            {
                var are = new AutoResetEvent(false);
                
                Execute.OnUIThread(() =>
                {
                    if (MessageBox.Confirm("产品发现新版本,是否立即更新？", "产品更新") == MessageBoxResult.No)
                    {
                        result.IsCanceled = true;
                    }
                    are.Set();
                });
                are.WaitOne();
                return;
            }

            string upServer = _tGlobal.SystemConfig.GetItem("APPUPDATE").GetAttribute("servers");
            if (upServer.StartsWith("http"))
            {
                // The error must be exactly a WebException, not a subclass, whose inner exception
                // is exactly an IOException carrying the given message text.
                if (result != null && result.ErrorInfo != null && result.ErrorInfo.GetType() == typeof(WebException) && result.ErrorInfo.InnerException != null && result.ErrorInfo.InnerException.GetType() == typeof(IOException) && result.ErrorInfo.InnerException.Message.Contains("进程无法访问"))
                {
                    // Unlike the prompt above, this dialog is not waited for. On Yes,
                    // AppExitWithoutUpdate is stored and the app restarts with elevation.
                    Execute.OnUIThread(() =>
                    {
                        if (MessageBox.Confirm("移动互联升级程序正在运行,请关闭升级程序.点击确认继续运行移动互联应用程序?","产品更新") == MessageBoxResult.Yes)
                        {
                            _tGlobal.UserConfig.SetItem("AppExitWithoutUpdate", true);
                            UCFRestartApp(true);
                        }
                    });
                }
            }
        }

        private static void UCFRestartApp(bool isRunas = false)
        {
            try
            {
                string fullName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = fullName;
                p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // UseShellExecute must be true for the "runas" verb to take effect.
                p.StartInfo.UseShellExecute = true;
                if (isRunas)
                {
                    p.StartInfo.Verb = "runas";
                }
                // The new process is started before the current application shuts down. If
                // starting fails, the exception is logged and the current app keeps running.
                p.Start();
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception e)
            {
                UcfContext.LogException(e, null);
            }
        }

        //自动删除掉update里面的config.xml，不然update无法升级更新
        private static void RemoveStaleConfigFileIfExist()
        {
            try
            {
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                string staleConfigFile = System.IO.Path.Combine(baseDir, "config.xml");
                if (System.IO.File.Exists(staleConfigFile))
                {
                    string destDir = System.IO.Path.Combine(baseDir, "Backup1");
                    if (!System.IO.Directory.Exists(destDir))
                    {
                        System.IO.Directory.CreateDirectory(destDir);
                    }
                    string destFile = System.IO.Path.Combine(destDir, "config.xml");
                    // The copy overwrites any earlier backup in Backup1, and the original is
                    // deleted only after the copy succeeds. Any failure is logged and the HTTP
                    // update still starts.
                    System.IO.File.Copy(staleConfigFile, destFile, true);
                    System.IO.File.Delete(staleConfigFile);
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, "删除异常文件");
            }
        }
    }
}
