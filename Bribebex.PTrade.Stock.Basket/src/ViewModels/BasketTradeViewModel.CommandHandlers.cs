/*
 * Command handlers for the basket trading view: grid key presses, batch list and progress
 * selections, edits in the component grid, and toolbar actions such as one-click entrust, cancel
 * all, the auto withdraw-and-resend toggle, batch deletion and basket settings. TradeNoInfo is the
 * selected batch. Its key is either SettingKeys.CurrentBasketTradeInit for the batch being built,
 * which the price handlers look up under -1 in basketTradeInfoDic, or a numeric string parsed into
 * that dictionary's int key. BasketComponentDictionary holds the displayed components, and grid
 * edits are copied into the matching per-batch entry in basketTradeInfoDic. Most actions refuse to
 * run while AutoWithdrawAndAddContent equals SettingKeys.ResumeAutoWithdraw, the value
 * AutoWithdrawAndResend sets when it starts auto mode.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.Log;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.WPF.Core;
using Timer = System.Timers.Timer;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 篮子变通视图模型
    /// </summary>
    public partial class BasketTradeViewModel : ToolPlugin
    {
        #region 属性
        /// <summary>
        /// Each read builds a new command that passes the trade grid's preview key-down args to
        /// OnShortKeyDown.
        /// </summary>
        public DelegateCommand<KeyEventArgs> TradeGridPreviewKeyDownCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand<KeyEventArgs>(OnShortKeyDown); }
        }


        #endregion
        #region 方法
        /// <summary>
        /// 查看委托统计错误信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowProcessErrorInfos()
        {
            // Nothing to show when no batch is selected or the batch is still the one being built.
            if (TradeNoInfo == null)
            {
                return;
            }
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                return;
            }
            // Only a saved batch reaches here, so its key is parsed as the int key of
            // basketTradeInfoDic.
            int tradeNo = int.Parse(TradeNoInfo.TradeNoKey);
            BasketTradeInfo basketTradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeNo, out basketTradeInfo))
            {
                List<string> processInfos = new List<string>();
                // Only the list reference is taken under lockBasketQueue; the loop below reads it
                // after the lock is released.
                lock (lockBasketQueue)
                {
                    processInfos = basketTradeInfo.BasketProcessInfo.ProcessErrorInfos;
                }
                StringBuilder builder = new StringBuilder();
                // Numbers each error from 1. For example, errors "a" and "b" produce the lines "1.
                // a" and "2. b".
                for (int i = 0; i < processInfos.Count; i++)
                {
                    string singleInfo = string.Format(@"{0}. {1}", (i + 1), processInfos[i]);
                    builder.AppendLine(singleInfo);
                }
                // An empty error list leaves the builder empty, so no dialog is shown.
                if (!string.IsNullOrEmpty(builder.ToString()))
                {
                    MessageBox.Error(builder.ToString(), "错误");
                }
            }
        }
        /// <summary>
        /// 滚动选择查询进度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnProcessedInfoSelectChanged()
        {
            if (BasketProcessInfo == null)
            {
                return;
            }
            // The progress row already belongs to the selected batch, so the selection is left
            // unchanged.
            if (BasketProcessInfo.TradeNo.ToString() == TradeNoInfo.TradeNoKey)
            {
                return;
            }
            // The batch cannot be switched while auto withdraw-and-resend is running.
            if (AutoWithdrawAndAddContent == SettingKeys.ResumeAutoWithdraw)
            {
                MessageBox.Warn("自动全撤补单中不允许切换批次号，请先恢复自动全撤补单！", "提示");
                return;
            }
            // Matches the row's TradeNo as text against TradeNoKey, so TradeNo 3 selects key "3".
            // The result is null if no batch matches.
            TradeNoInfo = TradeNoInfos.FirstOrDefault(c => c.TradeNoKey == BasketProcessInfo.TradeNo.ToString());
        }
        /// <summary>
        /// 全选或不选进度查询信息 
        /// </summary>
        /// <param name="isChecked"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnProcessInfoCheckStatusChanged(bool isChecked)
        {
            if (BasketProcessInfo == null)
            {
                return;
            }
            BasketTradeInfo basketTradeInfo;

            // The checkbox is written to the process info stored for that batch. A row with no
            // stored batch is ignored.
            if (basketTradeInfoDic.TryGetValue(BasketProcessInfo.TradeNo, out basketTradeInfo))
            {
                basketTradeInfo.BasketProcessInfo.IsChecked = isChecked;
            }
        }
        /// <summary>
        /// 删除批次号
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteTradeNo()
        {
            // The user confirms first, and the state checks below run only after a Yes.
            if (MessageBox.Confirm("确定要删除选中的批次号吗？") != MessageBoxResult.Yes)
            {
                return;
            }
            if (BasketProcessInfos.Count == 0)
            {
                MessageBox.Warn("没有可删除的批次号", "提示");
                return;
            }
            if (AutoWithdrawAndAddContent == SettingKeys.ResumeAutoWithdraw)
            {
                MessageBox.Warn("正在自动全撤补单中，不允许删除，请先恢复自动全撤补单！", "提示");
                return;
            }
            if (!BasketProcessInfos.Any(r => r.IsChecked))
            {
                MessageBox.Warn("请选择批次号后删除", "提示");
                return;
            }
            // Takes a snapshot of the checked rows, because removing items from BasketProcessInfos
            // while enumerating the Where query would throw.
            List<BasketProcessInfo> checkedBsketProcessInfos = BasketProcessInfos.Where(r => r.IsChecked).ToList();
            for (int i = 0; i < checkedBsketProcessInfos.Count; i++)
            {
                BasketProcessInfo basketProcessInfo = checkedBsketProcessInfos[i];
                BasketProcessInfos.Remove(basketProcessInfo);
                int tradeNo = basketProcessInfo.TradeNo;
                // Removes every entrust key mapped to the deleted trade number. TryRemove during
                // enumeration is allowed on a concurrent dictionary.
                foreach (KeyValuePair<BasketEntrustKey, int> keyValuePair in basketbatchEntrustinfoDic)
                {
                    int removedTradeNo = 0;
                    if (keyValuePair.Value == tradeNo)
                    {
                        basketbatchEntrustinfoDic.TryRemove(keyValuePair.Key, out removedTradeNo);
                    }
                }
                // The batch's trade data is removed from basketTradeInfoDic under lockAddQueue.
                lock (lockAddQueue)
                {
                    basketTradeInfoDic.Remove(tradeNo);
                }
                BasketTradeNoInfo tradeNoInfo = TradeNoInfos.FirstOrDefault(r => r.TradeNo == tradeNo);
                // If the deleted batch is the selected one, the selection moves to the entry with
                // TradeNo -1 before the deleted entry leaves TradeNoInfos.
                if (TradeNoInfo.TradeNoKey == tradeNoInfo.TradeNoKey)
                {
                    TradeNoInfo = TradeNoInfos.FirstOrDefault(r => r.TradeNo == -1);
                }
                TradeNoInfos.Remove(tradeNoInfo);
            }
            // Set once, after all checked batches have been removed.
            autoData = true;
        }
        /// <summary>
        /// 初始化并加载当前篮子 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitAndLoad()
        {
            if (AutoWithdrawAndAddContent == SettingKeys.ResumeAutoWithdraw)
            {
                MessageBox.Warn("正在自动撤单补单中，请先恢复自动撤单补单", "提示");
                return;
            }
            // Cleared before the background work starts.
            IsLoaded = false;
            // InitTask runs on the thread pool. A plain ContinueWith calls OnInitComplated(null)
            // however the task ends, including when it faults.
            Task.Run(InitTask).ContinueWith(p => OnInitComplated(null));
        }
        /// <summary>
        /// 配置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Setting()
        {
            BasketSettingViewModel basketSettingViewModel = new BasketSettingViewModel();
            WindowManager.ShowDialog(basketSettingViewModel);
            bool? dialogResult = basketSettingViewModel.DialogResult;
            // Only a dialog result of true rebuilds the cache. A result of false or null leaves
            // everything unchanged.
            if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
            {
                // Rebuilds the source cache from scratch: basket key maps to a dictionary keyed by
                // code plus market.
                basketComponentInfoSourceCache = new Dictionary<string, Dictionary<ComponentCodeKey, BasketComponentInfo>>();
                foreach (KeyValuePair<BasketInfo, List<BasketComponentInfo>> keyValuePair in
                    basketSettingViewModel.BasketDictionary)
                {
                    string basketKey = keyValuePair.Key.BasketKey;
                    Dictionary<ComponentCodeKey, BasketComponentInfo> componentInfoDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
                    foreach (BasketComponentInfo basketComponent  in keyValuePair.Value)
                    {
                        ComponentCodeKey key = new ComponentCodeKey(basketComponent.ComponentCode,
                            basketComponent.ComponentMarket);
                        // If a basket lists the same code and market twice, the first component is
                        // kept.
                        if (!componentInfoDictionary.ContainsKey(key))
                        {
                            componentInfoDictionary.Add(key, basketComponent);
                        }
                        
                    }
                    // If the same basket key appears twice, the first basket's components are
                    // kept.
                    if (!basketComponentInfoSourceCache.ContainsKey(basketKey))
                    {
                        basketComponentInfoSourceCache.Add(basketKey, componentInfoDictionary);
                    }
                }
                // The whole dialog result is saved under a name suffixed with the fund account, so
                // each account has its own component file.
                DataHelper.SaveUserJsonData(string.Format(@"BasketComponents_{0}", SecuUser.FundAccount), basketSettingViewModel.BasketDictionary, TypeNameHandling.None);
                // Reloads the selected basket so it uses the new cache.
                OnBasketSelectChanged();
            }

        }
        /// <summary>
        /// 打开成分股设置界面 成分股维护
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenComponentSetting()
        {
            IScreen screen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
            Bribebex.PBOXFAST.Infrastructure.SettingMenuSelectMessage message = new SettingMenuSelectMessage()
            {
                IsParentMenu = true,
                SelectMeunName = "成份股设置"
            };
            // The menu selection is published before the dialog is shown, so subscribers receive
            // the target page name first.
            EventAggregator.GetEvent<PubSubEvent<Bribebex.PBOXFAST.Infrastructure.SettingMenuSelectMessage>>().Publish(message);
            WindowManager.ShowDialog(screen);
        }
        /// <summary>
        /// 篮子的一键全撤
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelAll()
        {
            // The checks run in order: auto mode is not running, the user confirms, a saved batch
            // is selected, and at least one component is in WithdrawFail.
            if (AutoWithdrawAndAddContent == SettingKeys.ResumeAutoWithdraw)
            {
                MessageBox.Error("正在自动全撤补单中，请先恢复自动全撤补单", "错误");
                return;
            }
            if (MessageBox.Confirm("确定一键全撤吗？") != MessageBoxResult.Yes)
            {
                return;
            }
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                MessageBox.Error("全撤无效，请先创建批次号", "错误");
                return;
            }
            if (!BasketComponentDictionary.Values.Any(s=>s.EntrustStatus==EntrustStatus.WithdrawFail))
            {
                MessageBox.Error("全撤无效，请先创建批次号", "错误");
                return;
            }
            // WithdrawAll returns the number of cancel requests sent, and that count is shown to
            // the user.
            int result = WithdrawAll();
            MessageBox.Info(@"发送撤单量：" + result, @"提示");
        }
        /// <summary>
        /// 一键报单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntrustAll()
        {
            if (AutoWithdrawAndAddContent == SettingKeys.ResumeAutoWithdraw)
            {
                MessageBox.Error("正在自动全撤补单中，请先恢复自动全撤补单", "错误");
                return;
            }
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                MessageBox.Error("新建批次号，无法报单", "错误");
                return;
            }
            // Counts the components that pass CanEntrust, with buy and sell counted separately for
            // the confirmation text.
            int estimateSecuAmount = 0;
            int estimateBuyAmount = 0;
            int estimateSellAmount = 0;
            ComponentCodeKey[] keys = BasketComponentDictionary.Keys.ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                BasketComponentInfo basketComponent = BasketComponentDictionary[keys[i]];
                if (!CanEntrust(basketComponent))
                {
                    continue;
                }
                estimateSecuAmount ++;
                // '1' is buy and '2' is sell, the same mapping UpdateRatio applies from "买入" and
                // "卖出". For example, five entrustable components with three '1' and one '2' give
                // buy 3, sell 1, total 5.
                if (basketComponent.BasketEntrustType.EntrustBS == '1')
                {
                    estimateBuyAmount ++;
                }
                else if (basketComponent.BasketEntrustType.EntrustBS == '2')
                {
                    estimateSellAmount ++;
                }
            }
            // Stops when no component can be entrusted, before any confirmation is shown.
            if (estimateSecuAmount == 0)
            {
                MessageBox.Error("没有可一键报单的标的", "错误");
                return;
            }
            // Blocks the action when any component is in WithdrawSuccess and base.CreUser is null.
            if (BasketComponentDictionary.Values.Any(s=>s.EntrustStatus==EntrustStatus.WithdrawSuccess) && (base.CreUser == null))
            {
                MessageBox.Error("带有追单属性的标的无法一键报单", "错误");
                return;
            }
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format(@"预计买入 {0} 只标的，卖出 {1} 只标的，待报单总计 {2} 只标的", estimateBuyAmount, estimateSellAmount, estimateSecuAmount));
            builder.AppendLine(@"是否确认进行一键报单？");
            MessageBoxResult r = MessageBox.Confirm(builder.ToString());
            if (r !=   MessageBoxResult.Yes)
            {
                return;
            }
            // Runs only after the user confirms the estimate. Entrusting is done by ProcessExcute
            // for the selected batch key.
            ProcessExcute(TradeNoInfo.TradeNoKey);
        }
        /// <summary>
        /// 全撤补单操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoWithdrawAndResend()
        {
            // Auto mode applies only to a saved batch. Nothing happens for the batch being built.
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                return;
            }
            int tradeNo = int.Parse(TradeNoInfo.TradeNoKey);
            // Works as a toggle. In HangUpAutoWithdraw state it starts auto mode; in any other
            // state it stops it.
            if (AutoWithdrawAndAddContent == SettingKeys.HangUpAutoWithdraw)
            {
                if (MessageBox.Confirm("确定启动自动全撤补单模式？") != MessageBoxResult.Yes)
                {
                    return;
                }
                // Auto mode starts only if at least one component is in WithdrawFail.
                if (!BasketComponentDictionary.Values.Any(s=>s.EntrustStatus == EntrustStatus.WithdrawFail))
                {
                    MessageBox.Error("当前批次没有可全撤补单的标的", "错误");
                    return;
                }
                ProcessStatus = "扫描中";
                AutoWithdrawAndAddContent = SettingKeys.ResumeAutoWithdraw;
                // Before the timer starts, count is set one below maxAutowitdrawandAddCount and
                // both flags are raised.
                count = maxAutowitdrawandAddCount - 1;
                isFirstSet = true;
                isAutoWithdrawing = true;
                aoutowithdrawAndAddTimer.Start();
            }
            else
            {
                if (MessageBox.Confirm("确定要撤销自动全撤补单模式？") != MessageBoxResult.Yes)
                {
                    return;
                }
                // The timer is stopped before the flag is cleared and the status is recomputed.
                aoutowithdrawAndAddTimer.Stop();
                isAutoWithdrawing = false;
                BasketTradeInfo basketTradeInfo;
                if (basketTradeInfoDic.TryGetValue(tradeNo, out basketTradeInfo))
                {
                    // The status is "完成" only when CompleteCount equals EntrustCount, for example
                    // 10 of 10. 9 of 10 gives "未完成".
                    ProcessStatus = basketTradeInfo.BasketProcessInfo.CompleteCount == basketTradeInfo.BasketProcessInfo.EntrustCount ? "完成" : "未完成";
                }
                // Back to hang-up state, so the next call starts auto mode again.
                AutoWithdrawAndAddContent = SettingKeys.HangUpAutoWithdraw;
            }
        }
        /// <summary>
        /// 成分股数据表格选择项改变
        /// </summary>
        /// <param name="b"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTradeInfoGridSelectCellValueChange(bool b)
        {
            if (TradeNoInfo == null)
            {
                return;
            }
            // The checkbox is applied to the selected row and to the displayed dictionary entry
            // with the same code and market.
            if (BasketComponentInfo != null)
            {
                BasketComponentInfo.IsChecked = b;
                ComponentCodeKey key = new ComponentCodeKey(BasketComponentInfo.ComponentCode,
                    BasketComponentInfo.ComponentMarket);
                BasketComponentInfo basketComponentInBasket;
                if (BasketComponentDictionary.TryGetValue(key, out basketComponentInBasket))
                {
                    basketComponentInBasket.IsChecked = b;
                }
                
            }
            // For a saved batch, the check is also written to the copy stored in
            // basketTradeInfoDic.
            if (TradeNoInfo.TradeNoKey != SettingKeys.CurrentBasketTradeInit && BasketComponentInfo != null)
            {
                BasketTradeInfo tradeInfo;
                if (basketTradeInfoDic.TryGetValue(int.Parse(TradeNoInfo.TradeNoKey), out tradeInfo))
                {
                    ComponentCodeKey key = new ComponentCodeKey(BasketComponentInfo.ComponentCode,
                        BasketComponentInfo.ComponentMarket);
                    BasketComponentInfo info;
                    if (tradeInfo.BasketComponentDictionary.TryGetValue(key, out info))
                    {
                        info.IsChecked = b;
                    }
                    
                }
            }
        }
        /// <summary>
        /// 成分股表格选择价格类型改变
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTradeInfoGridSelectedPriceChanged()
        {
            if (BasketComponentInfo == null)
            {
                return;
            }
            int tradeKey;
            // The batch being built is stored under key -1. A saved batch uses its parsed key.
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                tradeKey = -1;
            }
            else
            {
                tradeKey = int.Parse(TradeNoInfo.TradeNoKey);
            }
            BasketTradeInfo tradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeKey, out tradeInfo))
            {
                ComponentCodeKey key = new ComponentCodeKey(BasketComponentInfo.ComponentCode,
                    BasketComponentInfo.ComponentMarket);
                BasketComponentInfo info;
                if (tradeInfo.BasketComponentDictionary.TryGetValue(key, out info))
                {
                    // Only the price type is copied to the stored copy.
                    info.EntrustPriceType = BasketComponentInfo.EntrustPriceType;
                }
                
            }
            // The selected row's price is recomputed from its new type even when no stored copy
            // exists.
            BasketComponentInfo.EntrustPrice = ExceedPrice(BasketComponentInfo);
        }
        /// <summary>
        /// 成分股表格委托价格改变
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTradeInfoGridSelectedEntrustPriceChanged()
        {
            if (BasketComponentInfo == null)
            {
                return;
            }
            int tradeKey;
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                tradeKey = -1;
            }
            else
            {
                tradeKey = int.Parse(TradeNoInfo.TradeNoKey);
            }
            BasketTradeInfo tradeInfo;
            if (basketTradeInfoDic.TryGetValue(tradeKey, out tradeInfo))
            {
                ComponentCodeKey key = new ComponentCodeKey(BasketComponentInfo.ComponentCode,
                    BasketComponentInfo.ComponentMarket);
                BasketComponentInfo info;
                if (tradeInfo.BasketComponentDictionary.TryGetValue(key, out info))
                {
                    // The new price goes to the stored copy. The amount is recalculated from that
                    // copy and pushed to the displayed entry, so both keep the same quantity.
                    info.EntrustPrice = BasketComponentInfo.EntrustPrice;
                    int amount = ExceedAmount(info);
                    info.EntrustAmount = amount;
                    BasketComponentInfo basketComponent;
                    if (BasketComponentDictionary.TryGetValue(key, out basketComponent))
                    {
                        basketComponent.EntrustAmount = amount;
                    }
                }
                
            }
        }
        /// <summary>
        /// 批次号列表选择项改变：切换数据表格
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTradeNoInfoSelectChanged()
        {
            if (TradeNoInfo == null)
            {
                return;
            }
            // The buffer timer is stopped during the switch. Only the saved-batch branch restarts
            // it.
            bufferTimer.Stop();
            isTradeNoSwitching = true;
            // The outgoing batch's components are saved before the displayed dictionary is
            // replaced.
            SaveTradeNo(BasketComponentDictionary);
            // All per-batch display state is reset, including the estimates, before the new batch
            // is loaded.
            BasketComponentDictionary = new Dictionary<ComponentCodeKey, BasketComponentInfo>();
            EntrustNoInfos = new ObservableCollection<EntrustQryResponse>();
            IsProcessError = false;
            OnBasketSelectChanged();
            EstimateBuyBalance = 0d;
            EstimateSellBalance = 0d;
            // The batch being built gets the default price type and is rebuilt from the basket.
            if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
            {
                if (EntrustPriceType != SettingService.Read<string>(SettingKeys.DefaultEntrustPriceType))
                {
                    EntrustPriceType = SettingService.Read<string>(SettingKeys.DefaultEntrustPriceType);
                }
                ProcessStatus = SettingKeys.CurrentBasketTradeInit;
                InitFromBasket();
                if (BasketInfo != null)
                {
                    // The basket key is copied to a local, so the background load uses the key
                    // chosen now even if BasketInfo changes later.
                    string basketKeySelected = BasketInfo.BasketKey;
                    IsLoaded = false;
                    LoadContent = @"初始化成分股 请稍后";
                    // The server load runs in the background, so it may still be running after
                    // isTradeNoSwitching is cleared below.
                    Task.Run(()=>LoadServerData(basketKeySelected));
                }
            }
            else
            {
                // For a saved batch, its stored data is read and listed.
                ReadBasketTradeInfo1(int.Parse(TradeNoInfo.TradeNoKey));
                ListComponentInfo(BasketComponentDictionary); 
                if (!bufferTimer.Enabled)
                {
                    bufferTimer.Start();
                }
            }
            isTradeNoSwitching = false;
        }
        /// <summary>
        /// 窗口加载完毕时，检查是否暂停自动撤单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckAutoRun()
        {
            // Warns when the loaded auto-mode setting equals ResumeAutoWithdraw.
            if (AutoWithdrawAndAddContent == SettingKeys.ResumeAutoWithdraw)
            {
                MessageBox.Warn(@"自动撤补单模式已暂停，请及时处理！！", @"提示");
            }
        }
        /// <summary>
        /// 批次号悬浮时更新比例及集合
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateRatio()
        {
            if (BasketComponentDictionary.Count == 0)
            {
                return;
            }
            BasketTradeInfo temInfo;
            // Only the batch being built, stored under -1, is updated here.
            if (basketTradeInfoDic.TryGetValue(-1, out temInfo))
            {
                Dictionary<ComponentCodeKey, BasketComponentInfo> dictionary = temInfo.BasketComponentDictionary;
                ComponentCodeKey[] keys = dictionary.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    BasketComponentInfo component = dictionary[keys[i]];
                    BasketComponentInfo info;
                    // The buy/sell side comes from EntrustBsType. Any other value uses the
                    // source-cache side for the batch being built, or sell ('2') for a saved
                    // batch.
                    if (EntrustBsType == "买入")
                    {
                        component.BasketEntrustType.EntrustBS = '1';
                    }
                    else if (EntrustBsType == "卖出")
                    {
                        component.BasketEntrustType.EntrustBS = '2';
                    }
                    else if (TradeNoInfo.TradeNoKey == SettingKeys.CurrentBasketTradeInit)
                    {
                        Dictionary<ComponentCodeKey, BasketComponentInfo> componentDict;
                        // The side is taken from the cache only if a basket is selected, its key
                        // is non-empty, and the component exists in that basket; otherwise the
                        // side is left unchanged.
                        if (BasketInfo != null && !string.IsNullOrEmpty(BasketInfo.BasketKey) && basketComponentInfoSourceCache.TryGetValue(BasketInfo.BasketKey, out componentDict))
                        {
                            ComponentCodeKey key = new ComponentCodeKey(component.ComponentCode,
                                component.ComponentMarket);
                            BasketComponentInfo basketComponent;
                            if (componentDict.TryGetValue(key, out basketComponent))
                            {
                                component.BasketEntrustType.EntrustBS = basketComponent.BasketEntrustType.EntrustBS;
                            }
                        }
                    }
                    else
                    {
                        component.BasketEntrustType.EntrustBS = '2';
                    }
                    // Components whose status is "未下单" keep their price and amount. All others are
                    // recomputed, and the results are copied to the matching displayed entry.
                    if (component.Status != "未下单")
                    {
                        component.EntrustPrice = ExceedPrice(component);
                        component.EntrustAmount = ExceedAmount(component);
                        if (BasketComponentDictionary.TryGetValue(keys[i], out info))
                        {
                            info.BasketEntrustType.EntrustBS = component.BasketEntrustType.EntrustBS;
                            info.EntrustPrice = component.EntrustPrice;
                            info.EntrustAmount = component.EntrustAmount;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 保证一键超价上限超价数量非空
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckOverPriceValue()
        {
            // A null value becomes 0, so later reads always have a number.
            if (!OverPriceValue.HasValue)
            {
                OverPriceValue = 0d;
            }
        }
        #endregion
    }
}
