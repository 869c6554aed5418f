/*
 * Backs a dialog for adding or editing one special grid entry: the user picks a quote code, the
 * view model works out its exchange, name and trade class, queries stock info and trading steps,
 * and copies the results into GridInfo. OnQuoteCodeSelected has to run before the buy and sell
 * mode handlers, because they read the GridInfo.ExchangeType and GridInfo.TradeCode that it fills
 * in. Credit trading modes are checked through SecuCodeEnter against CreUser and fall back to Auto
 * on any failure. OK runs OKCommandCheck and then either passes the view model to CreateAction or
 * sets DialogResult. The host supplies the duplicate, size and create callbacks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Dialog view model derived from Plugin; CreUser and TradeMenuId, used for credit requests,
    /// are inherited members and are not declared in this class.
    /// </summary>
    public class SpecialGirdAddViewModel : Bribebex.PTrade.Core.Plugin
    {
        #region Fields
        /// <summary>
        /// 支持的市场
        /// </summary>
        private static Dictionary<string, StockClass> SupportedMarket = new Dictionary<string, StockClass>()
        {
            {
                Bribebex.PBOXFAST.Infrastructure.MarketExchangeType.ShangHai,
                StockClass.Stock
            },
            {
                Bribebex.PBOXFAST.Infrastructure.MarketExchangeType.ShangHai_B,
                StockClass.Stock
            },
            {
                Bribebex.PBOXFAST.Infrastructure.MarketExchangeType.ShenZhen,
                StockClass.StockHK
            },
            {
                Bribebex.PBOXFAST.Infrastructure.MarketExchangeType.ShenZhen_B,
                StockClass.StockHK
            },
        };

        /// <summary>
        /// Maps security sub-type code strings to a grid trade class, with several codes sharing
        /// Stock or ETF; lookups must use the exact string keys shown.
        /// </summary>
        private static Dictionary<string, GridTradeClass> SupportedCode = new Dictionary<string, GridTradeClass>()
        {
            {
                // 股票
                "0",  GridTradeClass.Stock
            },{
                "201",  GridTradeClass.Stock
            },{
                "207",  GridTradeClass.Stock
            },{
                "250",  GridTradeClass.Stock
            },{
                // 股票质押回购标的证券(券商专用)
                "255",  GridTradeClass.StockSTB
            },{
                //  交易型开放式指数基金(ETF)申购赎回类型
                "252", GridTradeClass.ETF
            },{
                // 上交所交易型开放式指数基金(ETF)、上证Lof基金、实时申赎货币基金ETF(券商专用)
                "253", GridTradeClass.ETF
            },{
                // 上交所交易型开放式指数基金(ETF)现金替代标志
                "254", GridTradeClass.ETF
            },{
                // 可转债,券商可用
                "231",  GridTradeClass.BondConvertible
            },
        };
        #endregion

        #region field
        /// <summary>
        /// Backing fields for ExchangeType, StockType, MinAmount and Multiplier; these four
        /// properties read and write the fields directly instead of going through the
        /// GetValue/SetValue store the other properties use.
        /// </summary>
        private string exchangeType_;
        private string secuType_;
        private int minAmount_;
        private int multiplier_;
        #endregion

        /// <summary>
        /// Installs permissive default callbacks so OKCommandCheck and OnOK can invoke them
        /// unguarded: no code counts as a duplicate, every size passes, and create does nothing
        /// until the host replaces them.
        /// </summary>
        public SpecialGirdAddViewModel()
        {
            TradeCodeChecker = (string code) => false;
            TradeSizeChecker = (int size) => true;
            CreateAction = (vm) => { };
            GridInfo = new SpecialGridInfo();
        }

        #region property
        /// <summary>
        /// Holds the entry being edited; OnQuoteCodeSelected copies the resolved trade properties
        /// into it, and the mode handlers and OKCommandCheck read from it.
        /// </summary>
        public SpecialGridInfo GridInfo
        {
            get { return GetValue(() => GridInfo); }
            set { SetValue(() => GridInfo, value); }
        }

        /// <summary>
        /// 复制
        /// </summary>
        public bool IsMultiplex
        {
            // Used together with IsAdd in OnOK: only when both are true is the view model handed
            // to CreateAction instead of setting DialogResult.
            get { return GetValue(() => IsMultiplex); }
            set { SetValue(() => IsMultiplex, value); }
        }

        /// <summary>
        /// 新加
        /// </summary>
        public bool IsAdd
        {
            get { return GetValue(() => IsAdd); }
            set { SetValue(() => IsAdd, value); }
        }

        /// <summary>
        /// 代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 代码
        /// </summary>
        public string TradeCode
        {
            get { return GetValue(() => TradeCode); }
            set { SetValue(() => TradeCode, value); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string TradeName
        {
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }

        /// <summary>
        /// 价格精度
        /// </summary>
        public int Precision
        {
            get { return GetValue(() => Precision); }
            set { SetValue(() => Precision, value); }
        }

        /// <summary>
        /// 数量精度
        /// </summary>
        public int AmountStep
        {
            get { return GetValue(() => AmountStep); }
            set { SetValue(() => AmountStep, value); }
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            // Set from the quote's market code in OnQuoteCodeSelected and passed to the stock
            // info, credit probe and trading step queries.
            get { return exchangeType_; }
            set { exchangeType_ = value; }
        }

        /// <summary>
        /// 交易类型
        /// </summary>
        public StockClass TradeClass
        {
            get { return GetValue(() => TradeClass); }
            set { SetValue(() => TradeClass, value); }
        }

        /// <summary>
        /// 价格变动单位
        /// </summary>
        public double PriceStep
        {
            get { return GetValue(() => PriceStep); }
            set { SetValue(() => PriceStep, value); }
        }

        /// <summary>
        /// 证券子类型
        /// </summary>
        public string StockType
        {
            get { return secuType_; }
            set { secuType_ = value; }
        }

        /// <summary>
        /// 最小委托数量
        /// </summary>
        public int MinAmount
        {
            get { return minAmount_; }
            set { minAmount_ = value; }
        }

        /// <summary>
        /// 数量单位
        /// </summary>
        public string AmountUnit
        {
            get { return GetValue(() => AmountUnit); }
            set { SetValue(() => AmountUnit, value); }
        }

        /// <summary>
        /// 最小数量变动单位
        /// </summary>
        public int Multiplier
        {
            get { return multiplier_; }
            set { multiplier_ = value; }
        }

        /// <summary>
        /// 窗体关闭状态
        /// </summary>
        public bool? DialogResult
        {
            // OnOK sets this to true and OnCancel sets it to false; until one of them runs it
            // stays null.
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }
        #endregion

        #region icommand
        /// <summary>
        /// 选择代码
        /// </summary>
        public ICommand QuoteCodeSelectedCommand { get { return new DelegateCommand(OnQuoteCodeSelected); } }

        /// <summary>
        /// 确定
        /// </summary>
        public ICommand OKCommand { get { return new DelegateCommand(OnOK); } }

        /// <summary>
        /// 买入方式修改
        /// </summary>
        public ICommand BuyModeChangedCommand { get { return new DelegateCommand(BuyModeChanged); } }

        /// <summary>
        /// 卖出方式修改
        /// </summary>
        public ICommand SellModeChangedCommand { get { return new DelegateCommand(SellModeChanged); } }

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand { get { return new DelegateCommand(OnCancel); } }

        /// <summary>
        /// 买入方式修改
        /// </summary>
        private async void BuyModeChanged()
        {
            // Runs after the user changes the buy mode. A credit mode is kept only if CreUser
            // exists and SecuCodeEnter accepts the code for that mode; otherwise a message is
            // shown and the mode is reset to Auto. Auto and unknown modes need no check. Because
            // the method is async void, the reset happens after the await returns and the caller
            // is not told of the outcome.
            switch (GridInfo.BuyMode)
            {
                case BuyModeType.FinBuy:
                    // SecuCodeEnter builds its request from CreUser, so the null case has to be
                    // handled here before any request is made.
                    if (CreUser == null)
                    {
                        Bribebex.WPF.Core.MessageBox.Info("未找到对应的信用账户，不能进行信用交易", "提示");
                        GridInfo.BuyMode = BuyModeType.Auto;
                    } else {
                    // 信用账户融资买入
                        var reply = await SecuCodeEnter(GridInfo.ExchangeType, GridInfo.TradeCode, "0", '1', '6');
                        if (reply.HasError){
                            Bribebex.WPF.Core.MessageBox.Info(reply.ErrorInfo, "提示");
                            GridInfo.BuyMode = BuyModeType.Auto;
                        }
                    }
                    break;
                case BuyModeType.CollBuy:
                    if (CreUser == null)
                    {
                        Bribebex.WPF.Core.MessageBox.Info("未找到对应的信用账户，不能进行信用交易", "提示");
                        GridInfo.BuyMode = BuyModeType.Auto;
                    } else {
                    // 信用账户担保品买入
                        var reply = await SecuCodeEnter(GridInfo.ExchangeType, GridInfo.TradeCode, "0", '1', '9');
                        if (reply.HasError)
                        {
                            Bribebex.WPF.Core.MessageBox.Info(reply.ErrorInfo, "提示");
                            GridInfo.BuyMode = BuyModeType.Auto;
                        }
                    }
                    break;
                case BuyModeType.Auto:
                default:
                    break;
            }
        }

        /// <summary>
        /// 卖出方式修改
        /// </summary>
        private async void SellModeChanged()
        {
            // Mirrors BuyModeChanged for the sell side. The requests differ only in the entrust
            // direction character, '2' here versus '1' for buying, while FinSell and CollSell use
            // the same '6' and '9' type characters as FinBuy and CollBuy.
            switch (GridInfo.SellMode)
            {
                case SellModeType.FinSell:
                    if (CreUser == null)
                    {
                        Bribebex.WPF.Core.MessageBox.Info("未找到对应的信用账户，不能进行信用交易", "提示");
                        GridInfo.SellMode = SellModeType.Auto;
                    } else {
                    // 信用账户融资卖出
                        var reply = await SecuCodeEnter(GridInfo.ExchangeType, GridInfo.TradeCode, "0", '2', '6');
                        if (reply.HasError)
                        {
                            Bribebex.WPF.Core.MessageBox.Info(reply.ErrorInfo, "提示");
                            GridInfo.SellMode = SellModeType.Auto;
                        }
                    }
                    break;
                case SellModeType.CollSell:
                    if (CreUser == null)
                    {
                        Bribebex.WPF.Core.MessageBox.Info("未找到对应的信用账户，不能进行信用交易", "提示");
                        GridInfo.SellMode = SellModeType.Auto;
                    } else {
                        // 信用账户担保品卖出
                        var reply = await SecuCodeEnter(GridInfo.ExchangeType, GridInfo.TradeCode, "0", '2', '9');
                        if (reply.HasError)
                        {
                            Bribebex.WPF.Core.MessageBox.Info(reply.ErrorInfo, "提示");
                            GridInfo.SellMode = SellModeType.Auto;
                        }
                    }
                    break;
                case SellModeType.Auto:
                default:
                    break;
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        protected void OnOK()
        {
            // A failed check has already shown its own warning, so the method only has to stop.
            if (!OKCommandCheck())
            {
                return;
            }

            // In add-and-copy mode the host receives this view model through CreateAction and
            // DialogResult is left unset; in every other case DialogResult is set to true.
            if (IsAdd && IsMultiplex)
            {
                CreateAction.Invoke(this);
            }
            else
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        protected void OnCancel()
        {
            DialogResult = false;
        }
        #endregion

        #region Func
        /// <summary>
        /// 选择代码
        /// </summary>
        private async void OnQuoteCodeSelected()
        {
            // Requires QuoteCode to be set, since its ProdCode and MarketCode are read without a
            // null check.
            TradeCode = QuoteCode.ProdCode;
            ExchangeType = Bribebex.PBOXFAST.Infrastructure.MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            TradeName = Bribebex.PBOXFAST.Infrastructure.MarketExchangeTypeHelper.GetStockName(QuoteCode);
            // Credit modes chosen for an earlier code do not carry over; they are reset to Auto
            // and must be checked again through the mode handlers.
            GridInfo.BuyMode = BuyModeType.Auto;      // 设置为默认委托
            GridInfo.SellMode = SellModeType.Auto;     // 设置为默认委托
            // Picks the first SupportedMarket key that is a prefix of the market code. If no key
            // matches, FirstOrDefault returns a default pair and TradeClass takes the enum's
            // default value.
            TradeClass = SupportedMarket.FirstOrDefault(a => QuoteCode.MarketCode.StartsWith(a.Key)).Value;
            if (TradeClass == StockClass.Stock)
            {
                // On a stock info error the selection is cleared through OnCodeChange and the
                // method returns early, so GridInfo keeps its previous values and OKCommandCheck
                // will then report that no code is selected.
                var reply = await GetStockInfo(TradeCode, ExchangeType);
                if (reply.HasError)
                {
                    Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, "错误");
                    OnCodeChange();
                    return;
                }

                if (CreUser == null)
                {
                    GridInfo.IsOnlySecu = true;
                }
                else
                {
                    // Probes credit trading with the same request BuyModeChanged sends for FinBuy
                    // and, if that fails, with the CollBuy request. IsOnlySecu is set only when
                    // both fail or when there is no CreUser.
                    var res = await SecuCodeEnter(ExchangeType, TradeCode, "0", '1', '6');
                    if (res.HasError)
                    {
                        res = await SecuCodeEnter(ExchangeType, TradeCode, "0", '1', '9');
                        if (res.HasError)
                        {
                            GridInfo.IsOnlySecu = true;
                        }
                    }
                }
                // StockType is set only for the Stock class, from the stock info reply;
                // SetTradeProp below depends on it to choose the steps.
                StockType = reply.Response.StockType;
            }

            // 设置交易精度
            SetTradeProp();
            // 价格精度
            GridInfo.TradeClass = TradeClass;
            // Copies the resolved values into GridInfo last, after SetTradeProp, so that
            // Precision, PriceStep, MinAmount and AmountStep hold the values computed for this
            // code.
            GridInfo.TradeCode = TradeCode;
            GridInfo.ExchangeType = ExchangeType;
            GridInfo.TradeName = TradeName;
            GridInfo.StockType = StockType;
            GridInfo.MarketCode = QuoteCode.MarketCode;
            GridInfo.Precision = Precision;
            GridInfo.PriceStep = PriceStep;
            GridInfo.MinAmount = MinAmount;
            GridInfo.AmountStep = AmountStep;
        }

        /// <summary>
        /// 确定前校验
        /// </summary>
        private bool OKCommandCheck()
        {
            // When not adding, every check is skipped and true is returned. In add mode the checks
            // run in order and the first failure shows its warning and returns false.
            if (IsAdd)
            {
                if (QuoteCode == null || string.IsNullOrEmpty(TradeCode))
                {
                    Bribebex.WPF.Core.MessageBox.Warn("请选择证券代码", "警告");
                    return false;
                }

                // The host's checker returns true when the code is already taken; the constructor
                // default never reports a duplicate.
                if (TradeCodeChecker.Invoke(TradeCode))
                {
                    Bribebex.WPF.Core.MessageBox.Warn("该证券代码已存在", "警告");
                    return false;
                }

                // The size checker is called with the fixed limit 2000, and a false result shows
                // that same limit in the warning.
                if (!TradeSizeChecker.Invoke(2000))
                {
                    Bribebex.WPF.Core.MessageBox.Warn(string.Format("数量不能超过{0}", 2000), "警告");
                    return false;
                }

                // The base price, price change and entrust amount are compared to exactly zero, so
                // any non-zero value, including a negative one, passes.
                if (GridInfo.BasePrice == 0)
                {
                    Bribebex.WPF.Core.MessageBox.Warn("基准价不能为0", "警告");
                    return false;
                }

                if (GridInfo.ChangePriceOrPct == 0)
                {
                    Bribebex.WPF.Core.MessageBox.Warn("价格变动不能为0", "警告");
                    return false;
                }

                if (GridInfo.EntrustAmount == 0)
                {
                    Bribebex.WPF.Core.MessageBox.Warn("委托数量不能为0", "警告");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 设置相关精度
        /// </summary>
        private void SetTradeProp()
        {
            // All six values come from the trade helpers, keyed by StockType, ExchangeType and the
            // securities user's node type. Precision is derived from the PriceStep computed one
            // line earlier, so those two assignments must stay in this order.
            var user = ((Global)IoC.Get<TradeApi.IGlobal>()).SecuUser;
            //  相关精度
            var userNodeType = user.NodeType;
            PriceStep = TradeHelper.GetPriceStep(StockType, ExchangeType, userNodeType);
            Precision = Utility.GetPrecision(PriceStep);
            AmountStep = TradeHelper.GetAmountStep(StockType, ExchangeType, userNodeType, "", ' ');
            MinAmount = TradeHelper.GetAmountMin(StockType, ExchangeType, userNodeType, "", ' ');
            AmountUnit = TradeHelper.GetAmountUnit(StockType, ExchangeType, userNodeType);
            Multiplier = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, userNodeType);
        }

        /// <summary>
        /// 证券改变
        /// </summary>
        private void OnCodeChange()
        {
            // Clearing both QuoteCode and TradeCode makes OKCommandCheck reject the entry until a
            // new code is chosen.
            QuoteCode = null;
            TradeCode = string.Empty;
        }

        /// <summary>
        /// 查询股票信息
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> GetStockInfo(string stockCode, string exchangeType)
        {
            // Queries with the securities user rather than CreUser, so it works for accounts
            // without credit trading; EntrustProp is fixed to "0".
            var user = ((Global)IoC.Get<TradeApi.IGlobal>()).SecuUser;
            var request = new InputConfirmRequest(user)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = "0"
            };
            return await CompanyService.Instance.GetCompany(user).GetStockInfo(request);
        }

        /// <summary>
        /// 查询股票信息
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> SecuCodeEnter(string exchangeType, string stockCode, string entrustProp, char entrustBS, char entrustType)
        {
            // Dereferences CreUser for the request and its AssetProp, so callers must check
            // CreUser for null first. The result comes from GetMarglorneVexInfo on the company
            // service for CreUser, and callers treat HasError as a refusal of the mode.
            var request = new SecuCodeEnterRequest(this.CreUser)
            {
                EntrustProp = entrustProp,
                AssetProp = this.CreUser.AssetProp,
                StockCode = stockCode,
                EntrustBs = entrustBS,
                ExchangeType = exchangeType,
                PtEntrustSrc = TradeMenuId,
                EntrustType = entrustType
            };

            return await CompanyService.Instance.GetCompany(CreUser).GetMarglorneVexInfo(request);
        }

        /// <summary>
        /// Makes a separate copy by serializing to JSON and back, so only members Newtonsoft.Json
        /// serializes are carried over; a null source returns null without serializing.
        /// </summary>
        public SpecialGridInfo CopyInfo(SpecialGridInfo sour)
        {
            if (sour == null) return null;
            return JsonConvert.DeserializeObject<SpecialGridInfo>(JsonConvert.SerializeObject(sour));
        }
        #endregion

        #region 回调函数
        /// <summary>
        ///  代码校验回调
        /// </summary>
        public Func<string, bool> TradeCodeChecker;

        /// <summary>
        ///  数量校验
        /// </summary>
        public Func<int, bool> TradeSizeChecker;

        /// <summary>
        ///  包裹创建回调
        /// </summary>
        public Action<SpecialGirdAddViewModel> CreateAction;
        #endregion
    }
}
