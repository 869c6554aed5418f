/*
 * Restores and saves the multi-strategy trade view model's state for one fund account. Initialize
 * subscribes to entrust updates and to a post-init event. DeserializeBusinessData first rebuilds
 * entrust records from a per-account JSON file, matched against live entrust data. It then
 * rebuilds condition orders from the service, derives their quantities and triggered strategies
 * from those entrusts, and resumes the trade-number counter. DeserializeStrategyData loads the
 * template strategies the user has rights to and then binds commands, while OnSaveAsync and
 * OnTemplateSetting write template data back through the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;

using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Converters;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;

using TORREBEX.Log;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 多策略交易-ViewModel
    /// </summary>
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {

        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        private void Initialize()
        {
            //接收成交回报消息
            this.SubscribeMessage<SecuEntrustUpdateMessage>(OnSecuEntrustUpdateMessageReceive);

            // Entrust updates arrive through SubscribeMessage, while the post-init notice comes
            // through the event aggregator's PubSubEvent, so the two handlers are wired on
            // different channels.
            EventAggregator.GetEvent<PubSubEvent<PostInitMessage>>().Subscribe(OnPostInitMsgReceive);
        }

        /// <summary>
        /// 交易数据初始化
        /// </summary>
        private async Task DeserializeBusinessData()
        {
            try
            {

                // The file name carries the fund account, so each account restores only its own
                // saved entrust-to-strategy links.
                var sn = string.Format("FundAccount_{0}_MultiStrategyTradeEntrustInfos.json", SecuUser.FundAccount);

                // The saved dictionary maps an entrust key to its trade number and strategy name;
                // when it comes back null, no entrust links are restored.
                var entrustDic = DataHelper.LoadUserToolJsonData<Dictionary<string, MultiStrategyTradeEntrustInfo>>(sn);

                if (entrustDic != null)
                {
                    #region 委托
                    // The lookup below needs the live entrust dictionary, so entrusts are queried
                    // first when trade data has not been initialized yet.
                    if (!SecuUser.TradeData.TradeDataInitialized)
                    {
                        await SecuUser.TradeData.QueryEntrustInfo();
                    }

                    foreach (var item in entrustDic)
                    {
                        EntrustQryResponse res = null;
                        // Only saved entries whose key is still present in the live entrust
                        // dictionary are restored; the rest are dropped.
                        if (SecuUser.TradeData.EntrustDictionary.TryGetValue(item.Key, out res))
                        {
                            // A fresh record is built so the saved trade number and strategy name
                            // are paired with the current entrust response rather than the stale
                            // saved one.
                            MultiStrategyTradeEntrustInfo newentrustInfo = new MultiStrategyTradeEntrustInfo();
                            newentrustInfo.TradeNo = item.Value.TradeNo;
                            newentrustInfo.StrategyName = item.Value.StrategyName;
                            newentrustInfo.EntrustQryResponse = res;
                            // The map is keyed by the live EntrustNo; if two saved keys resolve to
                            // the same number, the first one wins.
                            if (!entrustInfoMap.ContainsKey(res.EntrustNo))
                            {
                                entrustInfoMap.Add(res.EntrustNo, newentrustInfo);
                            }

                        }
                    }
                }

                // Built after the if block, so the collection also reflects entries already in
                // entrustInfoMap when no file was loaded.
                EntrustInfos = new ObservableCollection<MultiStrategyTradeEntrustInfo>(entrustInfoMap.Values);
                #endregion

                #region 条件单对象
                // In this file, data type '1' is used to fetch the condition-order list, and '0'
                // is used for templates.
                MultiStrategyDataQryRequest mdreq = new MultiStrategyDataQryRequest(SecuUser)
                {
                    MultiStrategyDataType = '1'
                };
                Reply<MultiStrategyDataQryResponse> rep = await MultiStrategyTradeService.QueryAsync(mdreq);

                //还原数据
                if (!rep.HasError)
                {
                    // The JSON is deserialized with the project's JsonStrategyConverter passed in,
                    // so strategy entries inside each trade go through that converter.
                    var multitrades = JsonConvert.DeserializeObject<ObservableCollection<MultiStrategyTradeInfo>>(rep.Response.MultiStrategyData, new JsonStrategyConverter());

                    if (multitrades != null)
                    {
                        // The loop removes strategies by index from the end backward, so removing
                        // an item does not shift the indexes still to be checked.
                        foreach (var item in multitrades)
                        {
                            //判断策略在权限中
                            for (int i = item.StrategyList.Count - 1; i >= 0; i--)
                            {
                                // A strategy is kept only when its type, cast to int, appears in
                                // the service's rights list.
                                if (!MultiStrategyTradeService.HasRightStrategyList.Contains((int)item.StrategyList[i].StrategyType))
                                {
                                    item.StrategyList.RemoveAt(i);
                                }
                            }
                            // Restored condition orders always start stopped and unselected,
                            // whatever state they were saved in.
                            item.ConditionSheetStatus = ConditionSheetStatus.Stopped;
                            item.IsChecked = false;
                            //计算数量
                            var ens = entrustInfoMap.Where(e => e.Value.TradeNo == item.TradeNo).Select(e => e.Value.EntrustQryResponse).ToList();
                            // Quantities are computed from the entrust responses whose record
                            // carries this trade's TradeNo, which is why entrusts are restored
                            // before trades.
                            item.UpdateBusinessData(ens);

                            // If a TradeNo repeats, only the first item enters the map.
                            if (!tradeInfoMap.ContainsKey(item.TradeNo))
                            {
                                tradeInfoMap.Add(item.TradeNo, item);
                            }

                            #region 计算触发条件
                            // AddStrategyTriggerDic is called after logs are attached and before
                            // the loop below, which then sets trigger entries by StrategyKey.
                            item.StrategyList.ForEach(AttachStrategyLog);
                            item.AddStrategyTriggerDic();

                            // These are the strategy names of the entrusts already placed for this
                            // trade.
                            List<string> list= entrustInfoMap.Where(e => e.Value.TradeNo == item.TradeNo).Select(e => e.Value.StrategyName ).ToList();
                            foreach (var stragetyname in list)
                            {
                                foreach (var stra in item.StrategyList)
                                {
                                    // A strategy counts as triggered when an entrust's saved name
                                    // equals its type description; for example, an entrust saved
                                    // under a type's description marks that strategy Triggerd and
                                    // sets its trigger entry to true.
                                    if (stragetyname.Equals(stra.StrategyType.GetDescription()))
                                    {
                                        item.StrategyTriggerDic[stra.StrategyKey] = (true);
                                        stra.StrategyStatus = StrategyStatus.Triggerd;
                                    }
                                }
                            }

                            #endregion
                        }
                    }
                }
                else
                {
                    //记录日志
                    LogPlugin.AddLog(string.Format(StockAdvanceStrings.QueryMultiStrategyDataFail, rep.ErrorInfo), HSLogLevel.Error);
                }
                #endregion

                // The view gets whatever reached tradeInfoMap, including items added before this
                // call.
                TradeInfos = new ObservableCollection<MultiStrategyTradeInfo>(tradeInfoMap.Values);

                //条件单编号是保存改变后才会变
                string mut = TradeInfos.Max(m => m.TradeNo);
                // Each collection's maximum is picked by string comparison, and the two winners
                // are then compared as 64-bit numbers. When both collections are empty, both
                // maxima are null, Convert.ToInt64 gives 0 for each, and num ends up null, so
                // sequenceId becomes 0.
                string et = EntrustInfos.Max(m => m.TradeNo);
                string num = Convert.ToInt64(mut) >= Convert.ToInt64(et) ? mut : et;

                // The first eight characters are compared with the user's InitDate; the counter
                // only continues when the newest saved number belongs to that date, otherwise
                // numbering restarts from zero. For example, a number whose first eight digits
                // equal InitDate and end in 0012 gives sequenceId = 12.
                if (num != null && int.Parse(num.Substring(0, 8)) == SecuUser.InitDate)
                {
                    sequenceId = int.Parse(num.Substring(8));
                }
                else
                {
                    sequenceId = 0;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }

            // IsIdle is set outside the try, so it becomes true even when restoring failed and the
            // error was only logged.
            IsIdle = true;

            // Entrusts are queried again once the view is idle, after the restored collections are
            // in place.
            await QueryEntrustInfo();
        }

        /// <summary>
        /// Marked async void, so callers cannot await it; any error is caught and logged inside.
        /// </summary>
        private async void DeserializeStrategyData()
        {
            try
            {
                #region 模板
                MultiStrategyDataQryRequest qryReq = new MultiStrategyDataQryRequest(SecuUser)
                {
                    MultiStrategyDataType = '0'
                };

                Reply<MultiStrategyDataQryResponse> qryTempRep = await MultiStrategyTradeService.QueryAsync(qryReq);

                if (!qryTempRep.HasError)
                {
                    // The template payload is a plain list of strategies, read with the same
                    // converter as the condition orders.
                    var templatestragety = JsonConvert.DeserializeObject<List<Strategy>>(qryTempRep.Response.MultiStrategyData, new JsonStrategyConverter());

                    if (templatestragety != null)
                    {
                        foreach (var item in templatestragety)
                        {
                            // Templates for strategy types outside the rights list are skipped, so
                            // no template is registered for them.
                            if (MultiStrategyTradeService.HasRightStrategyList.Contains((int)item.StrategyType))
                            {
                                MultiStrategyTradeService.SetTemplateStrategy(item.StrategyType, item);
                            }
                        }
                    }
                }
                else
                {
                    //记录日志
                    LogPlugin.AddLog(string.Format(StockAdvanceStrings.QueryMultiStrategyDataFail, qryTempRep.ErrorInfo), HSLogLevel.Error);
                }

                #endregion

                // Commands are bound only after the template query, inside the try, so an
                // exception thrown earlier skips binding.
                OnBindCommand();

            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 保存条件单
        /// </summary>
        /// <param name="saveType"></param>
        private async Task OnSaveAsync(SaveType saveType)
        {
            //保存模板或条件单数据
            try
            {
                // Only the Template and Setting save types do anything here; any other value falls
                // through to a no-op.
                if (saveType == SaveType.Template)
                {

                    #region 模板
                    MultiStrategyDataSetRequest mdreq = new MultiStrategyDataSetRequest(SecuUser)
                    {
                        MultiStrategyDataType = '0',
                        MultiStrategyData = JsonConvert.SerializeObject(MultiStrategyTradeService.MutiStrategyTemplateList)
                    };
                    // ConfigureAwait(false) lets the continuation run off the captured context;
                    // after it, only logging happens.
                    Reply<MultiStrategyDataSetResponse> rep = await MultiStrategyTradeService.SetAsync(mdreq).ConfigureAwait(false);

                    if (rep.HasError)
                    {
                        //记录日志
                        LogPlugin.AddLog(string.Format(StockAdvanceStrings.SaveMultiStrategyDataFail, rep.ErrorInfo), HSLogLevel.Error);
                    }
                    #endregion

                }
                else if (saveType == SaveType.Setting)
                {
                    #region 设置
                    MultiStrategyTemplateSetViewModel setdialog = new MultiStrategyTemplateSetViewModel();
                    // ShowDialog is modal, so the result is read only after the dialog closes.
                    WindowManager.ShowDialog(setdialog, null);

                    // A null result (no choice made) is treated the same as a cancel, and nothing
                    // is sent.
                    if (setdialog.DialogResult.HasValue && setdialog.DialogResult.Value)
                    {
                        MultiStrategyDataSetRequest mdreq = new MultiStrategyDataSetRequest(SecuUser)
                        {
                            MultiStrategyDataType = '0',
                            MultiStrategyData = JsonConvert.SerializeObject(setdialog.StrategyList)
                        };
                        Reply<MultiStrategyDataSetResponse> rep = await MultiStrategyTradeService.SetAsync(mdreq).ConfigureAwait(false);
                        if (rep.HasError)
                        {
                            //记录日志
                            LogPlugin.AddLog(string.Format(StockAdvanceStrings.SaveMultiStrategyDataFail, rep.ErrorInfo), HSLogLevel.Error);
                        }
                    }
                    #endregion
                }

            }
            catch (Exception e)
            {
                TORREBEX.Log.Log.Error(e.Message, e);
                LogHelper.LogError(e.Message);
            }
        }

        /// <summary>
        /// 模板设置
        /// </summary>
        private async void OnTemplateSetting()
        {
            // Performs the same save as the Setting branch of OnSaveAsync, but it awaits on the
            // captured context and has no surrounding try.
            MultiStrategyTemplateSetViewModel setdialog = new MultiStrategyTemplateSetViewModel();
            WindowManager.ShowDialog(setdialog, null);

            // Comparing the nullable result with true skips both null and false.
            if (setdialog.DialogResult == true)
            {
                MultiStrategyDataSetRequest setReq = new MultiStrategyDataSetRequest(SecuUser)
                {
                    MultiStrategyDataType = '0',
                    MultiStrategyData = JsonConvert.SerializeObject(setdialog.StrategyList)
                };
                Reply<MultiStrategyDataSetResponse> setRep = await MultiStrategyTradeService.SetAsync(setReq);
                if (setRep.HasError)
                {
                    //记录日志
                    LogPlugin.AddLog(string.Format(StockAdvanceStrings.SaveMultiStrategyDataFail, setRep.ErrorInfo), HSLogLevel.Error);
                }
            }
        }

        #endregion

        #region 属性

        #endregion

        #region 命令

        #endregion

        #region 快捷键工具

        /// <summary>
        /// 选择全部
        /// </summary>
        public void OnSelectAll(bool value)
        {
            // Sets IsChecked to the same value on every trade in TradeInfos, whether it is checked
            // or not.
            foreach (var info in TradeInfos)
            {
                info.IsChecked = value;
            }
        }
        #endregion
    }
}
