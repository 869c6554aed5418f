namespace Bribebex.PTrade.Margin.ViewModels
{
    using TORREBEX.WPF.Controls;
    using QUABERIX.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    /// <summary>
    /// 融资融券标的股查询
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMarglorneVexViewModel", typeof(IPlugin))]
    public class QueryMarglorneVexViewModel : QueryPlugin
    {
        private List<MarginTargetStockInfoQryResponse> allStockInfos;

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchText
        {
            get { return GetValue(() => SearchText); }
            set { SetValue(() => SearchText, value); }
        }

        /// <summary>
        /// 标的股列表
        /// </summary>
        public ObservableCollection<MarginTargetStockInfoQryResponse> StockInfos
        {
            get { return GetValue(() => StockInfos); }
            set { SetValue(() => StockInfos, value); }
        }

        /// <summary>
        /// 选中对象
        /// </summary>
        public MarginTargetStockInfoQryResponse StockInfo
        {
            get { return GetValue(() => StockInfo); }
            set { SetValue(() => StockInfo, value); }
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public QueryMarglorneVexViewModel()
        {
            allStockInfos = new List<MarginTargetStockInfoQryResponse>();
            StockInfos = new ObservableCollection<MarginTargetStockInfoQryResponse>();
        }

        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new DelegateCommand(delegate
                {
                    if (IsIdle)
                    {
                        IsIdle = false;
                        QueryStockInfo();
                        IsIdle = true;
                    }
                });
            }
        }

        /// <summary>
        /// 行双击命令
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get
            {
                return new DelegateCommand(delegate
                {
                    OnDoubleClick(StockInfo);
                });
            }
        }

        /// <summary>
        /// Do somthing when view is opened(only call once in common mode)
        /// </summary>
        public override async void OnOpened()
        {
            SubscribeMessage<InitDataMessage>(OnInitDataMessage);

            await OnRefresh();
        }

        /// <summary>
        /// The refresh function
        /// </summary>
        protected override async Task Refresh()
        {
            var queryReq = new MarginTargetStockInfoQryRequest(CreUser);
            var queryRlt = await CreUser.Api.QueryMarginTargetStockInfo(queryReq);
            if (queryRlt.HasError)
            {
                MessageBox.Error(queryRlt.ErrorInfo, "查询融资融券标的股失败");
                return;
            }

            allStockInfos = queryRlt.Result;
            QueryStockInfo();
        }

        /// <summary>
        /// 初始化完成处理方法
        /// </summary>
        protected override async Task HandleInit()
        {
            var queryReq = new MarginTargetStockInfoQryRequest(CreUser);
            var queryRlt = await CreUser.Api.QueryMarginTargetStockInfo(queryReq);
            if (queryRlt.HasError)
            {
                StockInfos = new ObservableCollection<MarginTargetStockInfoQryResponse>();
                return;
            }

            allStockInfos = queryRlt.Result;
            QueryStockInfo();
        }

        /// <summary>
        /// 查询股票信息
        /// </summary>
        private void QueryStockInfo()
        {
            var results = allStockInfos;
            if (!string.IsNullOrEmpty(SearchText))
            {
                results = results.Where(a =>
                a.StockCode.Contains(SearchText)
                || a.StockName.Contains(SearchText)).ToList();
            }

            StockInfos = new ObservableCollection<MarginTargetStockInfoQryResponse>(results);
        }

        /// <summary>
        /// 行双击
        /// </summary>
        /// <param name="stockInfo">股票</param>
        private void OnDoubleClick(MarginTargetStockInfoQryResponse stockInfo)
        {
            if (stockInfo == null)
            {
                return;
            }

            var markets = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(stockInfo.ExchangeType);
            var quote = QuaberixContext.QuoteAdapter.GetKeyboradWizard(stockInfo.StockCode, 20, markets).FirstOrDefault();
            if (quote != null)
            {
                EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(new PositionDoubleClickMessage
                {
                    QuoteCode = new QUABERIX.Common.Models.QuoteCode(quote.ProdCode, quote.MarketCode),
                    EntrustBS = '1',
                    GroupId = this.GroupId,
                    Source = this
                });
            }
        }

        /// <summary>
        /// 初始化信息到达
        /// </summary>
        /// <param name="msg">消息</param>
        private async void OnInitDataMessage(InitDataMessage msg)
        {
            await OnHandleInit();
        }
    }
}
