/*
 * Handles several steps around login and updating: it reacts to the system status in a login
 * reply, builds the Level-2 transaction server settings and reads whether the second password is
 * switched on. It also relaunches the application after an update and starts the auto-update.
 * AutoUpdateService reads the "AutoUpdate" Type and runs either the CPA path on the calling thread
 * or the CEFT path on a background task. The CPA path writes the update-server settings, hooks
 * AutoUpdater_OnUpdate and starts AutoUpdater. That callback blocks the updater's thread until the
 * user answers a prompt on the UI thread.
 */
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.Core;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using TORREBEX.Tools;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;

namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel : Plugin, IBoot
    {
        /// <summary>
        /// 回复信息进行操作，系统状态2=不允许登录 6=强制修改密码
        /// </summary>
        private void Operator(Reply reply2)
        {
            // The "as" cast turns a reply of any other type into null, so both branches are
            // skipped; only SysStatus '2' and '6' lead to a prompt, and any other status returns
            // silently.
            var reply = reply2 as Reply<LoginResponse>;
            if (reply != null && ((Reply<LoginResponse>)reply2).Response.SysStatus == '2')
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("该用户已被管理人员暂停交易使用");
                builder.AppendLine("请联系相关管理人员处理！");
                var res = MessageBox.Confirm(builder.ToString(), "提示");
                // Declining ends the whole process at once with exit code 0; answering Yes just
                // returns to the caller.
                if (res != MessageBoxResult.Yes)
                {
                    Environment.Exit(0);
                }
            }
            else if (reply != null && ((Reply<LoginResponse>)reply2).Response.SysStatus == '6')
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("该用户强制修改密码");
                builder.AppendLine("请联系相关管理人员处理！");
                var res = MessageBox.Confirm(builder.ToString(), "提示");
                // Same handling as status '2': anything but Yes exits the process.
                if (res != MessageBoxResult.Yes)
                {
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Returns null when Level-2 is off. Otherwise it returns the current market station, with
        /// any empty credentials filled in and its address replaced by the Level-2 server's.
        /// </summary>
        private ConfigItem GetUfxTransactionConfigItem()
        {
            // This empty item never reaches the caller, because both branches below replace it.
            ConfigItem serverInfo = new ConfigItem();
            ConfigItem level2ServerInfo;
            var isEnableLevel2 = SettingService.IsEnableLevel2(out level2ServerInfo);
            if (!isEnableLevel2)
            {
                serverInfo = null;
            }
            else
            {
                var defaultTransacitonStation = _global.SystemConfig.GetItem("DefaultTransactionStation");
                serverInfo = SettingService.ReadCurrentMarketStation(isEnableLevel2);
                // Only an empty or missing Account or Password is filled, so credentials already
                // on the station take precedence over the decrypted defaults.
                if (string.IsNullOrEmpty(serverInfo.GetAttribute("Account")))
                {
                    serverInfo.SetAttribute("Account", LicenseHelper.Decrypt(defaultTransacitonStation.GetAttribute("Account")));
                }
                if (string.IsNullOrEmpty(serverInfo.GetAttribute("Password")))
                {
                    serverInfo.SetAttribute("Password", LicenseHelper.Decrypt(defaultTransacitonStation.GetAttribute("Password")));
                }
                // Ip and Port always come from the Level-2 server, whatever the station held.
                serverInfo.SetAttribute("Ip", level2ServerInfo.GetAttribute("Ip"));
                serverInfo.SetAttribute("Port", level2ServerInfo.GetAttribute("Port"));
            }

            return serverInfo;
        }

        /// <summary>
        /// 更新后自动重启并以管理员启动
        /// </summary>
        /// <param name="isWaitUpdate"></param>
        private void updateOver(bool isWaitUpdate = false)
        {
            try
            {
                //1.重启
                string processPathName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                var newProcess = new System.Diagnostics.Process();
                newProcess.StartInfo.FileName = processPathName;
                newProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // The Verb below only has an effect when UseShellExecute is true.
                newProcess.StartInfo.UseShellExecute = true;

                if (isWaitUpdate)
                {
                    // If the user cancels the elevation prompt, Start throws. The catch logs it,
                    // and Shutdown is skipped, so the current instance keeps running.
                    newProcess.StartInfo.Verb = "runas";//以管理员身份启动
                }
                newProcess.Start();
                // Shutdown comes only after Start has succeeded, so a failed launch never leaves
                // the user with no running instance.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
            }
        }

        /// <summary>
        /// 二级密码开关状态
        /// </summary>
        /// <returns>是/否</returns>
        private bool isUseConfigStat()
        {
            int oldKey = 1012;

            // A terminal config entry under this key overrides the local setting: value "0" gives
            // true, any other value (for example "1") gives false. Without the entry, the local
            // "CustomizeSecondPassword" setting decides.
            if (SecuUser.TradeData.TerminalConfigInfos.ContainsKey(oldKey))
            {
                if (SecuUser.TradeData.TerminalConfigInfos[oldKey].ConfigValueStr != "0") { return false; }
                return true;
            }
            return SettingService.Read<bool>("CustomizeSecondPassword");
        }


        public void AutoUpdateService()
        {
            try
            {
                var item = Global.SystemConfig.GetItem("AutoUpdate");
                var updateType = item.GetAttribute("Type");
                // Type is compared in upper case, so "cpa" and "CPA" both match; any other value
                // starts no update.
                if (updateType.ToUpper() == "CPA")
                {
                    CPAAutoUpdate();
                }
                else if (updateType.ToUpper() == "CEFT")
                {
                    // Fire-and-forget: exceptions thrown inside this task are not caught by the
                    // surrounding try block.
                    Task.Run(() => CEFTAutoUpdate());
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, "_____AutoUpdateService错误：");
            }
        }

        private void CPAAutoUpdate()
        {
            IT2DataHandler t2 = new T2DataHandler();
            // Loads settings.xml first; the overrides below are then applied and saved as a
            // separate copy under the update folder.
            t2.Init("settings.xml", false);

            UpdaterStartInfo info = new UpdaterStartInfo();
            info.UseUpdateServer = false;
            info.ConfigFile = "settings.xml";
            info.ConfigFileTemp = "update\\settings.xml";

            info.MainAppName = "PBOXFAST";
            info.UpdaterAppName = "AutoUpdate";

            info.ThemeName = "";
            info.LogDir = "Logs\\AutoUpdate\\";
            // The same setting is read again in AutoUpdater_OnUpdate to decide whether to prompt.
            info.IsForceUpdate = SettingService.Read<bool>(Constants.UpdateForcedIntervention);

            var cpaUpdate = Global.SystemConfig.GetItem("CPAUPDATE");
            var cpaServers = cpaUpdate.GetAttribute("ServerIp");
            var licensePath = cpaUpdate.GetAttribute("LicenseFilePath");
            var updateAuthType = cpaUpdate.GetAttribute("updateAuthType");

            //更新服务器配置
            t2.Configuration.Servers = string.Format("https://{0}:443", cpaServers);// 更新服务器配置  基本无需修改下面2项
            t2.Configuration.LicenseFile = licensePath; //  License文件名  ，
            // An empty attribute yields SafeLevel "3" but matches neither branch below, so neither
            // a password nor a certificate is set then.
            t2.Configuration.SafeLevel = string.IsNullOrEmpty(updateAuthType) ? "3" : updateAuthType;
            if (updateAuthType == "1")
            {
                t2.Configuration.CommPwd = cpaUpdate.GetAttribute("CommPwd");
            }
            else if (updateAuthType == "3")
            {
                t2.Configuration.CertFile = cpaUpdate.GetAttribute("CertFilePath");
                t2.Configuration.CertPwd = LicenseHelper.Decrypt(cpaUpdate.GetAttribute("CertCode"));
                // The decrypted certificate password is given both to the handler and to the
                // updater start info.
                info.CertPwd = LicenseHelper.Decrypt(cpaUpdate.GetAttribute("CertCode"));
            }

            // 保存配置  参数含义(强制保存，文件名)
            t2.SaveConfiguration(true, "update\\Settings.xml");

            // Removing the handler before adding it keeps a single subscription when this method
            // runs more than once.
            AutoUpdater.OnUpdate -= AutoUpdater_OnUpdate;
            AutoUpdater.OnUpdate += AutoUpdater_OnUpdate;

            AutoUpdater.Start(info, t2, -1);
        }

        /// <summary>
        /// Returns 1 to apply the downloaded version now and 0 otherwise. With the
        /// forced-intervention setting on, no prompt is shown and 0 is returned.
        /// </summary>
        private int AutoUpdater_OnUpdate(string msg, string v)
        {
            // The anonymous type is immutable, so the lambda replaces the captured variable
            // instead of changing a field.
            var res = new { isUpdate = 0 };
            if (!SettingService.Read<bool>(Constants.UpdateForcedIntervention))
            {
                var ar = new AutoResetEvent(false);
                Execute.OnUIThread(() =>
                {
                    MessageBoxResult msgResult = MessageBox.Confirm("系统已下载新版本，是否立刻更新？ <是/否>需满足已登录账号 ", "系统提示");
                    if (msgResult == MessageBoxResult.Yes)
                    {
                        res = new { isUpdate = 1 };
                    }

                    ar.Set();
                });

                // Blocks this thread until the UI-thread dialog has set the event, so res holds
                // the user's answer before it is returned.
                ar.WaitOne();
            }
            return res.isUpdate; //0:否   1:是
        }
    }
}
