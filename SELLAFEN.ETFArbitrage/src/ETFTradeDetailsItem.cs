/*
 * Models one row of an ETF basket trade: a component stock, or in the derived class the ETF
 * itself, with quote fields, basket quantity, cash-replacement settings and cached order
 * responses. Init fills the row from component or ETF detail info. UpdateSnapshot then refreshes
 * best bid and offer and computes an impact cost percentage from the order book for the current
 * target quantity, and SetTargentAmout scales the per-basket quantity by a basket count. Each
 * instance owns a ResponseManger and a BalanceSnapshot trade state, which ETFClone starts afresh.
 * The IsReplace setter reads Setting and a quote snapshot, so Setting must be assigned before
 * IsReplace is set true.
 */
using SELLAFEN.Common;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Trading;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFTradeDetailsItem : ViewModelBase
    {
        /// <summary>
        /// Held in a plain field behind internal get and set methods, so replacing it raises no
        /// change notification through SetValue.
        /// </summary>
        private BalanceSnapshot tradeState;

        #region Properties

        /// <summary>
        /// 报价来源方标识 用于行情接口
        /// </summary>
        public UnderlyingTypeEnum UnderlyingType { get; set; }

        /// <summary>
        /// The component info passed to Init; the IsReplace setter reads ReplaceRatio from it, not
        /// from the ReplaceRatio property.
        /// </summary>
        public EtfComponentInfo Setting { get; set; }

        #region ViewModel Properties
        public ETFTtradeDirection Direction
        {
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string Market
        {
            get { return GetValue(() => Market); }
            set { SetValue(() => Market, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 篮子委托对应股票的数量
        /// </summary>
        public long TargetAmount
        {
            get { return GetValue(() => TargetAmount); }
            set { SetValue(() => TargetAmount, value); }
        }

        /// <summary>
        /// 委托回报管理 下单后若有委托回报返回 则将委托回报信息缓存到这里
        /// </summary>
        public ResponseManger Responses
        {
            get { return GetValue(() => Responses); }
            set { SetValue(() => Responses, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 买入1档价格
        /// </summary>
        public double BuyFirstPrice
        {
            get { return GetValue(() => BuyFirstPrice); }
            set { SetValue(() => BuyFirstPrice, value); }
        }

        /// <summary>
        /// 卖出1档 价格
        /// </summary>
        public double SellFirstPrice
        {
            get { return GetValue(() => SellFirstPrice); }
            set { SetValue(() => SellFirstPrice, value); }
        }

        /// <summary>
        /// 买入数量
        /// </summary>
        public int BuyFirstAmount
        {
            get { return GetValue(() => BuyFirstAmount); }
            set { SetValue(() => BuyFirstAmount, value); }
        }

        /// <summary>
        /// 卖出数量
        /// </summary>
        public int SellFirstAmount
        {
            get { return GetValue(() => SellFirstAmount); }
            set { SetValue(() => SellFirstAmount, value); }
        }

        /// <summary>
        /// 涨幅
        /// </summary>
        public double ChangePct
        {
            get { return GetValue(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }

        /// <summary>
        /// 估值
        /// </summary>
        public double CalcPrice
        {
            get { return GetValue(() => CalcPrice); }
            set { SetValue(() => CalcPrice, value); }
        }

        /// <summary>
        /// 冲击成本百分比
        /// </summary>
        public double ImpactPercent
        {
            get { return GetValue(() => ImpactPercent); }
            set { SetValue(() => ImpactPercent, value); }
        }

        /// <summary>
        /// 当前标的的状态类型
        /// </summary>
        public SecurityStatusEnum Status
        {
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }

        /// <summary>
        /// 是否需要申购赎回 true表示需要现金替代 false表示不需要现金替代
        /// </summary>
        public bool IsReplace
        {
            get { return GetValue(() => IsReplace); }
            set
            {
                // Setting the current value returns early: ReplaceBalance is not recomputed and no
                // notification is raised.
                if (IsReplace == value)
                    return;
                // Balance is previous close times one plus the replace ratio times the per-basket
                // quantity; for example, PreClose 10, ratio 0.1 and ComponentAmount 100 give 10 ×
                // 1.1 × 100 = 1100.
                if (value)
                    ReplaceBalance = (double)QuoteHelper.GetSnapshot(StockCode, Market).PreClose * (1 + Setting.ReplaceRatio) * ComponentAmount;
                else
                    ReplaceBalance = 0;
                // ReplaceBalance is assigned first, so anything reacting to IsReplace already sees
                // the new balance.
                SetValue(() => IsReplace, value);
            }
        }

        /// <summary>
        /// 现金替代标识
        /// </summary>
        public char ReplaceFlag
        {
            get { return GetValue(() => ReplaceFlag); }
            set { SetValue(() => ReplaceFlag, value); }
        }

        /// <summary>
        /// 替代比例
        /// </summary>
        public double ReplaceRatio
        {
            get { return GetValue(() => ReplaceRatio); }
            set { SetValue(() => ReplaceRatio, value); }
        }

        /// <summary>
        /// 替代金额
        /// </summary>
        public double ReplaceBalance
        {
            get { return GetValue(() => ReplaceBalance); }
            set { SetValue(() => ReplaceBalance, value); }
        }

        /// <summary>
        /// 可用金额
        /// </summary>
        public double EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 预下单金额
        /// </summary>
        public double ApplyEnableAmount
        {
            get { return GetValue(() => ApplyEnableAmount); }
            set { SetValue(() => ApplyEnableAmount, value); }
        }

        /// <summary>
        /// 成分股数量
        /// </summary>
        public int ComponentAmount
        {
            get { return GetValue(() => ComponentAmount); }
            set { SetValue(() => ComponentAmount, value); }
        }

        /// <summary>
        /// 成分股金额
        /// </summary>
        public double ComponentValueRatio
        {
            get { return GetValue(() => ComponentValueRatio); }
            set { SetValue(() => ComponentValueRatio, value); }
        }
        /// <summary>
        /// 是否为当前计算所需的成分股
        /// </summary>
        public bool IsNeedTrade
        {
            get { return GetValue(() => IsNeedTrade); }
            set { SetValue(() => IsNeedTrade, value); }
        }
        /// <summary>
        /// Plain auto-property with no change notification, unlike the properties above.
        /// </summary>
        public decimal LastPrice { get; set; }
        #endregion

        #endregion

        public ETFTradeDetailsItem()
        {
            // A fresh ResponseManger is needed because UpdateSnapshot reads ActualEntrustAmount
            // from it on every quote.
            this.Responses = new ResponseManger();
            this.SetTradeState(new BalanceSnapshot());
        }

        internal BalanceSnapshot GetTradeState()
        {
            return tradeState;
        }

        internal void SetTradeState(BalanceSnapshot value)
        {
            tradeState = value;
        }

        public void Init(EtfComponentInfo info)
        {
            this.Setting = info;
            Direction = ETFTtradeDirection.Premium;
            StockCode = info.ComponentCode;
            Market = info.ComponentMarket;
            StockName = info.ComponentName;
            // TargetAmount starts at one basket's quantity; ComponentAmount keeps the per-basket
            // quantity that SetTargentAmout multiplies later.
            TargetAmount = info.ComponentAmount;
            ComponentAmount = (int)info.ComponentAmount;
            UnderlyingType = UnderlyingTypeEnum.SZ;
            ReplaceRatio = info.ReplaceRatio;
            IsNeedTrade = true;
            // Flags '0' and '1' leave IsReplace false; any other flag sets it true. The setter
            // first computes a balance from the previous close, using the Setting and
            // ComponentAmount assigned above. The next line then overwrites it, so the stored
            // balance is the one from info.
            if (info.ReplaceFlag != '0' &&
                info.ReplaceFlag != '1')
            {
                IsReplace = true;
                ReplaceBalance = info.ReplaceBalance;
            }
            ReplaceFlag = info.ReplaceFlag;
        }

        /// <summary>
        /// 更新行情
        /// </summary>
        /// <param name="snapshot"></param>
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            // Index 0 is taken as the best level, so the snapshot must carry at least one bid and
            // one offer level; amounts are narrowed to int.
            BuyFirstPrice = (double)snapshot.BidInfos[0].Price;
            BuyFirstAmount = (int)snapshot.BidInfos[0].Amount;
            SellFirstAmount = (int)snapshot.OfferInfos[0].Amount;
            SellFirstPrice = (double)snapshot.OfferInfos[0].Price;
            ChangePct = (double)snapshot.ChangePct;
            Status = ArbitrageHelper.SnapshotState(snapshot);
            // The quantity priced includes whatever Responses reports as already entrusted, not
            // only the basket target.
            var targetAmount = TargetAmount + Responses.ActualEntrustAmount;
            var handle = (double)snapshot.LastPrice * targetAmount;
            // A Direction whose underlying value is 0 walks the order book on the buy side; any
            // other value walks the sell side. The result is compared against handle as a total
            // amount for targetAmount shares.
            var averPrice = ArbitrageHelper.GetBalanceByHandicap((int)Direction == 0 ? EntrustBS.Buy : EntrustBS.Sell, (int)targetAmount, snapshot);
            // Relative gap between the book-walk total and the last-price total, in percent. For
            // example, last price 10 and 1000 shares give handle 10000; a book total of 10050
            // gives 0.5. With a target of 0, handle is 0 and the double division yields NaN or
            // infinity rather than an exception.
            ImpactPercent = (((double)averPrice - (double)handle) / (double)handle) * 100;
        }

        /// <summary>
        /// 设置计算目标股票的数量
        /// </summary>
        /// <param name="amount"></param>
        public void SetTargentAmout( int amount)
        {
            // For example, amount 3 with ComponentAmount 200 gives TargetAmount 600; amount 0
            // gives 0.
            TargetAmount = amount * ComponentAmount;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        public ETFTradeDetailsItem Clone()
        {
            // Goes through ArbitrageHelper.Clone, whereas ETFClone maps the fields by hand.
            return ArbitrageHelper.Clone<ETFTradeDetailsItem>(this);
        }
    }

    /// <summary>
    /// 篮子ETF
    /// </summary>
    public class ETFTradeETFItem : ETFTradeDetailsItem
    {
        /// <summary>
        /// 篮子交易子模块的详情
        /// </summary>
        public ETFDetailInfoResponse eTFDetail { get; set; }

        public ETFTradeETFItem() : base()
        {
        }

        /// <summary>
        /// Only a get/set pair here; nothing in these classes writes it.
        /// </summary>
        public string IOPV
        {
            get { return GetValue(() => IOPV); }
            set { SetValue(() => IOPV, value); }
        }

        /// <summary>
        /// ETF-row overload of Init: it leaves Setting, Direction and IsReplace untouched.
        /// TargetAmount and ComponentAmount are both the minimum trade unit, so SetTargentAmout(n)
        /// gives n units. Market comes from MarketCodeResolver with a fixed argument.
        /// </summary>
        public void Init(ETFDetailInfoResponse info)
        {
            StockCode = info.ETFCode;
            Market = MarketCodeResolver.GetMarketCode(550);
            StockName = info.ETFName;
            TargetAmount = info.MintradeUnit;
            ComponentAmount = info.MintradeUnit;
            UnderlyingType = UnderlyingTypeEnum.ETF;
            this.eTFDetail = info;
        }

        public ETFTradeETFItem ETFClone()
        {
            #region Mapping
            // The initializer runs in written order. Setting and ComponentAmount are assigned
            // before IsReplace, so if the source has IsReplace true, the setter can compute a
            // balance. ReplaceBalance is assigned after that and replaces the computed value with
            // the source's own.
            var back = new ETFTradeETFItem()
            {
                ApplyEnableAmount = this.ApplyEnableAmount,
                BuyFirstAmount = this.BuyFirstAmount,
                SellFirstPrice = this.SellFirstPrice,
                Status = this.Status,
                StockCode = this.StockCode,
                StockName = this.StockName,
                TargetAmount = this.TargetAmount,
                UnderlyingType = this.UnderlyingType,
                ComponentAmount = this.ComponentAmount,
                EnableAmount = this.EnableAmount,
                IsNeedTrade = this.IsNeedTrade,
                Market = this.Market,
                Setting = this.Setting,
                IsReplace = this.IsReplace,
                ReplaceBalance = this.ReplaceBalance,
                ReplaceFlag = this.ReplaceFlag,
                ReplaceRatio = this.ReplaceRatio,
                Responses = new ResponseManger(),
                eTFDetail = this.eTFDetail
            };
            // A new trade state and a new ResponseManger give the copy no order history of its
            // own.
            back.SetTradeState(new BalanceSnapshot());
            #endregion
            return back;
        }
    }
}
