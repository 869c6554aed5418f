/*
 * Builds the list of new share offerings shown by this plugin and tracks which row is selected.
 * Refresh runs up to three queries in order and appends their rows to allNewShareInfos: the plain
 * new-stock query, the same query with a sub-stock type where rows already present are skipped,
 * and the third-board new share query, which runs only when the in-transit setting is on. Opening
 * the plugin or receiving an InitDataMessage starts OnRefresh. Double-clicking a row looks up its
 * quote and publishes two messages for the plugin's group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// #新股申购
    /// </summary>
    [Export("QueryNewStockViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryNewStockViewModel : QueryPlugin
    {
        // 用于存储所有新股信息的列表
        private List<NewShareInfo> allNewShareInfos;
        // 是否支持在途项目（创业板主板新股）
        private bool IsInTransitProjectSupported;
        // 新股信息集合
        public ObservableCollection<NewShareInfo> NewStockInfos { get => GetValue(() => NewStockInfos); set => SetValue(() => NewStockInfos, value); }
        // 选中的新股信息
        public NewShareInfo NewStockInfo { get => GetValue(() => NewStockInfo); set => SetValue(() => NewStockInfo, value); }

        /// <summary>
        /// Only the first character of the ShowInTransitProject setting counts: a value starting
        /// with "1" turns on the extra query in LoadBJStockAsync, and anything else turns it off.
        /// The setting must hold at least one character.
        /// </summary>
        public QueryNewStockViewModel()
        {
            // 初始化新股信息列表
            allNewShareInfos = new List<NewShareInfo>();
            // 读取配置，判断是否支持在途项目
            IsInTransitProjectSupported = SettingService.Read<string>(ConfigCt.ShowInTransitProject).Substring(0, 1) == "1";
        }

        public override async void OnOpened()
        {
            await OnRefresh();
        }

        /// <summary>
        /// A new list is assigned first, so each refresh starts from nothing. The load order
        /// matters because the sub-stock type step can only skip rows that the first step has
        /// already added. The displayed collection is then built from the finished list.
        /// </summary>
        protected override async Task Refresh()
        {
            // 清空新股信息列表
            allNewShareInfos = new List<NewShareInfo>();
            // 加载主板和科创板新股
            await LoadMainBoardAndSciTechNewStockAsync();
            // 按细分品种加载新股
            await LoadNewStockBySubStockTypeAsync();
            // 加载北交所新股
            await LoadBJStockAsync();
            // 更新界面显示的新股信息
            NewStockInfos = new ObservableCollection<NewShareInfo>(allNewShareInfos);
            // When the list is empty, NewStockInfo keeps whatever was selected before the refresh.
            if (allNewShareInfos.Count > 0) // 添加一个非空检查
            {
                NewStockInfo = NewStockInfos.FirstOrDefault();
            }

        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // 注册初始化数据消息处理事件
            SubscribeMessage<InitDataMessage>(async (m) => { await OnRefresh(); }, null, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Each read of this property creates a new command bound to the double-click handler.
        /// </summary>
        public DelegateCommand<NewShareInfo> RowDoubleClickCommand { get => new DelegateCommand<NewShareInfo>(MarketRowDoubleClickAsync); }
        /// <summary>
        /// 新股双击
        /// </summary>
        /// <param name="item"></param>
        private void MarketRowDoubleClickAsync(NewShareInfo item)
        {
            if (item == null) return;

            // The row's exchange type is turned into market codes so the quote lookup is limited
            // to that market, and only the first match is used.
            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(item.ExchangeType);
            var quote = QuaberixContext.QuoteAdapter.GetKeyboradWizard(item.StockCode, 20, marketCode).FirstOrDefault();
            // If no quote is found, an error box is shown and no message is published.
            if (quote == null)
            {
                MessageBox.Error($"{item.StockCode}未订阅行情，请先订阅", "配置错误");
                return;
            }

            // Both messages carry the same quote code and this plugin's GroupId. The quote code
            // message goes out before the double-click message.
            var mgm = new QuoteCodeMessage { QuoteCode = new QuoteCode(quote.ProdCode, quote.MarketCode), GroupId = this.GroupId };
            EventAggregator.GetEvent<PubSubEvent<QuoteCodeMessage>>().Publish(mgm);
            EventAggregator.GetEvent<PubSubEvent<NewStockDoubleClickMessage>>().Publish(new NewStockDoubleClickMessage() { QuoteCode = new QuoteCode(quote.ProdCode, quote.MarketCode), GroupId = this.GroupId });
        }

        /// <summary>
        /// 加载主板和科创板新股
        /// </summary>
        /// <returns></returns>
        private async Task LoadMainBoardAndSciTechNewStockAsync()
        {
            // 加载新股
            Reply<NewStockQryResponse> response = await LoadMainBoardAndSciTechNewStockAsync("");
            // On error, the failure is logged and no rows are added, but Refresh still runs the
            // next two loads.
            if (response.HasError)
            {
                UcfContext.LogError(string.Format("加载主板和科创板新股失败：{0}", response.ErrorInfo));                
                return;
            }
            // This is the first load after the list is reset, so no rows are skipped here.
            // LastPrice becomes PublishPrice and HighAmount becomes AmountMax.
            foreach (var bondInfo in response.Result)
            {
                NewShareInfo bondInfoPluginModel = new NewShareInfo
                {
                    ExchangeType = bondInfo.ExchangeType,
                    StockCode = bondInfo.StockCode,
                    StockName = bondInfo.StockName,
                    PublishPrice = bondInfo.LastPrice,
                    AmountMax = bondInfo.HighAmount,
                };
                allNewShareInfos.Add(bondInfoPluginModel);
            }

        }

        /// <summary>
        /// 按细分品种加载新股
        /// </summary>
        /// <returns></returns>
        private async Task LoadNewStockBySubStockTypeAsync()
        {
            // Calls the same query, this time with "SUB_STOCK_TYPE" as the sub-stock type.
            Reply<NewStockQryResponse> response = await LoadMainBoardAndSciTechNewStockAsync("SUB_STOCK_TYPE");
            if (response.HasError)
            {
                UcfContext.LogError(string.Format("按细分品种加载新股失败：{0}", response.ErrorInfo));
                return;
            }
            // 可能会查询到已加载的数据，这里进行去重
            foreach (var bondInfo in response.Result)
            {
                // Rows are matched on both stock code and exchange type. For example, a code
                // already loaded for one exchange is still added if it comes back for a different
                // exchange.
                if (allNewShareInfos.Any(n => n.StockCode == bondInfo.StockCode && n.ExchangeType == bondInfo.ExchangeType))
                {
                    continue;
                }
                NewShareInfo bondInfoPluginModel = new NewShareInfo
                {
                    ExchangeType = bondInfo.ExchangeType,
                    StockCode = bondInfo.StockCode,
                    StockName = bondInfo.StockName,
                    PublishPrice = bondInfo.LastPrice,
                    AmountMax = bondInfo.HighAmount,
                };
                allNewShareInfos.Add(bondInfoPluginModel);
            }
        }

        /// <summary>
        /// 加载北交所新股或者创业板、深圳主板的在途项目
        /// </summary>
        /// <returns></returns>
        private async Task LoadBJStockAsync()
        {
            // 若支持在途项目，查询创业板、深圳主板的在途项目
            if (IsInTransitProjectSupported)
            {
                // 创建第三方协议新股查询请求
                ThirdBoardNewShareInfoRequest thirdBoardNewShareInfoRequest = new ThirdBoardNewShareInfoRequest(SecuUser);
                // 调用API查询第三方协议新股信息
                Reply<ThirdBoardNewShareInfoResponse> response = await (SecuUser.Api as PTradeApi).QueryThirdBoardNewShareInfo(thirdBoardNewShareInfoRequest);
                // A failure is only logged, and the rows from the first two loads stay in the
                // list.
                if (response.HasError)
                {
                    UcfContext.LogError(string.Format("加载创业板、深圳主板的在途项目失败：{0}", response.ErrorInfo));
                }
                else
                {
                    // Unlike the sub-stock type step, these rows are appended without a duplicate
                    // check, and PublishPrice is taken from IssuePrice.
                    foreach (var newBJShareInfo in response.Result)
                    {
                        NewShareInfo newBJShareInfoPluginModel = new NewShareInfo
                        {
                            ExchangeType = newBJShareInfo.ExchangeType,
                            StockCode = newBJShareInfo.StockCode,
                            StockName = newBJShareInfo.StockName,
                            PublishPrice = newBJShareInfo.IssuePrice,
                            AmountMax = newBJShareInfo.HighAmount,
                        };
                        allNewShareInfos.Add(newBJShareInfoPluginModel);
                    }
                }
            }
        }

        /// <summary>
        /// 按照细分品种加载新股
        /// </summary>
        /// <param name="subStockType">细分品种代码</param>
        /// <returns>新股响应信息</returns>
        private async Task<Reply<NewStockQryResponse>> LoadMainBoardAndSciTechNewStockAsync(string subStockType)
        {
            // This overload sets only SubStockType on a request for the current securities user
            // and returns the API reply as it is, leaving error handling to its callers.
            NewStockQryRequest request = new NewStockQryRequest(SecuUser)
            {
                SubStockType = subStockType
            };
            return await SecuUser.Api.QueryNewStock(request);
        }
    }
}
