/*
 * Drives the strategy mall main view: when opened it reads the mall type from system config, picks
 * the trade and chart plugins, loads the strategy list and builds the tabbed query panel. The mall
 * type kept in QuantizationStatic steers all three steps, so OnOpened must set it before
 * RefreshStrategyMallInfos and InitGroupPanel run. In UCRM mode the list is one fixed entry and an
 * extra stock panel is added; otherwise the list comes from the trade API. Row commands open
 * dialogs for the chosen StrategyMallData after checking its template parameters, and adding also
 * refuses a strategy that is already running.
 */
using System;
using System.Linq;
using System.Web;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.HttpRequest;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Under MEF's NonShared policy each import of the "StrategyMallMainViewModel" contract gets
    /// its own instance, so per-view state such as the list and panels is not shared between views.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("StrategyMallMainViewModel", typeof(IPlugin))]
    public class StrategyMallMainViewModel : Plugin
    {
        #region 构造、事件处理
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public StrategyMallMainViewModel()
        {
            // The collection is created once here; RefreshStrategyMallInfos only clears and
            // refills this same instance, so anything bound to it keeps the same object.
            this.StrategyMallDataInfos = new ObservableCollection<StrategyMallData>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // The config entry only overrides the mall type when it exists; with no entry the
            // value already held in QuantizationStatic is kept.
            ConfigItem item = this.Global.SystemConfig.GetItem("StrategyMallType");
            if (item != null)
            {
                QuantizationStatic.StrategyMallType = item.Value;
            }
            //ucrm版就显示优量用户围墙平台,资产管理版显示基金用户围墙平台
            if (QuantizationStatic.StrategyMallType == "UCRM")
            {
                this.StrategyMallTradePlugin = IoC.Get<IPlugin>("StrategyMallTradePlugin");
            }
            else
            {
                this.StrategyMallTradePlugin = IoC.Get<IPlugin>("StrategyMallFundTradePlugin");
            }
            // The detail chart plugin is fetched the same way whatever the mall type is.
            this.StrategyMallDetailChartPlugin =
                IoC.Get<IPlugin>("StrategyMallDetailChartViewModel");

            // Both calls read QuantizationStatic.StrategyMallType, which is why they come after
            // the config value is applied above.
            this.RefreshStrategyMallInfos();
            this.InitGroupPanel();
        }
        #endregion


        #region 属性
        public ObservableCollection<StrategyMallData> StrategyMallDataInfos
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => this.StrategyMallDataInfos); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.SetValue(() => this.StrategyMallDataInfos, value); }
        }

        /// <summary>
        /// Message shown to the user after a refresh: the reply's error text, a no-products notice,
        /// or an empty string when rows were loaded.
        /// </summary>
        public string InfoPrompt
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => this.InfoPrompt); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.SetValue(() => this.InfoPrompt, value); }
        }

        /// <summary>
        ///  交易转换界面
        /// </summary>
        public IPlugin StrategyMallTradePlugin
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => this.StrategyMallTradePlugin); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.SetValue(() => this.StrategyMallTradePlugin, value); }
        }

        /// <summary>
        /// 查询分组窗体
        /// </summary>
        public IQueryGroupPanel QueryGroupPanel
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => this.QueryGroupPanel); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.SetValue(() => this.QueryGroupPanel, value); }
        }

        public IPlugin StrategyMallDetailChartPlugin
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => this.StrategyMallDetailChartPlugin); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.SetValue(() => this.StrategyMallDetailChartPlugin, value); }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Each read of a command property builds a new DelegateCommand bound to the matching
        /// private handler.
        /// </summary>
        public DelegateCommand<StrategyMallData> ExplainCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new DelegateCommand<StrategyMallData>(this.ShowStrategyExplain); }
        }

        public DelegateCommand<StrategyMallData> CreateStrategyCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new DelegateCommand<StrategyMallData>(this.AddStrategy); }
        }

        public DelegateCommand RefreshCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(this.OnRefreshCommand); }
        }

        public DelegateCommand<StrategyMallData> StrategyTemplateCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new DelegateCommand<StrategyMallData>(this.ShowStrategyTemplate); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 显示策略说明
        /// </summary>
        /// <param name="data"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowStrategyExplain(StrategyMallData data)
        {
            // The explain dialog only receives the introduction text of the chosen row.
            StrategyMallExplainViewModel vm =
                IoC.Get<StrategyMallExplainViewModel>("StrategyMallExplainViewModel");
            vm.StrategyIntroduce = data.StrategyIntroduce;
            this.WindowManager.ShowDialog(vm);
        }

        /// <summary>
        /// 创建策略
        /// </summary>
        /// <param name="data"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddStrategy(StrategyMallData data)
        {
            // The running check comes first, so a running strategy is refused before any template
            // query is sent.
            if (IsRunning(data))
            {
                MessageBox.Info("该策略正在运行中，不允许加入", "提示");
                return;
            }
            if (!StrategyTemplateParamsQuery(data))
            {
                return;
            }

            // Mode 0 here and mode 1 in ShowStrategyTemplate are the only difference between the
            // two dialogs opened for a row.
            var vm = new StrategyMallEntrustViewModel(data, 0);
            this.WindowManager.ShowDialog(vm);
        }

        /// <summary>
        /// 策略模板
        /// </summary>
        /// <param name="data"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowStrategyTemplate(StrategyMallData data)
        {
            // Unlike AddStrategy, this path does not check whether the strategy is already
            // running.
            if (!StrategyTemplateParamsQuery(data))
            {
                return;
            }
            var vm = new StrategyMallEntrustViewModel(data, 1);
            this.WindowManager.ShowDialog(vm);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRefreshCommand()
        {
            this.RefreshStrategyMallInfos();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async System.Threading.Tasks.Task<Reply<StratetgyMallMenuResponse>> QueryStrategyMalls()
        {
            // The request is built from the current SecuUser, and the same user's Api sends it.
            StratetgyMallMenuRequest request = new StratetgyMallMenuRequest(this.SecuUser);
            return await this.SecuUser.Api.QueryStrategyMallMenu(request);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private async void RefreshStrategyMallInfos()
        {
            // IsIdle acts as a guard against overlapping refreshes; every return path below must
            // set it back to true, or later refreshes would be ignored.
            if (!this.IsIdle)
                return;
            this.IsIdle = false;

            // The list is cleared before the branch, so a failed or empty query leaves it empty
            // with only InfoPrompt explaining why.
            this.StrategyMallDataInfos.Clear();
            if (QuantizationStatic.StrategyMallType == "UCRM")
            {
                // UCRM mode makes no request and shows this single fixed row marked as authorized.
                StrategyMallData customerData = new StrategyMallData();
                customerData.StrategyKey = "41";
                customerData.StrategyName = "地方股客户名单";
                customerData.StrategyStatus = "已授权";
                customerData.StrategyMark = "";
                customerData.StrategyIntroduce = "";
                this.StrategyMallDataInfos.Add(customerData);
            }
            else
            {
                Reply<StratetgyMallMenuResponse> reply = await this.QueryStrategyMalls();
                if (reply.HasError)
                {
                    this.InfoPrompt = reply.ErrorInfo;
                    this.IsIdle = true;
                    return;
                }
                if (reply.Result.Count == 0)
                {
                    this.InfoPrompt = "你暂未购买任何策略商城产品!";
                    this.IsIdle = true;
                    return;
                }
                this.InfoPrompt = "";
                foreach (var queryData in reply.Result)
                {
                    var data = new StrategyMallData();
                    data.StrategyKey = queryData.StrategyID;
                    data.StrategyName = queryData.StrategyName;
                    // Only status "N" counts as authorized; any other value, including an empty
                    // one, shows as expired and sets IsAuth to false.
                    data.StrategyStatus = (queryData.StrategyStatus == "N") ? "已授权" : "已过期";
                    data.IsAuth = queryData.StrategyStatus == "N";
                    data.StrategyMark = queryData.Remark;
                    data.StrategyIntroduce = queryData.StrategyIntroduce;
                    this.StrategyMallDataInfos.Add(data);
                }
            }
            // The refresh message is only published after a completed load; the error and
            // empty-result returns above skip it.
            this.IsIdle = true;
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallRefreshMessage>>()
                .Publish(new StrategyMallRefreshMessage(true));
        }

        /// <summary>
        /// 判断策略是否正在运行中
        /// 如果要添加策略的话，就要判断要添加的策略中是有已经在运行中的策略
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsRunning(StrategyMallData data)
        {
            bool isRunning = false;
            // The Ex query is tried first and the plain query is only used when it returns a
            // nonzero ErrorNo.
            var result = QuantizationStatic.GetApi().QueryTradeInfosEx("");
            if (result.ErrorNo != 0)
            {
                result = QuantizationStatic.GetApi().QueryTradeInfos("");
            }
            // If both queries fail or return no trade_info, the strategy is treated as not running
            // and AddStrategy goes on.
            if (result.ErrorNo == 0 && result.Result.trade_info != null)
            {
                // Wrapping the key in underscores keeps partial matches out: key "41" matches a
                // name containing "_41_" but not one containing "_141_".
                var strKey = "_" + data.StrategyKey + "_";
                // Only entries with status 0 count as running; a matching name with any other
                // status is ignored.
                var tInfo = result.Result.trade_info.FirstOrDefault(s => s.status == 0 && s.name.Contains(strKey));
                isRunning = (tInfo != null); 
            }
            return isRunning;
        }

        /// <summary>
        /// 策略模板
        /// </summary>
        /// <param name="data"></param>
        /// <returns>查询是否有参数</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool StrategyTemplateParamsQuery(StrategyMallData data)
        {
            // Only ErrorNo is used; the returned StrategyMallInfo payload is not read here.
            QuantizationApiResult<StrategyMallInfo> result = QuantizationStatic.GetApi().StrategyMallTemplateParamsQuery("strategy_mall", "内置", data.StrategyKey, "");
            bool success = result.ErrorNo == 0;
            if (!success)
            {
                // Failure is reported to the user here, so callers just return when this yields
                // false.
                MessageBox.Error(result.ErrorInfo, "提示");
                return success;
            }
            return success;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitGroupPanel()
        {
            // The menu plugin is cast to IQueryGroupPanel, and each tab plugin to IQueryPlugin, so
            // these exports must implement those interfaces or the casts throw.
            this.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("StrategyMallMenuViewModel");
            //策略交易
            var stratetgy = (IQueryPlugin)IoC.Get<IPlugin>("StrategyMallStrategyChart");
            stratetgy.Title = "策略交易";
            stratetgy.ShowRefresh = true;
            // Tabs appear in the order they are added: strategy trade, details, trade, the
            // UCRM-only stock tab, then the basket.
            this.QueryGroupPanel.Panels.Add(stratetgy);
            //策略详情
            var detail = (IQueryPlugin)IoC.Get<IPlugin>("StrategyDetailChart");
            detail.Title = "详情";
            detail.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(detail);
            //交易
            var trade = (IQueryPlugin)IoC.Get<IPlugin>("StrategyMallTradeChart");
            trade.Title = "交易";
            trade.ShowRefresh = false;
            // The trade tab hides rows whose ExchangeType is "8" or "A"; every other row is shown.
            trade.Filter = (o) =>
            {
                var info = o as EntrustQryResponse;
                return info.ExchangeType != "8" && info.ExchangeType != "A";
            };
            this.QueryGroupPanel.Panels.Add(trade);
            //篮子
            IQueryPlugin portfolio;
            // The extra stock tab is added only in UCRM mode; the basket tab below is added in
            // every mode.
            if (QuantizationStatic.StrategyMallType == "UCRM")
            {
                portfolio = (IQueryPlugin)IoC.Get<IPlugin>("StrategyPositionOptionChart");
                portfolio.Title = "优量股票";
                portfolio.ShowRefresh = true;
                this.QueryGroupPanel.Panels.Add(portfolio);
            }
            portfolio = (IQueryPlugin)IoC.Get<IPlugin>("StrategyPositionStockFundChart");
            portfolio.Title = "篮子";
            portfolio.ShowRefresh = true;
            // The basket tab filters position rows by the same two exchange types as the trade
            // tab.
            portfolio.Filter = (o) =>
            {
                var info = o as PositionQryResponse;
                return info.ExchangeType != "8" && info.ExchangeType != "A";
            };
            this.QueryGroupPanel.Panels.Add(portfolio);
            // The strategy trade tab is selected when the panel opens, whatever else was added.
            this.QueryGroupPanel.Select(stratetgy);
        }
        #endregion

    }
}
