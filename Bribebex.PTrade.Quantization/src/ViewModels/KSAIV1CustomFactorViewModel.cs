/*
 * Drives an add-or-edit screen for a named strategy. The strategy is built from two checkable
 * factor lists: trading switches, each stored as 1 or 0, and custom factors, each with optional
 * low and high bounds. OnOpened picks the mode from IsAdd, seeds the lists in add mode and starts
 * a background load. QueryAllData fills the lists from the template parameter API and, in edit
 * mode, refreshes the cached strategy list that enables Previous and Next. The IsIdle flag lets
 * only one load or save run at a time. SaveTemplate first registers or renames the strategy, then
 * writes both factor lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported to MEF under a string contract as an IPlugin; the NonShared policy gives each
    /// import its own instance, so the fields below belong to one open screen.
    /// </summary>
    [Export("KSAIV1CustomFactorViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1CustomFactorViewModel : Plugin
    {
        /// <summary>
        /// Name as last loaded or navigated to. SaveTemplate compares StrategyName against it to
        /// decide whether a rename request is needed.
        /// </summary>
        private string _strategyName;
        /// <summary>
        /// Ordered strategy list that drives Previous and Next navigation; stays null until
        /// QueryCommonStrategyInfo gets a successful reply, and is reused until a requery is
        /// forced.
        /// </summary>
        private List<ZALBELIXCommonStrategyInfo> _commonStrategyList;

        public KSAIV1CustomFactorViewModel()
        {
        }

        /// <summary>
        /// Runs when the screen opens. IsAdd and StrategyName must already be set by the opener,
        /// because both the mode and the rename baseline are read here.
        /// </summary>
        public override void OnOpened()
        {
            // Snapshot the opening name so a later save can tell whether the user edited it.
            _strategyName = StrategyName;
            IsNameChanged = false;

            if (IsAdd)
            {
                TitleName = "新增标准策略";

                // Add mode seeds both lists so the view has rows before the background load
                // returns; the load replaces ExchangeFactor but leaves this CustomFactor list in
                // place.
                ExchangeFactor = new ObservableCollection<ExchangeFactorData>
                {
                    new ExchangeFactorData("CashLimit", "总资金小于当前账户资金"),
                    new ExchangeFactorData("CashRateLimit", "总资金占比小于"),
                    new ExchangeFactorData("PositionLimit", "持仓小于当前账户持仓"),
                    new ExchangeFactorData("PositionRateLimit", "持仓占比小于"),
                    new ExchangeFactorData("CircMktCapLimit", "流通市值小于"),
                    new ExchangeFactorData("ShortSellingSwitch","做空开关"),
                    new ExchangeFactorData("HsgtExchangeSwitch","沪股通（合规）中存在的标的过滤"),
                    new ExchangeFactorData("PrivateAccountSwitch","向私募监管报送后可交易的标的过滤"),
                    new ExchangeFactorData("ST", "ST检测"),
                    new ExchangeFactorData("KCB", "科创板检测"),
                };

                // The third argument differs per factor and is null for the first three; it is
                // passed through to StrategyFactorData unchanged.
                CustomFactor = new ObservableCollection<StrategyFactorData>
                {
                    new StrategyFactorData("Vary_Topn5_rate", "连续上涨且成角度的前5%占比之和", null),
                    new StrategyFactorData("PeReciprocal", "实际滚动12个月市盈率倒数", null),
                    new StrategyFactorData("RevenueGrowthYoy", "归属母公司营业收入TTM同比增长率", null),
                    new StrategyFactorData("EPSYoy", "EPS同比增长率（TTM推算）", "최소값"),
                    new StrategyFactorData("LnCap", "总市值：反映公司规模", "최대값"),
                    new StrategyFactorData("MRNP", "市场风险溢酬^e_{c_t}^m", "最大值"),
                    new StrategyFactorData("CrowdingPoint", "拥挤性（流通市值加权）", "最大值"),
                    new StrategyFactorData("LnHAlpha250adj_std", "原LHAW100 调整 BSPTD 的稳定性", "최소값"),
                    new StrategyFactorData("PublicReturnWeight", "机构长线持有度（size调整）", "最大值"),
                    new StrategyFactorData("RSTR_zscore", "相对强弱", "最小值"),
                    new StrategyFactorData("Diff_vol_ret", "30日最高5个日涨幅的平均值和30日最低5个日跌幅的平均值的差值", "最大值"),
                    new StrategyFactorData("Diff_turnover_ret", "换手率大于 120 日换手率的均值的交易日的日收益的均值与小于的交易日的日收益的均值的差值", "最小值"),
                    new StrategyFactorData("Diff_large_mfd_5", "大单净流入额绝对值最大的5笔流入的流出的均值的差∗∗ ，用左侧均线可以减去近期的波动，避免噪音影响" , "最小值"),
                    new StrategyFactorData("Diff_v_mfd_20", "近期 20 日主力净流入额小于历史20日均线值*使用左侧均值" , "最小值"),
                    new StrategyFactorData("STR_minus", "과거 1년 강세장 시의 베타와 과거 1년 약세장 시의 베타의 차이" , "최소값"),
                    new StrategyFactorData("Diff_template_10", "电子策略-外资版" , "最小值"),
                    new StrategyFactorData("Custom_factor", "自定义因子" , "最小值"),
                };

                // A strategy being added has no place in the saved list yet, so navigation starts
                // disabled; QueryCommonStrategyInfo also returns early in add mode and never
                // enables it.
                IsPreviousEnable = false;
                IsNextEnable = false;
            }
            else
            {
                TitleName = "修改标准策略";
            }
            // Loads in both modes; in add mode only the trading switches are fetched.
            BeginQueryAllData();
        }

        public string TitleName
        {
            get { return GetValue(() => TitleName); }
            set { SetValue(() => TitleName, value); }
        }

        /// <summary>
        /// Chosen by the opener; it selects the add branch in OnOpened, QueryAllData, SaveTemplate
        /// and QueryCommonStrategyInfo.
        /// </summary>
        public bool IsAdd
        {
            get { return GetValue(() => IsAdd); }
            set { SetValue(() => IsAdd, value); }
        }

        /// <summary>
        /// True only when the loaded strategy's content equals the same string SaveTemplate writes
        /// as content, as set by PreviousCommand and NextCommand.
        /// </summary>
        public bool IsEnableReName
        {
            get { return GetValue(() => IsEnableReName); }
            set { SetValue(() => IsEnableReName, value); }
        }

        /// <summary>
        /// Message shown to the user; cleared at the start of each load and filled with the API
        /// error text or an exception message.
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

        public string StrategyID
        {
            get { return GetValue(() => StrategyID); }
            set { SetValue(() => StrategyID, value); }
        }

        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }

        public ObservableCollection<ExchangeFactorData> ExchangeFactor
        {
            get { return GetValue(() => ExchangeFactor); }
            set { SetValue(() => ExchangeFactor, value); }
        }

        public ObservableCollection<StrategyFactorData> CustomFactor
        {
            get { return GetValue(() => CustomFactor); }
            set { SetValue(() => CustomFactor, value); }
        }

        /// <summary>
        /// Header check state for the trading switch list, kept in step by IsChecked1 and pushed
        /// down to the items by IsAllChecked1.
        /// </summary>
        public bool IsSelectedAll1
        {
            get { return GetValue(() => IsSelectedAll1); }
            set { SetValue(() => IsSelectedAll1, value); }
        }

        /// <summary>
        /// Header check state for the custom factor list, the counterpart of IsSelectedAll1 for
        /// CustomFactor.
        /// </summary>
        public bool IsSelectedAll2
        {
            get { return GetValue(() => IsSelectedAll2); }
            set { SetValue(() => IsSelectedAll2, value); }
        }

        public bool IsPreviousEnable
        {
            get { return GetValue(() => IsPreviousEnable); }
            set { SetValue(() => IsPreviousEnable, value); }
        }

        public bool IsNextEnable
        {
            get { return GetValue(() => IsNextEnable); }
            set { SetValue(() => IsNextEnable, value); }
        }

        public bool IsNameChanged
        {
            get { return GetValue(() => IsNameChanged); }
            set { SetValue(() => IsNameChanged, value); }
        }

        /// <summary>
        /// Each get returns a new DelegateCommand wrapping the same lambda, so no command state is
        /// shared between reads.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Refresh is ignored while the title holds the edit-mode value set in
                    // OnOpened, so only the add screen reloads on demand.
                    if (TitleName == "修改标准策略") return;
                    BeginQueryAllData();
                });
            }
        }

        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    BeginSaveTemplate();
                });
            }
        }

        /// <summary>
        /// Moves to the strategy before the current one in _commonStrategyList and reloads its
        /// factors.
        /// </summary>
        public ICommand PreviousCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Both buttons are disabled before the reload starts; QueryCommonStrategyInfo
                    // re-enables them after QueryAllData finishes, which stops a second click from
                    // using a stale position.
                    IsPreviousEnable = false;
                    IsNextEnable = false;

                    // Position comes from matching ids, so the list order from the server decides
                    // what "previous" means.
                    int nIndex = _commonStrategyList.FindIndex(P => P.id == StrategyID);
                    ZALBELIXCommonStrategyInfo previousZalbelixCommonStrategyInfo = _commonStrategyList[nIndex - 1];
                    StrategyID = previousZalbelixCommonStrategyInfo.id;
                    StrategyName = previousZalbelixCommonStrategyInfo.name;
                    // Resetting the baseline means the next save treats the newly loaded name as
                    // unchanged.
                    _strategyName = StrategyName;

                    if (previousZalbelixCommonStrategyInfo.content == "标准策略")
                    {
                        IsEnableReName = true;
                    }
                    else
                    {
                        IsEnableReName = false;
                    }
                    BeginQueryAllData();
                });
            }
        }

        /// <summary>
        /// Mirror of PreviousCommand, stepping to the following entry in _commonStrategyList.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    IsPreviousEnable = false;
                    IsNextEnable = false;

                    int nIndex = _commonStrategyList.FindIndex(P => P.id == StrategyID);
                    // Index + 1 relies on the button being enabled only when StrategyID is not the
                    // last id, as set by QueryCommonStrategyInfo.
                    ZALBELIXCommonStrategyInfo nextZalbelixCommonStrategyInfo = _commonStrategyList[nIndex + 1];

                    StrategyID = nextZalbelixCommonStrategyInfo.id;
                    StrategyName = nextZalbelixCommonStrategyInfo.name;
                    _strategyName = StrategyName;

                    if (nextZalbelixCommonStrategyInfo.content == "标准策略")
                    {
                        IsEnableReName = true;
                    }
                    else
                    {
                        IsEnableReName = false;
                    }
                    BeginQueryAllData();
                });
            }
        }

        /// <summary>
        /// The bool parameter is the new check state of one trading switch row, passed from the
        /// view.
        /// </summary>
        public ICommand IsCheckedCommand1
        {
            get
            {
                return new DelegateCommand<bool>(IsChecked1);
            }
        }

        public ICommand IsCheckedCommand2
        {
            get
            {
                return new DelegateCommand<bool>(IsChecked2);
            }
        }

        /// <summary>
        /// The bool parameter is the new header state; it is applied to every row of the trading
        /// switch list.
        /// </summary>
        public ICommand IsAllCheckedCommand1
        {
            get
            {
                return new DelegateCommand<bool>(IsAllChecked1);
            }
        }

        public ICommand IsAllCheckedCommand2
        {
            get
            {
                return new DelegateCommand<bool>(IsAllChecked2);
            }
        }

        /// <summary>
        /// Keeps the header box in step with one row change. Clearing any row always clears the
        /// header. Checking a row sets the header only if every row is now checked. For example,
        /// with ten switches of which nine were already on, turning on the tenth sets
        /// IsSelectedAll1 to true. The method needs each row's IsChecked to hold the new value
        /// already when the command runs.
        /// </summary>
        private void IsChecked1(bool isChecked)
        {
            if (!isChecked)
            {
                if (IsSelectedAll1 != isChecked)
                {
                    IsSelectedAll1 = isChecked;
                }
            }
            else
            {
                if (IsSelectedAll1 != isChecked)
                {
                    foreach (var exchange in ExchangeFactor)
                    {
                        // One unchecked row is enough to leave the header unchanged.
                        if (!exchange.IsChecked) return;
                    }
                    IsSelectedAll1 = isChecked;
                }
            }
        }

        /// <summary>
        /// Same rule as IsChecked1, applied to CustomFactor and IsSelectedAll2.
        /// </summary>
        private void IsChecked2(bool isChecked)
        {
            if (!isChecked)
            {
                if (IsSelectedAll2 != isChecked)
                {
                    IsSelectedAll2 = isChecked;
                }
            }
            else
            {
                if (IsSelectedAll2 != isChecked)
                {
                    foreach (var strategy in CustomFactor)
                    {
                        if (!strategy.IsChecked) return;
                    }
                    IsSelectedAll2 = isChecked;
                }
            }
        }

        /// <summary>
        /// Pushes the header state to every trading switch; a null list, possible in edit mode
        /// before a successful load, is ignored.
        /// </summary>
        private void IsAllChecked1(bool isChecked)
        {
            if (ExchangeFactor == null) return;

            foreach (var exchange in ExchangeFactor)
            {
                exchange.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Pushes the header state to every custom factor row; a null list is ignored.
        /// </summary>
        private void IsAllChecked2(bool isChecked)
        {
            if (CustomFactor == null) return;

            foreach (var strategy in CustomFactor)
            {
                strategy.IsChecked = isChecked;
            }
        }

        #region 异步
        /// <summary>
        /// Starts QueryAllData on the thread pool. The IsIdle check drops the request while another
        /// load or save is running. The flag is set back by QueryAllData on each of its normal
        /// exits, or by the catch when it throws.
        /// </summary>
        private void BeginQueryAllData()
        {
            if (!IsIdle) return;
            IsIdle = false;
            InfoPrompt = "";

            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        QueryAllData();
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown while loading, including a reflection lookup on a
                        // factor id the reply type lacks, ends up here and frees the screen for
                        // another attempt.
                        InfoPrompt = ex.Message;
                        IsIdle = true;
                    }
                });
            }
            catch (Exception ex)
            {
                InfoPrompt = ex.Message;
                IsIdle = true;
            }
        }

        /// <summary>
        /// Same IsIdle gate as the load. SaveTemplate resets the flag itself at its end.
        /// </summary>
        private void BeginSaveTemplate()
        {
            if (!IsIdle) return;
            IsIdle = false;

            try
            {
                Task.Run(new Action(SaveTemplate));
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "失败");
                IsIdle = true;
            }
        }

        /// <summary>
        /// Runs on a worker thread. It fetches the trading switches, then in edit mode the custom
        /// factor bounds for StrategyID, then the navigation state.
        /// </summary>
        private void QueryAllData()
        {
            //交易因子查询
            var exchangeFactorInfo = QuantizationStatic.GetApi().TradeTemplateParamsQuery(
                QuantizationStatic.Userid,
                QuantizationStatic.DeptID,
                "KSAIV1CustomFactor",
                null,
                "v1"
            );
            // The list is rebuilt only on a successful reply with a switch object; otherwise the
            // current list is kept and the error text is shown.
            if (exchangeFactorInfo.ErrorNo == 0 &&
                exchangeFactorInfo.Result != null &&
                exchangeFactorInfo.Result.zalbelix_common_exchange_factor_v1 != null)
            {
                ExchangeFactor = new ObservableCollection<ExchangeFactorData>
                {
                    new ExchangeFactorData("CashLimit", "总资金小于当前账户资金"),
                    new ExchangeFactorData("CashRateLimit", "总资金占比小于"),
                    new ExchangeFactorData("PositionLimit", "持仓小于当前账户持仓"),
                    new ExchangeFactorData("PositionRateLimit", "持仓占比小于"),
                    new ExchangeFactorData("CircMktCapLimit", "流通市值小于"),
                    new ExchangeFactorData("ShortSellingSwitch","做空开关"),
                    new ExchangeFactorData("HsgtExchangeSwitch","沪股通（合规）中存在的标的过滤"),
                    new ExchangeFactorData("PrivateAccountSwitch","向私募监管报送后可交易的标的过滤"),
                    new ExchangeFactorData("ST", "ST检测"),
                    new ExchangeFactorData("KCB", "科创板检测"),
                };

                bool allChecked = true;
                foreach (var exchange in ExchangeFactor)
                {
                    // Each switch is read by reflection from a property named exactly as its
                    // FactorID, so the ids in the list must match the reply type's property names.
                    // GetProperty returns null for an unknown name and the following GetValue then
                    // throws.
                    var value = exchangeFactorInfo.Result.zalbelix_common_exchange_factor_v1.GetType().GetProperty(exchange.FactorID).GetValue(exchangeFactorInfo.Result.zalbelix_common_exchange_factor_v1);
                    // A missing value leaves the row as constructed and does not count against the
                    // select-all state.
                    if (value != null)
                    {
                        // A stored value of 1 means on; for example 0 gives an unchecked row and
                        // makes allChecked false.
                        exchange.IsChecked = Convert.ToInt32(value) == 1;
                        if (!exchange.IsChecked)
                        {
                            allChecked = false;
                        }
                    }
                }

                IsSelectedAll1 = allChecked;
            }
            else
            {
                InfoPrompt = exchangeFactorInfo.ErrorInfo;
            }


            // Add mode has no saved strategy to read factors or position for, so the load ends
            // after the switches.
            if (IsAdd)
            {
                IsIdle = true;
                return;
            }

            // The custom factor query is scoped to the current strategy by its id.
            IList<KeyValuePair<String, String>> param = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("strategy_id", StrategyID)
            };

            //策略模板策略参数查询
            var strategyFactorInfo = QuantizationStatic.GetApi().TradeTemplateParamsQuery(
                QuantizationStatic.Userid,
                QuantizationStatic.DeptID,
                "KSAIV1CustomFactor",
                param,
                null
            );
            if (strategyFactorInfo.ErrorNo == 0 &&
                strategyFactorInfo.Result != null &&
                strategyFactorInfo.Result.zalbelix_common_custom_factor != null)
            {
                CustomFactor = new ObservableCollection<StrategyFactorData>
                {
                    new StrategyFactorData("Vary_Topn5_rate", "连续上涨且成角度的前5%占比之和", null),
                    new StrategyFactorData("PeReciprocal", "实际滚动12个月市盈率倒数", null),
                    new StrategyFactorData("RevenueGrowthYoy", "归属母公司营业收入TTM同比增长率", null),
                    new StrategyFactorData("EPSYoy", "EPS同比增长率（TTM推算）", "최소값"),
                    new StrategyFactorData("LnCap", "总市值：反映公司规模", "최대값"),
                    new StrategyFactorData("MRNP", "市场风险溢酬^e_{c_t}^m", "最大值"),
                    new StrategyFactorData("CrowdingPoint", "拥挤性（流通市值加权）", "最大值"),
                    new StrategyFactorData("LnHAlpha250adj_std", "原LHAW100 调整 BSPTD 的稳定性", "최소값"),
                    new StrategyFactorData("PublicReturnWeight", "机构长线持有度（size调整）", "最大值"),
                    new StrategyFactorData("RSTR_zscore", "相对强弱", "最小值"),
                    new StrategyFactorData("Diff_vol_ret", "30日最高5个日涨幅的平均值和30日最低5个日跌幅的平均值的差值", "最大值"),
                    new StrategyFactorData("Diff_turnover_ret", "换手率大于 120 日换手率的均值的交易日的日收益的均值与小于的交易日的日收益的均值的差值", "最小值"),
                    new StrategyFactorData("Diff_large_mfd_5", "大单净流入额绝对值最大的5笔流入的流出的均值的差∗∗ ，用左侧均线可以减去近期的波动，避免噪音影响" , "最小值"),
                    new StrategyFactorData("Diff_v_mfd_20", "近期 20 日主力净流入额小于历史20日均线值*使用左侧均值" , "最小值"),
                    new StrategyFactorData("STR_minus", "과거 1년 강세장 시의 베타와 과거 1년 약세장 시의 베타의 차이" , "최소값"),
                    new StrategyFactorData("Diff_template_10", "电子策略-外资版" , "最小值"),
                    new StrategyFactorData("Custom_factor", "自定义因子" , "最小值"),
                };

                bool allChecked = true;
                foreach (var strategy in CustomFactor)
                {
                    // Each custom factor maps to two reflected properties, its FactorID with a
                    // _high or a _low suffix; for example the id RSTR_zscore reads
                    // RSTR_zscore_high and RSTR_zscore_low.
                    var value = strategyFactorInfo.Result.zalbelix_common_custom_factor.GetType().GetProperty(strategy.FactorID + "_high").GetValue(strategyFactorInfo.Result.zalbelix_common_custom_factor);
                    if (value != null)
                    {
                        strategy.HighValue = Convert.ToDecimal(value);
                    }
                    value = strategyFactorInfo.Result.zalbelix_common_custom_factor.GetType().GetProperty(strategy.FactorID + "_low").GetValue(strategyFactorInfo.Result.zalbelix_common_custom_factor);
                    if (value != null)
                    {
                        strategy.LowValue = Convert.ToDecimal(value);
                    }

                    // -999999 marks an unset bound. A row counts as set if either bound is above
                    // it. For example, high 5 and low -999999 gives a checked row with high 5 and
                    // an empty low. A null bound compares false here, so a row whose two values
                    // both came back null ends unchecked.
                    if (strategy.HighValue > -999999 || strategy.LowValue > -999999)
                    {
                        strategy.IsChecked = true;
                        if (strategy.HighValue <= -999999)
                        {
                            strategy.HighValue = null;
                        }
                        if (strategy.LowValue <= -999999)
                        {
                            strategy.LowValue = null;
                        }
                    }
                    else
                    {
                        // Neither bound is usable, so the row is cleared and the header cannot be
                        // all-checked.
                        allChecked = false;
                        strategy.HighValue = null;
                        strategy.LowValue = null;
                        strategy.IsChecked = false;
                    }
                }

                IsSelectedAll2 = allChecked;
            }
            else
            {
                InfoPrompt = strategyFactorInfo.ErrorInfo;
            }

            // Uses the cached list unless none has been loaded yet; navigation is recomputed after
            // every load.
            QueryCommonStrategyInfo(false);

            IsIdle = true;
        }

        /// <summary>
        /// Runs on a worker thread. isSuccess gates the factor writes: in add mode they run only
        /// after the strategy is registered. In edit mode they always run, even if a rename attempt
        /// failed.
        /// </summary>
        private void SaveTemplate()
        {
            bool isSuccess = true;

            if (IsAdd)
            {
                isSuccess = false;

                IList<KeyValuePair<String, String>> param = new List<KeyValuePair<string, string>>();
                param.Add(new KeyValuePair<string, string>("component_name", "KSAIV1CustomFactor"));
                param.Add(new KeyValuePair<string, string>("component_type", "标准策略"));
                // StrategyID and StrategyName come straight from the bound properties; nothing
                // here checks them before sending.
                param.Add(new KeyValuePair<string, string>("strategy_id", StrategyID));
                param.Add(new KeyValuePair<string, string>("strategy_name", StrategyName));
                param.Add(new KeyValuePair<string, string>("content", "标准策略"));

                var strategyInfo = QuantizationStatic.GetApi().TradeTemplateParamsAdd(
                    QuantizationStatic.Userid,
                    QuantizationStatic.DeptID,
                    param
                );
                if (strategyInfo.ErrorNo != 0)
                {
                    MessageBox.Error(strategyInfo.ErrorInfo, "失败");
                }
                else
                {
                    isSuccess = true;
                }
            }
            else
            {
                // A rename request is sent only if the name differs from the baseline recorded at
                // open or navigation.
                if (_strategyName != StrategyName)
                {
                    IList<KeyValuePair<String, String>> param = new List<KeyValuePair<string, string>>();
                    param.Add(new KeyValuePair<string, string>("component_name", "KSAIV1CustomFactor"));
                    param.Add(new KeyValuePair<string, string>("component_type", "标准策略"));
                    param.Add(new KeyValuePair<string, string>("strategy_id", StrategyID));
                    param.Add(new KeyValuePair<string, string>("component","ZALBELIXCommonStrategyTable"));
                    param.Add(new KeyValuePair<string, string>("strategy_name", StrategyName));
                    param.Add(new KeyValuePair<string, string>("content", "标准策略"));

                    var strategyInfo = QuantizationStatic.GetApi().TradeTemplateParamsAdd(
                        QuantizationStatic.Userid,
                        QuantizationStatic.DeptID,
                        param
                    );
                    if (strategyInfo.ErrorNo != 0)
                    {
                        MessageBox.Error(strategyInfo.ErrorInfo, "失败");
                        // On a failed rename the shown name goes back to the baseline, so the
                        // screen matches what is stored.
                        StrategyName = _strategyName;
                    }
                    else
                    {
                        IsNameChanged = true;
                        // A successful rename forces a fresh strategy list, so the cached entry
                        // and the navigation buttons match the new name.
                        QueryCommonStrategyInfo(true);
                    }
                }
            }

            if (isSuccess)
            {
                if (ExchangeFactor != null)
                {
                    // Every switch is sent under its FactorID as "1" or "0", the same encoding
                    // QueryAllData reads back as the check state.
                    IList<KeyValuePair<String, String>> param = new List<KeyValuePair<string, string>>();
                    foreach (var exchange in ExchangeFactor)
                    {
                        param.Add(new KeyValuePair<string, string>(exchange.FactorID, exchange.IsChecked ? "1" : "0"));
                    }

                    //保存交易因子数据
                    var exchangeInfo = QuantizationStatic.GetApi().TradeTemplateParamsAdd(
                        QuantizationStatic.Userid,
                        "KSAIV1CustomFactor",
                        param
                    );
                    if (exchangeInfo.ErrorNo != 0)
                    {
                        isSuccess = false;
                        MessageBox.Error(exchangeInfo.ErrorInfo, "失败");
                    }
                }

                if (CustomFactor != null)
                {
                    // The header pairs name the component and strategy; the factor pairs follow,
                    // two for each row.
                    IList<KeyValuePair<String, String>> param = new List<KeyValuePair<string, string>>();
                    param.Add(new KeyValuePair<string, string>("component_name", "KSAIV1CustomFactor"));
                    param.Add(new KeyValuePair<string, string>("component_type", "标准策略"));
                    param.Add(new KeyValuePair<string, string>("component", "zalbelix_common_custom_factor"));
                    param.Add(new KeyValuePair<string, string>("strategy_id", StrategyID));

                    foreach (var strategy in CustomFactor)
                    {
                        // A checked row sends each bound it has and "None" for an empty one; for
                        // example, RSTR_zscore checked with low 0.5 and no high sends
                        // RSTR_zscore_low=0.5 and RSTR_zscore_high=None.
                        if (strategy.IsChecked)
                        {
                            param.Add(new KeyValuePair<string, string>(strategy.FactorID + "_low", strategy.LowValue.HasValue ? strategy.LowValue.ToString() : "None"));
                            param.Add(new KeyValuePair<string, string>(strategy.FactorID + "_high", strategy.HighValue.HasValue ? strategy.HighValue.ToString() : "None"));
                        }
                        else
                        {
                            // An unchecked row sends "None" for both bounds, whatever values the
                            // row still holds.
                            param.Add(new KeyValuePair<string, string>(strategy.FactorID + "_low", "None"));
                            param.Add(new KeyValuePair<string, string>(strategy.FactorID + "_high", "None"));
                        }
                    }

                    //保存策略参数数据
                    var customFactorInfo = QuantizationStatic.GetApi().TradeTemplateParamsAdd(
                        QuantizationStatic.Userid,
                        QuantizationStatic.DeptID,
                        param
                    );
                    if (customFactorInfo.ErrorNo != 0)
                    {
                        isSuccess = false;
                        MessageBox.Error(customFactorInfo.ErrorInfo, "失败");
                    }
                }

                // Add mode closes the screen after reporting success; edit mode stays open and
                // reports success only when no factor write failed.
                if (IsAdd)
                {
                    MessageBox.Success("保存成功", "恭喜");
                    TryClose();
                }
                else
                {
                    if(isSuccess)
                        MessageBox.Success("修改成功", "恭喜");
                }
            }

            // Frees the screen for the next load or save once all requests have finished.
            IsIdle = true;
        }
        #endregion

        #region 同步
        /// <summary>
        /// Loads the strategy list when none is cached or when reQuery is true, then sets the
        /// Previous and Next buttons from StrategyID's position in it.
        /// </summary>
        private void QueryCommonStrategyInfo(bool reQuery = false)
        {
            if (IsAdd)
                return;

            if (_commonStrategyList == null || reQuery)
            {
                var queryResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery(
                    QuantizationStatic.Userid,
                    QuantizationStatic.DeptID,
                    "ZALBELIXCommonStrategyTable",
                    null,
                    null
                );

                // A failed query keeps any list already cached; with no list at all, both buttons
                // end disabled below.
                if (queryResult.ErrorNo == 0)
                {
                    _commonStrategyList = queryResult.Result.zalbelix_common_strategy_list;
                }
            }

            if (_commonStrategyList == null)
            {
                IsPreviousEnable = false;
                IsNextEnable = false;
                return;
            }

            // With more than one entry, the first id allows only Next, the last only Previous, and
            // any other id both. A single entry or an empty list disables both.
            int count = _commonStrategyList.Count;
            if (count > 1)
            {
                string firstId = _commonStrategyList[0].id;
                string lastId = _commonStrategyList[count - 1].id;

                if (firstId == StrategyID)
                {
                    IsPreviousEnable = false;
                    IsNextEnable = true;
                }
                else if (lastId == StrategyID)
                {
                    IsPreviousEnable = true;
                    IsNextEnable = false;
                }
                else
                {
                    IsPreviousEnable = true;
                    IsNextEnable = true;
                }
            }
            else
            {
                IsPreviousEnable = false;
                IsNextEnable = false;
            }
        }
        #endregion
    }
}
