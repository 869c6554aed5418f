/*
 * Backs a settings panel that turns a form of RSI order conditions into parameter records sent to
 * the quantization API. Choosing a security fills the exchange-suffixed code, name and last price,
 * and Calc derives the order amount from account funds, the position percentage and that price.
 * AddCommand, UpdateCommand and the message handler each flatten the form into the same ordered
 * key/value list, with percentages scaled by 0.01, then call TradeTemplateParamsAdd or
 * TradeTemplateParamsModify. IsIdle keeps each of these paths from re-entering while another runs,
 * and they publish an UpdateAll_RSI message when they finish (AddCommand only on success).
 * Messages whose Action contains Monitor trigger a batch add, one record per listed stock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Bribebex.WPF.Core;
using QUABERIX.Component.Quote;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.HttpRequest;
using Event = Bribebex.WPF.Core.PubSubEvent<Bribebex.PBOXFAST.Infrastructure.RSIStrategyMessage>;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// RSI下单设置控件类
    /// </summary>
    [Export("RSITradeSettingViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RSITradeSettingViewModel : Plugin
    {
        #region Properties

        ///<summary>
        ///监控批次项
        ///</summary>
        public string MonitorBatchItem
        {
            // Semicolon-separated create_time values of records chosen for batch editing; any
            // value other than the empty string switches UpdateCommand into its batch branch, and
            // InitData starts it at exactly that empty string.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => MonitorBatchItem); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => MonitorBatchItem, value); }
        }

        ///<summary>
        ///监控项ID
        ///</summary>
        public string MonitorItemID
        {
            // The created_at value of the single record to modify; UpdateCommand's single-record
            // branch refuses to run while this is null or empty.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => MonitorItemID); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => MonitorItemID, value); }
        }

        ///<summary>
        ///品种代码对象
        ///</summary>
        public QuoteCode QuoteCode
        {
            // Selected security; its ProdCode, Mic and MarketCode feed both stock-code commands,
            // which derive StockCodeEx, StockName and StockPrice from it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<QuoteCode>(() => QuoteCode); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => QuoteCode, value); }
        }

        ///<summary>
        ///股票代码(带市场后缀)
        ///</summary>
        public string StockCodeEx
        {
            // Code plus .SH or .SZ; this is what goes out as the stock field, and an empty value
            // blocks AddCommand and the single-record update before they take the busy flag.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => StockCodeEx); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockCodeEx, value); }
        }

        ///<summary>
        ///股票代码
        ///</summary>
        public string StockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => StockCode); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockCode, value); }
        }

        ///<summary>
        ///股票名称
        ///</summary>
        public string StockName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => StockName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockName, value); }
        }

        ///<summary>
        ///股票现价
        ///</summary>
        public decimal StockPrice
        {
            // Last price written by the snapshot callback; Calc's buy branch divides by it and
            // does nothing while it is 0.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => StockPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockPrice, value); }
        }

        ///<summary>
        ///委托仓位（%）
        ///</summary>
        public decimal EntrustScale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => EntrustScale); }
            // The only setter here that hands Calc to SetValue, tying scale edits to recomputing
            // EntrustAmount. In InitData this runs after CurEntrustBS is set to B while StockPrice
            // is still 0, so that first pass leaves the amount untouched.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustScale, value, () => Calc()); }
        }

        ///<summary>
        ///账户资金
        ///</summary>
        public double AccountFund
        {
            // Available balance copied from the first capital record by FundQuery; Calc casts it
            // to decimal before using it for the buy amount.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => AccountFund); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => AccountFund, value); }
        }

        ///<summary>
        ///随时
        ///</summary>
        public bool PermissionFlag
        {
            // When true, permission_time is sent as the literal 随时 and PermissionTime is ignored;
            // when false, PermissionTime is formatted HH:mm:ss, so its date part never leaves the
            // form.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<bool>(() => PermissionFlag); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => PermissionFlag, value); }
        }

        ///<summary>
        ///许可时间
        ///</summary>
        public DateTime PermissionTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<DateTime>(() => PermissionTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => PermissionTime, value); }
        }

        ///<summary>
        ///下拉框委托价格
        ///</summary>
        public IEnumerable<ComboxKeyValue> ComboxEntrustPrice
        {
            // A new list is built on every read. The Values run from 0.01 to 0.13 as strings; the
            // chosen one lands in EntrustPrice, which is sent unchanged as price_type, and its
            // default 0.01 matches the first entry.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new List<ComboxKeyValue>() { new ComboxKeyValue() { Key = "买一价", Value = "0.01" }, new ComboxKeyValue() { Key = "买二价", Value = "0.02" }, 
                new ComboxKeyValue() { Key = "挂单价上调3%", Value = "0.03" }, new ComboxKeyValue() { Key = "挂单价上调4%", Value = "0.04" }, new ComboxKeyValue() { Key = "挂单价上调5%", Value = "0.05" }, 
                new ComboxKeyValue() { Key = "挂单价上调6%", Value = "0.06" }, new ComboxKeyValue() { Key = "挂单价上调7%", Value = "0.07" }, new ComboxKeyValue() { Key = "挂单价上调8%", Value = "0.08" }, 
                new ComboxKeyValue() { Key = "挂单价上调9%", Value = "0.09" }, new ComboxKeyValue() { Key = "挂单价上调10%", Value = "0.10" }, new ComboxKeyValue() { Key = "挂单价上调11%", Value = "0.11" }, 
                new ComboxKeyValue() { Key = "挂单价上调12%", Value = "0.12" }, new ComboxKeyValue() { Key = "挂单价上调13%", Value = "0.13" } }; }
        }

        ///<summary>
        ///委托价
        ///</summary>
        public string EntrustPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => EntrustPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustPrice, value); }
        }

        ///<summary>
        ///下拉框RSI条件周期
        ///</summary>
        public List<ComboxKeyValue> ComboxRSIPeriod
        {
            // Values 1 to 11 are sent unchanged as k_line_interval through CurRSIPeriod; the
            // InitData default 7 is the 3-hour entry.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new List<ComboxKeyValue>() { new ComboxKeyValue() { Key = "1分钟周期", Value = "1" }, new ComboxKeyValue() { Key = "5分钟周期", Value = "2" }, 
                new ComboxKeyValue() { Key = "15分钟周期", Value = "3" }, new ComboxKeyValue() { Key = "30分钟周期", Value = "4" }, new ComboxKeyValue() { Key = "60分钟周期", Value = "5" }, 
                new ComboxKeyValue() { Key = "2小时周期", Value = "6" }, new ComboxKeyValue() { Key = "3小时周期", Value = "7" }, new ComboxKeyValue() { Key = "4小时周期", Value = "8" }, 
                new ComboxKeyValue() { Key = "1天周期", Value = "9" }, new ComboxKeyValue() { Key = "2天周期", Value = "10" }, new ComboxKeyValue() { Key = "3天周期", Value = "11" }}; }
        }

        ///<summary>
        ///当前RSI条件周期
        ///</summary>
        public string CurRSIPeriod
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurRSIPeriod); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurRSIPeriod, value); }
        }

        ///<summary>
        ///K线统计数量
        ///</summary>
        public string KLineAmount
        {
            // Middle part of k_line_period; a null or empty value is sent as 0, while the default
            // - is sent as it stands.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => KLineAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => KLineAmount, value); }
        }

        ///<summary>
        ///条件重置
        ///</summary>
        public string ResetTime
        {
            // Last part of k_line_period; a null or empty value is replaced by -.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => ResetTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ResetTime, value); }
        }

        ///<summary>
        ///RSI时期参数
        ///</summary>
        public decimal RSIParams
        {
            // First part of k_line_period, concatenated with the decimal's default text form.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => RSIParams); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => RSIParams, value); }
        }

        ///<summary>
        ///撤单偏离程度
        ///</summary>
        public decimal CancelDeviateRate
        {
            // Entered as a percent and sent as a fraction: the default 1 goes out as 0.01 in
            // cancel_deviate_rate.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => CancelDeviateRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CancelDeviateRate, value); }
        }

        ///<summary>
        ///下拉框条件策略
        ///</summary>
        public List<ComboxKeyValue> ComboxStrategy
        {
            // A, B or C decides how the A and B fields are filled: A fills only the A field, B and
            // C fill only the B field, and C puts the literal $RSI in place of RSIValue.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new List<ComboxKeyValue>() { new ComboxKeyValue() { Key = "单一指标", Value = "A" }, new ComboxKeyValue() { Key = "相加指标", Value = "B" }, 
                new ComboxKeyValue() { Key = "相乘指标", Value = "C" }}; }
        }

        ///<summary>
        ///当前条件策略
        ///</summary>
        public string CurStrategy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurStrategy); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurStrategy, value); }
        }

        ///<summary>
        ///RSI值
        ///</summary>
        public decimal RSIValue
        {
            // First part of the A or B condition string; under strategy C it is replaced by $RSI
            // and not sent.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => RSIValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => RSIValue, value); }
        }

        ///<summary>
        ///下拉框条件方向
        ///</summary>
        public List<ComboxKeyValue> ComboxRSIADirection
        {
            // The 0 or 1 chosen here becomes the middle part of the A field, and only under
            // strategy A.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new List<ComboxKeyValue>() { new ComboxKeyValue() { Key = "大于", Value = "0" }, new ComboxKeyValue() { Key = "小于", Value = "1" }}; }
        }

        ///<summary>
        ///当前条件方向
        ///</summary>
        public string CurRSIADirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurRSIADirection); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurRSIADirection, value); }
        }

        ///<summary>
        ///下拉框条件方向B
        ///</summary>
        public List<ComboxKeyValue> ComboxRSIBDirection
        {
            // The same 0 and 1 values, used as the middle part of the B field under strategies B
            // and C.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new List<ComboxKeyValue>() { new ComboxKeyValue() { Key = "下方", Value = "0" }, new ComboxKeyValue() { Key = "上方", Value = "1" }}; }
        }

        ///<summary>
        ///当前条件方向B
        ///</summary>
        public string CurRSIBDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurRSIBDirection); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurRSIBDirection, value); }
        }

        ///<summary>
        ///指标目标值
        ///</summary>
        public decimal RSITargetValue
        {
            // Sent raw under strategy A but multiplied by 0.01 under B and C: a target of 30 ends
            // the A field with 30 but the B field with 0.30.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => RSITargetValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => RSITargetValue, value); }
        }

        ///<summary>
        ///下拉框价格方向
        ///</summary>
        public List<ComboxKeyValue> ComboxPriceDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new List<ComboxKeyValue>() { new ComboxKeyValue() { Key = "下方", Value = "0" }, new ComboxKeyValue() { Key = "上方", Value = "1" }}; }
        }

        ///<summary>
        ///当前价格方向
        ///</summary>
        public string CurPriceDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurPriceDirection); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurPriceDirection, value); }
        }

        ///<summary>
        ///价格目标值
        ///</summary>
        public decimal PriceTargetValue
        {
            // Entered as a percent; price_limit carries it times 0.01, so 5 is sent as 0.05, with
            // CurPriceDirection's 0 or 1 sent beside it as price_position.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => PriceTargetValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => PriceTargetValue, value); }
        }

        ///<summary>
        ///下拉框委托方向
        ///</summary>
        public List<ComboxKeyValue> ComboxEntrustBS
        {
            // B and S are the direction codes; Calc treats only B as a buy and any other value, S
            // included, as a sell.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new List<ComboxKeyValue>() { new ComboxKeyValue() { Key = "买入", Value = "B" }, new ComboxKeyValue() { Key = "卖出", Value = "S" }}; }
        }

        ///<summary>
        ///当前委托方向
        ///</summary>
        public string CurEntrustBS
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurEntrustBS); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CurEntrustBS, value); }
        }

        ///<summary>
        ///可用数量
        ///</summary>
        public int EnableAmount
        {
            // Base of the sell-side amount in Calc; selecting a security or clearing the selection
            // resets it to 0, so a sell Calc right after gives 0.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<int>(() => EnableAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EnableAmount, value); }
        }

        ///<summary>
        ///委托数量
        ///</summary>
        public int EntrustAmount
        {
            // Written by Calc and sent as amount by AddCommand, the single-record update and the
            // batch add; the batch update sends each record's stored amount instead.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<int>(() => EntrustAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustAmount, value); }
        }

        ///<summary>
        ///执行时间
        ///</summary>
        public int ExecuteTime
        {
            // Integer sent as ob_limit_time by every path except the batch update, which reuses
            // the stored value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<int>(() => ExecuteTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ExecuteTime, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read returns a fresh command. With a selection it rebuilds StockCodeEx from
        /// ProdCode and asks QuoteHelper for a snapshot whose callback fills name and last price;
        /// with no selection, or on any exception, the four display fields are cleared.
        /// </summary>
        public DelegateCommand StockCodeSelectedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        if (QuoteCode != null)
                        {
                            // XSHG selects .SH; any other Mic, null included, falls to .SZ, so
                            // code 600000 on XSHG becomes 600000.SH.
                            if (QuoteCode.Mic == "XSHG")
                            { StockCodeEx = QuoteCode.ProdCode + ".SH"; }
                            else
                            { StockCodeEx = QuoteCode.ProdCode + ".SZ"; }
                            // The lambda is the only place here where name and price are taken
                            // from quote data; MarketCode goes to the quote lookup but never into
                            // the sent records.
                            QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode,
                                item =>
                                {
                                    StockName = item.Name;
                                    StockPrice = item.LastPrice;
                                });
                            // A new selection drops the previous sellable quantity.
                            EnableAmount = 0;
                        }
                        else
                        {
                            StockCodeEx = "";
                            StockName = "";
                            StockPrice = 0;
                            EnableAmount = 0;
                        }
                    }
                    catch
                    {
                        StockCodeEx = "";
                        StockName = "";
                        StockPrice = 0;
                        EnableAmount = 0;
                    }
                });
            }
        }

        public DelegateCommand StockCodeChangedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same as the selection command, but acts only when the typed StockCode equals the
                // selected ProdCode; a mismatch clears the fields as if nothing were selected, and
                // a match leaves EnableAmount as it was.
                return new DelegateCommand(() =>
                {
                    try
                    {
                        if (QuoteCode != null && QuoteCode.ProdCode == StockCode)
                        {
                            if (QuoteCode.Mic == "XSHG")
                            { StockCodeEx = QuoteCode.ProdCode + ".SH"; }
                            else
                            { StockCodeEx = QuoteCode.ProdCode + ".SZ"; }
                            QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode,
                                item =>
                                {
                                    StockName = item.Name;
                                    StockPrice = item.LastPrice;
                                });
                        }
                        else
                        {
                            StockCodeEx = "";
                            StockName = "";
                            StockPrice = 0;
                            EnableAmount = 0;
                        }
                    }
                    catch
                    {
                        StockCodeEx = "";
                        StockName = "";
                        StockPrice = 0;
                        EnableAmount = 0;
                    }
                });
            }
        }

        ///<summary>
        ///添加命令
        ///</summary>
        public ICommand AddCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // Checked before the busy flag, so a missing security only shows the error and
                    // never sets IsIdle.
                    if (string.IsNullOrEmpty(StockCodeEx))
                    {
                        MessageBox.Error("请选择证券!", "错误");
                        return;
                    }
                    // IsIdle is the busy flag shared with UpdateCommand and the message handler: a
                    // call made while one of them is running returns silently.
                    if (!IsIdle)
                    { return; }
                    IsIdle = false;
                    // UpdateCommand and MonitorStrategyMessage build these same keys in this same
                    // order; only where some values come from differs per path.
                    List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
                    items.Add(new KeyValuePair<string, string>("stock", StockCodeEx));
                    items.Add(new KeyValuePair<string, string>("stock_name", StockName));
                    items.Add(new KeyValuePair<string, string>("permission_time", PermissionFlag ? "随时" : PermissionTime.ToString("HH:mm:ss")));
                    items.Add(new KeyValuePair<string, string>("direction", CurEntrustBS));
                    items.Add(new KeyValuePair<string, string>("price_type", EntrustPrice));
                    items.Add(new KeyValuePair<string, string>("amount", EntrustAmount.ToString()));
                    items.Add(new KeyValuePair<string, string>("ob_limit_time", ExecuteTime.ToString()));
                    // k_line_type is always sent as the literal -.
                    items.Add(new KeyValuePair<string, string>("k_line_type", "-"));
                    items.Add(new KeyValuePair<string, string>("k_line_interval", CurRSIPeriod));
                    // Packs period, count and reset into one field: the defaults RSIParams 4,
                    // KLineAmount - and ResetTime - give 4,-,-, and an empty count with the same
                    // others gives 4,0,-.
                    items.Add(new KeyValuePair<string, string>("k_line_period", RSIParams + "," + (string.IsNullOrEmpty(KLineAmount) ? "0" : KLineAmount) + "," + (string.IsNullOrEmpty(ResetTime) ? "-" : ResetTime)));
                    items.Add(new KeyValuePair<string, string>("price_position", CurPriceDirection));
                    items.Add(new KeyValuePair<string, string>("price_limit", (PriceTargetValue * 0.01m).ToString()));
                    // Strategy A packs value, direction and raw target here, e.g. 0,1,30; any
                    // other strategy sends -. The B field is filled the opposite way, so with
                    // strategy A, B or C exactly one of the two carries a condition.
                    items.Add(new KeyValuePair<string, string>("A", CurStrategy == "A" ? RSIValue + "," + CurRSIADirection + "," + RSITargetValue : "-"));
                    // B and C differ only in the first part, RSIValue for B and the literal $RSI
                    // for C; both scale the target by 0.01.
                    if (CurStrategy == "B")
                    { items.Add(new KeyValuePair<string, string>("B", RSIValue + "," + CurRSIBDirection + "," + RSITargetValue * 0.01m)); }
                    else if (CurStrategy == "C")
                    { items.Add(new KeyValuePair<string, string>("B", "$RSI," + CurRSIBDirection + "," + RSITargetValue * 0.01m)); }
                    else
                    { items.Add(new KeyValuePair<string, string>("B", "-")); }
                    items.Add(new KeyValuePair<string, string>("cancel_deviate_rate", (CancelDeviateRate * 0.01m).ToString()));
                    // created_at is the local time to the second; the modify paths send this value
                    // back as created_at to name the record they change.
                    items.Add(new KeyValuePair<string, string>("created_at", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                    // The result comes back directly; an ErrorNo of 0 is the only success case,
                    // and anything else shows ErrorInfo.
                    QuantizationApiResult result = QuantizationStatic.GetApi().TradeTemplateParamsAdd(ParamHelper.QuantModelName, ParamHelper.QuantTemplateNameRSI, items);
                    if (result.ErrorNo == 0)
                    {
                        MessageBox.Success("RSI下单参数已添加!", "提示");
                        // Subscribers receive UpdateAll_RSI with a null Message; that Action does
                        // not contain Monitor, so this instance's own handler ignores it.
                        RSIStrategyMessage model = new RSIStrategyMessage() { Action = "UpdateAll_RSI", Message = null };
                        EventAggregator.GetEvent<Event>().Publish(model);
                    }
                    else
                    { MessageBox.Error(result.ErrorInfo, "错误"); }
                    // Freed after either outcome once the API call has returned.
                    IsIdle = true;
                });
            }
        }

        ///<summary>
        ///更新命令
        ///</summary>
        public ICommand UpdateCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Two branches: a non-empty MonitorBatchItem modifies each listed record and
                // returns; otherwise the whole form is sent as a change to the one record named by
                // MonitorItemID.
                return new DelegateCommand(() =>
                {
                    #region 更改监控选中项
                    // Only the exact empty string skips this branch.
                    if (MonitorBatchItem != "")
                    {
                        // Confirmation comes before the busy check, so answering anything but Yes
                        // returns without touching IsIdle.
                        if (MessageBox.Confirm("确定更改监控选中的RSI条件单选项?", "") != MessageBoxResult.Yes)
                        { return; }
                        if (!IsIdle)
                        { return; }
                        IsIdle = false;
                        // Split always yields at least one element, so the Length test always
                        // passes; for a;b the loop looks up a and then b.
                        string[] arr = MonitorBatchItem.Split(';');
                        if (arr.Length > 0)
                        {
                            // All RSI templates are fetched once, with three null arguments, and
                            // the returned list is searched per create_time; a failed query or a
                            // null list skips the loop and goes straight to the refresh.
                            var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery(ParamHelper.QuantModelName, ParamHelper.QuantTemplateNameRSI, null, null, null);
                            if (result.ErrorNo == 0 && result.Result.rsi_trade_params != null)
                            {
                                foreach (string strTime in arr)
                                {
                                    // Entries with no matching create_time are skipped without any
                                    // message.
                                    RSITradeParams itemModel = result.Result.rsi_trade_params.Find(s => s.create_time == strTime);
                                    if (itemModel != null)
                                    {
                                        List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
                                        // Stock, name, permission time, price type, amount and
                                        // limit time come from the stored record; direction,
                                        // K-line, price, strategy and cancel settings come from
                                        // the form, so one form state is applied to every selected
                                        // record.
                                        items.Add(new KeyValuePair<string, string>("stock", itemModel.stock));
                                        items.Add(new KeyValuePair<string, string>("stock_name", itemModel.stock_name));
                                        items.Add(new KeyValuePair<string, string>("permission_time", itemModel.permission_time));
                                        items.Add(new KeyValuePair<string, string>("direction", CurEntrustBS));
                                        items.Add(new KeyValuePair<string, string>("price_type", itemModel.price_type));
                                        items.Add(new KeyValuePair<string, string>("amount", itemModel.amount.ToString()));
                                        items.Add(new KeyValuePair<string, string>("ob_limit_time", itemModel.ob_limit_time.ToString()));
                                        items.Add(new KeyValuePair<string, string>("k_line_type", "-"));
                                        items.Add(new KeyValuePair<string, string>("k_line_interval", CurRSIPeriod));
                                        // This carries "period,count,reset", as in the other paths.
                                        items.Add(new KeyValuePair<string, string>("k_line_period", RSIParams + "," + (string.IsNullOrEmpty(KLineAmount) ? "0" : KLineAmount) + "," + (string.IsNullOrEmpty(ResetTime) ? "-" : ResetTime)));
                                        items.Add(new KeyValuePair<string, string>("price_position", CurPriceDirection));
                                        items.Add(new KeyValuePair<string, string>("price_limit", (PriceTargetValue * 0.01m).ToString()));
                                        items.Add(new KeyValuePair<string, string>("A", CurStrategy == "A" ? RSIValue + "," + CurRSIADirection + "," + RSITargetValue : "-"));
                                        if (CurStrategy == "B")
                                        { items.Add(new KeyValuePair<string, string>("B", RSIValue + "," + CurRSIBDirection + "," + RSITargetValue * 0.01m)); }
                                        else if (CurStrategy == "C")
                                        { items.Add(new KeyValuePair<string, string>("B", "$RSI," + CurRSIBDirection + "," + RSITargetValue * 0.01m)); }
                                        else
                                        { items.Add(new KeyValuePair<string, string>("B", "-")); }
                                        items.Add(new KeyValuePair<string, string>("cancel_deviate_rate", (CancelDeviateRate * 0.01m).ToString()));
                                        // The stored create_time goes back as created_at, which is
                                        // how Modify is told which record to change.
                                        items.Add(new KeyValuePair<string, string>("created_at", itemModel.create_time));
                                        var upResult = QuantizationStatic.GetApi().TradeTemplateParamsModify(ParamHelper.QuantModelName, ParamHelper.QuantTemplateNameRSI, items);
                                        // The first failure stops the loop: records already
                                        // changed stay changed, a refresh is published and IsIdle
                                        // is freed before returning.
                                        if (upResult.ErrorNo != 0)
                                        {
                                            MessageBox.Error(upResult.ErrorInfo, "错误");
                                            RSIStrategyMessage model = new RSIStrategyMessage() { Action = "UpdateAll_RSI", Message = null };
                                            EventAggregator.GetEvent<Event>().Publish(model);
                                            IsIdle = true;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        // Reached after every item succeeds or when the query gave nothing to loop
                        // over; both cases refresh and free the flag, and neither shows a success
                        // message.
                        RSIStrategyMessage monitorModel = new RSIStrategyMessage() { Action = "UpdateAll_RSI", Message = null };
                        EventAggregator.GetEvent<Event>().Publish(monitorModel);
                        IsIdle = true;
                        return;
                    }
                    #endregion
                    #region 更新修改项
                    // Single-record branch: a security and a MonitorItemID are both required
                    // before the busy flag is taken.
                    if (string.IsNullOrEmpty(StockCodeEx))
                    {
                        MessageBox.Error("请选择证券!", "错误");
                        return;
                    }
                    if (string.IsNullOrEmpty(MonitorItemID))
                    {
                        MessageBox.Error("请选择监控项进行更新!", "错误");
                        return;
                    }
                    if (!IsIdle)
                    { return; }
                    IsIdle = false;
                    List<KeyValuePair<string, string>> items1 = new List<KeyValuePair<string, string>>();
                    items1.Add(new KeyValuePair<string, string>("stock", StockCodeEx));
                    items1.Add(new KeyValuePair<string, string>("stock_name", StockName));
                    items1.Add(new KeyValuePair<string, string>("permission_time", PermissionFlag ? "随时" : PermissionTime.ToString("HH:mm:ss")));
                    items1.Add(new KeyValuePair<string, string>("direction", CurEntrustBS));
                    items1.Add(new KeyValuePair<string, string>("price_type", EntrustPrice));
                    items1.Add(new KeyValuePair<string, string>("amount", EntrustAmount.ToString()));
                    items1.Add(new KeyValuePair<string, string>("ob_limit_time", ExecuteTime.ToString()));
                    items1.Add(new KeyValuePair<string, string>("k_line_type", "-"));
                    items1.Add(new KeyValuePair<string, string>("k_line_interval", CurRSIPeriod));
                    items1.Add(new KeyValuePair<string, string>("k_line_period", RSIParams + "," + (string.IsNullOrEmpty(KLineAmount) ? "0" : KLineAmount) + "," + (string.IsNullOrEmpty(ResetTime) ? "-" : ResetTime)));
                    items1.Add(new KeyValuePair<string, string>("price_position", CurPriceDirection));
                    items1.Add(new KeyValuePair<string, string>("price_limit", (PriceTargetValue * 0.01m).ToString()));
                    items1.Add(new KeyValuePair<string, string>("A", CurStrategy == "A" ? RSIValue + "," + CurRSIADirection + "," + RSITargetValue : "-"));
                    if (CurStrategy == "B")
                    { items1.Add(new KeyValuePair<string, string>("B", RSIValue + "," + CurRSIBDirection + "," + RSITargetValue * 0.01m)); }
                    else if (CurStrategy == "C")
                    { items1.Add(new KeyValuePair<string, string>("B", "$RSI," + CurRSIBDirection + "," + RSITargetValue * 0.01m)); }
                    else
                    { items1.Add(new KeyValuePair<string, string>("B", "-")); }
                    items1.Add(new KeyValuePair<string, string>("cancel_deviate_rate", (CancelDeviateRate * 0.01m).ToString()));
                    // MonitorItemID fills created_at, so every form value, stock and amount
                    // included, replaces those of the record with that create_time.
                    items1.Add(new KeyValuePair<string, string>("created_at", MonitorItemID));
                    var result1 = QuantizationStatic.GetApi().TradeTemplateParamsModify(ParamHelper.QuantModelName, ParamHelper.QuantTemplateNameRSI, items1);
                    if (result1.ErrorNo == 0)
                    {
                        MessageBox.Success("RSI下单参数已更新!", "提示");
                        RSIStrategyMessage model1 = new RSIStrategyMessage() { Action = "UpdateAll_RSI", Message = null };
                        EventAggregator.GetEvent<Event>().Publish(model1);
                    }
                    else
                    { MessageBox.Error(result1.ErrorInfo, "错误"); }
                    IsIdle = true;
                    #endregion
                });
            }
        }

        /// <summary>
        /// Re-reads the balance on demand; EntrustAmount is not recomputed here, only when Calc
        /// next runs.
        /// </summary>
        public ICommand FundRefreshCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() => { FundQuery(); });
            }
        }

        /// <summary>
        /// Lets the view recompute EntrustAmount from the current fund, price, scale and direction.
        /// </summary>
        public ICommand CalcCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() => { Calc(); });
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Only form defaults are set here; loading the balance and subscribing to messages wait
        /// for OnOpened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RSITradeSettingViewModel()
            : base()
        {
            InitData();
        }

        /// <summary>
        /// Loads the balance first, then subscribes MonitorStrategyMessage to the RSI strategy
        /// event, so batch requests are handled only after the panel has opened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            FundQuery();
            EventAggregator.GetEvent<Event>().Subscribe(MonitorStrategyMessage);
        }
        #endregion

        #region Private Methods
        ///<summary>
        ///计算委托数量
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Calc()
        {
            // Only B counts as a buy. Any other direction takes EnableAmount times the scale: 1500
            // at 50 percent gives 750, truncated toward zero with no lot rounding.
            if (CurEntrustBS == "B")
            {
                // A zero or negative price leaves EntrustAmount unchanged, which also keeps the
                // division below from ever dividing by zero.
                if (StockPrice > 0)
                {
                    // AccountFund 100000 at scale 50 gives 50000; at price 12.34 that is 4051.86
                    // shares, divided by 100 is 40.51, cast to 40, times 100 is 4000, so buys are
                    // whole lots of 100 rounded down.
                    decimal totalValue = (decimal)AccountFund * EntrustScale / 100;
                    EntrustAmount = (int)((totalValue / StockPrice) / 100) * 100;
                }
            }
            else
            { EntrustAmount = (int)(EnableAmount * EntrustScale / 100); }
        }

        ///<summary>
        ///账户资金获取
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FundQuery()
        {
            try
            {
                // Only the first capital record is read. A null collection leaves AccountFund as
                // it was, and an empty one throws on the index, which the empty catch absorbs with
                // the same result.
                ObservableCollection<CapitalQryResponse> newCapitalInfos = SecuUser.TradeData.CapitalInfos;
                if (newCapitalInfos != null)
                { AccountFund = newCapitalInfos[0].EnableBalance; }
            }
            catch { }
        }

        ///<summary>
        ///初始化数据
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitData()
        {
            // These must be the empty string and not null: UpdateCommand compares MonitorBatchItem
            // with "" and checks MonitorItemID with IsNullOrEmpty.
            MonitorItemID = "";
            MonitorBatchItem = "";
            // Starts at any time, so PermissionTime, today at midnight, is not sent until the flag
            // is cleared.
            PermissionFlag = true;
            PermissionTime = System.DateTime.Today;
            CurRSIPeriod = "7";
            KLineAmount = "-";
            RSIParams = 4;
            CancelDeviateRate = 1;
            CurStrategy = "A";
            RSIValue = 0;
            CurRSIADirection = "0";
            CurRSIBDirection = "0";
            RSITargetValue = 0;
            CurPriceDirection = "0";
            PriceTargetValue = 0;
            // Set before EntrustScale so that a Calc run from the scale setter sees a buy with
            // StockPrice 0 and changes nothing.
            CurEntrustBS = "B";
            EntrustPrice = "0.01";
            EntrustAmount = 0;
            ExecuteTime = 0;
            // 100 percent means the whole balance, or the whole available quantity, once Calc
            // runs.
            EntrustScale = 100;
            ResetTime = "-";
        }

        #region EventMessage
        ///<summary>
        ///监控策略
        ///</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonitorStrategyMessage(RSIStrategyMessage model)
        {
            // Any exception, a null Action or Message failure included, ends in the catch, which
            // only frees IsIdle.
            try
            {
                // Only Actions containing Monitor are handled; the UpdateAll_RSI messages this
                // class publishes are ignored, so its own refreshes never re-enter here.
                if (model.Action.Contains("Monitor"))
                {
                    // The busy check comes before the null test; a null Message just frees the
                    // flag again.
                    if (!IsIdle)
                    { return; }
                    IsIdle = false;
                    if (model.Message != null)
                    {
                        // Message is a semicolon list of stock,name pairs such as
                        // 600000.SH,NameA;000001.SZ,NameB; Split always yields at least one
                        // element, so the confirmation is always asked.
                        string[] batchArr = model.Message.Split(';');
                        int num = 1;
                        if (batchArr.Length > 0)
                        {
                            if (MessageBox.Confirm("确定立即批量执行选中的RSI下单项?", "") != MessageBoxResult.Yes)
                            {
                                IsIdle = true;
                                return;
                            }
                            foreach (string batchItem in batchArr)
                            {
                                // Entries with fewer than two comma parts are skipped; parts after
                                // the second are ignored.
                                string[] item = batchItem.Split(',');
                                if (item.Length >= 2)
                                {
                                    List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
                                    items.Add(new KeyValuePair<string, string>("stock", item[0]));
                                    items.Add(new KeyValuePair<string, string>("stock_name", item[1]));
                                    // Every other field comes from the current form, so one set of
                                    // conditions, and one EntrustAmount, is applied to each listed
                                    // stock.
                                    items.Add(new KeyValuePair<string, string>("permission_time", PermissionFlag ? "随时" : PermissionTime.ToString("HH:mm:ss")));
                                    items.Add(new KeyValuePair<string, string>("direction", CurEntrustBS));
                                    items.Add(new KeyValuePair<string, string>("price_type", EntrustPrice));
                                    items.Add(new KeyValuePair<string, string>("amount", EntrustAmount.ToString()));
                                    items.Add(new KeyValuePair<string, string>("ob_limit_time", ExecuteTime.ToString()));
                                    items.Add(new KeyValuePair<string, string>("k_line_type", "-"));
                                    items.Add(new KeyValuePair<string, string>("k_line_interval", CurRSIPeriod));
                                    items.Add(new KeyValuePair<string, string>("k_line_period", RSIParams + "," + (string.IsNullOrEmpty(KLineAmount) ? "0" : KLineAmount) + "," + (string.IsNullOrEmpty(ResetTime) ? "-" : ResetTime)));
                                    items.Add(new KeyValuePair<string, string>("price_position", CurPriceDirection));
                                    items.Add(new KeyValuePair<string, string>("price_limit", (PriceTargetValue * 0.01m).ToString()));
                                    items.Add(new KeyValuePair<string, string>("A", CurStrategy == "A" ? RSIValue + "," + CurRSIADirection + "," + RSITargetValue : "-"));
                                    if (CurStrategy == "B")
                                    { items.Add(new KeyValuePair<string, string>("B", RSIValue + "," + CurRSIBDirection + "," + RSITargetValue * 0.01m)); }
                                    else if (CurStrategy == "C")
                                    { items.Add(new KeyValuePair<string, string>("B", "$RSI," + CurRSIBDirection + "," + RSITargetValue * 0.01m)); }
                                    else
                                    { items.Add(new KeyValuePair<string, string>("B", "-")); }
                                    items.Add(new KeyValuePair<string, string>("cancel_deviate_rate", (CancelDeviateRate * 0.01m).ToString()));
                                    // A counter is appended to the timestamp so records added
                                    // within the same second get distinct created_at values: a
                                    // time of 09:30:15 gives values ending 09:30:151, then
                                    // 09:30:152. num advances only for entries actually sent.
                                    items.Add(new KeyValuePair<string, string>("created_at", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + num));
                                    num = num + 1;
                                    QuantizationApiResult result = QuantizationStatic.GetApi().TradeTemplateParamsAdd(ParamHelper.QuantModelName, ParamHelper.QuantTemplateNameRSI, items);
                                    // The first failure ends the batch: earlier adds remain, a
                                    // refresh is published and the flag is freed.
                                    if (result.ErrorNo != 0)
                                    {
                                        MessageBox.Error(result.ErrorInfo, "错误");
                                        RSIStrategyMessage model2 = new RSIStrategyMessage() { Action = "UpdateAll_RSI", Message = null };
                                        EventAggregator.GetEvent<Event>().Publish(model2);
                                        IsIdle = true;
                                        return;
                                    }
                                }
                            }
                            // After the whole list, a single refresh is published and no success
                            // message is shown.
                            RSIStrategyMessage monitorModel = new RSIStrategyMessage() { Action = "UpdateAll_RSI", Message = null };
                            EventAggregator.GetEvent<Event>().Publish(monitorModel);
                            IsIdle = true;
                        }
                    }
                    else
                    { IsIdle = true; }
                }
            }
            catch { IsIdle = true; }
        }
        #endregion
        #endregion
    }
}
