/*
 * Drives a strategy mall screen. It loads strategy listings from the trading API for the selected
 * tab and marks each row as subscribed or collected by comparing it with separately fetched
 * subscribed and collected lists. It also keeps an unfiltered snapshot so text search can filter
 * locally without another request. Commands open explanation, detail, entrust and QR code dialogs,
 * or call the subscribe and favorite endpoints and flip the matching flag on the row. Loads are
 * gated by IsIdle, and the selected tab's QueryProp, set in OnImportsSatisfied, becomes the
 * request's query flag. OnOpened chooses the trade plugin by mall type, fills the tab list, starts
 * the first load and builds the lower query group panel.
 */
using QUABERIX.Common.Models;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under this contract name; with the NonShared creation policy, each
    /// import through MEF gets its own instance.
    /// </summary>
    [Export("NewStrategyMallMainViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewStrategyMallMainViewModel : Plugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 备份
        /// </summary>
        private List<StrategyMallData> listCopy = new List<StrategyMallData>();

        /// <summary>
        /// 已经订阅
        /// </summary>
        private List<StrategyMallData> subcribeCopy = new List<StrategyMallData>();
        /// <summary>
        /// 已经收藏
        /// </summary>
        private List<StrategyMallData> collectCopy = new List<StrategyMallData>();

        #region 构造方法
        /// <summary>
        /// Creates the collections and resolves the three tab plugins, all from the "queryPanel"
        /// contract. Their titles and QueryProp values are assigned later in OnImportsSatisfied,
        /// and they are added to Plugins only in OnOpened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NewStrategyMallMainViewModel()
        {
            // Both collections must exist before OnOpened adds to Plugins and before ReadAllData
            // or ExcuteMyOrder call Clear on StrategyMallDataInfos.
            StrategyMallDataInfos = new ObservableCollection<StrategyMallData>();
            Plugins = new ObservableCollection<IPlugin>();

            //不同的选项卡
            QuerySubscribe = IoC.Get<IQueryPlugin>("queryPanel");
            // Each tab gets its own IoC lookup, so each one holds whatever object the container
            // returns for that call.
            QueryCollect = IoC.Get<IQueryPlugin>("queryPanel");
            QueryAll = IoC.Get<IQueryPlugin>("queryPanel");
            // The same group value is passed to the entrust query panel and to the query group
            // panel in LoadQueryPanel.
            UpdateGroup(0xCE);
        }
        #endregion

        #region 方法重写
        /// <summary>
        /// Reads the configured mall type before anything else, because both the trade plugin
        /// chosen here and the extra subscribed panel in LoadQueryPanel depend on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            ConfigItem item = Global.SystemConfig.GetItem(ConfigNames.StrategyMallType);
            // When the config item is missing, the existing QuantizationStatic.StrategyMallType
            // value is left as it is.
            if (item != null)
            {
                QuantizationStatic.StrategyMallType = item.Value;
            }
            // For PolicyMall the confirmation plugin is the entrust plugin; for any other mall
            // type it is the trade view model.
            if (QuantizationStatic.StrategyMallType == QuantizationModels.StrategyMallTypes.PolicyMall)
            {
                StrategyMallTradePlugin = IoC.Get<IPlugin>(PluginNames.StrategyMallTradeEntrustPluginName);
            }
            else
            {
                StrategyMallTradePlugin = IoC.Get<IPlugin>("StrategyMallTradeViewModel");
            }
            StrategyMallDetailChartPlugin = IoC.Get<IPlugin>("StrategyMallDetailChartViewModel");
            // The order of these additions is the order in which the tabs appear: all, subscribed,
            // collected.
            Plugins.Add(QueryAll);
            Plugins.Add(QuerySubscribe);
            Plugins.Add(QueryCollect);

            //查询不同的列表
            ReadData();

            // ReadData is async void and returns to this method at its first await, so the panel
            // is built while the first load is still running. With no tab selected yet, that first
            // load is the purchased-strategies query.
            LoadQueryPanel();
        }
        #endregion

        #region 事件处理
        /*订阅消息队列*/
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Only messages that pass FilterMessage reach the handler, and they are delivered on
            // the UI thread, so SelectKey can be set there directly.
            base.EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Subscribe(new Action<PositionDoubleClickMessage>(HandlePositionDoubleClickMessage), new Predicate<PositionDoubleClickMessage>(this.FilterMessage), ThreadOption.UIThread);

        }
        #endregion

        #region 属性
        /// <summary>
        /// 选中串码,查看策略商城列表
        /// </summary>
        public QuoteCode SelectKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Every property here stores its value through the base class's GetValue and
                // SetValue, keyed by the property expression, rather than in a field of this
                // class.
                return base.GetValue<QuoteCode>(() => SelectKey);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<QuoteCode>(() => SelectKey, value);
            }
        }

        /// <summary>
        /// 策略商城的集合
        /// </summary>
        public ObservableCollection<StrategyMallData> StrategyMallDataInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ReadAllData and ExcuteMyOrder clear and refill the current collection in place,
                // while ExcuteSerach replaces it with a new instance through this setter.
                return base.GetValue<ObservableCollection<StrategyMallData>>(() => StrategyMallDataInfos);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<ObservableCollection<StrategyMallData>>(() => StrategyMallDataInfos, value);
            }
        }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string InfoPrompt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Holds the error text from a failed query, the empty-result message, or an empty
                // string after a successful load.
                return base.GetValue<string>(() => InfoPrompt);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => InfoPrompt, value);
            }
        }

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Read by ExcuteSerach and Search. ReadAllData compares it with "" and reapplies
                // the filter after every successful load.
                return base.GetValue<string>(() => SearchText);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => SearchText, value);
            }
        }

        /// <summary>
        /// 查询的标记
        /// </summary>
        public string QueryFlag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => QueryFlag);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => QueryFlag, value);
            }
        }

        /// <summary>
        /// 策略订阅确认窗口
        /// </summary>
        public IPlugin StrategyMallTradePlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Set in OnOpened according to the mall type; the plugin chosen depends on whether
                // the type is PolicyMall.
                return base.GetValue<IPlugin>(() => StrategyMallTradePlugin);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IPlugin>(() => StrategyMallTradePlugin, value);
            }
        }

        /// <summary>
        /// view需要用到的字段
        /// </summary>
        public IQueryGroupPanel QueryGroupPanel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Assigned in LoadQueryPanel from the "queryGroupPanel" plugin, cast to
                // IQueryGroupPanel.
                return base.GetValue<IQueryGroupPanel>(() => QueryGroupPanel);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IQueryGroupPanel>(() => QueryGroupPanel, value);
            }
        }

        /// <summary>
        /// 策略商城的收益图
        /// </summary>
        public IPlugin StrategyMallDetailChartPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Resolved once in OnOpened under the "StrategyMallDetailChartViewModel" name.
                return base.GetValue<IPlugin>(() => StrategyMallDetailChartPlugin);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IPlugin>(() => StrategyMallDetailChartPlugin, value);
            }
        }

        /// <summary>
        /// 全部的查询插件
        /// </summary>
        public IQueryPlugin QueryAll
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Its QueryProp is set to "0" in OnImportsSatisfied, and that value is sent as the
                // query flag when this tab is selected.
                return base.GetValue<IQueryPlugin>(() => QueryAll);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IQueryPlugin>(() => QueryAll, value);
            }
        }

        /// <summary>
        /// 已经订阅的查询插件
        /// </summary>
        public IQueryPlugin QuerySubscribe
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Its QueryProp is "1", the same flag ReadSubscribeData and ExcuteMyOrder send.
                return base.GetValue<IQueryPlugin>(() => QuerySubscribe);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IQueryPlugin>(() => QuerySubscribe, value);
            }
        }

        /// <summary>
        /// 已经收藏的查询插件
        /// </summary>
        public IQueryPlugin QueryCollect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Its QueryProp is "2", the same flag ReadCollectData sends.
                return base.GetValue<IQueryPlugin>(() => QueryCollect);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<IQueryPlugin>(() => QueryCollect, value);
            }
        }

        /// <summary>
        /// 排序的插件
        /// </summary>
        public ObservableCollection<IPlugin> Plugins
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Filled in OnOpened with the three tab plugins; the selected one ends up in
                // Plugin.
                return base.GetValue<ObservableCollection<IPlugin>>(() => Plugins);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<ObservableCollection<IPlugin>>(() => Plugins, value);
            }
        }

        /// <summary>
        /// 查询插件
        /// </summary>
        public IQueryPlugin Plugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<IQueryPlugin>(() => Plugin);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // OnPluginChanged is passed to SetValue, and it reloads only when the new value is
                // non-null. This is what lets ExcuteMyOrder clear the selection without starting a
                // tab load.
                base.SetValue<IQueryPlugin>(() => Plugin, value, new Action(this.OnPluginChanged));
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 策略说明
        /// </summary>
        public DelegateCommand<StrategyMallData> ExplainCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read of a command property builds a new command object that wraps the
                // handler; no command instance is cached.
                return new DelegateCommand<StrategyMallData>(new Action<StrategyMallData>(ExlporeCommand));
            }
        }

        /// <summary>
        /// 创建策略
        /// </summary>
        public DelegateCommand<StrategyMallData> CreateStrategyCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Despite the property name, the handler checks whether the strategy is running
                // and its template parameters, then opens the entrust dialog with 0 as the second
                // argument.
                return new DelegateCommand<StrategyMallData>(new Action<StrategyMallData>(ShowQrCoderWindow));
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Runs the same ReadData path as OnOpened, so the refresh goes to the selected
                // tab, or to purchased strategies when no tab is selected.
                return new DelegateCommand(new Action(ExcuteRefresh));
            }
        }

        /// <summary>
        /// 我购买的策略
        /// </summary>
        public ICommand MyOrderCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ExcuteMyOrder returns at once while another load holds IsIdle false, so repeated
                // clicks are dropped rather than queued.
                return new AsyncCommand(new Func<Task>(ExcuteMyOrder));
            }
        }

        /// <summary>
        /// 订阅
        /// </summary>
        public AsyncCommand<StrategyMallData> SubscribeCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Free strategies toggle the subscription through the API. Paid ones open a QR
                // code or a browser link instead.
                return new AsyncCommand<StrategyMallData>(new Func<StrategyMallData, Task>(ExcuteSubscribeCommand));
            }
        }

        /// <summary>
        /// 收藏
        /// </summary>
        public AsyncCommand<StrategyMallData> ColletcCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Toggles the favorite state according to the row's current IsCollect flag.
                return new AsyncCommand<StrategyMallData>(new Func<StrategyMallData, Task>(ExcuteCollectCommand));
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public DelegateCommand SearchCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Filters listCopy locally; no request is sent.
                return new DelegateCommand(new Action(ExcuteSerach));
            }
        }

        /// <summary>
        /// 详情
        /// </summary>
        public DelegateCommand<StrategyMallData> DetialCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Opens a non-modal detail window whose sections depend on the row's flag strings.
                return new DelegateCommand<StrategyMallData>(new Action<StrategyMallData>(ExcuteDetail));
            }
        }

        /// <summary>
        /// 策略模板
        /// </summary>
        public DelegateCommand<StrategyMallData> StrategyTemplateCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Uses the same entrust dialog as CreateStrategyCommand but passes 1 instead of 0,
                // and it does not check whether the strategy is running.
                return new DelegateCommand<StrategyMallData>(new Action<StrategyMallData>(TemplateEntrustCommand));
            }
        }
        #endregion

        #region 方法
        /*查询数据*/
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ReadData()
        {
            // A running load has set IsIdle to false; a second request is dropped here instead of
            // waiting for the first.
            if (!IsIdle)
                return;
            // A null Plugin means no tab is selected, either at first open or after ExcuteMyOrder
            // cleared it, so the purchased list is loaded. Otherwise the selected tab is queried.
            if (Plugin == null)
                await ExcuteMyOrder();
            else
                await ReadAllData();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            // Stores the quote code from a position double-click message that passed
            // FilterMessage.
            SelectKey = message.QuoteCode;
        }
        /*将返回的策略商城数据赋值到StrategyMallData*/
        [MethodImpl(MethodImplOptions.NoInlining)]
        private StrategyMallData QuantizationParseData(StratetgyMallMenuResponse item)
        {
            // Copies only the response fields. IsSucribe, IsCollect and the backtest figures are
            // left for the callers to fill in.
            StrategyMallData result = new StrategyMallData
            {
                StrategyKey = item.StrategyID,
                StrategyName = item.StrategyName,
                StrategyMark = item.Remark,

                StrategyIntroduce = item.StrategyIntroduce,
                StrategyPayFlag = item.StrategyPayFlag,
                StrategyAuthor = item.StrategyAuthor,
                CreateDate = item.CreateDate,
                NewStrategyStatus = item.NewStrategyStatus,
                StrategyAdjustFlag = item.StrategyAdjustFlag,
                StrategyBacktestFlag = item.StrategyBacktestFlag,

                StrategyContentFlag = item.StrategyContentFlag,
                StrategyForbidFlag = item.StrategyForbidFlag,
                StrategyPositionFlag = item.StrategyPositionFlag,
                StrategyScore = item.StrategyScore,
                StrategySubscribeUrl = item.StrategySubscribeUrl,
                StrategyStatus = item.StrategyStatus,
                StrategySuitFund = item.StrategySuitFund,

                StrategyTag = item.StrategyTag,
                StrategyUnsubscribeUrl = item.StrategyUnsubscribeUrl,
                LinkType = item.LinkType
            };
            return result;
        }
        /*查询已经订阅的*/
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ReadSubscribeData()
        {
            // Flag "1" is the same value given to the subscribed tab's QueryProp, so this fetches
            // the subscribed list through the same menu endpoint.
            StratetgyMallMenuRequest request = new StratetgyMallMenuRequest(SecuUser)
            {
                QueryFlag = "1"
            };
            Reply<StratetgyMallMenuResponse> reply = await SecuUser.Api.QueryStrategyMallMenu(request);
            // On an error the previous subcribeCopy is kept, so the flags reflect the last
            // successful fetch, or nothing if none has succeeded yet.
            if (!reply.HasError)
            {
                // The list is cleared before refilling so that strategies no longer subscribed on
                // the server stop matching.
                subcribeCopy.Clear();
                foreach (StratetgyMallMenuResponse item in reply.Result)
                {
                    StrategyMallData strategyMallData = QuantizationParseData(item);
                    subcribeCopy.Add(strategyMallData);
                }
            }


        }

        /*查询已经收藏的*/
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ReadCollectData()
        {
            // Flag "2" matches the collected tab's QueryProp.
            StratetgyMallMenuRequest request = new StratetgyMallMenuRequest(SecuUser)
            {
                QueryFlag = "2"
            };
            Reply<StratetgyMallMenuResponse> reply = await SecuUser.Api.QueryStrategyMallMenu(request);
            // On an error collectCopy keeps its previous contents, just as subcribeCopy does in
            // ReadSubscribeData.
            if (!reply.HasError)
            {
                collectCopy.Clear();
                foreach (StratetgyMallMenuResponse item in reply.Result)
                {
                    StrategyMallData strategyMallData = QuantizationParseData(item);
                    collectCopy.Add(strategyMallData);
                }

            }
        }

        /// <summary>
        /// 是否已经订阅
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSucribe(StrategyMallData info)
        {
            // Matches by StrategyKey with string equality only; no other field is compared.
            return subcribeCopy.Any(e => e.StrategyKey == info.StrategyKey);
        }

        /// <summary>
        /// 是否已经收藏
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsCollect(StrategyMallData info)
        {
            // Uses the same key-only match as IsSucribe, but against the collected list.
            return collectCopy.Any(e => e.StrategyKey == info.StrategyKey);
        }

        /*查询当前选项卡*/
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<StratetgyMallMenuResponse>> QueryStrategyMallMenu()
        {
            // The flag is the selected tab's QueryProp ("0", "1" or "2"), or null when no tab is
            // selected.
            StratetgyMallMenuRequest request = new StratetgyMallMenuRequest(SecuUser)
            {
                QueryFlag = Plugin?.QueryProp
            };
            Reply<StratetgyMallMenuResponse> reply = await SecuUser.Api.QueryStrategyMallMenu(request);
            return reply;
        }

        /*查询列表*/
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ReadAllData()
        {
            // Marks a load as running. Each return path below sets IsIdle back to true.
            IsIdle = false;
            // The subscribed and collected lists are fetched first, one after the other, so the
            // lookups in the loop below see fresh data.
            await ReadSubscribeData();
            await ReadCollectData();
            // Rows are cleared before the tab query, so after an error or an empty result the grid
            // is empty and only InfoPrompt explains why.
            StrategyMallDataInfos.Clear();
            Reply<StratetgyMallMenuResponse> reply = await QueryStrategyMallMenu();
            if (reply.HasError)
            {
                InfoPrompt = reply.ErrorInfo;
                IsIdle = true;
                return;
            }
            // An empty result stops here, before listCopy is replaced and before the refresh
            // message is published.
            if (reply.Result.Count == 0)
            {
                InfoPrompt = "暂无策略数据";
                IsIdle = true;
                return;
            }
            InfoPrompt = "";
            foreach (StratetgyMallMenuResponse item in reply.Result)
            {
                StrategyMallData strategyMallData = QuantizationParseData(item);
                strategyMallData.IsSucribe = IsSucribe(strategyMallData);
                strategyMallData.IsCollect = IsCollect(strategyMallData);
                // Only rows with backtest flag "1" get summary figures. Each such row triggers one
                // synchronous API call inside this loop.
                if (strategyMallData.StrategyBacktestFlag == "1")
                    GetStrategyMallData(strategyMallData);

                StrategyMallDataInfos.Add(strategyMallData);
            }
            // The snapshot is taken before any filtering, so later searches always start from the
            // full result of this load.
            listCopy = StrategyMallDataInfos.ToList();
            // A null SearchText also passes this check; ExcuteSerach then treats it as empty and
            // shows the full listCopy.
            if (SearchText != "")
            {
                ExcuteSerach();
            }
            IsIdle = true;
            // The refresh message is published only after a non-empty, successful load.
            IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<StrategyMallRefreshMessage>>().Publish(new StrategyMallRefreshMessage(true));
        }

        /// <summary>
        /// 创建策略
        /// </summary>
        /// <param name="data"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowQrCoderWindow(StrategyMallData data)
        {
            // Strategies that are currently running are refused here before any template query is
            // made.
            if (IsRunning(data))
            {
                MessageBox.Info("运行中的策略不能进行调仓操作。", "提示");
                return;
            }

            // A failed template parameter query has already shown its error dialog, so this method
            // simply stops.
            if (!GetStrategyMallTemplateParamsQuery(data))
                return;
            StrategyMallEntrustViewModel viewModel = new StrategyMallEntrustViewModel(data, 0);
            WindowManager.ShowDialog(viewModel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExlporeCommand(StrategyMallData data)
        {
            // The explain view model comes from the container by name, and only its introduction
            // text is set before it is shown modally.
            StrategyMallExplainViewModel viewModel = IoC.Get<StrategyMallExplainViewModel>(QuantizationModels.StrategyMallExplain);
            viewModel.StrategyIntroduce = data.StrategyIntroduce;
            WindowManager.ShowDialog(viewModel);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TemplateEntrustCommand(StrategyMallData data)
        {
            // Only the template parameter check guards this path.
            if (!GetStrategyMallTemplateParamsQuery(data))
                return;
            StrategyMallEntrustViewModel viewModel = new StrategyMallEntrustViewModel(data, 1);
            WindowManager.ShowDialog(viewModel);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExcuteRefresh()
        {
            // Shares the IsIdle guard and the tab routing of ReadData.
            ReadData();
        }

        /// <summary>
        /// 我购买的策略
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ExcuteMyOrder()
        {
            // Checked before anything else, so a purchase list request made during another load
            // does nothing.
            if (!IsIdle)
                return;
            // IsIdle is set to false before Plugin is cleared, so even if the property change led
            // to ReadData, that call would return at its guard.
            IsIdle = false;

            // Clears the tab selection, so the next refresh routes back here. OnPluginChanged
            // ignores the null value.
            Plugin = null;

            StratetgyMallMenuRequest request = new StratetgyMallMenuRequest(SecuUser)
            {
                QueryFlag = "1"
            };
            // Uses flag "1", then keeps only the paid entries below. For example, three subscribed
            // strategies with pay flags "0", "1" and "1" give two rows.
            Reply<StratetgyMallMenuResponse> reply = await SecuUser.Api.QueryStrategyMallMenu(request);
            // The rows are cleared only after the reply arrives, so the old list stays visible
            // while the request is pending.
            StrategyMallDataInfos.Clear();
            if (!reply.HasError)
            {
                foreach (StratetgyMallMenuResponse item in reply.Result)
                {
                    StrategyMallData strategyMallData = QuantizationParseData(item);
                    if (item.StrategyPayFlag == "1")    //策略订阅是否付费：0不付费,1付费
                    {
                        // As in ReadAllData, only rows with backtest flag "1" fetch summary
                        // figures. IsSucribe and IsCollect are not set for these rows.
                        if (item.StrategyBacktestFlag == "1")
                            GetStrategyMallData(strategyMallData);

                        StrategyMallDataInfos.Add(strategyMallData);
                    }
                }
                // listCopy is replaced only on success; after an error it keeps the previous
                // snapshot.
                listCopy = StrategyMallDataInfos.ToList();
            }

            IsIdle = true;
        }

        /// <summary>
        /// 策略商城订阅
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ExcuteSubscribeCommand(StrategyMallData data)
        {
            // Pay flag "0" means free, so the subscription is toggled through the API. Any other
            // value is handled as paid.
            if (data.StrategyPayFlag == "0")
            {
                if (data.IsSucribe)
                    await Unsubscribe(data);
                else
                    await Subscribe(data);
            }
            else
            {
                // For paid strategies, LinkType "0" shows a QR code dialog; any other LinkType
                // opens the subscribe URL in a browser.
                if (data.LinkType == "0")
                {
                    // The QR image and the dialog are WPF objects, so they are created through
                    // Execute.OnUIThread.
                    Execute.OnUIThread(() =>
                    {
                        OpenExplainPage(data);
                    });
                }
                else
                {
                    // Always uses the subscribe URL, whereas OpenExplainPage switches to the
                    // unsubscribe URL when the row is already subscribed.
                    OpenLinkPage(data.StrategySubscribeUrl);
                }
            }
        }

        /// <summary>
        /// 打开链接，跳转浏览器
        /// </summary>
        /// <param name="url"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage(string url)
        {
            try
            {
                // UseShellExecute set to true lets the operating system open the URL with its
                // default handler instead of treating it as an executable path.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // A failure is shown to the user and logged, and nothing is thrown to the command.
                MessageBox.Info($"打开链接失败，请检查是否存在默认浏览器,{ex.Message}", "提示");
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// 跳转二维码
        /// </summary>
        /// <param name="data"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenExplainPage(StrategyMallData data)
        {
            //这里打开二维码页面
            string url = data.IsSucribe ? data.StrategyUnsubscribeUrl : data.StrategySubscribeUrl;

            // The URL chosen just above becomes the QR content, and the window title follows the
            // same IsSucribe choice.
            BitmapImage image = GenerateQRCode(url);
            ShowQRCoderViewModel viewModel = new ShowQRCoderViewModel
            {
                WindowTitle = data.IsSucribe ? "退订" : "订阅",
                QRCodeImage = image
            };
            WindowManager.ShowDialog(viewModel);
        }


        /// <summary>
        /// 生成二维码图片
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        BitmapImage GenerateQRCode(string text)
        {
            // Encodes the text at error correction level Q and renders it at 20 pixels per module,
            // then turns it into a PNG in memory for WPF.
            using (var qrGenerator = new QRCoder.QRCodeGenerator())
            {
                using (var qrCodeData = qrGenerator.CreateQrCode(text, QRCoder.QRCodeGenerator.ECCLevel.Q))
                {
                    using (var qrCode = new QRCoder.QRCode(qrCodeData))
                    {
                        using (var qrCodeImage = qrCode.GetGraphic(20))  // 20是像素大小
                        {
                            using (var stream = new System.IO.MemoryStream())
                            {
                                qrCodeImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                                stream.Position = 0;         // 一定要将Stream的当前位置调到0（第0位），否则BitmapImage将不会从Stream的
                                                             // 当前位置读取Stream，从而无法读出图案
                                var BI = new BitmapImage();  // 实现BitmapImage类
                                BI.BeginInit();
                                // OnLoad makes BitmapImage decode the whole stream during EndInit,
                                // so the image stays usable after the using blocks dispose the
                                // stream on return.
                                BI.CacheOption = BitmapCacheOption.OnLoad;
                                BI.StreamSource = stream; // 将Stream传给BitmapImage
                                BI.EndInit();
                                return BI;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 策略商城订阅操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task Subscribe(StrategyMallData data)
        {
            // Status '0' requests a subscription; Unsubscribe sends '1' to the same endpoint.
            StratetgySubscribeRequest request = new StratetgySubscribeRequest(SecuUser)
            {
                MarkStrategyId = data.StrategyKey,
                Status = '0'
            };
            Reply<StratetgySubscribeResponse> reply = await SecuUser.Api.StratetgySubscribe(request);
            // On failure the row's IsSucribe flag is left unchanged.
            if (reply.HasError)
                MessageBox.Info($"调用接口订阅策略失败,{reply.ErrorInfo}", "提示");
            else
            {
                MessageBox.Info("调用接口订阅策略成功", "提示");
                // Only the row is updated here; subcribeCopy changes on the next ReadAllData.
                data.IsSucribe = true;
            }
        }

        /// <summary>
        /// 策略商城退订
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task Unsubscribe(StrategyMallData data)
        {
            StratetgySubscribeRequest request = new StratetgySubscribeRequest(SecuUser)
            {
                MarkStrategyId = data.StrategyKey,
                Status = '1'   // 表示退订
            };
            // Uses the same endpoint as Subscribe, distinguished only by the Status character.
            Reply<StratetgySubscribeResponse> reply = await SecuUser.Api.StratetgySubscribe(request);
            if (reply.HasError)
                MessageBox.Info($"调用接口退订策略失败,{reply.ErrorInfo}", "提示");
            else
            {
                MessageBox.Info("调用接口退订策略成功", "提示");
                // As with Subscribe, subcribeCopy is not touched, so IsSucribe on other freshly
                // built rows follows the last fetched list.
                data.IsSucribe = false;
            }

        }

        /// <summary>
        /// 策略商城收藏
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task ExcuteCollectCommand(StrategyMallData data)
        {
            // The direction follows the row's current IsCollect flag, which Collect and
            // CancelCollect flip only when the call succeeds.
            if (data.IsCollect)
                await CancelCollect(data);
            else
                await Collect(data);
        }

        /// <summary>
        /// 搜索
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExcuteSerach()
        {
            // A null or empty text restores the whole snapshot from the last successful load.
            if (string.IsNullOrEmpty(SearchText))
            {
                StrategyMallDataInfos = new ObservableCollection<StrategyMallData>(listCopy);
            }
            else
            {
                // string.Contains is ordinal and case-sensitive. For example, "abc" matches a name
                // "xabcy" but not "ABC".
                List<StrategyMallData> listMall=listCopy.Where(s => Search(s) == true).ToList();
                StrategyMallDataInfos = new ObservableCollection<StrategyMallData>(listMall);
            }
        }

        /// <summary>
        /// 策略详情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExcuteDetail(StrategyMallData data)
        {
            // Each section is shown only when its flag string is "1", and the strategy key is
            // passed as the backtest id.
            NewStrategyDetailViewModel viewModel = new NewStrategyDetailViewModel
            {
                IsShowStrategyBacktest = data.StrategyBacktestFlag == "1",
                IsShowStrategyPosition = data.StrategyPositionFlag == "1",
                IsShowStrategyAdjustFlag = data.StrategyAdjustFlag == "1",
                BackTestID = data.StrategyKey
            };
            // Shown as a separate window rather than a modal dialog.
            WindowManager.ShowWindow(viewModel, null, false, true);
        }

        /// <summary>
        /// 策略商城收藏
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task Collect(StrategyMallData data)
        {
            // Status '0' adds a favorite; CancelCollect sends '1' to the same endpoint.
            StratetgyFavoriteRequest request = new StratetgyFavoriteRequest(SecuUser)
            {
                MarkStrategyId = data.StrategyKey,
                Status = '0'
            };
            Reply<StratetgyFavoriteResponse> reply = await SecuUser.Api.StratetgyFavorite(request);
            if (reply.HasError)
                MessageBox.Info($"收藏策略失败,{reply.ErrorInfo}", "提示");
            else
            {
                MessageBox.Info("收藏策略成功", "提示");
                // Only the row flag changes here; collectCopy is refreshed on the next
                // ReadAllData.
                data.IsCollect = true;
            }
        }

        /// <summary>
        /// 取消收藏
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task CancelCollect(StrategyMallData data)
        {
            // Removes the favorite through the same endpoint as Collect.
            StratetgyFavoriteRequest request = new StratetgyFavoriteRequest(SecuUser)
            {
                MarkStrategyId = data.StrategyKey,
                Status = '1'   // 表示取消收藏
            };
            Reply<StratetgyFavoriteResponse> reply = await SecuUser.Api.StratetgyFavorite(request);
            if (reply.HasError)
                MessageBox.Info($"取消收藏失败,{reply.ErrorInfo}", "提示");
            else
            {
                MessageBox.Info("取消收藏成功", "提示");
                // On success the flag is cleared so the next ColletcCommand click calls Collect
                // again.
                data.IsCollect = false;
            }

        }

        /// <summary>
        /// 策略回测
        /// </summary>
        /// <param name="item"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetStrategyMallData(StrategyMallData item)
        {
            // A synchronous API call made from the row loops in ReadAllData and ExcuteMyOrder. It
            // fetches the backtest summary for one strategy key.
            QuantizationApiResult<TemplateBackTestSummaryInfo> result = QuantizationStatic.GetApi().TemplateGetBacktestSummaryQuery(item.StrategyKey);
            if (result.ErrorNo == 0 && result != null)
            {
                // The summary values are cast to double before they are stored on the row; the end
                // date is copied as it is.
                item.AlgorithmPeriodReturn = (double)result.Result.algorithm_period_return;
                item.BenchmarkPeriodReturn = (double)result.Result.benchmark_period_return;
                item.MaxDrawdown = (double)result.Result.max_drawdown;
                item.AnnualizedReturn = (double)result.Result.annualized_return;
                item.EndDate = result.Result.end_date;
            }
        }
        /// <summary>
        /// 判断订阅的策略是否正在运行
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRunning(StrategyMallData data)
        {
            // Reports whether a trade named after this strategy is currently running.
            bool result = false;
            // 运行中的策略  已停止的策略
            QuantizationApiResult<QuantizationTradeListInfo> reply = QuantizationStatic.GetApi().QueryTradeInfosEx(QuantizationModels.TradeStatus_Running);
            if (reply.ErrorNo != 0)
            {
                // If the running-trades query fails, it falls back to QueryTradeInfos with an
                // empty argument.
                reply = QuantizationStatic.GetApi().QueryTradeInfos("");
            }

            // 正常使用-有查询到内容
            if (reply.ErrorNo == 0 && reply.Result.trade_info != null)
            {
                // The key is wrapped in "(" on both sides, so key "12" matches a name containing
                // "(12(" but not one containing "(123(".
                string strKey = "(" + data.StrategyKey + "(";
                // A trade counts only when its status is non-null and equal to 0 and its name
                // contains the wrapped key.
                QuantizationTradeInfo retVal = reply.Result.trade_info.FirstOrDefault(s => ((s.status != null && s.status == 0) && (s.name.Contains(strKey))));
                if (retVal != null)
                {
                    result = true;
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetStrategyMallTemplateParamsQuery(StrategyMallData data)
        {
            // Queries the "NecessaryParams" template parameters for this strategy. A nonzero
            // ErrorNo shows the API error and returns false, which stops both entrust paths.
            QuantizationApiResult<StrategyMallInfo> response = QuantizationStatic.GetApi().StrategyMallTemplateParamsQuery("NecessaryParams", "", data.StrategyKey, QuantizationModels.TradeStatus_Running);
            bool result = response.ErrorNo == 0;
            if (!result)
            {
                MessageBox.Error(response.ErrorInfo, "错误");
            }
            return result;
        }

        /// <summary>
        /// MEF calls this after imports are satisfied. The QueryProp values set here ("1", "2" and
        /// "0") become the QueryFlag of each tab's menu query.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnImportsSatisfied()
        {
            QuerySubscribe.Title = "已经订阅";
            QuerySubscribe.QueryProp = "1";
            QueryCollect.Title = "已经收藏";
            QueryCollect.QueryProp = "2";
            QueryAll.Title = "全部";
            QueryAll.QueryProp = "0";
        }

        /// <summary>
        /// 加载查询面板
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadQueryPanel()
        {
            // Builds the lower panel group from the "queryGroupPanel" plugin, adding one query
            // panel per section in display order.
            QueryGroupPanel = IoC.Get<IPlugin>("queryGroupPanel") as IQueryGroupPanel;

            IQueryPlugin strategyMallMyOrder = IoC.Get<IPlugin>("queryPanel") as IQueryPlugin;
            strategyMallMyOrder.Title = "我购买的策略";
            strategyMallMyOrder.ShowRefresh = true;
            QueryGroupPanel.Panels.Add(strategyMallMyOrder);

            IQueryPlugin strategyMallCreateStrategy = IoC.Get<IPlugin>("queryPanel") as IQueryPlugin;
            strategyMallCreateStrategy.Title = "创建策略";
            strategyMallCreateStrategy.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(strategyMallCreateStrategy);

            IQueryPlugin strategyMallTemplateUpwards = IoC.Get<IPlugin>("queryPanel") as IQueryPlugin;
            strategyMallTemplateUpwards.Title = "我的上传";
            strategyMallTemplateUpwards.ShowRefresh = false;
            // Rows in this panel are cast to EntrustQryResponse, and rows whose ExchangeType is
            // "ls" or "GP10" are hidden.
            strategyMallTemplateUpwards.Filter = o =>
            {
                EntrustQryResponse item = o as EntrustQryResponse;
                return item.ExchangeType != "ls" && item.ExchangeType != "GP10";
            };
            QueryGroupPanel.Panels.Add(strategyMallTemplateUpwards);


            // The subscribed panel is added only for PolicyMall, which relies on OnOpened having
            // read the mall type before calling this method.
            if (QuantizationStatic.StrategyMallType == QuantizationModels.StrategyMallTypes.PolicyMall)
            {
                IQueryPlugin strategyMallSubscribed = IoC.Get<IPlugin>("queryPanel") as IQueryPlugin;
                strategyMallSubscribed.Title = "已经订阅";
                strategyMallSubscribed.ShowRefresh = true;
                QueryGroupPanel.Panels.Add(strategyMallSubscribed);
            }

            IQueryPlugin entrustQuery = IoC.Get<IPlugin>("queryPanel") as IQueryPlugin;
            entrustQuery.Title = "委托";
            entrustQuery.ShowRefresh = true;
            // Receives the same group value as the constructor's UpdateGroup call and the group
            // panel below.
            entrustQuery.UpdateGroup(0xCE);
            // Same exclusion as the upload panel; rows here are cast to EntrustQryResponse.
            entrustQuery.Filter = o =>
            {
                EntrustQryResponse item = o as EntrustQryResponse;
                return item.ExchangeType != "ls" && item.ExchangeType != "GP10";
            };
            QueryGroupPanel.Panels.Add(entrustQuery);

            IQueryPlugin positionQuery = IoC.Get<IPlugin>("queryPanel") as IQueryPlugin;
            positionQuery.Title = "持仓";
            positionQuery.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(positionQuery);

            IQueryPlugin tradeQuery = IoC.Get<IPlugin>("queryPanel") as IQueryPlugin;
            tradeQuery.Title = "成交";
            tradeQuery.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(tradeQuery);

            // The purchased-strategies panel is selected first, then the group update is applied
            // to the whole panel group.
            QueryGroupPanel.Select(strategyMallMyOrder);
            QueryGroupPanel.UpdateGroup(0xCE);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPluginChanged()
        {
            // Null is skipped so that ExcuteMyOrder can clear the selection without starting a tab
            // load; any non-null tab goes through the IsIdle guard in ReadData.
            if (Plugin != null)
            {
                ReadData();
            }
        }

        /// <summary>
        /// 查询方法
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Search(StrategyMallData s)
        {
            // A row matches when any of the key, name, introduction or author contains SearchText.
            // Null fields are skipped rather than treated as non-matching errors.
            if ((s.StrategyKey != null && s.StrategyKey.Contains(SearchText))
                || (s.StrategyName != null && s.StrategyName.Contains(SearchText))
                || (s.StrategyIntroduce != null && s.StrategyIntroduce.Contains(SearchText))
                || (s.StrategyAuthor != null && s.StrategyAuthor.Contains(SearchText)))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
