/*
 * Runs a quick-sell screen for account holdings. It loads saved settings from the user config,
 * lets the user pick rows, a price mode, an offset and a proportion, and places one
 * QuickTradeEntrust order per priced row. Changing the price mode, offset or proportion pushes the
 * new value onto every row of HoldSellDataInfos, so the rows show the shared settings. QuickSell
 * prices the checked rows from quote snapshots, asks for confirmation, places the orders, then
 * reloads holdings through AccountHold, which recomputes the quantities. Save writes the settings
 * back and publishes a TimeToSellMessage with the switch, the MA5 flag and the sell time.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 快速卖出
    /// </summary>
    [Export("QuantizationQuareLioQuickSellViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationQuareLioQuickSellViewModel : Plugin
    {
        public QuantizationQuareLioQuickSellViewModel()
        {
            // Created first because the setters of EntrustPriceKeyValue, EntrustPriceValue,
            // PriceOffset and HoldProportion pass callbacks that loop over this collection.
            this.HoldSellDataInfos = new ObservableCollection<HoldSellData>();
            this.IsSelectedAll = true;
            // With no saved item, fixed defaults apply: proportion 100, offset 2 and the first
            // price mode. That mode's Value is "1", which QuickSell maps to the last price through
            // its default branch.
            var config = QuantizationStatic.UserConfig?.GetItem("QuareLioQuickSell");
            if (config == null)
            {
                this.IsChecked = false;
                this.IsMA5 = false;
                this.SellTime = DateTime.Now;
                this.HoldProportion = 100;
                this.PriceOffset = 2;
                this.EntrustPriceKeyValue = this.ComboxEntrustPrice.ElementAt(0);
                this.EntrustPriceValue = this.EntrustPriceKeyValue.Value;
                return;
            }
            this.IsChecked = config.Value == "1";
            this.IsMA5 = config.GetAttribute("IsMA5") == "1";
            // SellTime is saved as an "HH:mm:ss" string, so the parsed value carries that time on
            // the current date.
            this.SellTime = Convert.ToDateTime(config.GetAttribute("SellTime"));
            // A missing or non-numeric attribute leaves the value null rather than falling back to
            // the default used when no item exists.
            this.HoldProportion = Int32.TryParse(config.GetAttribute("HoldProportion"), out var holdProportion) ? holdProportion : null;
            this.PriceOffset = Int32.TryParse(config.GetAttribute("PriceOffset"), out var priceOffset) ? priceOffset : null;
            // The saved mode is matched by Value, since ComboxEntrustPrice builds new objects on
            // every read and comparing references would never match.
            this.EntrustPriceKeyValue = this.ComboxEntrustPrice.FirstOrDefault(o => o.Value == config.GetAttribute("PriceEntrustWay"));
            this.EntrustPriceValue = this.EntrustPriceKeyValue.Value;
            // Kept only so that OnOpened can uncheck rows that were not in the saved selection.
            StockCodes = config.GetAttribute("StockCodes");
        }

        /// <summary>
        /// Semicolon-joined codes from the last save, such as "A.SH;B.SZ". It stays null when no
        /// config item exists.
        /// </summary>
        string StockCodes;

        /// <summary>
        /// Runs over whatever rows the collection holds when the view opens. With no saved
        /// selection, every row keeps its own check state.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            if (StockCodes != null)
            {
                foreach (var item in this.HoldSellDataInfos)
                {
                    item.EntrustPriceStr = EntrustPriceKeyValue.Key;
                    // This is a substring test on the joined string, so a code found anywhere
                    // inside it counts as saved. Any row that is missing also clears
                    // IsSelectedAll.
                    if (!StockCodes.Contains(item.StockCode))
                    {
                        item.IsChecked = false;
                        IsSelectedAll = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each read builds a new command around the handler, and the commands hold no state of
        /// their own.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(this.OK_Click);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(this.Save);
            }
        }

        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(this.IsChecked_Change);
            }
        }

        public ICommand IsAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(this.IsAllChecked_Change);
            }
        }

        private void OK_Click()
        {
            QuickSell();
        }

        private void Save()
        {
            // The switch is stored as the item's value, "1" or "0", matching the test in the
            // constructor.
            var ischeckValue = this.IsChecked ? "1" : "0";
            string sell_time = "";

            // When no user config exists, nothing is written, no message is published and an error
            // is shown instead.
            var config = QuantizationStatic.UserConfig?.SetItem("QuareLioQuickSell", ischeckValue);
            if (config != null)
            {
                sell_time = SellTime.ToString("HH:mm:ss");
                config.SetAttribute("SellTime", sell_time);
                var isMa5Value = IsMA5 ? "1" : "0";
                config.SetAttribute("IsMA5", isMa5Value);

                //保存要卖出的股票列表
                string stockCodes = "";
                // Checked codes are joined with ';' and the trailing separator is cut. For
                // example, two checked rows give "A.SH;B.SZ", and none checked gives an empty
                // string.
                foreach (var item in this.HoldSellDataInfos)
                {
                    if (item.IsChecked)
                    {
                        stockCodes += item.StockCode + ";";
                    }
                }
                if (stockCodes != "")
                {
                    stockCodes = stockCodes.Substring(0, stockCodes.Length - 1);
                }
                config.SetAttribute("StockCodes", stockCodes);

                // A null proportion or offset is stored as null. The constructor restores it as
                // null on the next open.
                config.SetAttribute("HoldProportion", this.HoldProportion == null ? null : this.HoldProportion.ToString());
                config.SetAttribute("PriceEntrustWay", EntrustPriceKeyValue.Value);
                config.SetAttribute("PriceOffset", this.PriceOffset == null ? null : this.PriceOffset.ToString());

                QuantizationStatic.UserConfigSave();

                // The message is published after the config is saved and carries the same time
                // string written to SellTime.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<TimeToSellMessage>>().Publish(new TimeToSellMessage(this.IsChecked, this.IsMA5, sell_time));

                Bribebex.WPF.Core.MessageBox.Info("保存成功", "提示");
            }
            else
            {
                Bribebex.WPF.Core.MessageBox.Error("保存失败", "错误");
            }
        }

        /// <summary>
        /// A new list is built on every read, and the first entry is the default mode. Only that
        /// entry has a Value that differs from its Key.
        /// </summary>
        public IEnumerable<ComboxKeyValue> ComboxEntrustPrice
        {
            get
            {
                return new List<ComboxKeyValue>() {
                    new ComboxKeyValue(){ Key="即时价格" , Value="1"},
                    new ComboxKeyValue(){ Key="买卖最高" , Value="买卖最高"},
                    new ComboxKeyValue(){ Key="卖五价格" , Value="卖五价格"},
                    new ComboxKeyValue(){ Key="卖四价格" , Value="卖四价格"},
                    new ComboxKeyValue(){ Key="卖三价格" , Value="卖三价格"},
                    new ComboxKeyValue(){ Key="卖二价格" , Value="卖二价格"},
                    new ComboxKeyValue(){ Key="卖一价格" , Value="卖一价格"},
                    new ComboxKeyValue(){ Key="买一价格" , Value="买一价格"},
                    new ComboxKeyValue(){ Key="买二价格" , Value="买二价格"},
                    new ComboxKeyValue(){ Key="买三价格" , Value="买三价格"},
                    new ComboxKeyValue(){ Key="买四价格" , Value="买四价格"},
                    new ComboxKeyValue(){ Key="买五价格" , Value="买五价格"},
                    new ComboxKeyValue(){ Key="跌停价格" , Value="跌停价格"}
                };
            }
        }

        /// <summary>
        /// Both the pair and its Value string refresh the per-row label, which shows the Key of the
        /// selected pair.
        /// </summary>
        public ComboxKeyValue EntrustPriceKeyValue
        {
            get => GetValue<ComboxKeyValue>(() => EntrustPriceKeyValue);
            set => SetValue(() => EntrustPriceKeyValue, value, () => { UpdateEntrustPriceShow(); });
        }

        public string EntrustPriceValue
        {
            get => GetValue<string>(() => EntrustPriceValue);
            set => SetValue(() => EntrustPriceValue, value, () => { UpdateEntrustPriceShow(); });
        }

        private void UpdateEntrustPriceShow()
        {
            foreach (var item in this.HoldSellDataInfos)
            {
                item.EntrustPriceStr = EntrustPriceKeyValue.Key;
            }
        }

        /// <summary>
        /// The offset is in hundredths of the price. QuickSell adds PriceOffset * 0.01, so an
        /// offset of 2 raises a 10.50 quote to 10.52. Each change is copied to every row's
        /// EntrustPriceOffset.
        /// </summary>
        public int? PriceOffset
        {
            get => GetValue<int?>(() => PriceOffset);
            set => SetValue(() => PriceOffset, value, () => { UpdatePriceOffsetShow(); });
        }

        private void UpdatePriceOffsetShow()
        {
            foreach (var item in this.HoldSellDataInfos)
            {
                item.EntrustPriceOffset = PriceOffset;
            }
        }

        /// <summary>
        /// Percentage of each row's sellable amount to sell. Every change recomputes EntrustAmount
        /// on all rows.
        /// </summary>
        public int? HoldProportion
        {
            get => GetValue<int?>(() => HoldProportion);
            set => SetValue(() => HoldProportion, value, () => { UpdateAmount(); });
        }

        private void UpdateAmount()
        {
            foreach (var item in this.HoldSellDataInfos)
            {
                // Rows without a sellable amount keep their current EntrustAmount.
                if (item.EnableAmount != null)
                {
                    if (HoldProportion == 100)
                    {
                        item.EntrustAmount = (int)item.EnableAmount;
                    }
                    else
                    {
                        // Nullable integer arithmetic rounds down to whole hundreds. For example,
                        // 1234 sellable at 50 gives 1234*50=61700, then /10000=6, then *100=600. A
                        // null proportion makes the amount null.
                        item.EntrustAmount = (int)item.EnableAmount * HoldProportion / 10000 * 100;
                    }    
                }
            }
        }

        public ObservableCollection<HoldSellData> HoldSellDataInfos
        {
            get => GetValue<ObservableCollection<HoldSellData>>(() => HoldSellDataInfos); set => SetValue(() => HoldSellDataInfos, value);
        }

        public bool IsSelectedAll
        {
            get => GetValue<bool>(() => IsSelectedAll); set => SetValue(() => IsSelectedAll, value);
        }

        /// <summary>
        /// Applies the header box state to every row in the collection.
        /// </summary>
        void IsAllChecked_Change(bool c)
        {
            foreach (var item in this.HoldSellDataInfos)
            {
                item.IsChecked = c;
            }
        }

        /// <summary>
        /// Only an unchecked row changes IsSelectedAll. Checking rows back never sets it to true
        /// again.
        /// </summary>
        void IsChecked_Change(bool c)
        {
            //单独选择后，有一个未选定，设置选择全部为false
            if (c == false)
            {
                if (IsSelectedAll != c)
                {
                    IsSelectedAll = c;
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first pass prices every checked row and builds a summary for
        /// confirmation. The second places orders only for rows left with a positive price and
        /// amount.
        /// </summary>
        private bool QuickSell()
        {
            if (this.HoldSellDataInfos.Count <= 0)
            {
                Bribebex.WPF.Core.MessageBox.Error("没有持仓数据", "错误");
                return false;
            }

            var strInfo = "";
            var error = "";
            foreach(var info in HoldSellDataInfos)
            {
                // The price is reset on every row, so rows that are skipped or fail to price hold
                // 0 and drop out of the second pass.
                info.EntrustPrice = 0;
                if (info.IsChecked && info.StockCode != null && info.EntrustAmount != null && info.EntrustAmount > 0)
                {
                    // Codes must have the form "code.suffix"; others are skipped without a
                    // message.
                    var codes = info.StockCode.Split('.');
                    if (codes.Length == 2)
                    {
                        string code = codes[0];
                        string exchange = "";
                        // Any suffix other than SZ or SH leaves the exchange empty, and the empty
                        // value is passed on as is.
                        if (codes[1] == "SZ")
                        {
                            exchange = "I";
                        }
                        else if (codes[1] == "SH")
                        {
                            exchange = "0";
                        }
                        try
                        {
                            var ok = QuoteHelper.GetSnapshot(code, exchange);
                            if (ok != null)
                            {
                                // Each price mode's Value names its quote level: "1" the last
                                // price, 买卖最高 the limit-up price (the top of the list, as
                                // 跌停价格 is its bottom), then the offer and bid levels.
                                var handicap = this.EntrustPriceKeyValue.Value switch
                                {
                                    "买卖最高" => Handicap.UpPrice,
                                    "卖五价格" => Handicap.OfferPrice5,
                                    "卖四价格" => Handicap.OfferPrice4,
                                    "卖三价格" => Handicap.OfferPrice3,
                                    "卖二价格" => Handicap.OfferPrice2,
                                    "卖一价格" => Handicap.OfferPrice1,
                                    "买一价格" => Handicap.BidPrice1,
                                    "买二价格" => Handicap.BidPrice2,
                                    "买三价格" => Handicap.BidPrice3,
                                    "买四价格" => Handicap.BidPrice4,
                                    "买五价格" => Handicap.BidPrice5,
                                    "跌停价格" => Handicap.DownPrice,
                                    _ => Handicap.LastPrice
                                };
                                // The chosen quote level plus the offset in hundredths; for
                                // example, a buy-one price of 10.50 with offset 2 gives 10.52.
                                info.EntrustPrice = QuoteHelper.GetHandicapPrice(ok, handicap) + this.PriceOffset.Value * 0.01;
                                if (info.EntrustPrice > 0)
                                {
                                    strInfo += $"证券代码:{info.StockCode} 委托价格:{info.EntrustPrice} 委托数量:{info.EntrustAmount}" + Environment.NewLine;

                                }
                                else
                                {
                                    // Only one message is kept, and it is shown only if no row at
                                    // all could be priced.
                                    error = "存在获取不到价格的股票";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A quote failure is logged and shown for that row, and the loop goes
                            // on with the next row.
                            UcfContext.LogException(ex);
                            Bribebex.WPF.Core.MessageBox.Error("获取行情信息错误:" + ex.Message, "错误");
                        }
                    }
                }
            }
            if (strInfo == "")
            {
                Bribebex.WPF.Core.MessageBox.Error("下单信息为空,原因:" + error, "错误");
                return false;
            }
            strInfo = "提醒：忽略价格为0的情况（ST）！" + Environment.NewLine + Environment.NewLine + strInfo;
            // Nothing is placed unless the user answers Yes to the summary.
            var bb = Bribebex.WPF.Core.MessageBox.Confirm(strInfo, "提示");
            if (bb != Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                return false;
            }
            strInfo = "";
            var count = 0;
            var counterror = 0;
            foreach (var info in HoldSellDataInfos)
            {
                // Lifted comparisons give false for null, so a null amount passes this test. Such
                // rows were left at price 0 in the first pass, which keeps them out.
                if (!(info.EntrustAmount <= 0) 
                    && !(info.EntrustPrice <= 0) && info.IsChecked)
                {
                    count++;
                    var api = QuantizationStatic.GetApi();
                    // One order per row, with the price and amount sent as strings.
                    var result = api.QuickTradeEntrust("1G", info.StockCode, info.EntrustPrice.ToString(), info.EntrustAmount == null ? null : info.EntrustAmount.ToString());
                    // counterror is raised when ErrorNo is 0, and the final message reports it as
                    // the success count.
                    if(result.ErrorNo == 0)
                    {
                        counterror++;
                        strInfo += "证券代码:" + info.StockCode + ",下单成功;";
                    }
                    else
                    {
                        strInfo += "证券代码:" + info.StockCode + ",下单失败," + result.ErrorInfo + Environment.NewLine;
                    }
                    
                }
            }
            Bribebex.WPF.Core.MessageBox.Show("下单了" + count.ToString() + "个证券，成功了" + counterror.ToString() + "个证券!"+ Environment.NewLine + strInfo);
            // Reloading holdings rebuilds every row, so the checks and prices from this run are
            // replaced.
            AccountHold();
            return true;
        }
        /// <summary>
        /// The timed-sell switch, saved as the item's value and published by Save in
        /// TimeToSellMessage.
        /// </summary>
        public bool IsChecked
        {
            get => GetValue<bool>(() => IsChecked); set => SetValue(() => IsChecked, value);
        }

        /// <summary>
        /// Only the time of day is saved, in "HH:mm:ss" form.
        /// </summary>
        public DateTime SellTime
        {
            get => GetValue<DateTime>(() => SellTime); set => SetValue(() => SellTime, value);
        }

        public bool IsMA5
        {
            get => GetValue<bool>(() => IsMA5); set => SetValue(() => IsMA5, value);
        }

        private void AccountHold()
        {
            // IsIdle keeps a second reload from starting while one runs. It is set back to true on
            // both exit paths.
            if(!IsIdle)
            {
                return;
            }
            IsIdle = false;
            var rsp = QuantizationStatic.GetApi().TemplateQueryAccountHold(true);
            if (rsp.ErrorNo != 0 || rsp.Result.ma_hold_list == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("获取账户持仓失败" + rsp.ErrorInfo, "错误");
                IsIdle = true;
                return;
            }
            var resultinfo = rsp.Result.ma_hold_list;

            // Every reloaded row starts checked, so the select-all box is set to match.
            IsSelectedAll = true;
            HoldSellDataInfos.Clear();
            foreach (var item in resultinfo)
            {
                var accountHoldInfo = new HoldSellData();
                accountHoldInfo.EnableAmount = item.enable_amount;
                accountHoldInfo.HoldAmount = item.hold_amount;
                accountHoldInfo.IsChecked = true;
                accountHoldInfo.StockCode = item.stock_code;
                accountHoldInfo.StockName = item.stock_name;
                accountHoldInfo.EntrustPrice = 0;   //先置为0，卖出时获取
                // New rows take the current shared label and offset, as the setters' callbacks do
                // for existing rows.
                accountHoldInfo.EntrustPriceStr = EntrustPriceKeyValue.Key;
                accountHoldInfo.EntrustPriceOffset = PriceOffset;

                HoldSellDataInfos.Add(accountHoldInfo);
            }
            // The quantities follow the same rule as a change of proportion: at exactly 100 the
            // whole sellable amount is used, otherwise it is rounded down to whole lots.
            UpdateAmount();

            IsIdle = true;
        }
    }

}
