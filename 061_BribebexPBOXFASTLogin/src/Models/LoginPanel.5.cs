using DevExpress.Xpf.Grid;
using TORREBEX.Communication;
using TORREBEX.Tools;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Controls;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Login.Views;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    public partial class LoginPanel : Plugin, IBoot
    {
        #region 欲链风控改造代码
        private void InitailizeTokenAndOperator()
        {
            if (IsSwapMode && IsNeedToken)
            {
                string token;
                // A missing token for the operator sets TokenStr to an empty string, so a token
                // from an earlier operator never remains.
                var isExisted = v3OIec0p5d.TryGetValue(OperatorNo, out token);
                if (isExisted)
                {
                    TokenStr = token;
                }
                else
                {
                     TokenStr = "";
                }

            }
        }
        #endregion 

        private bool IsNotSwapTrader(ConfigItem item)
        {
            // Both attributes are compared as strings, so the node number must match the enum's
            // integer value written in decimal.
            if (item.GetAttribute(AppConst.ATTR_NODE_TYPE) == UserType.ToString())
            {
                return item.GetAttribute(AppConst.ATTR_NODE_NO) == ((int)NodeType.Trader).ToString();
            }
            return false;
        }

        private void InitailizeOperatorAndTokenInfo(string node)
        {
            // The key is the node string from index 8 onward and the value is its first 8
            // characters, so node must be at least 8 characters long or Substring throws; an
            // existing key keeps its first value.
            if (!lKDI67El1D.ContainsKey(node.Substring(8)))
            {
                lKDI67El1D.Add(node.Substring(8), node.Substring(0, 8));
            }
        }


        /* 判断当前配置项的节点是否是替代交易的交易员 */
        private bool IsSwapTrader(ConfigItem item)
        {
            if (item.GetAttribute(AppConst.ATTR_NODE_TYPE) == UserType.ToString())
            {
                return item.GetAttribute(AppConst.ATTR_NODE_NO) == ((int)SwapNodeType.SwapTrader).ToString();
            }
            return false;
        }

        /// <summary>
        /// 创建连接。如果T2未连接，则读取交易配置信息文件并创建连接。
        /// 如果已经连接，就什么也不做。
        /// </summary>
        private Reply CreateConnect()
        {
            var t2 = UcfContext.T2;

            // Reconnects when T2 is disconnected or IsContained reports a change; a live
            // connection that passes the check is reused and Reply() is returned without touching
            // the server.
            if (!t2.Connected || IsContained(t2)) /* 如果未连接或者连接组已经改变了 */
                try
                {
                    /* 创建连接 */
                    var tradeGroup = SettingService.ReadCurrentTradeGroup();
                    LoginHelper.CreateConnect(tradeGroup, t2, false);
                    // The trade group is recorded only after LoginHelper.CreateConnect returns
                    // without throwing, so a failed attempt leaves the previous group in place.
                    this.fNuI9LC5nl = tradeGroup;
                }
                catch (T2CommunicationException ex)
                {
                    UcfContext.LogException(ex);
                    // Server errors keep their own error number; any other exception is reported
                    // as -1 with its message.
                    return new Reply(ex.ErrorNo, ex.ErrorInfo);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    return new Reply(-1, ex.Message);
                }

            return new Reply();
        }

        private bool IsSelected(ConfigItem item)
        {
            return item.Value == OperatorNo;
        }

        private bool IsSelected2(ConfigItem item)
        {
            return item.Value == OperatorNo;
        }

        private void InitializeUpdater()
        {
            try
            {
                /* 将updater.exe移动到distrib目录 */
                var updater_dir = AppDomain.CurrentDomain.BaseDirectory;
                var updater_src = System.IO.Path.Combine(updater_dir, "updater.exe");
                if (File.Exists(updater_src))
                {
                    var updater_dir_des = System.IO.Path.Combine(updater_dir, "distrib");
                    if (!Directory.Exists(updater_dir_des))
                    {
                        Directory.CreateDirectory(updater_dir_des);
                    }

                    var updater_des = System.IO.Path.Combine(updater_dir_des, "updater.exe");
                    // Copy with overwrite then delete, rather than a move, so an updater.exe left
                    // in distrib from an earlier run is replaced instead of raising an error.
                    File.Copy(updater_src, updater_des, true);
                    File.Delete(updater_src);
                }
            }
            catch (Exception ex)
            {
                // A failed move is only logged, and the update check in StartHttpUpdate goes ahead
                // anyway.
                UcfContext.LogException(ex, "InitializeUpdater");
            }
        }

        private void StartHttpUpdate()
        {
            InitializeUpdater();
            var t2_addr = Global.SystemConfig.GetItem("T2Server").GetAttribute("Addr");

            // The update check asks the configured T2 server address over HTTP; the final argument
            // is 30000 milliseconds.
            AutoUpdater.StartHttpUpdate(new UpdaterStartInfo()
            {
                HttpServer = t2_addr,
                UpdateMode = UpdateMode.FullAndAll,
                MainAppName = "PBOXFAST",
                UpdaterAppName = "updater.exe",
                LogDir = "Log",
                WorkingPath = SettingService.BELBERIA_POS_Path,
                DownLoadPath = SettingService.BELBERIA_POS_Path,
                ThemeName = SettingService.ThemmName,
                IsVersionNumberCompare = true

            }, new HttpUpdateCallback(HttpUpdateCallback), 30000);
        }

        private void HttpUpdateCallback(UpdateCheckResult result)
        {
            /* 强制升级的情况 */
            if (result != null
                && result.Version.UpdateMode == FileUpdateMode.WholeDirMust)
            {
                /* 强制升级标识 */
                var flag = new AutoResetEvent(false);
                Execute.OnUIThread(() =>
                {
                    ShowUpdaterWindow(CloseMainWindowAndUpdate);
                    flag.Set();
                });
                // Blocks the calling thread until the UI thread has shown the updater window, so a
                // forced upgrade is on screen before this callback returns and nothing after it
                // runs.
                flag.WaitOne();
                return;
            }

            var currentTradeGroup = Global.SystemConfig.GetItem("T2Server");
            // The retry hint is shown only for this server address, and only when the error is a
            // WebException whose inner IOException carries this exact protocol-violation text.
            if (currentTradeGroup.GetAttribute("Addr").StartsWith("203.0.113.10") &&
                result != null &&
                result.ErrorInfo != null &&
                result.ErrorInfo.GetType() == typeof(WebException) &&
                result.ErrorInfo.InnerException != null &&
                result.ErrorInfo.InnerException.GetType() == typeof(IOException) &&
                result.ErrorInfo.InnerException.Message.Contains("请求已终止: 服务器 committed a protocol violation"))
            {
                Execute.OnUIThread(() =>
                {
                    MessageBox.Info(LoginPanel.GetStringFromResource("StartHttpUpdate.Retry.Text"),
                                    LoginPanel.GetStringFromResource("StartHttpUpdate.Tip.Text"));
                });
            }
        }

        private void CheckUpdate()
        {
            StartHttpUpdate();
        }
    }
}
