/*
 * Backs an ETF trading panel: it exposes a bindable entrust list with a cancellable-only filter
 * and a select-all flag, and tracks each ETF batch (a trade number) through its processing steps.
 * Opening the panel loads account data, restores cached per-batch state into ETFTrendViewModels
 * and then subscribes to entrust push messages; closing it stops the timers and writes that state
 * back under a key built from fund account and init date. Each entrust push is matched to its
 * batch by request id or entrust number, and then routed by the batch's trade type and current
 * phase to a status handler.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETFTrendViewModel
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        /// <summary>
        /// 按套申购数量
        /// </summary>
        public int ETFRedeemAmount
        {
            get { return GetValue(() => ETFRedeemAmount); }
            set { SetValue(() => ETFRedeemAmount, value); }
        }

        /// <summary>
        /// 委托信息
        /// </summary>
        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 只显示可取消委托
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            set
            {
                // The filter works on whatever EntrustInfos holds right now, and it replaces the
                // collection rather than removing items in place; turning it off re-queries
                // through GetEntrusts instead of restoring a saved list.
                SetValue(() => OnlyShowCanCancel, value, () =>
                {
                    if (value)
                    {
                        var source = new List<EntrustQryResponse>();
                        foreach (var item in EntrustInfos)
                        {
                            // Only these three statuses count as cancellable here; entrusts in any
                            // other status, including ones with a status not listed, are dropped
                            // from the view.
                            if (item.EntrustStatus == Constant.ENTRUST_STATUS_APPROVED ||
                                item.EntrustStatus == Constant.ENTRUST_STATUS_SENDING ||
                                item.EntrustStatus == Constant.ENTRUST_STATUS_SENT)
                            {
                                source.Add(item);
                            }
                        }

                        EntrustInfos = new ObservableCollection<EntrustQryResponse>(source);
                    }
                    else
                    {
                        GetEntrusts();
                    }
                });
            }
        }

        /// <summary>
        /// 委托信息全选
        /// </summary>
        public bool IsEntrustInfosCheckedAll
        {
            get { return GetValue(() => IsEntrustInfosCheckedAll); }
            set
            {
                // Only the items in the current EntrustInfos are touched, so while the
                // cancellable-only filter is on, entrusts it has hidden keep their old IsChecked
                // value.
                SetValue(() => IsEntrustInfosCheckedAll, value, () =>
                {
                    foreach (var entrustInfo in EntrustInfos)
                    {
                        entrustInfo.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// 行情对象
        /// </summary>
        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }
        public ETFTrendViewModel()
        {
            // The cast is an as-cast, so QuotationPanel becomes null if the registered plugin does
            // not implement IQuotationPanel.
            QuotationPanel = IoC.Get<IPlugin>(Bribebex.PBOXFAST.Infrastructure.Constant.MAINTAB_QUOTATION) as IQuotationPanel;
            ProcessInfos = new ObservableCollection<ETFProcessInfo>();
            ComponentInfos = new ObservableCollection<ETFComponentInfo>();
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            // int.Parse throws if the tool constant is not a plain integer string.
            TradeMenuId = int.Parse(Bribebex.PBOXFAST.Infrastructure.Constant.TOOL_ETF_TREND);
            // The lookup uses this class's runtime type name, and the result sets ToolMenuId,
            // which is separate from TradeMenuId above.
            UpdateToolMenuId(this.GetType().Name);
        }
        /// <summary>
        /// The steps are awaited in order. InitData runs before the cache load, and push
        /// subscriptions are made only after InitCacheETFTrendInfo has restored ETFTrendViewModels,
        /// so the entrust handlers look up batches in the restored state.
        /// </summary>
        public override async void OnOpened()
        {
            //更新数据
            base.OnOpened();

            //绑定数据
            this.InitData();
            await InitCacheETFTrendInfo();

            //开启刷新事件
            this.bindLocalEvent();
            await this.QueryAccountDataAsync();
            await this.LoadETFCommandsInfo();
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // All three timers are stopped before saving so no refresh callback changes ETFTrendViewModels
            // while it is being serialized.
            dispatcherTimer.Stop();
            autoTradeTimer.Stop();
            etfTradeNoTimer.Stop();
            // The key combines fund account and init date, so each account has its own saved file
            // for each trading day.
            DataHelper.SaveUserJsonData(string.Format("{0}-{1}-ETFTrend", SecuUser.FundAccount, SecuUser.InitDate), ETFTrendViewModels);
        }

        protected override bool ConfirmEntrust()
        {
            // When no price has been entered, DefaultEntrustPrice is used, and a missing amount is
            // shown as 0.
            var confirmViewModel = new ETFTrendSingleEntrustConfirmViewModel()
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
            };
            // A null dialog result, for example from a window closed without choosing, is treated
            // as a cancel and the entrust does not go ahead.
            if (!(WindowManager.ShowDialog(confirmViewModel) ?? false))
            {
                return false;
            }
            return true;
        }

        protected override async Task OnEntrust()
        {
        }

        public void UpdateToolMenuId(string type)
        {
            // Finds the first tool-tab menu item whose "type" attribute matches the given name. If
            // there is no match, ToolMenuId is 0; if the item's Key is not numeric, int.Parse
            // throws.
            var toolMenuConfig = this.Global.MenuConfig[Constant.MAINTAB_TOOL].Items.FirstOrDefault(p => p.GetAttribute("type") == type);
            this.ToolMenuId = (toolMenuConfig == null) ? 0 : int.Parse(toolMenuConfig.Key);
        }

        /// <summary>
        /// 注册本地方法
        /// </summary>
        private void bindLocalEvent()
        {
            //订阅预加载消息
            EventAggregator.GetEvent<PubSubEvent<PreInitMessage>>()
                .Subscribe(PreInitMessageFunc);

            //订阅更新始化消息
            EventAggregator.GetEvent<PubSubEvent<PostInitMessage>>()
                .Subscribe(OnPostInit);

            //订阅小推送消息 委托
            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>()
                .Subscribe(SecuEntrustUpdateFunc, ThreadOption.BackgroundThread);
            UfxCallback.OnErrorResponse += new OnErrorResponse(OnEntrustErrorResponse);
        }


        /// <summary>
        /// Resolves the batch trade number for one entrust push, then updates the batch's status
        /// first and its amounts second.
        /// </summary>
        private void UpdateETFProcessInfo(EntrustQryResponse entrustQryResponse)
        {
            var tradeNo = new ETFBatchEntrustInfo();
            // The first push for a batch order carries the request id stored at submission. Its
            // entrust number is recorded against the trade number, so later pushes can still be
            // matched by entrust number alone.
            if (ETFBatchEntrustInfoDict.TryGetValue(entrustQryResponse.RequestId, out tradeNo))
            {
                if (!ETFTradeNoDict.ContainsKey(entrustQryResponse.EntrustNo))
                {
                    ETFTradeNoDict.TryAdd(entrustQryResponse.EntrustNo, tradeNo.TradeNo);
                }
            }

            // Pushes for entrusts that belong to no ETF batch end here without any change.
            if (ETFTradeNoDict.ContainsKey(entrustQryResponse.EntrustNo))
            {
                var tradeNoKey = ETFTradeNoDict[entrustQryResponse.EntrustNo];
                //运行订阅收到推送后，监听到轮巡开始字段
                ////ETF处理服务响应变化 委托成功、部分委托成功 开始处理 或委托完成、委托失败、委托取消、部分成功的全失败 完成处理 以资金修改为完成标志
                UpdateETFProcessInfoStatus(tradeNoKey, entrustQryResponse);
                //ETF处理服务响应变化 委托成功、部分委托成功的轮询开始（委托剩余数量为0开始处理）、委托完成（成功全成交）、委托失败（转账失败）、委托取消、部分成功的全失败
                UpdateETFProcessInfoAmount(tradeNoKey);
            }
        }

        /// <summary>
        /// 更新最新批次ETF处理状态
        /// </summary>
        /// <param name="entrustQryResponse"></param>
        private void UpdateETFProcessInfoStatus(int tradeNo, EntrustQryResponse entrustQryResponse)
        {

            // A trade number with no restored or created view model is ignored.
            if (!ETFTrendViewModels.ContainsKey(tradeNo))
                return;
            var processInfo = ETFTrendViewModels[tradeNo].ETFProcessInfo;
            // Plain types map to one handler. Combined types pick a handler from the batch's
            // current Status phase: for example, a TRADE_TYPE_SUB_RED batch in STATUS_SUB goes to
            // the subscribe/purchase handler, and in any other phase to the standard handler. A
            // trade type that matches none of these branches leaves the batch unchanged.
            if (processInfo.TradeType == Constant.TRADE_TYPE_SUB || processInfo.TradeType == Constant.TRADE_TYPE_PUR)
            {
                UpdateETFProcessInfoSuscribeAndPurchaseStatus(tradeNo, entrustQryResponse);
            }
            else if (processInfo.TradeType == Constant.TRADE_TYPE_RED || processInfo.TradeType == Constant.TRADE_TYPE_RED_QXTHSX)
            {
                UpdateETFProcessInfoRedeemStatus(tradeNo, entrustQryResponse);
            }
            else if (processInfo.TradeType == Constant.TRADE_TYPE_STD || processInfo.TradeType == Constant.TRADE_TYPE_STD_QXTHSX)
            {
                UpdateETFProcessInfoStandardStatus(tradeNo, entrustQryResponse);
            }
            else if (processInfo.TradeType == Constant.TRADE_TYPE_SUB_RED)
            {
                if (processInfo.Status == Constant.STATUS_SUB)
                {
                    UpdateETFProcessInfoSuscribeAndPurchaseStatus(tradeNo, entrustQryResponse);
                }
                else
                {
                    UpdateETFProcessInfoStandardStatus(tradeNo, entrustQryResponse);
                }
            }
            else if (processInfo.TradeType == Constant.TRADE_TYPE_RED_STD)
            {
                if (processInfo.Status == Constant.STATUS_RED)
                {
                    UpdateETFProcessInfoRedeemStatus(tradeNo, entrustQryResponse);
                }
                else
                {
                    UpdateETFProcessInfoStandardStatus(tradeNo, entrustQryResponse);
                }
            }
            else if (processInfo.TradeType == Constant.TRADE_TYPE_SUB_RED_EXTRA)
            {
                // A three-phase batch: the extra-order phase uses the standard handler, and every
                // status other than STATUS_SUB and STATUS_SUB_EXTRA is treated as the redeem
                // phase.
                if (processInfo.Status == Constant.STATUS_SUB)
                {
                    UpdateETFProcessInfoSuscribeAndPurchaseStatus(tradeNo, entrustQryResponse);
                }
                else if (processInfo.Status == Constant.STATUS_SUB_EXTRA)
                {
                    UpdateETFProcessInfoStandardStatus(tradeNo, entrustQryResponse);
                }
                else
                {
                    UpdateETFProcessInfoRedeemStatus(tradeNo, entrustQryResponse);
                }
            }
            else if (processInfo.TradeType == Constant.TRADE_TYPE_RED_SUB_EXTRA)
            {
                // This is the mirror of the branch above: STATUS_RED means redeem and
                // STATUS_RED_EXTRA means standard, while any other status falls to the
                // subscribe/purchase handler.
                if (processInfo.Status == Constant.STATUS_RED)
                {
                    UpdateETFProcessInfoRedeemStatus(tradeNo, entrustQryResponse);
                }
                else if (processInfo.Status == Constant.STATUS_RED_EXTRA)
                {
                    UpdateETFProcessInfoStandardStatus(tradeNo, entrustQryResponse);
                }
                else
                {
                    UpdateETFProcessInfoSuscribeAndPurchaseStatus(tradeNo, entrustQryResponse);
                }
            }
        }
    }
}
