/*
 * Two plugin view models back the return swap screen's query tabs: one refreshes fund data and one
 * refreshes position data. Each refreshes through the base OnRefresh when opened. Each also
 * refreshes when a ContractChangeMessage arrives and its QueryTokenHelper grants a token. The
 * helper's QueryData event calls Refresh directly instead. The fund model keeps no results of its
 * own and only reports errors. The position model fills PositionInfos itself only for credit
 * nodes.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Swap.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Bribebex.PTrade.Swap.ViewModels
{
    /// <summary>
    /// 三方协议申请查询
    /// </summary>
    [Export("ReturnSwapFundQryViewModel", typeof(IPlugin))]
    // The return swap screen's fund tab (ReturnSwapViewModel.InitialPanels).
    [Export("ReturnSwapDetailQueryPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReturnSwapFundQryViewModel : Bribebex.PTrade.Core.QueryPlugin
    {
        /// <summary>
        /// 刷新辅助
        /// </summary>
        QueryTokenHelper _QueryTokenHelper;
        /// <summary>
        /// 三方协议申请查询视图构造函数;
        /// </summary>
        public ReturnSwapFundQryViewModel()
        {
            // The handler is attached once per instance; with NonShared creation every export gets
            // its own helper and subscription.
            _QueryTokenHelper = new QueryTokenHelper();
            _QueryTokenHelper.QueryData += _QueryTokenHelper_QueryData;
        }
        /// <summary>
        /// 界面打开时的处理
        /// 1.刷新界面
        /// </summary>
        public override async void OnOpened()
        {
            await this.OnRefresh();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // The query result is not stored here; only its HasError flag and ErrorInfo are used.
            var result = await this.SwapUser.TradeData.QueryFundInfo();
            if (result.HasError)
            {
                MessageBox.Error(string.Format(Bribebex_PTrade_Resources.Account_Fund_Info, result.ErrorInfo), Bribebex_PTrade_Resources.Account_Fund_Info_Error);
                //异常处理.
            }

        }
        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessages()
        {
            // PublisherThread runs OnContractChange on whichever thread publishes the message, so
            // the refresh starts there.
            EventAggregator.GetEvent<PubSubEvent<ContractChangeMessage>>().Subscribe(OnContractChange, null, ThreadOption.PublisherThread);
        }
        /// <summary>
        /// 刷新定时器回调
        /// </summary>
        async void _QueryTokenHelper_QueryData()
        {
            // This path bypasses OnRefresh and the token check, so any work OnRefresh adds around
            // Refresh is skipped.
            await Refresh();
        }
        /// <summary>
        /// 换券合约变更
        /// </summary>
        /// <param name="c"></param>
        async void OnContractChange(ContractChangeMessage c)
        {
            // A refresh for a contract change runs only when TakeTokenOnce returns true; otherwise
            // the message is ignored.
            if (_QueryTokenHelper.TakeTokenOnce())
            {
                await this.OnRefresh();
            }
        }
    }


    /// <summary>
    /// 三方协议申请查询
    /// </summary>
    [Export("ReturnSwapPositionQryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReturnSwapPositionQryViewModel : Bribebex.PTrade.Core.QueryPlugin
    {
        /// <summary>
        /// 刷新辅助
        /// </summary>
        QueryTokenHelper _QueryTokenHelper;

        /// <summary>
        /// 证券代码
        /// </summary>
        public string SecurityCode
        {
            get { return GetValue(() => SecurityCode); }
            set { SetValue(() => SecurityCode, value); }
        }
        /// <summary>
        /// 三方协议持仓信息
        /// </summary>
        public ObservableCollection<SwapPositionQryResponse> PositionInfos
        {
            get { return GetValue(() => PositionInfos); }
            set { SetValue(() => PositionInfos, value); }
        }

        /// <summary>
        /// 查询委托命令响应
        /// </summary>
        public ICommand QueryPositionCommand
        {
            get
            {
                // Each read of the property builds a new AsyncCommand wrapping OnRefresh.
                return new AsyncCommand(OnRefresh);
            }
        }
        /// <summary>
        /// 三方协议申请查询视图构造函数;
        /// </summary>
        public ReturnSwapPositionQryViewModel()
        {
            _QueryTokenHelper = new QueryTokenHelper();
            _QueryTokenHelper.QueryData += _QueryTokenHelper_QueryData;
        }
        /// <summary>
        /// 界面打开时的处理
        /// 1.刷新界面
        /// </summary>
        public override async void OnOpened()
        {
            await this.OnRefresh();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // Only credit nodes query positions by contract and code and fill PositionInfos; other
            // node types fall through to the trade data query.
            if (SwapUser.SwapNodeType == SwapNodeType.CreditNode)
            {
                //信用交易点
                var request = new SwapPositionQryRequest(this.SwapUser)
                {
                    ContractId = SwapUser.TradeData.ContractInfo.ContractId,
                    SecurityCode = SecurityCode == null ? null : SecurityCode.Trim()
                };

                // This cast requires SwapUser.Api to be a SwapApi on credit nodes; any other type
                // throws InvalidCastException.
                var result = await ((SwapApi)SwapUser.Api).QuerySwapPosition(request);
                if (result.HasError)
                {
                    MessageBox.Error(string.Format(Bribebex_PTrade_Resources.SwapPosition_Info, result.ErrorInfo), Bribebex_PTrade_Resources.Account_Fund_Info_Error);
                    //异常处理.
                    PositionInfos = new ObservableCollection<SwapPositionQryResponse>();
                }
                else
                {
                    // A new collection replaces the old one, so the setter raises a change for the
                    // whole list.
                    PositionInfos = new ObservableCollection<SwapPositionQryResponse>(result.Result);
                }
            }
            else
            {
                // PositionInfos is left untouched on this branch, whatever the query returns.
                var result = await this.SwapUser.TradeData.QueryPositionInfo();
                if (result.HasError)
                {
                    MessageBox.Error(string.Format(Bribebex_PTrade_Resources.SwapPosition_Info, result.ErrorInfo), Bribebex_PTrade_Resources.Account_Fund_Info_Error);
                    //异常处理.
                }
            }
        }
        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessages()
        {
            EventAggregator.GetEvent<PubSubEvent<ContractChangeMessage>>().Subscribe(OnContractChange, null, ThreadOption.PublisherThread);
        }
        /// <summary>
        /// 刷新定时器回调
        /// </summary>
        async void _QueryTokenHelper_QueryData()
        {
            await Refresh();
        }
        /// <summary>
        /// 换券合约变更
        /// </summary>
        /// <param name="c"></param>
        async void OnContractChange(ContractChangeMessage c)
        {
            // Same token gate as the fund tab, using this instance's own helper.
            if (_QueryTokenHelper.TakeTokenOnce())
            {
                await this.OnRefresh();
            }
        }
    }
}
