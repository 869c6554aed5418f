/*
 * Shows the current strategy template's parameters as a list of text rows. OnOpened subscribes to
 * strategy-change messages and loads at once if a strategy id is set. Refresh and a change to a
 * non-empty id also load, while a change to an empty id clears the list. LoadParams runs the query
 * on a worker task and uses IsIdle with a pending flag, so only one query runs at a time and
 * requests made in the meantime collapse into one rerun. QueryParams makes two template-parameter
 * queries keyed by QuantizationStatic's Reg values rather than by _tradeId, builds the rows off
 * the UI thread and replaces the collection on it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    #region 智能策略编辑界面查看
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("KSAIV1TradeParamsViewModel", typeof(IPlugin))]
    public class KSAIV1TradeParamsViewModel : QueryPlugin
    {
#pragma warning disable IDE0044 // 添加只读修饰符
        /// <summary>
        /// Sentinel: a numeric parameter at or below this value gets no row.
        /// </summary>
        private static readonly decimal InvalidValue = -999999;
#pragma warning restore IDE0044 // 添加只读修饰符
        private string _tradeId;//所选策略 
        /// <summary>
        /// Set when a load is requested while another is running; the completing load checks it and
        /// starts one more.
        /// </summary>
        private bool _reloadPending;
        #region 数据模型
        /// <summary>
        /// 参数列表
        /// </summary>
        public ObservableCollection<ShowParamsData> ShowParams
        {
            get { return GetValue(() => this.ShowParams); }
            set
            {
                SetValue
                (
                    () => this.ShowParams,
                    value
                );
            }
        }

        #endregion



        public KSAIV1TradeParamsViewModel()
        {
            // Created up front, so Clear and Add never run on a null collection.
            ShowParams = new ObservableCollection<ShowParamsData>();
        }
        /// <summary>
        /// 界面打开处理
        /// </summary>
        public override void OnOpened()
        {
            //构造订阅消息


            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXTradeMessage>>().Subscribe(OnTradeChanged);

            this._tradeId = QuantizationStatic.ZALBELIXTradeId;
            if (!string.IsNullOrEmpty(this._tradeId))
            {
                LoadParams();
            }

        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // Refresh goes through the same busy guard as every other load.
            LoadParams();
            await Task.Delay(1);
        }
        #region 策略发生改变

        #region MyRegion
        /// <summary>
        ///策略发生改变执行处理
        /// </summary>
        private void OnTradeChanged(ZALBELIXTradeMessage model)
        {
            // A message for the strategy already shown does not reload the list.
            if (_tradeId == model.TradeId)
            {
                return;
            }

            _tradeId = model.TradeId;
            if (string.IsNullOrEmpty(_tradeId))
            {
                ShowParams.Clear();
            }
            else
            {
                LoadParams();
            }
        }
        #endregion




        /// <summary>
        /// 读取参数
        /// </summary>
        private void LoadParams()
        {
            // Defers a load while one is running. IsIdle is set back to true when the running load ends.
            if (!IsIdle)
            {
                // Any number of requests made during one load result in a single rerun.
                _reloadPending = true;
                return;
            }
            IsIdle = false;
            _reloadPending = false;
            try
            {
                // The continuation runs whether QueryParams succeeds or throws. Handle marks any
                // exception as observed, so a failed query simply ends the load and leaves the
                // previous rows in place.
                Task.Run(QueryParams).ContinueWith(t =>
                {
                    t.Exception?.Handle(e => true);
                    // Resetting IsIdle and checking the pending flag on the UI thread keeps the
                    // rerun on the same thread as the other LoadParams callers.
                    Execute.OnUIThread(() =>
                    {
                        IsIdle = true;
                        if (_reloadPending)
                        {
                            LoadParams();
                        }
                    });
                });
            }
            catch
            {
                // Only catches failures while starting the task; query failures are handled in the
                // continuation.
                IsIdle = true;
            }
        }

        /// <summary>
        /// 执行处理
        /// </summary>
        /// <returns></returns>
        private void QueryParams()
        {
            var rows = new List<ShowParamsData>();

            // The first query reads the buy/sell settings; each field that is present becomes one
            // labelled row.
            var ret = QuantizationStatic.GetApi().TradeTemplateParamsQuery(QuantizationStatic.RegUtcNo, QuantizationStatic.RegTmplateId, "智能选股指令表", null,null);
            if (ret.ErrorNo == 0 && ret.Result != null)
            {
                if (ret.Result.zalbelix_bs_params != null)
                {
                    ZALBELIXTradeBSParamsInfo bs = ret.Result.zalbelix_bs_params;
                    // For example, a ratio of -999999 produces no row, while 0 produces a row
                    // ending in "0%".
                    if (bs.buy_refer_ratio > InvalidValue)
                    {
                        rows.Add(new ShowParamsData("买入条件满足度:" + bs.buy_refer_ratio + "%"));
                    }
                    if (bs.profit_refer_ratio > InvalidValue)
                    {
                        rows.Add(new ShowParamsData("盈利卖出!盈利参考比:" + bs.profit_refer_ratio + "%"));
                    }
                    if (bs.loss_refer_ratio > InvalidValue)
                    {
                        rows.Add(new ShowParamsData("亏损卖出!亏损参考比:" + bs.loss_refer_ratio + "%"));
                    }
                    if (bs.capital_of_transaction > InvalidValue)
                    {
                        rows.Add(new ShowParamsData("交易资金:" + bs.capital_of_transaction + "元"));
                    }
                    if (bs.capital_use_ratio > InvalidValue)
                    {
                        rows.Add(new ShowParamsData("可用资金比:" + bs.capital_use_ratio + "%"));
                    }
                    if (bs.capital_of_per_share > InvalidValue)
                    {
                        rows.Add(new ShowParamsData("每股分配资金:" + bs.capital_of_per_share + "元"));
                    }
                    if (bs.max_position > InvalidValue)
                    {
                        rows.Add(new ShowParamsData("最大持仓股票数:" + bs.max_position + "支"));
                    }
                    // The two flags add a label row only when they equal 1 exactly.
                    if (bs.IPO_flag == 1)
                    {
                        rows.Add(new ShowParamsData("新股"));
                    }
                    if (bs.RR_flag == 1)
                    {
                        rows.Add(new ShowParamsData("反弹"));
                    }
                }

            }
            
            ret = QuantizationStatic.GetApi().TradeTemplateParamsQuery(QuantizationStatic.RegUtcNo, QuantizationStatic.RegTmplateId, "智能选股因子表", null, null);
            if (ret.ErrorNo == 0 && ret.Result != null)
            {

                if (ret.Result.zalbelix_factor_params != null)
                {
                    // Joins the model names after the prefix with commas: models A and B give
                    // "因子:A,B". An empty list still adds a row holding only the prefix.
                    string strFactor = "因子:";
                    foreach (ZALBELIXStrategyAndFactorInfo kv in ret.Result.zalbelix_factor_params)
                    {
                        if (strFactor == "因子:")
                        {
                            strFactor += kv.model;
                        }
                        else
                        {
                            strFactor = strFactor+"," + kv.model;
                        }
                    }
                    rows.Add(new ShowParamsData(strFactor));
                }

            }
            // Rows are replaced as one batch on the UI thread, so the list becomes empty if both
            // queries fail or return nothing.
            Execute.OnUIThread(() =>
            {
                ShowParams.Clear();
                foreach (ShowParamsData row in rows)
                {
                    ShowParams.Add(row);
                }
            });
        }
        #endregion



    }
    #endregion
}
