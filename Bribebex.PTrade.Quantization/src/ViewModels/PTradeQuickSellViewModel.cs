/*
 * Lists account holdings as HoldSellData rows and places sell orders for the rows that are
 * checked. The quote level, price offset and hold proportion chosen on the form are copied into
 * every row by property callbacks, and the proportion sets each row's sell quantity. Submit prices
 * each checked row from a quote snapshot at the chosen level plus the offset, asks the user to
 * confirm a summary, and sends one quick-trade entrust per priced row. It then reports the counts
 * and reloads the holdings through EmAccountHold. The selection, quote level, offset and
 * proportion are saved to user config on close and read back in the constructor, and the saved
 * code list decides which rows start checked.
 */
namespace Bribebex.PTrade.Quantization.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;
    using Bribebex.Core;
    using Bribebex.PTrade.Core;
    using QuantizationStatic = Bribebex.PTrade.Quantization.QuantizationStatic;
    using Bribebex.PTrade.Quantization.HttpRequest;
    using Bribebex.PTrade.Quantization.Models;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.WPF.Core;
    using QUABERIX.Common.Models;
    using TORREBEX.WPF.Core;

    /// <summary>
    /// 一键卖出，用于卖出持仓。
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PTradeQuickSellViewModel", typeof(IPlugin))]
    public class PTradeQuickSellViewModel : Plugin
    {
        /// <summary>
        /// Restores the saved form settings. With no saved item, the defaults are a 100%
        /// proportion, an offset of 2 and the first quote level, 买3/Buy3.
        /// </summary>
        public PTradeQuickSellViewModel()
        {
            HoldSellDataInfos = new ObservableCollection<HoldSellData>();

            IsSelectedAll = true;
            var config = QuantizationStatic.UserConfig?.GetItem("PTradeQuickSellViewModel.HoldProportion");
            if (config == null)
            {
                HoldProportion = 100;
                PriceOffset = 2;
                EntrustPriceKeyValue = ComboxEntrustPrice.ElementAt(0);
                EntrustPriceValue = EntrustPriceKeyValue.Value;
            }
            else
            {
                // Saved texts that are not integers fall back to the defaults. The saved quote level must equal
                // one of the Value entries in ComboxEntrustPrice.
                HoldProportion = int.TryParse(config.Value, out var holdProportion) ? holdProportion : 100;
                PriceOffset = int.TryParse(config.GetAttribute("PriceOffset"), out var priceOffset) ? priceOffset : 2;
                EntrustPriceKeyValue = ComboxEntrustPrice.FirstOrDefault(o => o.Value == config.GetAttribute("EntrustPriceValue"));
                EntrustPriceValue = EntrustPriceKeyValue.Value;
                // StockCodes stays null when nothing was saved, and OnOpened then skips its
                // selection pass.
                StockCodes = config.GetAttribute("StockCodes");
            }
        }

        /// <summary>
        /// For rows already in the list, applies the quote label and unchecks each row whose code
        /// is not in the saved selection. Unchecking any row also clears select-all.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();

            //读缓存中的代码
            if (StockCodes != null)
            {
                foreach (var vm in HoldSellDataInfos)
                {
                    vm.EntrustPriceStr = EntrustPriceKeyValue.Key;

                    // Contains is a substring test on the comma-joined text written by
                    // WriteConfig, not a lookup in a parsed list.
                    if (StockCodes.Contains(vm.StockCode) == false)
                    {
                        vm.IsChecked = false;
                        IsSelectedAll = false;
                    }
                }
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();

            // Saving here is what lets the next instance's constructor restore the proportion,
            // offset, quote level and selection.
            WriteConfig();
        }
        #region Command

        /// <summary>
        /// Each read of a command property builds a new DelegateCommand.
        /// </summary>
        public ICommand OKCommand
        {
            get { return new DelegateCommand(OnOKCommand); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(OnCancelCommand); }
        }

        /// <summary>
        /// 设置是否全选。
        /// </summary>
        public ICommand IsCheckedCommand
        {
            // The bool argument is the new checked state of a single row.
            get { return new DelegateCommand<bool>(OnIsCheckedCommand); }
        }

        /// <summary>
        /// 设置是否全选。
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(OnIsAllCheckedCommand); }
        }

        #endregion

        #region Function
        private void OnOKCommand()
        {
            Submit();
        }

        private void OnCancelCommand()
        {
            // Closes the dialog with a false result and sends nothing.
            TryClose(false);
        }

        #endregion

        #region Property

        /// <summary>
        /// 卖出价格类型的类表。
        /// </summary>
        public IEnumerable<ComboxKeyValue> ComboxEntrustPrice
        {
            // A new list is built on every access. Submit parses each Value into a Handicap member
            // by name, and WriteConfig saves the Value.
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue { Key = "买3", Value = "Buy3" },
                    new ComboxKeyValue { Key = "买2", Value = "Buy2" },
                    new ComboxKeyValue { Key = "买1", Value = "Buy1" },
                    new ComboxKeyValue { Key = "卖1", Value = "Sell1" },
                    new ComboxKeyValue { Key = "卖2", Value = "Sell2" },
                    new ComboxKeyValue { Key = "卖3", Value = "Sell3" },
                    new ComboxKeyValue { Key = "卖4", Value = "Sell4" },
                    new ComboxKeyValue { Key = "卖5", Value = "Sell5" },
                    new ComboxKeyValue { Key = "卖6", Value = "Sell6" },
                    new ComboxKeyValue { Key = "卖7", Value = "Sell7" },
                    new ComboxKeyValue { Key = "卖8", Value = "Sell8" },
                    new ComboxKeyValue { Key = "卖9", Value = "Sell9" },
                    new ComboxKeyValue { Key = "卖10", Value = "Sell10" },
                };
            }
        }

        /// <summary>
        /// The Key is the display label copied into each row's EntrustPriceStr. The Value is the
        /// name that Submit maps to a quote level.
        /// </summary>
        public ComboxKeyValue EntrustPriceKeyValue
        {
            get { return GetValue(() => EntrustPriceKeyValue); }
            set { SetValue(() => EntrustPriceKeyValue, value, OnEntrustPriceCallback); }
        }

        public string EntrustPriceValue
        {
            get { return GetValue(() => EntrustPriceValue); }
            set { SetValue(() => EntrustPriceValue, value, OnEntrustPriceCallback); }
        }

        /// <summary>
        /// 委卖价格偏移。
        /// </summary>
        public int? PriceOffset
        {
            // Counted in hundredths: Submit adds PriceOffset * 0.01, so an offset of 2 on a quote
            // of 10.50 gives 10.52.
            get { return GetValue(() => PriceOffset); }
            set { SetValue(() => PriceOffset, value,OnPriceOffsetCallback); }
        }

        /// <summary>
        /// The percentage of each row's enable amount to sell. It is applied in
        /// OnHoldProportionCallback and EmAccountHold.
        /// </summary>
        public int? HoldProportion
        {
            get { return GetValue(() => HoldProportion); }
            set { SetValue(() => HoldProportion, value, OnHoldProportionCallback); }
        }

        /// <summary>
        /// 持仓列表
        /// </summary>
        public ObservableCollection<HoldSellData> HoldSellDataInfos
        {
            get { return GetValue(() => HoldSellDataInfos); }
            set { SetValue(() => HoldSellDataInfos, value); }
        }

        /// <summary>
        /// 是否全选。
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// 选中的股票代码
        /// </summary>
        private string StockCodes;
        #endregion

        #region 属性事件

        //设置完全选择。
        private void OnIsAllCheckedCommand(bool x)
        {
            // Applies the header checkbox state to every row.
            foreach (var item in HoldSellDataInfos)
            {
                item.IsChecked=x;
            }
        }

        /// <summary>
        /// 子类设置选择全部选代码。
        /// </summary>
        private void OnIsCheckedCommand(bool x)
        {
            // Only unchecking a row clears select-all. Checking rows never sets it back to true,
            // even when every row ends up checked.
            if (x == false && IsSelectedAll != x)
                IsSelectedAll = x;
        }

        //根据下拉框更新列表里的值。
        private void OnEntrustPriceCallback()
        {
            // Rows get the display Key, not the Value.
            foreach (var vm in HoldSellDataInfos)
            {
                vm.EntrustPriceStr = EntrustPriceKeyValue.Key;
            }
        }
        //根据文本框更新列表里的值。
        private void OnPriceOffsetCallback()
        {
            foreach (var vm in HoldSellDataInfos)
            {
                // Copies the offset as is, including null.
                vm.EntrustPriceOffset = PriceOffset;
            }
        }

        /// <summary>
        /// 比例修改。
        /// </summary>
        private void OnHoldProportionCallback()
        {
            foreach (var vm in HoldSellDataInfos)
            {
                if (vm.EnableAmount != null)
                {
                    // At 100% the full enable amount is sold, odd lot included. Otherwise integer
                    // division rounds down to a multiple of 100. For example, 1550 at 50% gives
                    // 1550*50 = 77500, then /10000 = 7, then *100 = 700. A null proportion makes
                    // the amount null.
                    if (HoldProportion == 100)
                        vm.EntrustAmount = (int)vm.EnableAmount;
                    else
                        vm.EntrustAmount = (int)(vm.EnableAmount) * HoldProportion / 10000 * 100;
                }
            }
        }
        #endregion

        #region 数据操作

        //根据股票代码一键卖出。
        private bool Submit()
        {
            // With an empty list there is nothing to price or send.
            if (HoldSellDataInfos.Count <= 0)
            {
                Bribebex.WPF.Core.MessageBox.Error("背景信息为空。", "一键卖出用户消息");
                return false;
            }

            var codes = "";
            var errorInfo = "";
            // Rebuilt from the checked rows as codes joined with no separator. EmAccountHold uses
            // it to recheck rows after the refresh.
            StockCodes = "";
            foreach (var vm in HoldSellDataInfos)
            {
                if (vm.IsChecked && vm.StockCode != null)
                {
                    StockCodes += vm.StockCode;
                    // A null EntrustAmount also passes, because a lifted comparison with null is
                    // false.
                    if (!(vm.EntrustAmount <= 0))
                    {
                        var parm = vm.StockCode.Split('.');
                        // Codes must have the form "code.suffix". Any other shape skips the row
                        // without a message.
                        if (parm.Length == 2)
                        {
                            string stockCode = parm[0];
                            string market = "";
                            // Only the Market_SZ and Market_SH suffixes map to a market. Any other
                            // suffix leaves the market empty, and the snapshot is still requested.
                            if (parm[1] == nameof(Core.MarketType.Market_SZ))
                            {
                                market = nameof(Core.MarketType.SZ);
                            }
                            else if (parm[1] == nameof(Core.MarketType.Market_SH))
                            {
                                market = nameof(Core.MarketType.SH);
                            }
                            try
                            {
                                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(stockCode, market, null);
                                // A null snapshot skips the row silently and leaves its
                                // EntrustPrice unchanged.
                                if (snapshot != null)
                                {
                                    // The declaration fixes price as a Handicap for TryParse,
                                    // which maps names such as "Buy3" onto that enum.
                                    var price = Handicap.LastPrice;
                                    System.Enum.TryParse(EntrustPriceKeyValue.Value, out price);
                                    double handicapPrice = QuoteHelper.GetHandicapPrice(snapshot, price);
                                    // PriceOffset is nullable, so the cast throws when it is null,
                                    // and the catch below reports that.
                                    vm.EntrustPrice = handicapPrice + (double)(PriceOffset * 0.01);
                                    // A non-positive quote adds nothing to the summary. The price
                                    // is set to 0 so the sending loop skips the row, and errorInfo
                                    // keeps only the latest such message.
                                    if (handicapPrice > 0)
                                    {
                                        codes = codes + "_快速委托" + vm.StockCode + "委卖价格：" + vm.EntrustPrice + "委卖数量：" + vm.EntrustAmount + ";";
                                    }
                                    else
                                    {
                                        errorInfo = "委卖价格错误,卖一价=0。";
                                        vm.EntrustPrice = 0;
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // A failure on one row is logged and shown, and the loop goes on
                                // with the remaining rows.
                                TORREBEX.WPF.Core.UcfContext.LogException(ex);
                                Bribebex.WPF.Core.MessageBox.Error("快速卖出程序失败：" + ex.Message, "一键卖出用户消息");
                            }
                        }
                    }
                }
            }

            // No row got a valid price, so nothing is offered for confirmation.
            if (codes == "")
            {
                Bribebex.WPF.Core.MessageBox.Error("无可委托卖出对象。" + errorInfo, "一键卖出用户消息");
                return false;
            }
            codes = "快速委托内容：" + codes;
            // Any answer other than Yes cancels without sending orders.
            if (Bribebex.WPF.Core.MessageBox.Confirm(codes, "快速委托") !=
               Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                return false;
            }

            // codes is reused to collect each order's result for the final report.
            codes = "";
            int sentCount = 0;
            int acceptedCount = 0;
            foreach (var vm in HoldSellDataInfos)
            {
                // Sends only rows that are still checked and have a positive amount and price.
                // Rows zeroed or skipped while pricing drop out here.
                if (!(vm.EntrustAmount <= 0) && !(vm.EntrustPrice <= 0) && vm.IsChecked)
                {
                    sentCount++;
                    // The price is sent as text through double.ToString, and a null amount is sent
                    // as null.
                    QuantizationApiResult r = QuantizationStatic.GetApi().QuickTradeEntrust("PTradeQuickSellViewModel", vm.StockCode,
                       vm.EntrustPrice.ToString(),vm.EntrustAmount?.ToString());
                    if (r.ErrorNo == 0)
                    {
                        acceptedCount++;
                        codes = codes + "_快速委托" + vm.StockCode + "提交成功\r\n";
                    }
                    else
                    {
                        codes = codes + "_快速委托" + vm.StockCode + "提交失败," + r.ErrorInfo + ";";
                    }
                }
            }
            // The first count is orders the API accepted with ErrorNo 0 and the second is orders
            // attempted.
            Bribebex.WPF.Core.MessageBox.Info("快速委托成功数：" + acceptedCount.ToString() + "/" + sentCount.ToString() + "\r\n" + codes, "一键卖出用户消息");
            // Reloads the holdings so the list reflects the sells just sent.
            EmAccountHold();
            return true;
        }
        /// <summary>
        /// 查询持股数据
        /// </summary>
        private void EmAccountHold()
        {
            // IsIdle blocks a second query while one is running. It is reset on both the failure
            // path and the success path.
            if (IsIdle == false)
                return;
            IsIdle = false;
            var apiResult = QuantizationStatic.GetApi().TemplateQueryAccountHold(true);
            // On failure the existing rows are left as they were.
            if (apiResult.ErrorNo != 0 || apiResult.Result.ma_hold_list==null)
            {
                Bribebex.WPF.Core.MessageBox.Error("查询账户持有数据失败。" + apiResult.ErrorInfo, "一键卖出用户消息");
                IsIdle = true;
                return;
            }

            var hold_list = apiResult.Result.ma_hold_list;
            // Assumes all rows are selected, then clears the flag as soon as a row is not in
            // StockCodes.
            IsSelectedAll = true;
            HoldSellDataInfos.Clear();
            foreach (var data in hold_list)
            {
                var tmpData = new HoldSellData();
                tmpData.EnableAmount = data.enable_amount;
                tmpData.HoldAmount = data.hold_amount;
                // StockCodes holds the codes Submit collected from the checked rows, and this
                // substring test rechecks those rows in the new list.
                if (StockCodes.Contains(data.stock_code))
                    tmpData.IsChecked = true;
                else
                {
                    IsSelectedAll = false;
                    tmpData.IsChecked = false;
                }
                tmpData.StockCode = data.stock_code;
                tmpData.StockName = data.stock_name;
                // Prices are cleared until the next Submit computes them again.
                tmpData.EntrustPrice = 0.00;
                tmpData.EntrustPriceStr = EntrustPriceKeyValue.Key;
                tmpData.EntrustPriceOffset = PriceOffset;
                // Uses the same quantity rule as OnHoldProportionCallback, so refreshed rows match
                // what the form shows.
                if (tmpData.EnableAmount != null)
                {
                    if (HoldProportion == 100)
                        tmpData.EntrustAmount = (int)tmpData.EnableAmount;
                    else
                        tmpData.EntrustAmount = (int)(tmpData.EnableAmount) * HoldProportion / 10000 * 100;
                }
                HoldSellDataInfos.Add(tmpData);
            }
            IsIdle = true;
        }

        /// <summary>
        /// 写入配置文件。
        /// </summary>
        private void WriteConfig()
        {
            // Stores the proportion as the item's value. If no user config exists, nothing is
            // saved.
            ConfigItem config = QuantizationStatic.UserConfig
                ?.SetItem("PTradeQuickSellViewModel.HoldProportion", HoldProportion);
            if (config != null)
            {
                var stockCodes = "";
                foreach (var vm in HoldSellDataInfos)
                {
                    if (vm.IsChecked)
                    {
                        stockCodes = stockCodes + vm.StockCode + ",";
                    }
                }
                // Drops the trailing comma, so "A,B," becomes "A,B". An empty selection stays an
                // empty string.
                if (stockCodes != "")
                    stockCodes = stockCodes.Substring(0, stockCodes.Length - 1);

                config.SetAttribute("StockCodes", stockCodes);
                config.SetAttribute("EntrustPriceValue", EntrustPriceKeyValue.Value);
                // A null offset is written as null, and on the next load the constructor falls
                // back to 2.
                config.SetAttribute("PriceOffset", PriceOffset?.ToString());

                // Writes the whole user config so the settings outlive this instance.
                QuantizationStatic.UserConfigSave();
            }
        }
        #endregion
    }
}
