/*
 * Lists a user's ETF and money-market-fund entrusts and lets the user withdraw them. Every reload
 * goes through DispathReplyMessage, which queries the broker and replaces EntrustInfos as a whole,
 * sorted newest-number first and optionally cut down to withdrawable rows. Reloads are triggered
 * by opening the view, the manual refresh, toggling OnlyShowCanCancel, and the messages subscribed
 * in SubscribeMsg once the first load is done. Withdrawal picks one of two broker calls from the
 * entrust's EntrustProp.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// Non-shared creation gives each opened view its own instance, so each instance keeps its own
    /// list, filter flag and subscriptions.
    /// </summary>
    [Export("QueryETFEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryETFEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        public QueryETFEntrustViewModel()
        {
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
        }

        /// <summary>
        /// Guards the filter-and-replace step, since reloads can start from the timer, reply
        /// messages and user actions.
        /// </summary>
        readonly object _lockOb = new object();

        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        public EntrustQryResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }

        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // The third argument runs ShowCanCancle after the value is stored, so flipping the
            // checkbox reloads at once with the new filter.
            set { SetValue(() => OnlyShowCanCancel, value, ShowCanCancle); }
        }

        async void ShowCanCancle()
        {
            await OnRefresh();
        }

        public async override void OnOpened()
        {
            await OnRefresh();
            //刷新后,再订阅撤单返回信息
            SubscribeMsg();
        }

        //刷新
        protected async override Task Refresh()
        {
            //手动触发一次定时刷新
            await DispathReplyMessage();
        }
        //委托返回信息
        public AsyncCommand<EntrustQryResponse> WithdrawCommand
        {
            get
            {
                // The getter builds a new command on every read. A null parameter does nothing.
                return new AsyncCommand<EntrustQryResponse>(async a =>
                {
                    if (a != null)
                    {
                        // Rows the broker marks as not withdrawable only get an info box, and no
                        // request is sent.
                        if (!a.CanCancel)
                        {
                            MessageBox.Info(string.Format("委托号{0}暂不支持撤单", GetEntrustNoView(a.EntrustNo)), "提示");
                        }
                        else if (SettingService.Read<bool>("UserSetting_ConfirmWhenWithdraw") &&
                         MessageBox.Confirm(string.Format("您是否提交{0} 转托管委托?",
                             GetEntrustNoView(a.EntrustNo)), "確認") != MessageBoxResult.Yes)
                        { }
                        else
                        {
                            //场内基金托管机构互转
                            if (a.EntrustProp == ETFConfig.EnEntrustProp_ETF || a.EntrustProp == ETFConfig.EnEntrustProp_ETFA || a.EntrustProp == ETFConfig.EnEntrustProp_ETFC)
                            {
                                // ETF-type properties go through the company service's
                                // MoneyMarketFundWithdraw call, which gets the entrust's number,
                                // code, exchange and property.
                                Reply reply = await EntrustWithdrawETF(a);
                                // On failure the fail sound plays and the broker's error text is
                                // shown. On success the list is not reloaded here, because that
                                // waits for the reply message or the next timed refresh.
                                if (reply.HasError)
                                {
                                    //撤单失败播放声音
                                    SettingService.LoadEntrustFailSound(true);
                                    MessageBox.Error(reply.ErrorInfo, "提交失败");
                                    return;
                                }
                                else
                                {
                                    //撤单成功播放声音
                                    SettingService.LoadEntrustSuccessSound(true);
                                    if (SettingService.Read<bool>("UserSetting_NoticeDialogWhenWithdrawSuccess"))
                                    {
                                        MessageBox.Success("提交成功！", "成功");
                                    }
                                }
                            }
                            else//货币基金撤单
                            {
                                // Every other property, the money-market subscribe and redeem
                                // entrusts, uses the generic withdraw request of the user's API
                                // service.
                                Reply reply = await EntrustWithdrawMM(a);
                                if (reply.HasError)
                                {
                                    //撤单失败播放声音
                                    SettingService.LoadEntrustFailSound(true);
                                    MessageBox.Error(reply.ErrorInfo, "提交失败");
                                    return;
                                }
                                else
                                {
                                    //撤单成功播放声音
                                    SettingService.LoadEntrustSuccessSound(true);
                                    if (SettingService.Read<bool>("UserSetting_NoticeDialogWhenWithdrawSuccess"))
                                    {
                                        MessageBox.Success("提交成功！", "成功");
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }

        async Task<Reply> EntrustWithdrawETF(EntrustQryResponse entrustInfo)
        {
            return await CompanyService.Instance.GetCompany(SecuUser).MoneyMarketFundWithdraw(entrustInfo.EntrustNo, entrustInfo.StockCode, entrustInfo.ExchangeType, entrustInfo.EntrustProp);
        }
        //货币基金场内场外转换
        async Task<Reply> EntrustWithdrawMM(EntrustQryResponse entrustInfo)
        {
            // Only number, property and exchange are sent here. The stock code used by the ETF
            // path is not part of this request.
            var reqq = new Bribebex.TradeApi.WithdrawRequest(SecuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
            };
            //调用委托接口
            return await SecuUser.SecuApiService.Withdraw(reqq);
        }

        /// <summary>
        /// Refreshes the user's general entrust data first, then runs the narrower query for this
        /// view.
        /// </summary>
        async Task DispathReplyMessage()
        {
            await SecuUser.TradeData.QueryEntrustInfo();
            // The property filter is comma-separated: the stock-only value is inserted as-is and
            // the three ETF values are wrapped in single quotes, e.g. A,'B','C','D' for values A
            // to D.
            Bribebex.TradeApi.SecuprtEntrustQryRequest req = new Bribebex.TradeApi.SecuprtEntrustQryRequest(SecuUser);
            //委托属性 只包含场内ETF和ETFC和ETFA，以及货币基金申购和赎回。目前像被现金替代的，同时申购ETF和现金那种委托属性，都不显示。
            req.EnEntrustProp = string.Format("{0},'{1}','{2}','{3}'", ETFConfig.ENEntrustPropStockOnly, ETFConfig.EnEntrustProp_ETF, ETFConfig.EnEntrustProp_ETFC, ETFConfig.EnEntrustProp_ETFA);

            // Filter comes from the base query plugin and narrows the result further.
            var entrusts = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuSecuprtCombEntrust(Filter, req);
            // The collection is replaced rather than edited in place, so bound views just rebind
            // to the new list.
            lock (_lockOb)
            {
                if (OnlyShowCanCancel)
                {
                    // Sorted descending by entrust number through IntComparer, so the newest
                    // entrusts sit at the top.
                    EntrustInfos = new ObservableCollection<EntrustQryResponse>(
                        entrusts.Where(s => s.CanCancel).OrderByDescending(s => s.EntrustNo, new IntComparer()));
                }
                else
                {
                    EntrustInfos = new ObservableCollection<EntrustQryResponse>(
                        entrusts.OrderByDescending(s => s.EntrustNo, new IntComparer()));
                }
            }
        }

        void SubscribeMsg()
        {
            //委托回报
            EventAggregator.GetEvent<PubSubEvent<EntrustReplyMessage>>().Subscribe(async a =>
            {
                // Only replies with these two function numbers cause a reload; other entrust
                // replies are ignored.
                if (a.FunctionNo == 362202 || a.FunctionNo == 362203)
                    await DispathReplyMessage();
            });


            //监听定时任务刷新更新
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(async a => await DispathReplyMessage(), (a => a.FundAccount == SecuUser.FundAccount), ThreadOption.UIThread);

            //订阅非交易日重新查询成交
            SubscribeMessage<InitDataMessage>(async a => await DispathReplyMessage(), null, ThreadOption.UIThread);



        }

    }
}
