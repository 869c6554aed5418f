/*
 * Lists fund split/merge entrust records for the current securities user and withdraws a selected
 * one. OnOpened resolves the global data, subscribes to shortcut and timing events, then
 * refreshes. Refresh caches the full list from the company service in _originalSource, and
 * OnFilter rebuilds the bound EntrustInfos collection from that cache. The withdraw command checks
 * the record, optionally asks for confirmation, sends the request to one of two trade API calls
 * chosen by InfoType, and reports the outcome with a sound and a message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// A股基金拆分合并查询委托
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AHFundQueryEntrustViewModel", typeof(IPlugin))]
    public class AHFundQueryEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// Guards OnFilter, which is reached both from the OnlyShowCanCancel setter and from
        /// Refresh.
        /// </summary>
        private readonly object syncLock = new object();

        /// <summary>
        /// 交易数据
        /// </summary>
        private Global _global;

        /// <summary>
        /// 原始数据源
        /// </summary>
        private List<FundSplitMergeEntrustInfo> _originalSource = new List<FundSplitMergeEntrustInfo>();

        /// <summary>
        /// 只看可撤
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get => GetValue(() => OnlyShowCanCancel);
            // Changing the flag only re-filters the cached _originalSource. No new query is sent
            // to the server.
            set => SetValue(() => OnlyShowCanCancel, value, () => { OnFilter(value); });
        }

        /// <summary>
        /// 委托单集合(用于绑定表格进行展示)
        /// </summary>
        public ObservableCollection<FundSplitMergeEntrustInfo> EntrustInfos
        {
            get => GetValue(() => EntrustInfos);
            set => SetValue(() => EntrustInfos, value);
        }

        /// <summary>
        /// 当前查询的委托单项目
        /// </summary>
        public FundSplitMergeEntrustInfo EntrustInfo
        {
            get => GetValue(() => EntrustInfo);
            set => SetValue(() => EntrustInfo, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AHFundQueryEntrustViewModel()
        {
        }

        /// <summary>
        /// 查询命令
        /// </summary>
        public AsyncCommand QueryCommand => new AsyncCommand(async () => { await OnRefresh(); });

        /// <summary>
        /// 撤单命令
        /// </summary>
        public AsyncCommand<FundSplitMergeEntrustInfo> WithdrawCommand => new AsyncCommand<FundSplitMergeEntrustInfo>(
            async a =>
            {
                // With no record bound, a warning is shown and no request is sent.
                if (a == null)
                {
                    MessageBox.Warn("系统错误,请刷新后重试！", "内部提示:");
                    return;
                }

                //判断是否允许撤单
                if (!a.CanCancel)
                {
                    MessageBox.Info($"委托号:[{GetEntrustNoView(a.EntrustNo)}] 不可撤单！", "撤单提示:");
                    return;
                }

                // The prompt appears only when the EnableWithdrawConfirm setting is true. Any
                // answer other than Yes stops before a request is built.
                if (SettingService.Read<bool>("EnableWithdrawConfirm") &&
                    MessageBox.Confirm($"确定要撤单 委托号:{GetEntrustNoView(a.EntrustNo)} 吗?", "撤单确认:") != MessageBoxResult.Yes) return;
                var reply = new Reply();
                // An InfoType of 1 goes to AHFundWithdraw. Every other value, including 0, goes to
                // SecuprtWithdraw, and both results are read only through HasError and ErrorInfo.
                if (a.InfoType == 1)
                {
                    //场内进行撤单
                    reply = await IntradayWithdraw(a);
                }
                else
                {
                    //场外进行撤单
                    reply = await OutsideBidWithdraw(a);
                }

                //判断是否异常
                if (reply.HasError)
                {
                    // On error the fail sound plays, the error text is shown, and the method
                    // returns before the success sound and tip.
                    SettingService.LoadEntrustFailSound();
                    MessageBox.Error(reply.ErrorInfo, "失败");
                    return;
                }

                SettingService.LoadEntrustSuccessSound();
                // The success sound always plays on success, but the tip shows only when
                // IsWithdrawTipWhileSucceed is true.
                if (SettingService.Read<bool>("IsWithdrawTipWhileSucceed"))
                    MessageBox.Success("发送撤单请求成功!", "成功");
            });

        /// <summary>
        /// 本函数是用来响应窗口激活的时候.
        /// </summary>
        public override async void OnOpened()
        {
            // _global must be set here before the first refresh, because nothing else in this
            // class assigns it.
            _global = (Global)IoC.Get<IGlobal>();
            SubscribeShortcutKey();
            SubscribeTimingUpdated();
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            // Replaces the whole cache with the query result for SecuUser and the current Filter.
            // The view is then re-derived so the OnlyShowCanCancel setting still applies.
            _originalSource = await CompanyService.Instance.GetCompany(SecuUser).GetAHFundEntrustInfos(Filter);
            OnFilter(OnlyShowCanCancel);
        }

        /// <summary>
        /// 订阅快捷键通知
        /// </summary>
        private void SubscribeShortcutKey()
        {
            // The filter passes only messages whose GroupId matches this plugin's, so other
            // windows' shortcuts are ignored.
            EventAggregator.GetEvent<PubSubEvent<ShortcutsMessage>>().Subscribe(a => ProcessShortcutKey(a.ShortcutKey), message => message.GroupId == GroupId);
        }

        /// <summary>
        /// 订阅更新通知(空白Slot节点)
        /// </summary>
        private void SubscribeTimingUpdated()
        {
            // A timing update for the same fund account triggers a full server refresh, delivered
            // on the UI thread.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(async a => { await OnRefresh(); }, message => message.FundAccount == SecuUser.FundAccount, ThreadOption.UIThread);
        }

        /// <summary>
        /// 数据过滤
        /// </summary>
        /// <param name="filter"></param>
        private void OnFilter(bool filter = false)
        {
            // Each call assigns a brand-new collection instead of editing the old one, so bindings
            // see one complete replacement. The rows are sorted by EntrustNo in descending order
            // using IntComparer.
            lock (syncLock)
            {
                //组织数据
                if (filter)
                    EntrustInfos = new ObservableCollection<FundSplitMergeEntrustInfo>(_originalSource.Where(s => s.CanCancel).OrderByDescending(s => s.EntrustNo, new IntComparer()));
                else
                    EntrustInfos = new ObservableCollection<FundSplitMergeEntrustInfo>(_originalSource.OrderByDescending(s => s.EntrustNo, new IntComparer()));
            }
        }

        private void ProcessShortcutKey(string shortcutKey)
        {
        }

        #region Interface Function

        /// <summary>
        /// 场内基金--撤单
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private async Task<Reply> IntradayWithdraw(FundSplitMergeEntrustInfo a)
        {
            // The exchange-side request copies the same three fields from the record as the
            // outside request below.
            var request = new AHFundWithdrawRequest(SecuUser)
            {
                EntrustNo = a.EntrustNo,
                EntrustProp = a.EntrustProp,
                ExchangeType = a.ExchangeType
            };

            return await SecuUser.Api.AHFundWithdraw(request);
        }

        /// <summary>
        /// 场外基金--撤单
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private async Task<Reply<SecuprtWithdrawResponse>> OutsideBidWithdraw(FundSplitMergeEntrustInfo a)
        {
            // Uses the same field mapping as IntradayWithdraw, but is sent through
            // SecuprtWithdraw.
            var request = new SecuprtWithdrawRequest(SecuUser)
            {
                EntrustNo = a.EntrustNo,
                EntrustProp = a.EntrustProp,
                ExchangeType = a.ExchangeType
            };

            return await SecuUser.Api.SecuprtWithdraw(request);
        }
        #endregion
    }
}
