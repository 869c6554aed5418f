/*
 * Backs an order-entry panel for swap trading. It holds the fields the user fills in, checks them,
 * can ask for confirmation, builds a SwapSecuEntrustRequest and submits it through SwapUser.Api.
 * Each side command sets OrderSide and calls Entrust. Entrust runs PreCheck, then EntrustConfirm
 * when the confirm setting is on, then builds either a plain request or an algorithmic one that
 * carries the text from GetAlgoParamString. The price types and algorithm types on offer depend on
 * SwapUser.SwapNodeType together with TradeType, TouchModeTypeSelected and OrderTypeSelected, and
 * the setters of those properties rebuild the lists. OnOpened sets the node-specific lists once a
 * SwapUser exists, and the IsIdle flag keeps a second submission from starting while one is
 * running.
 */
namespace Bribebex.PTrade.Swap.ViewModels
{
    using TORREBEX.WPF.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Bribebex.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Swap.Models;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    /// <summary>
    /// 证券下单
    /// </summary>
    [Export("ReturnSwapEntrustViewModel", typeof(IPlugin))]
    // The return swap screen's order panel (ReturnSwapViewModel.InitialPanels).
    [Export("ReturnSwapEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReturnSwapEntrustViewModel : TradePlugin, IEntrustPanel
    {
        #region 常量.
        /// <summary>
        /// 表示是否需要清理输入.
        /// </summary>
        protected virtual bool NeedClearInput
        {
            // The setting is read on every access, so a change takes effect on the next successful
            // order. Entrust uses it to decide whether to reset the price, amount and algorithm
            // fields.
            get { return SettingService.Read<bool>(Constant.IS_CLEAR_STOCK_INFO); }
        }

        /// <summary>
        /// 表示是否需要清理代码.
        /// </summary>
        protected virtual bool NeedClearCode
        {
            // This setting is only consulted together with NeedClearInput: the security is cleared
            // after a successful order only when both settings are true.
            get { return SettingService.Read<bool>(Constant.IS_CLEAR_STOCK_CODE); }
        }

        /// <summary>
        /// 返回一个值, 是否需要弹出提交成功消息.
        /// </summary>
        /// <returns>bool.</returns>
        private bool IsShowSuccessMsg
        {
            // When true, a successful order shows a message containing the order id from the
            // reply.
            get { return SettingService.Read<bool>(Constant.IS_ENTRUST_SUCCESS); }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 下单类型.
        /// </summary>
        public TradeType TradeType
        {
            get { return GetValue(() => TradeType); }
            set
            {
                // Switching between plain and algorithmic trading changes which price types are
                // allowed, so the callback given to SetValue rebuilds OrderTypeList.
                SetValue(
                    () => TradeType, value, () =>
                    {
                        LoadPriceTypeListUp();
                    });
            }
        }

        /// <summary>
        /// This is the selected price type. It decides whether a price is sent (market orders send
        /// 0) and, on HK and Other nodes, whether ICEBERG appears in the algorithm list.
        /// </summary>
        public OrderType OrderTypeSelected
        {
            get { return GetValue(() => OrderTypeSelected); }
            set
            {
                // The callback re-filters AlgoTypeList through ResetAlgoType, which can add or
                // drop ICEBERG.
                SetValue(
                    () => OrderTypeSelected, value, () =>
                    {
                        ResetAlgoType();
                    });
            }
        }

        /// <summary>
        /// 委托价格.
        /// </summary>
        public double EntrurstPrice
        {
            // This is the limit price. PreCheck rejects 0 when the price type is limit, and
            // Entrust sends 0 instead for market orders.
            get { return GetValue(() => EntrurstPrice); }
            set { SetValue(() => EntrurstPrice, value); }
        }

        /// <summary>
        /// 委托数量.
        /// </summary>
        public int EntrurstAmount
        {
            // This is the order quantity. PreCheck rejects 0, and DoClearInput resets the field to
            // 0.
            get { return GetValue(() => EntrurstAmount); }
            set { SetValue(() => EntrurstAmount, value); }
        }

        /// <summary>
        /// 算法类型
        /// </summary>
        public AlgoType AlgoTypeSelected
        {
            get { return GetValue(() => AlgoTypeSelected); }
            set
            {
                // The callback rebuilds OrderTypeList through LoadPriceTypeListUp.
                SetValue(
                    () => AlgoTypeSelected, value, () =>
                    {
                        LoadPriceTypeListUp();
                    });
            }
        }

        /// <summary>
        /// 下单类型.
        /// </summary>
        public OrderSideType OrderSide
        {
            // Each side command sets this just before Entrust runs, and the confirmation text
            // shows it. The request itself takes the side from Entrust's argument.
            get { return GetValue(() => OrderSide); }
            set { SetValue(() => OrderSide, value); }
        }

        /// <summary>
        /// This is a date as text in yyyyMMdd form, set to today by the constructor and shown as
        /// typed in the confirmation.
        /// </summary>
        public string StartDate
        {
            get { return GetValue(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);
                // Keeps startVal in step with the text. When the text is not an integer, TryParse
                // leaves startVal at 0, and that 0 then feeds PreCheck's date order check and the
                // Start part of the algorithm parameters.
                int.TryParse(StartDate, out startVal);
            }
        }

        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                // Keeps endVal in step with the text in the same way; text that is not an integer
                // gives 0.
                int.TryParse(EndDate, out endVal);
            }
        }

        /// <summary>
        /// This is a time of day stored as an integer of the form HHmmss, so 09:30:00 is held as
        /// 93000 with the leading zero dropped. Every use pads it back to six digits.
        /// </summary>
        public int StartTime
        {
            get { return GetValue(() => StartTime); }
            set { SetValue(() => StartTime, value); }
        }

        public int EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }

        /// <summary>
        /// This is the participation ratio for POV. Outside HK it must be a whole number (PreCheck)
        /// and is sent as an integer; on HK the double is sent as typed.
        /// </summary>
        public double TradeRatio
        {
            get { return GetValue(() => TradeRatio); }
            set { SetValue(() => TradeRatio, value); }
        }

        /// <summary>
        /// This is the visible quantity, sent as DisplayAmount only for ICEBERG orders.
        /// </summary>
        public int DisplayAmount
        {
            get { return GetValue(() => DisplayAmount); }
            set { SetValue(() => DisplayAmount, value); }
        }


        /// <summary>
        /// 证券代码.
        /// </summary>
        public SwapCodeQryResponse SwapCode
        {
            // This is the selected security, set from SwapCodeInputMessage. Null means nothing is
            // selected: PreCheck rejects it and DoClearCode restores it.
            get { return GetValue(() => SwapCode); }
            set { SetValue(() => SwapCode, value); }
        }
        Dictionary<string, SwapCodeQryResponse> fswaps;

        /// <summary>
        /// 成交模式.
        /// </summary>
        public TouchModeType TouchModeTypeSelected
        {
            get { return GetValue(() => TouchModeTypeSelected); }
            set
            {
                // For HK nodes in plain trading, HighTouch is what allows market orders, so the
                // callback rebuilds OrderTypeList.
                SetValue(
                    () => TouchModeTypeSelected, value, () =>
                    {
                        LoadPriceTypeListUp();
                    });
            }
        }

        /// <summary>
        /// 备注.
        /// </summary>
        public string Remark
        {
            // This free text is sent with every order. It is checked by IsInvalidRemark only on
            // Default nodes.
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 算法类型列表.
        /// </summary>
        public List<object> AlgoTypeList
        {
            // Items are anonymous objects with Param (the AlgoType) and Display (its description),
            // rebuilt by OnOpened and ResetAlgoType.
            get { return GetValue(() => AlgoTypeList); }
            set { SetValue(() => AlgoTypeList, value); }
        }

        public double IWouldPrice
        {
            get { return GetValue(() => IWouldPrice); }
            set { SetValue(() => IWouldPrice, value); }
        }

        /// <summary>
        /// 价格类型列表.
        /// </summary>
        public List<object> OrderTypeList
        {
            // Items have the same Param and Display shape, built in LoadPriceTypeListUp with one
            // or two entries.
            get { return GetValue(() => OrderTypeList); }
            set { SetValue(() => OrderTypeList, value); }
        }

        /// <summary>
        /// Used only on HK nodes: when false, the Start object goes out empty and the confirmation
        /// leaves the start time blank.
        /// </summary>
        public bool IsCheckStartTime
        {
            get { return GetValue(() => IsCheckStartTime); }
            set { SetValue(() => IsCheckStartTime, value); }
        }

        /// <summary>
        /// Used only on HK nodes: when false, the End object goes out empty and the confirmation
        /// leaves the end time blank.
        /// </summary>
        public bool IsCheckEndTime
        {
            get { return GetValue(() => IsCheckEndTime); }
            set { SetValue(() => IsCheckEndTime, value); }
        }

        /// <summary>
        /// On SH nodes this one switch covers both ends: when false, Start and End both go out
        /// empty and the confirmation omits the times.
        /// </summary>
        public bool IsCheckDateTime
        {
            get { return GetValue(() => IsCheckDateTime); }
            set { SetValue(() => IsCheckDateTime, value); }
        }

        /// <summary>
        /// 最大单笔委托量.
        /// </summary>
        public int? MaxVol
        {
            // Used only for TWAP and VWAP on SH nodes. An empty value is sent as 25 in the
            // parameters and is left out of the confirmation text.
            get { return GetValue(() => MaxVol); }
            set { SetValue(() => MaxVol, value); }
        }
        #endregion

        #region 命令.

        /// <summary>
        /// 交易视图界面，按键通用事件（获取焦点）
        /// </summary>
        public DelegateCommand<KeyEventArgs> TradeGridPreviewKeyDownCommand
        {
            // A new command object is returned on each read; it routes the trade grid's key events
            // to OnTradeGridPreviewKeyDown.
            get { return new DelegateCommand<KeyEventArgs>(OnTradeGridPreviewKeyDown); }
        }

        /// <summary>
        ///购买命令.
        /// </summary>
        public ICommand BuyClickCommand
        {
            // Each side command sets OrderSide and then starts Entrust with it.
            get { return new DelegateCommand(BuyClick); }
        }

        /// <summary>
        ///卖出命令.
        /// </summary>
        public ICommand SellClickCommand
        {
            get { return new DelegateCommand(SellClick); }
        }

        /// <summary>
        ///卖空命令.
        /// </summary>
        public ICommand ShortSellClickCommand
        {
            get { return new DelegateCommand(ShortSellClick); }
        }

        /// <summary>
        ///平卖命令.
        /// </summary>
        public ICommand FlatSellClickCommand
        {
            get { return new DelegateCommand(FlatSellClick); }
        }

        #endregion

        #region 方法.
        /// <summary>
        /// Key handling runs in a fixed order. Shielded keys are ignored, and Space or Enter typed
        /// into a date picker's inner text box is left to the picker. ORDER shortcuts move focus on
        /// KEY_UP and KEY_DOWN or go to HandleShortcut, and Right moves to the next control if
        /// nothing earlier handled the key.
        /// </summary>
        private async void OnTradeGridPreviewKeyDown(KeyEventArgs e)
        {
            if (ShortcutHandleHelper.ShouldShield(e))
            {
                return;
            }

            //焦点在HsdatePicker上,暂时屏蔽
            string shortcut = ShortcutHelper.GetShortcut(e);
            if (shortcut == "SPACE" || shortcut == "ENTER")
            {
                // The check walks from the text box to its parent Grid and then to that Grid's
                // templated parent, so it matches only the PART_TextBox inside an HsDatePicker
                // template.
                if ((e.OriginalSource is HsTextBox) && (e.OriginalSource as HsTextBox).Name == "PART_TextBox"
                    && ((((e.OriginalSource as HsTextBox).Parent as System.Windows.Controls.Grid)).TemplatedParent is HsDatePicker))
                {
                    return;
                }
            }

            IShortcut shortcutX = ShortcutService.FindShortcut(e);
            if (shortcutX != null && shortcutX.Type == "ORDER")
            {
                switch (shortcutX.Key)
                {
                    case "KEY_UP":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Previous);
                        e.Handled = true;
                        break;
                    case "KEY_DOWN":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Next);
                        e.Handled = true;
                        break;
                    default:
                        // The result of HandleShortcut decides whether the key counts as handled,
                        // which the Right-arrow step below reads.
                        e.Handled = await HandleShortcut(shortcutX);
                        break;
                }
            }

            string shortcutY = ShortcutHelper.GetShortcut(e);
            // Right moves focus only when no earlier step marked the key as handled.
            if (!e.Handled && shortcutY == "RIGHT")
            {
                MoveFocusHelper.MoveNextFocus(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 购买.
        /// </summary>
        private void BuyClick()
        {
            OrderSide = OrderSideType.Buy;
            Entrust(OrderSide);
        }

        /// <summary>
        /// 出售.
        /// </summary>
        private void SellClick()
        {
            OrderSide = OrderSideType.Sell;
            Entrust(OrderSide);
        }

        /// <summary>
        /// 卖空.
        /// </summary>
        private void ShortSellClick()
        {
            OrderSide = OrderSideType.ShortSell;
            Entrust(OrderSide);
        }

        /// <summary>
        /// 平卖.
        /// </summary>
        private void FlatSellClick()
        {
            OrderSide = OrderSideType.FlatSell;
            Entrust(OrderSide);
        }

        /// <summary>
        /// 加载价格列表.
        /// </summary>
        private void LoadPriceTypeListUp()
        {
            // Market orders are offered when the node is Other, or when it is HK and the order is
            // algorithmic or a HighTouch plain trade. Every other case, including a null SwapUser,
            // offers limit price only; for example, HK with Trade and a mode other than HighTouch
            // gets the single limit entry.
            if (SwapUser != null)
            {
                if ((SwapUser.SwapNodeType == SwapNodeType.HK
                     && (TradeType == TradeType.Algo || (TradeType == TradeType.Trade && TouchModeTypeSelected == TouchModeType.HighTouch)))
                    || SwapUser.SwapNodeType == SwapNodeType.Other)
                {
                    OrderTypeList = new List<object>
                    {
                        new { Param = OrderType.LimitPrice, Display = OrderType.LimitPrice.GetDescription() },
                        new { Param = OrderType.MarketOrder, Display = OrderType.MarketOrder.GetDescription() }
                    };
                    // Returning here keeps the limit-only list below from replacing the two-entry
                    // list.
                    return;
                }
            }
            this.OrderTypeList = new List<object>
            {                    
                new { Param = OrderType.LimitPrice, Display = OrderType.LimitPrice.GetDescription() }
            };
        }

        private void ResetAlgoType()
        {
            // Only HK and Other nodes are filtered here; on SH and Default nodes the list set by
            // OnOpened stays as it is. On these two nodes a market order drops ICEBERG and any
            // other price type restores it.
            if (SwapUser != null && (SwapUser.SwapNodeType == SwapNodeType.HK || SwapUser.SwapNodeType == SwapNodeType.Other))
            {
                if (OrderTypeSelected == OrderType.MarketOrder)
                {
                    this.AlgoTypeList = new List<object>
                    {
                        new { Param = AlgoType.TWAP, Display = AlgoType.TWAP.GetDescription() },
                        new { Param = AlgoType.VWAP, Display = AlgoType.VWAP.GetDescription() },
                        new { Param = AlgoType.POV, Display = AlgoType.POV.GetDescription() }
                    };
                }
                else
                {
                    this.AlgoTypeList = new List<object>
                    {
                        new { Param = AlgoType.TWAP, Display = AlgoType.TWAP.GetDescription() },
                        new { Param = AlgoType.VWAP, Display = AlgoType.VWAP.GetDescription() },
                        new { Param = AlgoType.POV, Display = AlgoType.POV.GetDescription() },
                        new { Param = AlgoType.ICEBERG, Display = AlgoType.ICEBERG.GetDescription() }
                    };
                }
            }
        }
        /// <summary>
        /// 录入订单.
        /// </summary>
        private async void Entrust(OrderSideType orderSide)
        {
            // IsIdle acts as a busy flag: a click while an order is being checked or sent does
            // nothing, and each exit path below sets it back to true.
            if (IsIdle)
            {
                IsIdle = false;
                if (!PreCheck())
                {
                    this.IsIdle = true;
                    return;
                }
                // The confirmation dialog runs only when the setting is on, and any answer other
                // than Yes cancels the order.
                if (SettingService.Read<bool>(Constant.IS_ENTRUST_CONFIRM))
                {
                    if (!EntrustConfirm())
                    {
                        this.IsIdle = true;
                        return;
                    }
                }
                SwapSecuEntrustRequest request = null;
                // Plain orders send the selected touch mode as its integer value in text, while
                // algorithmic orders below always send "2" and add AlgoParam.
                if (TradeType == TradeType.Trade)
                {
                    request = new SwapSecuEntrustRequest(SwapUser)
                    {
                        ContractId = SwapUser.TradeData.ContractInfo.ContractId,
                        SecurityCode = SwapCode.SecurityCode,
                        ExchangeType = SwapCode.ExchangeType,
                        OrderSide = (int)orderSide,
                        OrderType = (int)this.OrderTypeSelected,
                        EntrustPrice = this.OrderTypeSelected == OrderType.MarketOrder ? 0 : this.EntrurstPrice,//如果为市价                       
                        EntrustAmount = this.EntrurstAmount,
                        TouchMode = ((int)this.TouchModeTypeSelected).ToString(),
                        Remark = Remark               
                    };
                }
                else if (TradeType == TradeType.Algo)
                {
                    request = new SwapSecuEntrustRequest(SwapUser)
                    {
                        ContractId = SwapUser.TradeData.ContractInfo.ContractId,
                        SecurityCode = SwapCode.SecurityCode,
                        ExchangeType = SwapCode.ExchangeType,
                        OrderSide = (int)orderSide,
                        OrderType = (int)this.OrderTypeSelected,
                        EntrustPrice = this.OrderTypeSelected == OrderType.MarketOrder ? 0 : this.EntrurstPrice,//如果为市价
                        AlgoParam = this.GetAlgoParamString(),
                        EntrustAmount = this.EntrurstAmount,
                        TouchMode = "2",
                        Remark = Remark
                    };
                }
                //提交到经纪商.
                var reply = await SwapEntrust(request);

                //处理反馈.
                if (reply.HasError)
                {
                    // A failed reply shows its error text and leaves every field as entered, so
                    // the user can correct it and resend.
                    MessageBox.Error(reply.ErrorInfo, DialogTitle.Warn);
                }
                else
                {
                    if (IsShowSuccessMsg)
                    {
                        MessageBox.Success(string.Format(Strings.EntrustSuccess, reply.Response.OrderId), DialogTitle.Info);
                    }

                    // The code is cleared only when both settings are on, so NeedClearCode alone
                    // has no effect.
                    if (NeedClearInput && NeedClearCode)
                    {
                        DoClearCode();
                    }

                    if (NeedClearInput)
                    {
                        DoClearInput();
                    }
                }

                // This line is reached after both outcomes, so the panel accepts the next order.
                this.IsIdle = true;
            }
        }

        /// <summary>
        /// Builds the text
        /// {"Algo":&lt;description&gt;,"Parameters":{"Start":{...},"End":{...},&lt;extra&gt;}},
        /// where the extra field depends on the algorithm. Each time is written as a quoted
        /// "&lt;date&gt; &lt;HHmmss&gt;" string: HK always uses today's date, while SH and other
        /// nodes use startVal and endVal.
        /// </summary>
        private string GetAlgoParamString()
        {
            string startParam;
            string endParam;

            if (SwapUser.SwapNodeType == SwapNodeType.HK)
            {
                // Worked example for HK: with IsCheckStartTime true and StartTime 93000,
                // startParam becomes a quoted string of today's yyyyMMdd, a space and 093000. With
                // it false, startParam is null and the Start object is left empty.
                startParam = IsCheckStartTime ? string.Format("\"{0} {1}\"", DateTime.Now.ToString("yyyyMMdd"), this.StartTime.ToString().PadLeft(6, '0')) : null;
                endParam = IsCheckEndTime ? string.Format("\"{0} {1}\"", DateTime.Now.ToString("yyyyMMdd"), this.EndTime.ToString().PadLeft(6, '0')) : null;
            }
            else if (SwapUser.SwapNodeType == SwapNodeType.SH)
            {
                // On SH nodes IsCheckDateTime switches both ends together, and the dates come from
                // the parsed StartDate and EndDate.
                startParam = IsCheckDateTime ? string.Format("\"{0} {1}\"", startVal, this.StartTime.ToString().PadLeft(6, '0')) : null;
                endParam = IsCheckDateTime ? string.Format("\"{0} {1}\"", endVal, this.EndTime.ToString().PadLeft(6, '0')) : null;
            }
            else
            {
                // Nodes other than HK and SH always send both ends, which is why PreCheck checks
                // their order before this runs.
                startParam = string.Format("\"{0} {1}\"", startVal, this.StartTime.ToString().PadLeft(6, '0'));
                endParam = string.Format("\"{0} {1}\"", endVal, this.EndTime.ToString().PadLeft(6, '0'));
            }
            // A null or empty start gives "Start":{}, and otherwise the quoted string is wrapped
            // in braces, so Start and End are always present.
            string startTest = string.IsNullOrEmpty(startParam) ? "\"Start\":{}" : "\"Start\":{" + startParam + "}";
            string endTest = string.IsNullOrEmpty(endParam) ? "\"End\":{}" : "\"End\":{" + endParam + "}";

            string paramAlgo = "";

            if (AlgoTypeSelected == AlgoType.TWAP || AlgoTypeSelected == AlgoType.VWAP)
            {
                if (SwapUser.SwapNodeType == SwapNodeType.SH)
                {
                    // On SH nodes, TWAP and VWAP also carry MaxVol, which defaults to 25 when the
                    // field is empty. Other nodes send only Start and End for these two
                    // algorithms.
                    int maxVol = !MaxVol.HasValue ? 25 : MaxVol.Value;
                    paramAlgo = "{\"Algo\":" + AlgoTypeSelected.GetDescription() + ",\"Parameters\":{" + startTest + "," + endTest + ",\"MaxVol\":" + maxVol + "}}";
                }
                else
                {
                    paramAlgo = "{\"Algo\":" + AlgoTypeSelected.GetDescription() + ",\"Parameters\":{" + startTest + "," + endTest + "}}";
                }

            }
            else if (AlgoTypeSelected == AlgoType.POV)
            {
                // HK sends the ratio as the double typed in. Elsewhere the ratio goes through
                // int.Parse of its text, which relies on PreCheck having refused fractional ratios
                // on those nodes; for example, 5.0 prints as 5 and parses to 5.
                double _ratio = SwapUser.SwapNodeType == SwapNodeType.HK ? TradeRatio : int.Parse(TradeRatio.ToString());
                paramAlgo = "{\"Algo\":" + AlgoTypeSelected.GetDescription() + ",\"Parameters\":{" + startTest + "," + endTest + ",\"Ratio\":" + _ratio + "}}";
            }
            else if (AlgoTypeSelected == AlgoType.ICEBERG)
            {
                // ICEBERG adds the visible quantity after Start and End.
                paramAlgo = "{\"Algo\":" + AlgoTypeSelected.GetDescription() + ",\"Parameters\":{" + startTest + "," + endTest + ",\"DisplayAmount\":" + DisplayAmount + "}}";
            }
            // The result stays empty when AlgoTypeSelected matches none of the four cases.
            return paramAlgo;
        }

        /// <summary>
        /// Builds a multi-line summary of the order and returns true only when the user answers
        /// Yes.
        /// </summary>
        private bool EntrustConfirm()
        {            
            StringBuilder sb = new StringBuilder();
            string namePrefix;
            // SH nodes omit the bracketed security name, while other nodes show it on the line
            // before price and quantity.
            if (SwapUser.SwapNodeType == SwapNodeType.SH)
            {
                namePrefix = string.Empty;
            }
            else
            {
                namePrefix = string.Format("[{0}]", SwapCode.SecurityName);
            }
            sb.Append(string.Format("证券代码:{0}\n", SwapCode.SecurityCode));
            
            // Limit orders show price and quantity. Other price types show quantity only, without
            // the name prefix.
            if (OrderTypeSelected == OrderType.LimitPrice)
            {
                sb.Append(string.Format("{0}\n价格:{1} 数量:{2}", namePrefix, this.EntrurstPrice, this.EntrurstAmount));
            }
            else
            {
                sb.Append(string.Format("\n数量:{0}",EntrurstAmount));
            }
            if (TradeType == TradeType.Trade)
            {
                sb.Append(string.Format("\n成交模式:{0} 价格类型:{1} 下单类型:{2}",
                    this.TouchModeTypeSelected.GetDescription(), this.OrderTypeSelected.GetDescription(),
                    this.OrderSide.GetDescription()));
            }
            else if (TradeType == TradeType.Algo)
            {
                sb.Append(string.Format("\n价格类型:{0}\n下单类型:{1}\n算法类型:{2}",
                    this.OrderTypeSelected.GetDescription(),
                    this.OrderSide.GetDescription(),
                    this.AlgoTypeSelected.GetDescription()));

                if (SwapUser.SwapNodeType == SwapNodeType.HK)
                {
                    // Time display example: 93000 pads to 093000, inserting at 4 gives 0930:00,
                    // and then inserting at 2 gives 09:30:00. A time that is not checked leaves
                    // its slot blank.
                    string startTime = IsCheckStartTime ? this.StartTime.ToString().PadLeft(6, '0').Insert(4, ":").Insert(2, ":") : null;
                    string endTime = IsCheckEndTime ? this.EndTime.ToString().PadLeft(6, '0').Insert(4, ":").Insert(2, ":") : null;
                    sb.Append(string.Format("\n开始时间:{0}\n结束时间:{1}", startTime, endTime));

                }
                else if (SwapUser.SwapNodeType == SwapNodeType.SH)
                {
                    // On SH nodes dates and times appear only when IsCheckDateTime is on, matching
                    // what GetAlgoParamString sends.
                    if (IsCheckDateTime)
                    {
                        sb.Append(string.Format("\n开始时间:{0} {1}\n结束时间:{2} {3}", this.StartDate, this.StartTime.ToString().PadLeft(6, '0').Insert(4, ":").Insert(2, ":"), this.EndDate, this.EndTime.ToString().PadLeft(6, '0').Insert(4, ":").Insert(2, ":")));
                    }
                }
                else
                {
                    sb.Append(string.Format("\n开始时间:{0} {1}\n结束时间:{2} {3}", this.StartDate, this.StartTime.ToString().PadLeft(6, '0').Insert(4, ":").Insert(2, ":"), this.EndDate, this.EndTime.ToString().PadLeft(6, '0').Insert(4, ":").Insert(2, ":")));
                }
                if (SwapUser.SwapNodeType == SwapNodeType.SH)
                {
                    if (AlgoTypeSelected == AlgoType.TWAP || AlgoTypeSelected == AlgoType.VWAP)
                    {
                        // MaxVol is shown only when a value was entered; an empty field is sent as
                        // 25 by GetAlgoParamString.
                        if (MaxVol != null)
                        {
                            sb.Append(string.Format("\n最大单笔委托量:{0}", MaxVol));
                        }
                    }
                }
                if (AlgoTypeSelected == AlgoType.POV)
                {
                    sb.Append(string.Format("\n交易占比:{0}", TradeRatio));
                }
                if (AlgoTypeSelected == AlgoType.ICEBERG)
                {
                    sb.Append(string.Format("\n显示数量:{0}", DisplayAmount));
                }

            }
            // The remark line is always added, even when the remark is empty.
            sb.Append(string.Format("\n备注:{0}", Remark));
            return MessageBox.Confirm(sb.ToString(),"确认交易") == MessageBoxResult.Yes;
        }
        /// <summary>
        /// 验证界面内容.
        /// </summary>
        /// <returns></returns>
        private bool PreCheck()
        {
            // Checks run in order and stop at the first failure, which shows a message and, for
            // field checks, moves focus to that field.
            if (!HaveSwapCode)
            {
                MessageBox.Info(Strings.InvalidSymbol, DialogTitle.Info);
                this.FocusedElement = FocusedElement.SwapCode;
                return false;
            }

            // A price of 0 is invalid only for limit orders; market orders ignore the price.
            if (this.OrderTypeSelected == OrderType.LimitPrice && this.EntrurstPrice == 0)
            {
                MessageBox.Info(Strings.InvalidEntrustPrice, DialogTitle.Info);
                this.FocusedElement = FocusedElement.EntrurstPrice;
                return false;
            }

            if (this.EntrurstAmount == 0)
            {
                MessageBox.Info(Strings.InvalidEntrustAmount, DialogTitle.Info);
                this.FocusedElement = FocusedElement.EntrurstAmount;
                return false;
            }

            //算法单验证
            if (TradeType == TradeType.Algo)
            {
                // Only nodes other than HK and SH send explicit dates, so the date and time order
                // is checked just for them. Example: equal startVal and endVal with StartTime
                // 100000 and EndTime 93000 is rejected, while an earlier start date passes
                // whatever the times.
                if (SwapUser.SwapNodeType != SwapNodeType.HK && SwapUser.SwapNodeType != SwapNodeType.SH)
                {
                    if (startVal > endVal)
                    {
                        MessageBox.Warn("开始日期应小于等于结束日期", "提交算法订单");
                        return false;
                    }
                    if (startVal == endVal && (StartTime >= EndTime))
                    {
                        MessageBox.Warn("开始时间应小于结束时间", "提交算法订单");
                        return false;
                    }
                }
                // Fractional ratios are refused outside HK because GetAlgoParamString parses the
                // ratio as an integer there; for example, 2.5 is stopped here.
                if (AlgoTypeSelected == AlgoType.POV && SwapUser.SwapNodeType != SwapNodeType.HK && TradeRatio != Math.Floor(TradeRatio))
                {
                    MessageBox.Warn("交易占比应为整数", "提交算法订单");
                    return false;
                }

            }
            // Remark content is checked only on Default nodes, and an empty remark always passes.
            if (SwapUser.SwapNodeType == SwapNodeType.Default)
            {
                if (!string.IsNullOrEmpty(Remark) && IsInvalidRemark(Remark))
                {
                    MessageBox.Info(Strings.InvalidRemark, DialogTitle.Info);
                    this.FocusedElement = FocusedElement.Remark;
                    return false;
                }
            }            
            return true;
        }
        
        /// <summary>
        /// 交易证券是否已经选择.
        /// </summary>
        /// <returns>交易品种是否选择.</returns>
        private bool HaveSwapCode
        {
            get
            {
                return SwapCode != null;
            }
        }

        /// <summary>
        /// 备注是否含有非法字符.
        /// </summary>
        /// <param name="remark">备注.</param>
        /// <returns>是否非法.</returns>
        private bool IsInvalidRemark(string remark)
        {
            // The pattern matches any character that is neither a word character nor a digit, so a
            // single space or punctuation mark makes the remark invalid. Letters, digits and
            // underscores pass, including non-Latin letters.
            return Regex.IsMatch(remark, @"[^\w\d]+");
        }

        /// <summary>
        /// 清理.
        /// </summary>
        private void DoClearInput()
        {
            // Resets the numeric inputs and the remark, but leaves price type, algorithm, dates
            // and times as they were.
            EntrurstPrice = 0;
            EntrurstAmount = 0;
            TradeRatio = 0;
            DisplayAmount = 0;
            MaxVol = null;
            Remark = null;
        }

        /// <summary>
        /// 清理代码.
        /// </summary>
        private void DoClearCode()
        {
            SwapCode = null;
        }
        
        /// <summary>
        /// 异步提交.
        /// </summary>
        /// <param name="request">请求参数.</param>
        /// <returns>异步操作句柄.</returns>
        private async Task<Reply<SwapSecuEntrustResponse>> SwapEntrust(SwapSecuEntrustRequest request)
        {
            // Forwards the request to SwapUser.Api. Entrust reads HasError, ErrorInfo and
            // Response.OrderId from the result.
            return await SwapUser.Api.SwapSecuEntrust(request);
        }

        private async Task<Reply<SwapCodeQryResponse>> SwapCodeQry(SwapCodeQryRequest request)
        {
            // Forwards a security code query to SwapUser.Api and returns its reply unchanged.
            var ret = await SwapUser.Api.SwapCodeQry(request);
            return ret;
        }

        protected override void RegisterMessages()
        {
            // The base registrations run first. Then SwapCodeInputMessage is subscribed, with
            // FilterMessage deciding which messages reach OnSwapCodeInput.
            base.RegisterMessages();
            SubscribeMessage<SwapCodeInputMessage>(OnSwapCodeInput, FilterMessage);
        }

        /// <summary>
        /// 代码输入.
        /// </summary>
        /// <param name="message">代码输入消息.</param>
        private void OnSwapCodeInput(SwapCodeInputMessage message)
        {
            // Replaces only the selected security; price, amount and other inputs are left as they
            // are.
            SwapCode = message.Code;
        }
        
        #endregion

        #region 处理.
        public ReturnSwapEntrustViewModel()
        {
            // Sets the defaults before the panel opens: plain trading, limit price, HighTouch,
            // today's date for both ends and the current time for both times.
            fswaps = new Dictionary<string, SwapCodeQryResponse>();
            // These setters trigger LoadPriceTypeListUp and ResetAlgoType, so the lists reflect
            // whatever SwapUser is at this point. OnOpened builds them again.
            TradeType = TradeType.Trade;
            OrderTypeSelected = OrderType.LimitPrice;
            TouchModeTypeSelected = TouchModeType.HighTouch;
            StartDate = DateTime.Now.ToString("yyyyMMdd");
            EndDate = DateTime.Now.ToString("yyyyMMdd");
            // The time is parsed from HHmmss, so before 10:00 the leading zero is lost; for
            // example, 09:05:07 becomes 90507, and later uses pad it back.
            StartTime = int.Parse(DateTime.Now.ToString("HHmmss"));
            EndTime = int.Parse(DateTime.Now.ToString("HHmmss"));
        }
        /// <summary>
        /// These are the integer forms of StartDate and EndDate, written by those setters and read
        /// by PreCheck and GetAlgoParamString.
        /// </summary>
        int startVal;
        int endVal;

        public override void OnOpened()
        {
            // Without a SwapUser, the lists stay as the constructor built them and the base
            // OnOpened is not called.
            if (SwapUser == null)
                return;

            // SH nodes get no ICEBERG and start with a ratio of 1; other nodes get all four
            // algorithms. The price list is then rebuilt for the node.
            if (SwapUser.SwapNodeType == SwapNodeType.SH)
            {
                AlgoTypeList = new List<object>
                {
                    new { Param = AlgoType.TWAP, Display = AlgoType.TWAP.GetDescription() },
                    new { Param = AlgoType.VWAP, Display = AlgoType.VWAP.GetDescription() },
                    new { Param = AlgoType.POV, Display = AlgoType.POV.GetDescription() }
                };
                TradeRatio = 1;
            }
            else
            {
                AlgoTypeList = new List<object>
                {
                    new { Param = AlgoType.TWAP, Display = AlgoType.TWAP.GetDescription() },
                    new { Param = AlgoType.VWAP, Display = AlgoType.VWAP.GetDescription() },
                    new { Param = AlgoType.POV, Display = AlgoType.POV.GetDescription() },
                    new { Param = AlgoType.ICEBERG, Display = AlgoType.ICEBERG.GetDescription() }
                };
            }
            //重载价格列表.
            this.LoadPriceTypeListUp();

            // The base handling runs only after both lists have been set.
            base.OnOpened();
        }
        #endregion
    }
}
