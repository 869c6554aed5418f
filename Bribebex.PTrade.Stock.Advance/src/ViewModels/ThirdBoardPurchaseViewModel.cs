/*
 * Runs a timed subscription job for new third-board share issues across every linked trading
 * account, wrapped as a tool plug-in with configuration, start and stop commands, and log output.
 * InitParameter loads a time window (BeginTime and EndTime as HHmmss integers), an order quantity
 * and a stock blacklist. InitData creates the data service, fetches the issue list, registers
 * accounts and then listens for account changes. StartCommand launches Store on a worker task,
 * which calls Purchase in a loop until it reports done or the shared CancellationTokenSource is
 * cancelled by StopCommand or OnClosed. Final then logs the outcome and clears IsRunning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 打新三板插件
    /// </summary>
    [Export("ThirdBoardPurchaseViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ThirdBoardPurchaseViewModel : ToolPlugin
    {
        /// <summary>
        /// Key of this screen's own plug-in data cache, which it alone writes and reads; the key is its own name.
        /// </summary>
        private const string PluginCacheKey = "PluginCacheKey";

        /// <summary>
        /// 构造函数
        /// </summary>
        public ThirdBoardPurchaseViewModel()
        {
            // The parsed menu id is later stamped on each order as PtEntrustSrc.
            TradeMenuId = int.Parse(Constant.TOOL_THIRD_BOARD_PURCHASE);
        }
       
        /// <summary>
        /// 是否正在运行
        /// </summary>
        public bool IsRunning
        {
            // True while Store's task is active; set by StartCommand and cleared only in Final.
            get { return GetValue(() => IsRunning); }
            set { SetValue(() => IsRunning, value); }
        }        

        /// <summary>
        /// 申购信息
        /// </summary>
        public IEnumerable<ThirdBoardNewShareInfoResponse> NewShareInfos
        {
            get { return GetValue(() => NewShareInfos); }
            set { SetValue(() => NewShareInfos, value); }
        }

        /// <summary>
        /// 数据服务
        /// </summary>
        public PluginDataService DataService
        {
            get => GetValue(() => DataService);
            set => SetValue(() => DataService, value);
        }

        /// <summary>
        /// 打新命令
        /// </summary>
        public ICommand StartCommand => new DelegateCommand(() =>
        {
            // The clock is formatted as HHmmss and parsed to an integer, so 10:05:00 becomes
            // 100500, which is above the default EndTime of 100000, and no job starts.
            if (int.Parse(DateTime.Now.ToString("HHmmss")) > _parameter.EndTime)
            {
                MessageBox.Error("相关时间设置，不再执行策略，停止运行三板打新策略！", "欢迎使用策略定制服务（400-000-0000）");
                return;
            }
            // Each run gets a fresh token source that Store checks. Final is chained with
            // ContinueWith so it runs whether Store completes, faults or is cancelled.
            IsRunning = true;
            //取消源
            _cts = new CancellationTokenSource();
            //运行
            Task.Run(Store, _cts.Token).ContinueWith(Final);
        });

        /// <summary>
        /// 停止打新
        /// </summary>
        public ICommand StopCommand => new DelegateCommand(() =>
        {
            // Only signals the token; Store sees it at the top of its next pass, so a Purchase
            // call already under way finishes its order round.
            _cts.Cancel();
        });

        /// <summary>
        /// 刷新委托数据
        /// </summary>
        public ICommand RefreshCommand => new AsyncCommand(async () =>
        {
            IsIdle = false;
            await DataService.RefreshSecuEntrustInfos();
            IsIdle = true;
        });

        /// <summary>
        /// 关闭时调用
        /// </summary>
        public override void OnClosed()
        {
            // A running job is signalled before the account-change handler is detached and the
            // data service closed.
            if (IsRunning)
            {
                _cts.Cancel();
            }
            MultiAccountService.Instance.OnMultiAccountChange -= OnMultiAccountChange;
            DataService?.Close();
            base.OnClosed();
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        protected override void InitParameter()
        {
            // Parameter and _parameter point to the same object, so edits made in SetParameter are
            // what SaveParameter writes. The time defaults are HHmmss integers, meaning 08:00:00
            // and 10:00:00.
            Parameter = _parameter = new ThirdBoardPurchaseParameter
            {
                BeginTime = ConfigHelper.Read(Constant.Key, "BeginTime", 80000),
                EndTime = ConfigHelper.Read(Constant.Key, "EndTime", 100000),
                EntrustAmount = ConfigHelper.Read(Constant.Key, "EntrustAmount", 100),
                BlackList = ConfigHelper.Read(Constant.Key, "BlackList")
            };
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected override async Task InitData()
        {
            // DataService must exist before UpdateUsers, which reads its Users and registers into
            // it. The account-change subscription is added last, after the first registration
            // pass.
            DataService = PluginDataService.Create(PluginCacheKey);
            LogPlugin.AddLog($"开始初始化数据..", HSLogLevel.INFO);
            await GetNewShareInfos();
            await UpdateUsers();
            MultiAccountService.Instance.OnMultiAccountChange += OnMultiAccountChange;
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        protected override void SetParameter()
        {
            var vm = new ThirdBoardPurchaseConfigViewModel(_parameter);
            var dialogResult = WindowManager.ShowDialog(vm);
            // Values are copied back only when the dialog returns true; a cancelled dialog leaves
            // the parameters untouched.
            if (dialogResult == true)
            {
                _parameter.BeginTime = vm.BeginTime;
                _parameter.EndTime = vm.EndTime;
                _parameter.EntrustAmount = vm.EntrustAmount;
                // Blacklist codes are wrapped as ConfigItem keys, which Purchase compares with
                // each issue's StockCode.
                _parameter.BlackList = vm.BlackList.Select(i => new ConfigItem { Key = i }).ToList();
            }
        }

        /// <summary>
        /// 保存参数
        /// </summary>
        protected override void SaveParameter()
        {
            if (Parameter is ThirdBoardPurchaseParameter para)
            {
                ConfigHelper.Save(Constant.Key, "BeginTime", para.BeginTime);
                ConfigHelper.Save(Constant.Key, "EndTime", para.EndTime);
                ConfigHelper.Save(Constant.Key, "EntrustAmount", para.EntrustAmount);
                ConfigHelper.Save(Constant.Key, "BlackList", para.BlackList);
            }
        }
        /// <summary>
        /// Shared by the commands, Store and OnClosed; replaced on every start.
        /// </summary>
        private CancellationTokenSource _cts;
        private ThirdBoardPurchaseParameter _parameter;

        /// <summary>
        /// 更新账户
        /// </summary>
        /// <returns></returns>
        private async Task UpdateUsers()
        {
            foreach (SecuUser user in MultiAccountService.Instance.MultiSecuUsers.Cast<SecuUser>())
            {
                // Accounts are keyed by fund account plus asset property, so repeated
                // account-change events register only accounts not yet known.
                if (DataService.Users.ContainsKey(Tuple.Create(user.FundAccount, user.AssetProp)))
                    continue;
                await DataService.RegisterUser(user);
                LogPlugin.AddLog($"账户[{user.FundAccount}]注册成功", HSLogLevel.INFO);
            }
        }

        /// <summary>
        /// 获取申购信息
        /// </summary>
        /// <returns></returns>
        private async Task GetNewShareInfos()
        {
            // The query runs only when the main user's Api is a PTradeApi; otherwise NewShareInfos
            // keeps its current value.
            if (SecuUser.Api is PTradeApi api)
            {
                ThirdBoardNewShareInfoRequest request = new ThirdBoardNewShareInfoRequest(SecuUser);
                Reply<ThirdBoardNewShareInfoResponse> reply = await api.QueryThirdBoardNewShareInfo(request);
                // On error the previous list is kept, so Purchase may act on the last successful
                // result.
                if (reply.HasError)
                {
                    LogPlugin.AddLog($"查询申购信息失败[{reply.ErrorInfo}]！", HSLogLevel.ERROR);
                }
                else
                {
                    NewShareInfos = reply.Result;
                }
            }
        }

        /// <summary>
        /// 申购
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Purchase()
        {
            // Returning true tells Store to stop looping; returning false makes it call again.
            DateTime d = DateTime.Now;
            int nowTime = int.Parse(d.ToString("HHmmss"));

            //超时则返回
            if (nowTime > _parameter.EndTime)
            {
                LogPlugin.AddLog("相关时间设置，不再执行策略，停止运行三板打新策略！", HSLogLevel.INFO);
                return true;
            }
            else if (nowTime < _parameter.BeginTime)
            {
                int seconds = SecondsFrom(nowTime, _parameter.BeginTime);
                // The countdown is logged only when its value changes, so polling every
                // millisecond does not repeat the same line.
                if (seconds > 0 && seconds != waits)
                {
                    waits = seconds;
                    LogPlugin.AddLog($"距离启动还有{waits} s", HSLogLevel.INFO);
                }
                return false;
            }
            // The start flag makes the window-open message appear once.
            if (start == false) { start = true; LogPlugin.AddLog($"已启动，等待刷新申购信息..", HSLogLevel.INFO); }
            LogPlugin.AddLog($"开始初始化数据..", HSLogLevel.INFO);
            await GetNewShareInfos();
            // Null means no query has succeeded yet; returning false retries on the next pass.
            if (NewShareInfos == null)
                return false;
            if (NewShareInfos.Count() == 0)
            {
                LogPlugin.AddLog("当前没有可申购的三板新股！", HSLogLevel.WARN);
                return false;
            }
            LogPlugin.AddLog($"刷新申购信息成功，共刷新[{NewShareInfos.Count()}]条数据！", HSLogLevel.INFO);
            // One order is sent for each account and each non-blacklisted issue. A failed order is
            // logged and the loops carry on with the next one.
            foreach (SecuUser user in MultiAccountService.Instance.MultiSecuUsers)
            {
                foreach (ThirdBoardNewShareInfoResponse info in NewShareInfos)
                {
                    if (_parameter.BlackList.Any(i => i.Key == info.StockCode))
                    {
                        LogPlugin.AddLog($"账户[{user.FundAccount}]不申购股票[{info.StockCode}]！", HSLogLevel.INFO);
                        continue;
                    }
                    // A buy order ('1') at the issue price for the configured quantity, with the
                    // entrust way and station taken from the account.
                    var request = new EntrustRequest(user)
                    {
                        OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, user),
                        ExchangeType = info.ExchangeType,
                        StockCode = info.StockCode,
                        EntrustPrice = info.IssuePrice,
                        EntrustAmount = _parameter.EntrustAmount,
                        PtEntrustSrc = TradeMenuId,
                        EntrustBs = '1',
                        EntrustProp = "0",
                        OpStation = GetOpStation(user)
                    };
                    var reply = await ((PTradeApi)user.Api).ThirdBoardEntrust(request);
                    if (reply.HasError)
                    {
                        LogPlugin.AddLog($"账户[{user.FundAccount}]申购股票[{info.StockCode}]失败[{reply.ErrorInfo}]！", HSLogLevel.ERROR);
                    }
                    else
                    {
                        // The returned entrust number is recorded in DataService under the placing
                        // account.
                        DataService.AddEntrust(user, reply.Response.EntrustNo);
                        var te = info;
                        LogPlugin.AddLog($"账户[{user.FundAccount}]申购股票[{te.StockCode}]成功，委托编号[{GetEntrustNoView(reply.Response.EntrustNo)}]！", HSLogLevel.INFO);
                    }
                }
            }
            // True after one full pass, so each run places its orders once.
            return true;
        }

        /// <summary>
        /// 计算时间差（必须为正序）
        /// </summary>
        /// <param name="fromTime">启动时间</param>
        /// <param name="toTime">延迟时间</param>
        /// <returns></returns>
        private int SecondsFrom(int fromTime, int toTime)
        {
            // Returns 0 when the start is not later than the current time.
            if (fromTime >= toTime)
                return 0;
            // Seconds, minutes and hours are taken two digits at a time with borrows. For 070000
            // to 080000: 60 seconds, plus 59 times 60, plus 0 times 3600, gives 3600.
            int delta = 60 - fromTime % 100 + toTime % 100;
            fromTime /= 100; toTime /= 100;
            delta += (59 - fromTime % 100 + toTime % 100) * 60;
            fromTime /= 100; toTime /= 100;
            delta += (toTime % 100 - 1 - fromTime % 100) * 3600;
            // The total is divided by 60 and rounded up, so 3600 yields 60, and 30 seconds (075930
            // to 080000) yields 1.
            int waits = (int)Math.Ceiling((double)delta / 60);
            return waits;
        }
        /// <summary>
        /// waits holds the last countdown value logged, and start records whether the window-open
        /// message has been written.
        /// </summary>
        int waits = 0;//延迟等待秒数
        bool start = false;//线程启动标识
        /// <summary>
        /// 执行器
        /// </summary>
        /// <returns></returns>
        private async Task Store()
        {
            LogPlugin.AddLog("你已启动三板打新插件", HSLogLevel.INFO);
            bool stop = false;
            do
            {
                // The exception is thrown with the token also passed to Task.Run, so the task ends
                // Canceled rather than Faulted, and Final takes the cancel branch.
                if (_cts.IsCancellationRequested)
                    _cts.Token.ThrowIfCancellationRequested();
                stop = await Purchase();
                // The one-millisecond delay yields between passes.
                await Task.Delay(1);//循环执行
            } while (stop == false);
        }

        /// <summary>
        /// 执行之后的动作
        /// </summary>
        /// <param name="task"></param>
        private void Final(Task task)
        {
            if (task.IsCanceled)
            {
                LogPlugin.AddLog("取消三板打新插件。", HSLogLevel.INFO);
            }
            else if (task.IsFaulted)
            {
                // The full exception text goes to the application error log; the plug-in log shows
                // only a short failure line.
                UcfContext.LogError(task.Exception.ToFullString(), GetType().Name);
                LogPlugin.AddLog("运行三板打新插件失败。", HSLogLevel.ERROR);
            }
            else
            {
                LogPlugin.AddLog("完成三板打新插件。", HSLogLevel.INFO);
            }
            // Cleared in every branch, so StartCommand can be used again after any outcome.
            IsRunning = false;
        }

        /// <summary>
        /// 账户变化回调
        /// </summary>
        private async void OnMultiAccountChange()
        {
            // Registers accounts added since the last pass; accounts already known are skipped.
            await UpdateUsers();
        }
    }
}
