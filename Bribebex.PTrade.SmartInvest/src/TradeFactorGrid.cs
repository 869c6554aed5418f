/*
 * Shows the trade parameters of the current robot trade session as rows in a templated WPF grid.
 * Each instance subscribes to trade notifications when it is built. When a Trade notification
 * brings a session id different from the last one, the grid clears DataSource and rebuilds it from
 * synchronous API queries, with one view model per row. Composed strategy models list each
 * factor's rows and then the entrust settings; multi-factor models list the strategy name and a
 * risk row. Hyperlink rows carry ModelId and FactorId, which OpenCommand, assigned in
 * OnApplyTemplate, uses to open a parameter dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using QUABERIX.Common.Models;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.SmartInvest
{
    public class TradeFactorGrid : QUABERIX.Core.ComponentBase
    {
        /// <summary>
        /// One grid row, bound through the control template. Each property is stored and raised
        /// through the base class's GetValue/SetValue, keyed by the property expression. Header
        /// rows set only StrategyName. Value rows set ContentValue plus a ContentType, which in
        /// this file is KeyConstant for plain text or KeyHyperlink for model rows that also carry
        /// ModelId and FactorId.
        /// </summary>
        public class TradeFactorViewModel : ViewModelBase
        {
            public string StrategyName
            {
                get { return base.GetValue<string>(() => StrategyName); }
                set
                {
                    base.SetValue<string>(() => StrategyName, value);
                }
            }
            public string FactorId
            {
                get { return base.GetValue<string>(() => FactorId); }
                set
                {
                    base.SetValue<string>(() => FactorId, value);
                }
            }
            public string ContentValue
            {
                get { return base.GetValue<string>(() => ContentValue); }
                set
                {
                    base.SetValue<string>(() => ContentValue, value);
                }
            }
            public string ModelId
            {
                get { return base.GetValue<string>(() => ModelId); }
                set
                {
                    base.SetValue<string>(() => ModelId, value);
                }
            }
            public string ContentType
            {
                get { return base.GetValue<string>(() => ContentType); }
                set
                {
                    base.SetValue<string>(() => ContentType, value);
                }
            }
        }

        /// <summary>
        /// Session id from the last Trade notification. Repeated notifications with the same id are
        /// ignored, and null means no session, which empties the grid.
        /// </summary>
        private string currentSessionID;

        /// <summary>
        /// A reference-type default in PropertyMetadata is one object shared by every instance. The
        /// constructor therefore assigns a fresh collection so each grid fills its own list.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
           "DataSource", typeof(ObservableCollection<TradeFactorViewModel>), typeof(TradeFactorGrid),
           new PropertyMetadata(new ObservableCollection<TradeFactorViewModel>()));

        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<TradeFactorViewModel> DataSource
        {
            get { return (ObservableCollection<TradeFactorViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Has no default value, so it stays null until OnApplyTemplate assigns the command.
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty= DependencyProperty.Register(
          "OpenCommand", typeof(ICommand), typeof(TradeFactorGrid));

        [Browsable(true)]
        [Description("OpenCommand")]
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        /// <summary>
        /// Makes WPF look up the default style keyed by this type, so the grid's template comes
        /// from the theme resources.
        /// </summary>
        static TradeFactorGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TradeFactorGrid), new FrameworkPropertyMetadata(typeof(TradeFactorGrid)));
        }

        /// <summary>
        /// Registers for AIRobotTrade notifications before DataSource is replaced. The callback
        /// only touches DataSource when a notification arrives, so it uses the per-instance
        /// collection.
        /// </summary>
        public TradeFactorGrid()
        {
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, ProcessTradePopup);
            DataSource = new ObservableCollection<TradeFactorViewModel>();
        }

        /// <summary>
        /// Reacts only to AIRobotOperation.Trade and rebuilds only when the session id changes. For
        /// example, "A" then "A" rebuilds once; "A" then null clears the rows; null then null does
        /// nothing.
        /// </summary>
        private void ProcessTradePopup(AIRobotOperation op, object e)
        {
            if (op == AIRobotOperation.Trade)
            {
                // The cast uses `as`, so a payload that is not a string becomes null and is
                // treated as "no session".
                string si = e as string;
                if (currentSessionID!= si)
                {
                    currentSessionID = si;               
                    if (currentSessionID == null)
                    {
                        DataSource.Clear();
                        return;
                    }
                    InitTradeFactorInfo();
                }
            }
        }
        /// <summary>
        /// Builds OpenCommand once the template is applied. The command parameter is the row's view
        /// model, so only rows with a ModelId and FactorId give the dialog something to query.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            OpenCommand = new RelayCommand<TradeFactorViewModel>((vm) =>
            {
                // When IsVisibleStrategyModel is 0, clicking a model link does nothing.
                if(AIRobotContext.IsVisibleStrategyModel==0)
                {
                    return;
                }
                // The dialog's constructor sets popup. When popup is false, the window is closed
                // without being shown.
                bool popup;               
                PopStrategyModelParamSetting setting = new PopStrategyModelParamSetting(vm.ModelId,vm.FactorId, AIRobotOperation.Query, out popup);
                // Setting the owner keeps the modal dialog tied to the main window while it is
                // shown.
                setting.Owner = QUABERIX.Core.QuaberixContext.MainWidow;
                if (popup)
                {
                    setting.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    setting.ShowDialog();
                }
                else
                {
                    setting.Close();
                }
            });

        }
        /// <summary>
        /// Rebuilds every row for currentSessionID. The clear runs first, so a failed query
        /// (ErrorNo not 0) or a factor_type matching neither model constant leaves the grid empty.
        /// Both the trade query and each factor query block the calling thread until they return.
        /// </summary>
        private void InitTradeFactorInfo()
        {
            DataSource.Clear();
            AIRobotApiResult<TradeFactorInfoQuery> t = AIRobotStatic.Api.QueryTradeFactorInfo(currentSessionID);
            if (t.ErrorNo==0)
            {
                if (t.Result.factor_type==AIRobotStatic.COMPOSE_STRATEGY_MODEL)
                {
                    // Empty entries are dropped. For example, "f1;;f2;" gives ["f1","f2"], so
                    // factor_count is 2. A factor whose detail query fails adds no rows and is
                    // skipped without notice.
                    string[] factors = t.Result.factor_id_list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    int factor_count = factors.Count();
                    for (int k=0;k<factor_count;k++)
                    {
                        string factor_id =factors[k];
                        AIRobotApiResult<StrategyFactorDetailInfo> detail_result = AIRobotStatic.Api.QueryStrategyFactor(factor_id);
                        if(detail_result.ErrorNo==0)
                        {
                            // Rows for each factor are appended in list order, directly after the
                            // previous factor's rows.
                            ProcessTradeFactorDetailInfo(detail_result.Result, factor_id);
                        }
                    }
                    // When the list yields no ids, a single default header row stands in for the
                    // factor section.
                    if(factor_count<=0)
                    {
                        TradeFactorViewModel ws = new TradeFactorViewModel();
                        ws.StrategyName = StaticResource.Trade_Default;
                        DataSource.Add(ws);
                    }
                    // The parameter header is added in every composed-model case, after all factor
                    // rows, so the entrust rows below appear under it.
                    TradeFactorViewModel wt = new TradeFactorViewModel();
                    wt.StrategyName = StaticResource.Trade_Parameter;
                    DataSource.Add(wt);
                                        
                    // Each entrust setting gets a row only when it is above default_value_decimal.
                    // Values at or below it are treated as unset. The format string from
                    // StaticResource places the value into the row text.
                    if (t.Result.entrust.buy_refer_ratio>AIRobotStatic.default_value_decimal)
                    {
                        TradeFactorViewModel wp = new TradeFactorViewModel();
                        wp.ContentValue = string.Format(StaticResource.Trade_BuyScale, t.Result.entrust.buy_refer_ratio);
                        wp.ContentType = StaticResource.KeyConstant;
                        DataSource.Add(wp);
                    }

                    if (t.Result.entrust.profit_refer_ratio> AIRobotStatic.default_value_decimal)
                    {
                        TradeFactorViewModel ws = new TradeFactorViewModel();
                        ws.ContentValue = string.Format(StaticResource.Trade_ProfitScale,t.Result.entrust.profit_refer_ratio);
                        ws.ContentType = StaticResource.KeyConstant; ;
                        DataSource.Add(ws);
                    }
                    if (t.Result.entrust.loss_refer_ratio>AIRobotStatic.default_value_decimal)
                    {
                        TradeFactorViewModel wl = new TradeFactorViewModel();
                        wl.ContentValue = string.Format(StaticResource.Trade_LossScale, t.Result.entrust.loss_refer_ratio);
                        wl.ContentType = StaticResource.KeyConstant;
                        DataSource.Add(wl);
                    }
                    if (t.Result.entrust.capital_use_ratio>AIRobotStatic.default_value_decimal)
                    {
                        TradeFactorViewModel wf = new TradeFactorViewModel();
                        wf.ContentValue = string.Format(StaticResource.Trade_FundUtilizationRate, t.Result.entrust.capital_use_ratio);
                        wf.ContentType = StaticResource.KeyConstant;
                        DataSource.Add(wf);
                    }
                    if (t.Result.entrust.capital_of_per_share>AIRobotStatic.default_value_decimal)
                    {
                        TradeFactorViewModel wi = new TradeFactorViewModel();
                        wi.ContentValue = string.Format(StaticResource.Trade_AverageCommunityFund, t.Result.entrust.capital_of_per_share);
                        wi.ContentType = StaticResource.KeyConstant;
                        DataSource.Add(wi);
                    }
                    // Same pattern as above: one row per setting above default_value_decimal,
                    // added in this fixed order.
                    if (t.Result.entrust.max_position > AIRobotStatic.default_value_decimal)
                    {
                        TradeFactorViewModel ws = new TradeFactorViewModel();
                        ws.ContentValue = string.Format(StaticResource.Trade_MaximumPosition, t.Result.entrust.max_position);
                        ws.ContentType = StaticResource.KeyConstant;
                        DataSource.Add(ws);
                    }
                   
                    if (t.Result.entrust.capital_of_transaction > AIRobotStatic.default_value_decimal)
                    {
                        TradeFactorViewModel wj = new TradeFactorViewModel();
                        wj.ContentValue = string.Format(StaticResource.Trade_CapitalIsUsedForEachTransaction, t.Result.entrust.capital_of_transaction);
                        wj.ContentType = StaticResource.KeyConstant;
                        DataSource.Add(wj);

                    }
                    // hold_days is compared against the same decimal default as the ratio fields.
                    if (t.Result.entrust.hold_days > AIRobotStatic.default_value_decimal)
                    {
                        TradeFactorViewModel wj = new TradeFactorViewModel();
                        wj.ContentValue = string.Format(StaticResource.Trade_HoldingPeriodDays, t.Result.entrust.hold_days);
                        wj.ContentType = StaticResource.KeyConstant;
                        DataSource.Add(wj);
                    }
                }
                else if (t.Result.factor_type==AIRobotStatic.MULTI_FACTOR_MODEL)
                {
                    // For multi-factor models, the first row shows the strategy name as its value
                    // under the Trade_StopLoss header text.
                    TradeFactorViewModel wj = new TradeFactorViewModel();
                    wj.StrategyName = StaticResource.Trade_StopLoss;                    
                    wj.ContentValue = t.Result.strategy_name;
                    wj.ContentType = StaticResource.KeyConstant;
                    DataSource.Add(wj);

                    // risk starts as null. Concatenating a string onto null gives just that
                    // string, so the text begins with the first matching flag, with no prefix. For
                    // example, if indus_ma5_up and indus_ma20_up are 1, risk is the Ma5 text
                    // followed by the Ma20 text. af records whether any flag matched.
                    string risk = null;
                    bool af = false;
                    if (t.Result.risk.indus_ma5_up == 1)
                    {
                        risk += StaticResource.Trade_ifIndustryIndexMa5;
                        af = true;
                    }
                    if (t.Result.risk.indus_ma10_up == 1)
                    {
                        risk += StaticResource.Trade_ifIndustryIndexMa10;
                        af = true;
                    }

                    if (t.Result.risk.indus_ma20_up == 1)
                    {
                        risk += StaticResource.Trade_ifIndustryIndexMa20;
                        af = true;
                    }

                    if (t.Result.risk.indus_ma30_up == 1)
                    {
                        risk += StaticResource.Trade_ifIndustryIndexMa30;
                        af = true;
                    }

                    if (t.Result.risk.indus_ma60_up == 1)
                    {
                        risk += StaticResource.Trade_ifIndustryIndexMa60;
                        af = true;
                    }

                    if (t.Result.risk.indus_ma120_up == 1)
                    {
                        risk += StaticResource.Trade_ifIndustryIndexMa120;
                        af = true;
                    }
                    // The risk row is added only when at least one flag equals 1. Any other flag
                    // value adds nothing.
                    if (af)
                    {
                        wj = new TradeFactorViewModel();
                        wj.StrategyName = StaticResource.Trade_RiskManagement;
                        wj.ContentValue = risk;
                        wj.ContentType = StaticResource.KeyConstant;
                        DataSource.Add(wj);
                    }

                }
            }            
        }
        /// <summary>
        /// Appends the rows for one factor: a name header, one hyperlink row per model id, one row
        /// per threshold above the default, then an optional risk row. All rows are added to the
        /// end of DataSource, so the call order in InitTradeFactorInfo decides how they group.
        /// </summary>
        private void ProcessTradeFactorDetailInfo(StrategyFactorDetailInfo factor, string factor_id)
        {
            // A null factor_name skips only the header. The model and threshold rows are still
            // added.
            if(factor.factor_name!=null)
            {
                TradeFactorViewModel wj = new TradeFactorViewModel();
                wj.StrategyName = factor.factor_name;
                DataSource.Add(wj);
            }
            // Each model id becomes a clickable row. It stores both ModelId and the owning
            // factor_id, which OpenCommand passes to the parameter dialog.
            if(factor.model_id_list!=null)
            {
                int id_count = factor.model_id_list.Count;
                for(int k=0;k<id_count;k++)
                {
                    TradeFactorViewModel wx = new TradeFactorViewModel();
                    wx.ModelId = factor.model_id_list[k];
                    // The displayed text is the name AIRobotContext returns for the id, not the
                    // raw id.
                    wx.ContentValue = AIRobotContext.GetModelName(wx.ModelId);
                    wx.FactorId = factor_id;
                    wx.ContentType = StaticResource.KeyHyperlink;
                    DataSource.Add(wx);
                }
            }
            // Each valuation or financial threshold gets a row only when it is above
            // default_value_decimal, in the fixed order below. Low and high bounds are checked
            // separately, so a factor with only one bound gets only one row.
            if (factor.strategy.pb_times_low > AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wp = new TradeFactorViewModel();
                wp.ContentValue = string.Format(StaticResource.Trade_PbLow, factor.strategy.pb_times_low);
                wp.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wp);
            }
            if (factor.strategy.pb_times_high> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel ws = new TradeFactorViewModel();
                ws.ContentValue = string.Format(StaticResource.Trade_PbHigh,factor.strategy.pb_times_high);
                ws.ContentType = StaticResource.KeyConstant; ;
                DataSource.Add(ws);
            }
            if (factor.strategy.pe_times_low> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wl = new TradeFactorViewModel();
                wl.ContentValue = string.Format(StaticResource.Trade_PeLow, factor.strategy.pe_times_low);
                wl.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wl);
            }
            if (factor.strategy.pe_times_high> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wf = new TradeFactorViewModel();
                wf.ContentValue = string.Format(StaticResource.Trade_PeHigh, factor.strategy.pe_times_high);
                wf.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wf);
            }
            if (factor.strategy.total_value_low > AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wi = new TradeFactorViewModel();
                wi.ContentValue = string.Format(StaticResource.Trade_TotalValueLow, factor.strategy.total_value_low);
                wi.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wi);
            }
            if (factor.strategy.total_value_high> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel ws = new TradeFactorViewModel();
                ws.ContentValue = string.Format(StaticResource.Trade_TotalValueHigh, factor.strategy.total_value_high);
                ws.ContentType = StaticResource.KeyConstant;
                DataSource.Add(ws);
            }
            if (factor.strategy.dividend_ratio>AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wj = new TradeFactorViewModel();
                wj.ContentValue = string.Format(StaticResource.Trade_DividendScale, factor.strategy.dividend_ratio);
                wj.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wj);
            }
            if (factor.strategy.transfer_ratio> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wj = new TradeFactorViewModel() ;
                wj.ContentValue = string.Format(StaticResource.Trade_TransferRatio, factor.strategy.transfer_ratio);
                wj.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wj);
            }
            if (factor.strategy.growing_forecast> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wg = new TradeFactorViewModel();
                wg.ContentValue = string.Format(StaticResource.Trade_GrowAheadForecast, factor.strategy.growing_forecast);
                wg.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wg);
            }
            if (factor.strategy.float_value> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wf = new TradeFactorViewModel();
                wf.ContentValue = string.Format(StaticResource.Trade_FloatValue, factor.strategy.float_value);
                wf.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wf);
            }
            // Same threshold rule for the remaining fields down to circulation_low.
            if (factor.strategy.naps> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wn = new TradeFactorViewModel();
                wn.ContentValue = string.Format(StaticResource.Trade_Naps, factor.strategy.naps);
                wn.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wn);
            }
            if (factor.strategy.roe> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wr = new TradeFactorViewModel();
                wr.ContentValue = string.Format(StaticResource.Trade_ReturnOnEquity, factor.strategy.roe);
                wr.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wr);
            }
            if (factor.strategy.circulation> AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wc = new TradeFactorViewModel();
                wc.ContentValue = string.Format(StaticResource.Trade_CirculationValue, factor.strategy.circulation);
                wc.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wc);
            }
            if (factor.strategy.circulation_low > AIRobotStatic.default_value_decimal)
            {
                TradeFactorViewModel wc = new TradeFactorViewModel();
                wc.ContentValue = string.Format(StaticResource.Trade_CirculationValueLow, factor.strategy.circulation_low);
                wc.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wc);
            }
            // Unlike the multi-factor branch, the text here starts with the
            // Trade_ifIndustryIndexMa prefix, followed by each matching period text in ascending
            // order. For example, if only indus_ma60_up is 1, the text is the prefix plus the Ma60
            // text.
            string risk = StaticResource.Trade_ifIndustryIndexMa;
            bool af = false;
            if (factor.risk.indus_ma5_up == 1)
            {
                risk += StaticResource.Trade_ifIndustryIndexMa5;
                af = true;
            }
            if (factor.risk.indus_ma10_up == 1)
            {
                risk += StaticResource.Trade_ifIndustryIndexMa10;
                af = true;
            }

            if (factor.risk.indus_ma20_up == 1)
            {
                risk += StaticResource.Trade_ifIndustryIndexMa20;
                af = true;
            }

            if (factor.risk.indus_ma30_up == 1)
            {
                risk += StaticResource.Trade_ifIndustryIndexMa30;
                af = true;
            }

            if (factor.risk.indus_ma60_up == 1)
            {
                risk += StaticResource.Trade_ifIndustryIndexMa60;
                af = true;
            }

            if (factor.risk.indus_ma120_up == 1)
            {
                risk += StaticResource.Trade_ifIndustryIndexMa120;
                af = true;
            }
            // When no flag is 1, the prefix-only string is dropped and no risk row is added. The
            // row has no StrategyName, so it shows as a value line under the factor's rows.
            if (af)
            {
                TradeFactorViewModel  wj = new TradeFactorViewModel();
                wj.ContentValue = risk;
                wj.ContentType = StaticResource.KeyConstant;
                DataSource.Add(wj);

            }




        }
    }
}
