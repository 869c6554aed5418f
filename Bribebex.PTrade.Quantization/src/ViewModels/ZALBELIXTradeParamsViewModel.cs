/*
 * Shows the trading-parameter settings for the current trade id as a read-only list of text rows.
 * The trade id is read from QuantizationStatic when the view opens and replaced by
 * ZALBELIXTradeMessage events after that. UpdateUI uses IsIdle to block overlapping loads, then
 * runs two API queries on a worker thread. Their rows are gathered into one new list, which
 * replaces ShowParams on the UI thread. Rows flagged with a DetailsParams value open either the
 * factors dialog or the custom-factor dialog through ViewCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// KSAI交易算法参数设置
    /// </summary>
    [Export("ZALBELIXTradeParamsViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXTradeParamsViewModel : QueryPlugin
    {
        /// <summary>
        /// Each numeric buy/sell field adds its row only when it is greater than this value. A
        /// field equal to it or lower is left out of the list.
        /// </summary>
        private const decimal DefValue = -999999;

        /// <summary>
        /// Written when the view opens and when a message arrives. It is read by ViewCommand and by
        /// the second query, which runs on a worker thread.
        /// </summary>
        private string _tradeId;

        #region Constructor
        public ZALBELIXTradeParamsViewModel()
        {
            // Starts empty, so the view has a list to bind to before the first query finishes.
            ShowParams = new ObservableCollection<ShowParamsDataV2>();
        }

        #endregion

        /// <summary>
        /// 显示出来的参数
        /// </summary>
        public ObservableCollection<ShowParamsDataV2> ShowParams
        {
            get { return GetValue(() => ShowParams); }
            set { SetValue(() => ShowParams, value); }
        }

        /// <summary>
        /// Subscribes before reading the current trade id, so a change published afterwards still
        /// reaches OnZALBELIXTradeChanged.
        /// </summary>
        public override void OnOpened()
        {
            IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<ZALBELIXTradeMessage>>()
                .Subscribe(OnZALBELIXTradeChanged);

            _tradeId = QuantizationStatic.ZALBELIXTradeId;
            // With no trade id, no query runs and the list stays empty until a message brings an
            // id.
            if (!string.IsNullOrEmpty(_tradeId))
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// 定时刷新运营
        /// </summary>
        protected override async Task Refresh()
        {
            // UpdateUI only schedules the load, so this finishes before the queries do. A tick
            // that arrives while a load is still running does nothing, because IsIdle is still
            // false.
            UpdateUI();
            await Task.Delay(1);
        }

        /// <summary>
        /// 参数设置界面
        /// </summary>
        public System.Windows.Input.ICommand ViewCommand
        {
            get
            {
                // A new command is built on each get. Each row passes its own ShowParamsDataV2 as
                // the command parameter.
                return new DelegateCommand<ShowParamsDataV2>((item) =>
                {
                    // "因子" is the DetailsParams of the footer row added in QueryTradeBsParams.
                    // That row opens the factors dialog, passing the trade id and an empty second
                    // value.
                    if (item.DetailsParams == "因子")
                    {
                        IPlugin openNewViewModule = IoC.Get<IPlugin>("ZALBELIXFactorsViewModel");
                        string[] qp = { _tradeId, "" };
                        openNewViewModule.UpdateParam(qp);
                        this.WindowManager.ShowDialog(openNewViewModule, null);
                        return;
                    }

                    // Any other row's DetailsParams holds the comma-joined model names. Split(',')
                    // never returns an empty array, so the length check never returns, and
                    // factorIds[0] is the first model name.
                    string[] factorIds = item.DetailsParams.Split(',');
                    if (factorIds.Length == 0) return;
                    // Any other flagged row opens the custom-factor dialog in edit mode with
                    // renaming turned off. With DetailsParams "a1,b2", StrategyID becomes "a1",
                    // and the full "a1,b2" is passed as the last update parameter.
                    ZALBELIXCustomFactorViewModel cf = IoC.Get<ZALBELIXCustomFactorViewModel>("ZALBELIXCustomFactorViewModel");
                    cf.IsEnableReName = false;
                    cf.IsAdd = false;
                    cf.StrategyID = factorIds[0];
                    cf.StrategyName = "";
                    string[] qqp = { "因子", "ZALBELIX", factorIds[0], _tradeId, "", item.DetailsParams };
                    cf.UpdateParam(qqp);
                    this.WindowManager.ShowDialog(cf, null);
                });
            }
        }

        void UpdateUI()
        {
            // Returns at once while a load is still running, so UI refreshes and trade messages
            // never start a second query.
            if (!this.IsIdle)
                return;

            this.IsIdle = false;
            // This catch only covers scheduling the task. Exceptions thrown inside
            // QueryTradeBsParams are caught in the task and reset IsIdle.
            try
            {
                Task.Run(() =>
            {
                try
                {
                    QueryTradeBsParams();
                }
                catch
                {
                    IsIdle = true;
                }
                });
            }
            catch
            {
                IsIdle = true;
            }
        }

        /// <summary>
        /// 交易标识更新回调
        /// </summary>
        /// <param name="item"></param>
        private void OnZALBELIXTradeChanged(ZALBELIXTradeMessage item)
        {
            // A repeated message for the same id is ignored, so it does not start a new query. Two
            // null ids also count as equal here.
            if (_tradeId == item.TradeId) return;

            _tradeId = item.TradeId;
            // When the id is cleared, the list is emptied directly and no query runs.
            if (string.IsNullOrEmpty(_tradeId))
            {
                ShowParams = new ObservableCollection<ShowParamsDataV2>();
                return;
            }

            UpdateUI();
        }

        void QueryTradeBsParams()
        {
            // This list is filled on a worker thread from Task.Run, and both queries append to the
            // same list. It replaces ShowParams on the UI thread once both queries are done.
            var showParams = new ObservableCollection<ShowParamsDataV2>();
            // If this query fails or returns no buy/sell params, none of its rows are added, but
            // the factor query below still runs.
            var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("zalbelix", "因子", "zalbelix_bs_params", null, null);
            if (result.ErrorNo == 0 && result.Result != null)
            {
                if (result.Result.zalbelix_bs_params != null)
                {
                    var bsParam = result.Result.zalbelix_bs_params;
                    // The trading-hours row needs both the buy time and the sell time.
                    if (!string.IsNullOrEmpty(bsParam.buy_time) && !string.IsNullOrEmpty(bsParam.sell_time))
                    {
                        showParams.Add(new ShowParamsDataV2("交易时段 " + bsParam.buy_time + " 买 " + bsParam.sell_time, false, ""));
                    }
                    // The score row appears when either bound is above DefValue, and it shows both
                    // bounds.
                    if(bsParam.buy_refer_ratio_low > DefValue || bsParam.buy_refer_ratio_high > DefValue)
                    {
                        showParams.Add(new ShowParamsDataV2("开多分数 [" + bsParam.buy_refer_ratio_low + ", " + bsParam.buy_refer_ratio_high + "] 开空分数", false, ""));
                    }
                    if (bsParam.profit_refer_ratio > DefValue)
                    {
                        // Only the reference ratio is checked here. The trade ratio is printed as
                        // it is, and the stop-loss row below works the same way.
                        showParams.Add(new ShowParamsDataV2("止盈参考值 " + bsParam.profit_refer_ratio + " *" + bsParam.profit_trade_ratio + "(交易值)", false, ""));
                    }
                    if (bsParam.loss_refer_ratio > DefValue)
                    {
                        showParams.Add(new ShowParamsDataV2("止损参考值 " + bsParam.loss_refer_ratio + " *" + bsParam.loss_trade_ratio + "(交易值)", false, ""));
                    }
                    if (bsParam.capital_of_transaction > DefValue)
                    {
                        showParams.Add(new ShowParamsDataV2("交易资金 " + bsParam.capital_of_transaction + "(元)", false, ""));
                    }
                    if (bsParam.capital_use_ratio > DefValue)
                    {
                        showParams.Add(new ShowParamsDataV2("可用资金比例 " + bsParam.capital_use_ratio + "%", false, ""));
                    }
                    if (bsParam.capital_of_per_share > DefValue)
                    {
                        showParams.Add(new ShowParamsDataV2("单支股票可用资金 " + bsParam.capital_of_per_share + "(元)", false, ""));
                    }
                    if (bsParam.max_position > DefValue)
                    {
                        showParams.Add(new ShowParamsDataV2("多空持仓之和 " + bsParam.max_position + " 只", false, ""));
                    }
                    // Each of these two flags adds its row only when it is exactly 1.
                    if (bsParam.IPO_flag == 1)
                    {
                        showParams.Add(new ShowParamsDataV2("交易IPO股票", false, ""));
                    }
                    if (bsParam.RR_flag == 1)
                    {
                        showParams.Add(new ShowParamsDataV2("交易回购股票", false, ""));
                    }
                    // Added whenever the buy/sell params are present. It is the only row from this
                    // query marked as clickable, and the factor-list row, if any, comes after it.
                    showParams.Add(new ShowParamsDataV2("因子算法设置: *.*.* 要求因子算法头8位不能相同", true, "因子"));
                 }
            }

            // The second query is filtered by the current trade id, sent under the key "kTradeId".
            IList<KeyValuePair<string, string>> payload = new List<KeyValuePair<string, string>>{
                                                new KeyValuePair<string,string>("kTradeId", _tradeId)
                                            };
            result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("zalbelix", "因子", "zalbelix_factor_params", payload, null);
            if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_factor_params != null)
            {
                string factors = "";
                // Model names are joined with commas. For example, models "a1" and "b2" give
                // "a1,b2", which also becomes the row's DetailsParams.
                foreach (var item2 in result.Result.zalbelix_factor_params)
                {
                    if (factors == "")
                    {
                        factors = item2.model;
                    }
                    else
                    {
                        factors = factors + "," + item2.model;
                    }
                }
                // If there are no models, or every model name is empty, no factor row is added.
                if (factors != "")
                {
                    showParams.Add(new ShowParamsDataV2("因子算法 " + factors, true, factors));
                }
            }
            // The whole list is swapped in at once on the UI thread, so the view never sees a
            // half-filled list.
            Execute.OnUIThread(() => { ShowParams = showParams; });
            // Clearing the busy flag here is what lets the next UpdateUI run. If either query
            // throws, this line is skipped and UpdateUI resets the flag instead.
            IsIdle = true;
        }
    }
}
