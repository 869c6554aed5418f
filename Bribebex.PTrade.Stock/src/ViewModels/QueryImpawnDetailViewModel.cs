/*
 * Queries the current securities user's bond pledge details and shows them as grid rows,
 * refreshing when the window opens, when a pledge-update message for this GroupId or a deal update
 * for this fund account arrives, and on the login-time init broadcast. Every refresh path ends in
 * ExecWithCatch, which runs ExecQry and replaces PledgeInfos on the UI thread. Double-clicking a
 * row publishes a quote-code message so panels with the same GroupId switch to that security.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 质押明细查询
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryImpawnDetailViewModel", typeof(IPlugin))]
    public class QueryImpawnDetailViewModel : QueryPlugin
    {
        #region 构造函数&私有变量

        private Bribebex.PBOXFAST.Infrastructure.Global _global;
        public QueryImpawnDetailViewModel()
        {
            // The explicit cast throws if the IGlobal registered in IoC is not this concrete
            // Global type.
            _global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
        }

        #endregion


        #region 展示字段

        /// <summary>
        /// 结果表格
        /// </summary>
        public ObservableCollection<BondImpawnQryResponse> PledgeInfos
        {
            // ExecWithCatch assigns a new collection instead of editing the old one, so every
            // refresh goes through this setter.
            get { return GetValue(() => PledgeInfos); }
            set { SetValue(() => PledgeInfos, value); }
        }

        /// <summary>
        /// 当前选择的委托
        /// </summary>
        public BondImpawnQryResponse CurrentEntrust
        {
            get { return GetValue(() => CurrentEntrust); }
            set { SetValue(() => CurrentEntrust, value); }
        }

        #endregion


        #region 重载&订阅消息

        /// <summary>
        /// 窗口激活调用
        /// </summary>
        public override async void OnOpened()
        {
            //先刷新，后订阅
            await OnRefresh();

            // Subscribing only after the first query finishes means messages arriving during that
            // query cannot start a second one.
            SubscribeMessage();
        }

        /// <summary>
        /// 查询/刷新
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // User-driven refreshes pop up query errors; init-time queries run the same code
            // silently.
            await ExecWithCatch(true);
        }

        /// <summary>
        /// 用户初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task HandleInit()
        {
            // During login initialisation errors are not shown, but the grid is still updated from
            // the reply.
            await ExecWithCatch(false);
        }


        /// <summary>
        /// 订阅消息
        /// </summary>
        private void SubscribeMessage()
        {
            //质押更新回报
            EventAggregator.GetEvent<PubSubEvent<UpdatePledgeMessage>>().Subscribe(
                a => OnRefresh(), a => a.GroupId == GroupId);

            //成交回报
            EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>()
                .Subscribe(a => OnRefresh(), a => a.FundAccount == SecuUser.FundAccount, ThreadOption.UIThread);

            //收到登录过程中初始化数据的广播
            this.SubscribeMessage<InitDataMessage>(a => OnHandleInit());
        }

        #endregion

        #region 命令Command


        /// <summary>
        /// 行双击命令
        /// </summary>
        public DelegateCommand<BondImpawnQryResponse> RowDoubleClickCommand
        {
            // A new command wrapping EntrustRowDoubleClickExecute is created on each read of this
            // property.
            get { return new DelegateCommand<BondImpawnQryResponse>(EntrustRowDoubleClickExecute); }
        }
        /// <summary>
        /// Maps the row's exchange type to market codes, takes the snapshot for the first code, and
        /// publishes it as a QuoteCodeMessage.
        /// </summary>
        private void EntrustRowDoubleClickExecute(BondImpawnQryResponse param)
        {
            if (param == null)
            {
                return;
            }
            // Linking is skipped when RunModeExtensions reports a lite or no-quote run mode.
            if (RunModeExtensions.IsLiteOrNoQuote(Global.RunMode))
            {
                return;
            }
            var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(param.ExchangeType);
            List<QuoteSnapshot> quoteList = QuaberixContext.QuoteAdapter.GetKeyboradWizard(param.StockCode, 20,
                market, null).ToList();
            var quote = quoteList.FirstOrDefault();
            // The snapshot actually used comes from QuoteHelper with market[0], so market must
            // hold at least one code.
            quote = QuoteHelper.GetSnapshot(param.StockCode, market[0]);
            // A null snapshot means the code is not in the quote table, so an error box is shown
            // instead of publishing.
            if (quote == null)
            {
                MessageBox.Error($"联动失败!ProdCode:{param.StockCode} 在行情表中不存在", "提示");
                return;
            }
            //发布行情代码联动消息
            var quoteCodeMessage = new QuoteCodeMessage
            {
                QuoteCode = new QuoteCode(quote.ProdCode, quote.MarketCode),
                GroupId = GroupId,
            };
            // GroupId limits the link to panels of the same group.
            EventAggregator.GetEvent<PubSubEvent<QuoteCodeMessage>>().Publish(quoteCodeMessage);
        }

        #endregion

        #region 请求/流查询

        /// <summary>
        /// 统一的查询
        /// </summary>
        /// <returns></returns>
        private async Task ExecWithCatch(bool isPopError = true)
        {
            var reply = await ExecQry();
            // An error containing "找不到" (not found) is treated as an empty result and never popped
            // up.
            if (reply.HasError && !reply.ErrorInfo.Contains("找不到") && isPopError)
            {
                MessageBox.Error(reply.ErrorInfo, "提示");
            }

            // An empty result clears PledgeInfos; other query failures leave the previous rows
            // on screen.
            if (reply.Result.Count > 0)
            {
                var result = reply.Result;
                if (result.Count > 0)
                {
                    // The setter runs on the UI thread because the grid binds to PledgeInfos.
                    Execute.OnUIThread(() =>
                    {
                        PledgeInfos = new ObservableCollection<BondImpawnQryResponse>(result);
                    });
                }
            }
            else if (!reply.HasError || reply.ErrorInfo.Contains("找不到"))
            {
                Execute.OnUIThread(() =>
                {
                    // An empty collection rather than null keeps the bound grid valid with zero
                    // rows.
                    PledgeInfos = new ObservableCollection<BondImpawnQryResponse>();
                });
            }
        }



        /// <summary>
        /// 执行质押明细查询
        /// </summary>
        /// <returns></returns>
        async private Task<Reply<BondImpawnQryResponse>> ExecQry()
        {
            // Only the user context is passed; no extra request fields are set.
            var req = new BondImpawnQryRequest(SecuUser)
            {
            };
            // The reply is returned unchanged; ExecWithCatch decides how errors are shown.
            var reply = await SecuUser.Api.QueryBondImpawn(req);
            return reply;
        }

        #endregion

    }
}
