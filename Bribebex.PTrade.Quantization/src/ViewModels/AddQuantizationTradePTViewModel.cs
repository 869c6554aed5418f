/*
 * Backs a dialog that creates a quantization trade from a business type, a strategy and one or two
 * trade units. OnOpened loads frequency labels from system config, finds the dialog's combo boxes
 * and text blocks in the view tree by name, and fetches stock and future trade units and the
 * user's strategies from the API. It then fills the business types and selects the first one,
 * which runs SelectionChanged to show the matching trade unit combos and list the strategies of
 * that type. OK runs CheckError, which validates the fields in order, submits AddTrade and closes
 * the dialog with true only when the call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Bribebex.PTrade.Quantization.Models;
using System.ComponentModel.Composition;
using QUABERIX.Core;
using Bribebex.PTrade.Quantization.HttpRequest;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 新建交易 ViewModel
    /// </summary>
    [Export("AddQuantizationTradePTViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AddQuantizationTradePTViewModel : Plugin
    {
        /// <summary>
        /// Strategies returned by QueryStrategyInfos; stays null when that query reports an error,
        /// and the loops in SelectionChanged and CheckError then skip it.
        /// </summary>
        List<QuantizationStrategy> strategyInfoList;
        ComboBox cmbStrategyList;
        ComboBox cmbBusinessType;
        ComboBox cmbStockTradeUnitList;
        ComboBox cmbFutureTradeUnitList;
        TextBlock TextTradeUnitList;
        TextBlock TextFutureTradeUnitList;
        /// <summary>
        /// Maps a strategy frequency key to its display name, taken from the Trade_Frequency config
        /// item.
        /// </summary>
        Dictionary<string, string> dictionaryFrequency;

        public AddQuantizationTradePTViewModel()
            : base()
        {
        }

        public override void OnOpened()
        {
            // The lookups below run in this order because FindCmbBusinessTypeList calls
            // SelectionChanged, which uses the trade unit controls, strategyInfoList and
            // dictionaryFrequency that the earlier steps set up.
            base.OnOpened();
            dictionaryFrequency = new Dictionary<string, string>();
            ConfigItem item = this.Global.SystemConfig.GetItem("Trade_Frequency");
            if (item != null)
            {
                foreach (ConfigItem subItem in item.Items)
                {
                    // Dictionary.Add throws on a repeated key, so each subitem key under
                    // Trade_Frequency must be unique.
                    dictionaryFrequency.Add(subItem.Key, subItem.Name);
                }
            }
            FindCmbStockTradeUnitList();
            FindCmbStrategyList();
            FindCmbBusinessTypeList();
        }

        #region 界面绑定

        /// <summary>
        /// 下拉选择改变事件
        /// </summary>
        public DelegateCommand SelectionChangedCommand
        {
            get
            {
                // Each read of the property builds a new command around the same handler.
                return new DelegateCommand(this.OnSelectionChanged);
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(this.OK);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(this.Cancel);
            }
        }
        #endregion

        #region DelegateCommand
        /// <summary>
        /// 下拉选择改变
        /// </summary>
        private void OnSelectionChanged()
        {
            SelectionChanged();
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void OK()
        {
            // CheckError both validates and submits the trade, so the dialog closes only after the
            // server accepts it; on failure it stays open with ErrorInfo set.
            if (CheckError())
            {
                this.TryClose(true);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel()
        {
            this.TryClose(false);
        }
        #endregion

        #region 绑定数据属性

        /// <summary>
        /// 业务类型集合
        /// </summary>
        public List<QuantizationKeyValue> ComboBusinessTypeList
        {
            get { return GetValue(() => ComboBusinessTypeList); }
            set { SetValue(() => ComboBusinessTypeList, value); }
        }

        /// <summary>
        /// 策略下拉信息
        /// </summary>
        public List<QuantizationKeyValue> ComboStrategyList
        {
            get { return GetValue(() => ComboStrategyList); }
            set { SetValue(() => ComboStrategyList, value); }
        }

        /// <summary>
        /// 股票交易单元下拉信息
        /// </summary>
        public List<QuantizationKeyValue> ComboStockTradeUnitList
        {
            get { return GetValue(() => ComboStockTradeUnitList); }
            set { SetValue(() => ComboStockTradeUnitList, value); }
        }

        /// <summary>
        /// 期货交易单元下拉信息
        /// </summary>
        public List<QuantizationKeyValue> ComboFutureTradeUnitList
        {
            get { return GetValue(() => ComboFutureTradeUnitList); }
            set { SetValue(() => ComboFutureTradeUnitList, value); }
        }

        /// <summary>
        /// 交易名称
        /// </summary>
        public string TradeName
        {
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorInfo
        {
            get { return GetValue(() => ErrorInfo); }
            set { SetValue(() => ErrorInfo, value); }
        }

        #endregion

        /// <summary>
        /// 页面验证
        /// </summary>
        private bool CheckError()
        {
            // Clears the previous message so an earlier failure isn't shown once the input is
            // corrected.
            ErrorInfo = null;
            // Checks run in a fixed order and only the first failing one sets ErrorInfo, so one
            // message appears at a time.
            if (cmbBusinessType.SelectedValue == null)
            {
                ErrorInfo = String.Format(GlobalLanguage.GetContent(308));
            }

            else if (TradeName == null || TradeName == "")
            {
                ErrorInfo = String.Format(GlobalLanguage.GetContent(309));
            }
            else if (cmbStrategyList.SelectedValue == null || (string)cmbStrategyList.SelectedValue == "")
            {
                ErrorInfo = String.Format(GlobalLanguage.GetContent(310));
            }
            else if (cmbStockTradeUnitList.Visibility == Visibility.Visible && (string)cmbStockTradeUnitList.SelectedValue == null)
            {
                ErrorInfo = String.Format(GlobalLanguage.GetContent(311));
            }
            else if (cmbFutureTradeUnitList.Visibility == Visibility.Visible && (string)cmbFutureTradeUnitList.SelectedValue == null)
            {
                ErrorInfo = String.Format(GlobalLanguage.GetContent(312));
            }
            else
            {
                // These defaults are submitted when the selected strategy id is not found in
                // strategyInfoList or the list is null: no frequency and INTRADAY as the type.
                string strategyFrequency = null;
                string strategyType = "INTRADAY";
                if (strategyInfoList != null)
                {
                    foreach (QuantizationStrategy strategy in strategyInfoList)
                    {
                        if (strategy.id == (string)cmbStrategyList.SelectedValue)
                        {
                            strategyFrequency = strategy.frequency;
                            strategyType = strategy.business_mode;
                            break;
                        }
                    }
                }
                // A hidden unit combo has SelectedIndex -1 from SelectionChanged, so its
                // SelectedValue is null and null is passed for that unit.
                var rsp = QuantizationStatic.GetApi().AddTrade(TradeName, null, (string)cmbStrategyList.SelectedValue,
                    (string)cmbBusinessType.SelectedValue, strategyFrequency, (string)cmbStockTradeUnitList.SelectedValue, (string)cmbFutureTradeUnitList.SelectedValue,
                    strategyType, null, "currency.yuji", "currency.yuji", null);
                // The trade counts as created only when Status equals this exact string; any other
                // status shows the server message inline and in an error box, and the method
                // returns false.
                if (rsp.Status == "sucess")
                {
                    return true;
                }
                else
                {
                    ErrorInfo = rsp.Message;
                    Bribebex.WPF.Core.MessageBox.Error(rsp.Message, GlobalLanguage.GetContent(212));
                }
            }
            return false;
        }

        /// <summary>
        /// 下拉选择事件
        /// </summary>
        private void SelectionChanged()
        {
            // Starts a new strategy list for the chosen business type, so strategies of the
            // earlier type are dropped.
            ComboStrategyList = null;
            ComboStrategyList = new List<QuantizationKeyValue>();
            cmbStockTradeUnitList.Visibility = Visibility.Collapsed;
            cmbFutureTradeUnitList.Visibility = Visibility.Collapsed;
            TextTradeUnitList.Visibility = Visibility.Collapsed;
            TextFutureTradeUnitList.Visibility = Visibility.Collapsed;
            // Clears both unit selections so a unit picked under an earlier business type is not
            // submitted after the type changes.
            cmbStockTradeUnitList.SelectedIndex = -1;
            cmbFutureTradeUnitList.SelectedIndex = -1;
            // Types other than STOCK, FUTURE and MIX leave both unit combos and their labels
            // collapsed, and CheckError then requires no unit.
            if ((string)cmbBusinessType.SelectedValue == "STOCK")
            {
                cmbStockTradeUnitList.Visibility = Visibility.Visible;
                TextTradeUnitList.Visibility = Visibility.Visible;
            }
            else if ((string)cmbBusinessType.SelectedValue == "FUTURE")
            {
                cmbFutureTradeUnitList.Visibility = Visibility.Visible;
                TextFutureTradeUnitList.Visibility = Visibility.Visible;
            }
            else if ((string)cmbBusinessType.SelectedValue == "MIX")
            {
                cmbStockTradeUnitList.Visibility = Visibility.Visible;
                cmbFutureTradeUnitList.Visibility = Visibility.Visible;
                TextTradeUnitList.Visibility = Visibility.Visible;
                TextFutureTradeUnitList.Visibility = Visibility.Visible;
            }

            if (strategyInfoList != null)
            {
                foreach (QuantizationStrategy strategy in strategyInfoList)
                {
                    if (strategy.business_type == (string)cmbBusinessType.SelectedValue)
                    {
                        // Display text is the frequency label, "--", then the strategy name; for a
                        // frequency missing from the config, a strategy named Alpha shows as
                        // "----Alpha". The value is always the strategy id, which CheckError
                        // matches back against strategyInfoList.
                        string key = "--";
                        if (dictionaryFrequency.ContainsKey(strategy.frequency))
                        {
                            key = dictionaryFrequency[strategy.frequency];
                        }
                        QuantizationKeyValue item = new QuantizationKeyValue
                        {
                            Key = key + "--" + strategy.name,
                            Value = strategy.id
                        };
                        ComboStrategyList.Add(item);
                    }
                }
            }

            // The combo is fed the list directly, in addition to the ComboStrategyList property.
            cmbStrategyList.ItemsSource = ComboStrategyList;
        }

        /// <summary>
        /// 查找策略下拉控件
        /// </summary>
        private void FindCmbStrategyList()
        {
            cmbStrategyList = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<ComboBox>(this.View, "cmbStrategyList");
            // Strategies are queried for the current user name; with a nonzero ErrorNo the list is
            // left unset.
            var apiRsp = QuantizationStatic.GetApi().QueryStrategyInfos(QuantizationStatic.UserName);
            if (apiRsp.ErrorNo == 0)
            {
                this.strategyInfoList = apiRsp.Result.custom_strategy_list;
            }
        }

        /// <summary>
        /// 查找业务类型下拉控件
        /// </summary>
        private void FindCmbBusinessTypeList()
        {
            cmbBusinessType = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<ComboBox>(this.View, "cmbBusinessType");
            this.ComboBusinessTypeList = new List<QuantizationKeyValue>();
            // The config key depends on the account type, so an account type of A reads the item
            // Trade_BusinessType-A.
            string key = "Trade_BusinessType-" + QuantizationStatic.AccountType;
            ConfigItem item = this.Global.SystemConfig.GetItem(key);
            if (item != null)
            {
                foreach (ConfigItem subItem in item.Items)
                {
                    QuantizationKeyValue keyValue = new QuantizationKeyValue();
                    // Each entry shows the subitem's Name and submits its Value, which
                    // SelectionChanged compares with STOCK, FUTURE and MIX.
                    keyValue.Key = subItem.Name;
                    keyValue.Value = subItem.Value;
                    this.ComboBusinessTypeList.Add(keyValue);
                }

                // With no business types the combo gets no items and SelectionChanged never runs
                // here, so the unit controls keep whatever visibility the view gives them.
                if (ComboBusinessTypeList.Count > 0)
                {
                    cmbBusinessType.ItemsSource = this.ComboBusinessTypeList;
                    // Setting the index does not by itself run the strategy filtering here, so
                    // SelectionChanged is called directly to set up unit visibility and strategies
                    // for the first type.
                    cmbBusinessType.SelectedIndex = 0;
                    SelectionChanged();
                }
            }
        }

        /// <summary>
        /// 查找股票、期货交易单元控件集合
        /// </summary>
        private void FindCmbStockTradeUnitList()
        {
            cmbStockTradeUnitList = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<ComboBox>(this.View, "cmbStockTradeUnitList");
            TextTradeUnitList = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<TextBlock>(this.View, "TextTradeUnitList");
            ComboStockTradeUnitList = new List<QuantizationKeyValue>();

            // A failed query or a null result list leaves an empty list bound, so the combo shows
            // no units but OnOpened continues.
            QuantizationApiResult<QuantizationTradeUnitListInfo> rsp = QuantizationStatic.GetApi().QueryTradeUnit("STOCK");
            if (rsp.ErrorNo == 0 && rsp.Result.resp_result != null)
            {
                foreach (TradeUnitResult unit in rsp.Result.resp_result)
                {
                    // Shows product, unit and used count joined by slashes, so product P, unit U1
                    // and used 3 display as "P/U1/3", while the submitted value is the trade unit
                    // alone.
                    QuantizationKeyValue item = new QuantizationKeyValue
                    {
                        Key = unit.product_name + "/" + unit.trade_unit + "/" + unit.used + "",
                        Value = unit.trade_unit
                    };
                    this.ComboStockTradeUnitList.Add(item);
                }
            }
            cmbStockTradeUnitList.ItemsSource = ComboStockTradeUnitList;

            // The future controls are found and filled in the same way as the stock ones, from a
            // separate FUTURE query.
            cmbFutureTradeUnitList = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<ComboBox>(this.View, "cmbFutureTradeUnitList");
            TextFutureTradeUnitList = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<TextBlock>(this.View, "TextFutureTradeUnitList");

            ComboFutureTradeUnitList = new List<QuantizationKeyValue>();

            QuantizationApiResult<QuantizationTradeUnitListInfo> fRsp = QuantizationStatic.GetApi().QueryTradeUnit("FUTURE");
            // Checked on its own, so a failed future query still leaves the stock units usable.
            if (fRsp.ErrorNo == 0 && fRsp.Result.resp_result != null)
            {
                foreach (TradeUnitResult unit in fRsp.Result.resp_result)
                {
                    QuantizationKeyValue item = new QuantizationKeyValue
                    {
                        Key = unit.product_name + "/" + unit.trade_unit + "/" + unit.used + "",
                        Value = unit.trade_unit
                    };
                    this.ComboFutureTradeUnitList.Add(item);
                }
            }
            // Bound even when empty, so the combo never keeps items from an earlier source.
            cmbFutureTradeUnitList.ItemsSource = ComboFutureTradeUnitList;
        }
        
    }
}
