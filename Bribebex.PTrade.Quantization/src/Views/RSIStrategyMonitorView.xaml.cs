/*
 * Code-behind for a monitoring view: double-clicking a row in either of two grids opens the
 * trade-setting panel on the view model and fills it from that row. Detail rows hold one monitor
 * entry, and summary rows hold a group with its detail rows. Both handlers rebuild typed settings
 * by taking apart the row's display strings for RSI change, price change and cancel rate. Only the
 * detail handler broadcasts the chosen security through the event aggregator. Both require
 * DataContext to be RSIStrategyMonitorViewModel, and any exception from a cast, parse or lookup is
 * shown in an error box.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.ViewModels;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// RSIStrategyMonitorView.xaml 的交互逻辑
    /// </summary>
    public partial class RSIStrategyMonitorView : UserControl
    {
        public RSIStrategyMonitorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 持仓双击信号事件-响应委托
        /// </summary>
        private void viewDetail_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            try
            {
                // The clicked row comes from the grid's CurrentItem, and the cast requires the
                // detail grid to be bound to RSIStrategyMonitorData items.
                RSIStrategyMonitorData data = (RSIStrategyMonitorData)((GridViewBase)e.Source).Grid.CurrentItem;
                RSIStrategyMonitorViewModel vm = (RSIStrategyMonitorViewModel)this.DataContext;
                // The view model is cast before this null check, so a wrong DataContext throws
                // even when no row is selected.
                if (data == null) return;
                //全市场消息变更
                IoC.Get<IEventAggregator>()
                   .GetEvent<PubSubEvent<PositionDoubleClickMessage>>()
                   .Publish(new PositionDoubleClickMessage
                   {
                       QuoteCode = new QuoteCode(data.StockCode, data.StockMic),
                       EntrustBS = data.EntrustBS == "买入" ? '1' : '2',
                       GroupId = vm.GroupId,
                   });

                // The panel is made visible before its fields are filled, so it stays shown even
                // if a later parse throws partway through.
                if (!vm.IsShowModel)
                {
                    vm.IsShowModel = true;
                }

                if (data.StockCode != null)
                {
                    string toAbs = null;
                    vm.TradeSettingPlugin.StockCode = data.StockCode;
                    vm.TradeSettingPlugin.StockCodeEx = data.StockCodeEx;
                    vm.TradeSettingPlugin.StockName = data.StockName;
                    // This is a reverse lookup from the row's period value to its dictionary key,
                    // and First throws if no entry matches.
                    vm.TradeSettingPlugin.CurRSIPeriod = vm.dicRSIPeriod.First(s => s.Value == data.RSIPeriod).Key;
                    vm.TradeSettingPlugin.KLineAmount = data.KLineAmount;
                    // The text "永久有效" sets the flag and stores a fixed placeholder date. Any other
                    // text must be a yyyy-MM-dd date.
                    if (data.PermissionTime == "永久有效")
                    {
                        vm.TradeSettingPlugin.PermissionFlag = true;
                        DateTime.TryParseExact("2025-10-01", "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime dtmp_PermisTime);
                        vm.TradeSettingPlugin.PermissionTime = dtmp_PermisTime;
                    }
                    else
                    {
                        vm.TradeSettingPlugin.PermissionFlag = false;
                        // If parsing fails, TryParseExact leaves the out value at
                        // default(DateTime), and that value is stored without any error.
                        DateTime.TryParseExact(data.PermissionTime, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime dtmp_PermisTime);
                        vm.TradeSettingPlugin.PermissionTime = dtmp_PermisTime;
                    }
                    vm.TradeSettingPlugin.RSIParams = data.RSIParams;
                    // The last character of the rate text is dropped before parsing, so "1.5%"
                    // becomes 1.5.
                    toAbs = data.CancelDeviateRate.Substring(0, data.CancelDeviateRate.Length - 1);
                    vm.TradeSettingPlugin.CancelDeviateRate = decimal.Parse(toAbs);
                    // The strategy type comes from the text's shape. A "……" means range ("区间"). A
                    // leading arrow means continuous ("连续"). Anything else is single ("单次"). An
                    // empty string makes Substring(0, 1) throw.
                    if (data.RSIChange.Contains("……"))
                    {
                        vm.TradeSettingPlugin.CurStrategy = "区间";
                    }
                    else if (data.RSIChange.Substring(0, 1) == "↑" || data.RSIChange.Substring(0, 1) == "↓")
                    {
                        vm.TradeSettingPlugin.CurStrategy = "连续";
                    }
                    else
                    {
                        vm.TradeSettingPlugin.CurStrategy = "单次";
                    }
                    if (vm.TradeSettingPlugin.CurStrategy == "区间")
                    {
                        // Range text looks like "25↑……70". The first arrow splits off the starting
                        // RSI value, so index 2 gives "25".
                        int index = data.RSIChange.IndexOf("↑");
                        if (index == -1)
                        {
                            index = data.RSIChange.IndexOf("↓");
                        }
                        vm.TradeSettingPlugin.RSIValue = decimal.Parse(data.RSIChange.Substring(0, index));
                        // Directions A and B are both set from whether any "↑" appears, and "↓" is
                        // assumed otherwise.
                        vm.TradeSettingPlugin.CurRSIADirection = data.RSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                        vm.TradeSettingPlugin.CurRSIBDirection = data.RSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                        index = data.RSIChange.IndexOf("……");
                        // The value after the two-character "……" is the target, so for "25↑……70",
                        // index 3 gives Substring(5, 2), which is "70".
                        vm.TradeSettingPlugin.RSITargetValue = decimal.Parse(data.RSIChange.Substring(index + 2, data.RSIChange.Length - index - 2));
                    }
                    else if (vm.TradeSettingPlugin.CurStrategy == "连续")
                    {
                        vm.TradeSettingPlugin.CurRSIADirection = data.RSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                        vm.TradeSettingPlugin.CurRSIBDirection = data.RSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                        // Either a full-width or an ASCII opening bracket is accepted, and the
                        // full-width one is checked first.
                        int index = data.RSIChange.IndexOf("（");
                        if (index == -1)
                        {
                            index = data.RSIChange.IndexOf("(");
                        }
                        // The value is taken between the bracket and the final character, so for
                        // "↑↑（30）", index 2 gives Substring(3, 2), which is "30".
                        vm.TradeSettingPlugin.RSITargetValue = decimal.Parse(data.RSIChange.Substring(index + 1, data.RSIChange.Length - index - 2));
                    }
                    else
                    {
                        // Single text looks like "25↑（30）". The number before the arrow is the RSI
                        // value, and the number in brackets is the target.
                        int index = data.RSIChange.IndexOf("↑");
                        if (index == -1)
                        {
                            index = data.RSIChange.IndexOf("↓");
                        }
                        vm.TradeSettingPlugin.RSIValue = decimal.Parse(data.RSIChange.Substring(0, index));
                        vm.TradeSettingPlugin.CurRSIADirection = data.RSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                        vm.TradeSettingPlugin.CurRSIBDirection = data.RSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                        index = data.RSIChange.IndexOf("（");
                        if (index == -1)
                        {
                            index = data.RSIChange.IndexOf("(");
                        }
                        // For "25↑（30）", the bracket index is 3 and the length is 7, which gives
                        // Substring(4, 2), or "30".
                        vm.TradeSettingPlugin.RSITargetValue = decimal.Parse(data.RSIChange.Substring(index + 1, data.RSIChange.Length - index - 2));
                    }
                    vm.TradeSettingPlugin.CurPriceDirection = data.PriceChange.Contains("↑") ? "↑" : "↓";//上升或下降
                    // Price text is expected to have a two-character prefix and one trailing
                    // character, so "↑（12.30）" gives Substring(2, 5), which is "12.30".
                    vm.TradeSettingPlugin.PriceTargetValue = decimal.Parse(data.PriceChange.Substring(2, data.PriceChange.Length - 3));
                    // Any side text without "买入" is treated as sell.
                    vm.TradeSettingPlugin.CurEntrustBS = data.EntrustBS.Contains("买入") ? "买入" : "卖出";
                    // As with the period, the display price value is mapped back to its dictionary
                    // key, and First throws if none matches.
                    vm.TradeSettingPlugin.EntrustPrice = vm.dicEntrustPrice.First(s => s.Value == data.EntrustPrice).Key;
                    vm.TradeSettingPlugin.EntrustAmount = data.EntrustAmount;
                    vm.TradeSettingPlugin.ExecuteTime = data.ExecuteTime;
                    vm.TradeSettingPlugin.ResetTime = data.ResetTime;
                    // A single entry is identified by its CreateTime, and the batch field is
                    // cleared. The summary handler does the opposite, so only one identifier is
                    // ever filled.
                    vm.TradeSettingPlugin.MonitorItemID = data.CreateTime;
                    vm.TradeSettingPlugin.MonitorBatchItem = "";
                }
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user, and the panel keeps any fields
                // already written before the failure.
                MessageBox.Error(ex.Message, "错误信息");
            }
        }

        /// <summary>
        /// 持仓双击信号事件-响应委托
        /// </summary>
        private void view_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            try
            {
                // The cast requires the summary grid to be bound to SumRSIStrategyMonitorData
                // items.
                SumRSIStrategyMonitorData data = (SumRSIStrategyMonitorData)((GridViewBase)e.Source).Grid.CurrentItem;
                RSIStrategyMonitorViewModel vm = (RSIStrategyMonitorViewModel)this.DataContext;
                if (data == null) return;
                if (!vm.IsShowModel)
                {
                    vm.IsShowModel = true;
                }
                string toAbs = null;
                // A summary row covers several securities, so the stock fields are blanked rather
                // than left from an earlier detail click.
                vm.TradeSettingPlugin.StockCode = "";
                vm.TradeSettingPlugin.StockCodeEx = "";
                vm.TradeSettingPlugin.StockName = "";
                vm.TradeSettingPlugin.CurRSIPeriod = vm.dicRSIPeriod.First(s => s.Value == data.SumRSIPeriod).Key;
                vm.TradeSettingPlugin.KLineAmount = data.SumKLineAmount;
                vm.TradeSettingPlugin.RSIParams = data.SumRSIParams;
                // As in the detail handler, the trailing character is dropped before
                // decimal.Parse.
                toAbs = data.SumCancelDeviateRate.Substring(0, data.SumCancelDeviateRate.Length - 1);
                vm.TradeSettingPlugin.CancelDeviateRate = decimal.Parse(toAbs);
                // The same three-way shape test and parsing as the detail handler apply to the
                // summary's Sum fields.
                if (data.SumRSIChange.Contains("……"))
                {
                    vm.TradeSettingPlugin.CurStrategy = "区间";
                }
                else if (data.SumRSIChange.Substring(0, 1) == "↑" || data.SumRSIChange.Substring(0, 1) == "↓")
                {
                    vm.TradeSettingPlugin.CurStrategy = "连续";
                }
                else
                {
                    vm.TradeSettingPlugin.CurStrategy = "单次";
                }
                if (vm.TradeSettingPlugin.CurStrategy == "区间")
                {
                    int index = data.SumRSIChange.IndexOf("↑");
                    if (index == -1)
                    {
                        index = data.SumRSIChange.IndexOf("↓");
                    }
                    vm.TradeSettingPlugin.RSIValue = decimal.Parse(data.SumRSIChange.Substring(0, index));
                    vm.TradeSettingPlugin.CurRSIADirection = data.SumRSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                    vm.TradeSettingPlugin.CurRSIBDirection = data.SumRSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                    index = data.SumRSIChange.IndexOf("……");
                    vm.TradeSettingPlugin.RSITargetValue = decimal.Parse(data.SumRSIChange.Substring(index + 2, data.SumRSIChange.Length - index - 2));
                }
                else if (vm.TradeSettingPlugin.CurStrategy == "连续")
                {
                    vm.TradeSettingPlugin.CurRSIADirection = data.SumRSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                    vm.TradeSettingPlugin.CurRSIBDirection = data.SumRSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                    int index = data.SumRSIChange.IndexOf("（");
                    if (index == -1)
                    {
                        index = data.SumRSIChange.IndexOf("(");
                    }
                    vm.TradeSettingPlugin.RSITargetValue = decimal.Parse(data.SumRSIChange.Substring(index + 1, data.SumRSIChange.Length - index - 2));
                }
                else
                {
                    int index = data.SumRSIChange.IndexOf("↑");
                    if (index == -1)
                    {
                        index = data.SumRSIChange.IndexOf("↓");
                    }
                    vm.TradeSettingPlugin.RSIValue = decimal.Parse(data.SumRSIChange.Substring(0, index));
                    vm.TradeSettingPlugin.CurRSIADirection = data.SumRSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                    vm.TradeSettingPlugin.CurRSIBDirection = data.SumRSIChange.Contains("↑") ? "↑" : "↓";//上升或下降
                    index = data.SumRSIChange.IndexOf("（");
                    if (index == -1)
                    {
                        index = data.SumRSIChange.IndexOf("(");
                    }
                    vm.TradeSettingPlugin.RSITargetValue = decimal.Parse(data.SumRSIChange.Substring(index + 1, data.SumRSIChange.Length - index - 2));
                }
                vm.TradeSettingPlugin.CurPriceDirection = data.SumPriceChange.Contains("↑") ? "↑" : "↓";//上升或下降
                // The same fixed layout as the detail price text is assumed: two leading
                // characters and one trailing character are dropped.
                vm.TradeSettingPlugin.PriceTargetValue = decimal.Parse(data.SumPriceChange.Substring(2, data.SumPriceChange.Length - 3));
                vm.TradeSettingPlugin.CurEntrustBS = data.SumEntrustBS.Contains("买入") ? "买入" : "卖出";
                // The single-entry identifier is cleared because the batch list below identifies
                // the group.
                vm.TradeSettingPlugin.MonitorItemID = "";
                toAbs = "";
                // Each detail row's CreateTime is appended with a trailing comma, so the times A
                // and B produce "A,B,".
                foreach (RSIStrategyMonitorData d in data.Details)
                {
                    toAbs = toAbs + d.CreateTime + ",";
                }
                // The final comma is removed only when something was appended, so an empty Details
                // list yields an empty string instead of throwing.
                if (toAbs != "")
                {
                    toAbs = toAbs.Substring(0, toAbs.Length - 1);
                }
                vm.TradeSettingPlugin.MonitorBatchItem = toAbs;
            }
            catch (Exception ex)
            {
                // Any cast, lookup or parse failure ends the fill here and is reported in an error
                // box.
                MessageBox.Error(ex.Message, "错误信息");
            }
        }
    }
}
