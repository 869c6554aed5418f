/*
 * Holds the settings of an order-book sweep order as bindable properties on a ToolParameter. The
 * parameterless constructor seeds defaults. The copy constructor clones a parameter's security
 * identity and then calls Update, which copies only the tunable order settings. Because Update
 * never touches QuoteCode, StockCode, StockName or ExchangeType, an existing instance keeps the
 * security it was built for while its order settings are refreshed from another instance.
 */
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 盘口扫单参数
    /// </summary>
    public class HandicapSweepParameter : ToolParameter
    {
        /// <summary>
        /// 行情代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 目标买入总量
        /// </summary>
        public int TargetAmount
        {
            get { return GetValue(() => TargetAmount); }
            set { SetValue(() => TargetAmount, value); }
        }

        /// <summary>
        /// 委托购买方向（默认买入）
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 委托类型（默认委托）
        /// 0：委托 1：一字板
        /// </summary>
        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// 设置委托限价
        /// </summary>
        public double LimitPrice
        {
            get { return GetValue(() => LimitPrice); }
            set { SetValue(() => LimitPrice, value); }
        }

        /// <summary>
        /// 扫单的盘口等级
        /// </summary>
        public Handicap SweepHandicap
        {
            get { return GetValue(() => SweepHandicap); }
            set { SetValue(() => SweepHandicap, value); }
        }

        /// <summary>
        /// 扫单的挂单比例（默认100）
        /// </summary>
        public double SweepRate
        {
            get { return GetValue(() => SweepRate); }
            set { SetValue(() => SweepRate, value); }
        }

        /// <summary>
        /// 扫单时间间隔（默认3秒）
        /// </summary>
        public int SweepTimeInterval
        {
            get { return GetValue(() => SweepTimeInterval); }
            set { SetValue(() => SweepTimeInterval, value); }
        }

        /// <summary>
        /// 待拆分的类型（默认不拆单）
        /// </summary>
        public SplitTypeEnum SplitType
        {
            get { return GetValue(() => SplitType); }
            set { SetValue(() => SplitType, value); }
        }

        /// <summary>
        /// 盘口扫单参数
        /// </summary>
        public HandicapSweepParameter()
        {
            // LimitPrice, QuoteCode, StockCode, StockName and ExchangeType are not assigned here,
            // so a default-built instance has no security until a caller sets one.
            TargetAmount = 1000;
            EntrustBS = '1';
            EntrustType = '0';
            SweepHandicap = Handicap.OfferPrice5;
            SweepRate = 100;
            SweepTimeInterval = 3;
            SplitType = SplitTypeEnum.NoSplit;
        }

        /// <summary>
        /// 盘口扫单参数
        /// </summary>
        public HandicapSweepParameter(HandicapSweepParameter parameter)
        {
            // The copy's QuoteCode is constructed afresh from the source's ProdCode and
            // MarketCode. A null parameter throws NullReferenceException here, before Update's own
            // null check is ever reached.
            QuoteCode = new QuoteCode(parameter.QuoteCode.ProdCode, parameter.QuoteCode.MarketCode);
            // StockCode is taken from the rebuilt QuoteCode's ProdCode rather than from
            // parameter.StockCode, so in the copy both codes come from the same value.
            StockCode = QuoteCode.ProdCode;
            StockName = parameter.StockName;
            ExchangeType = parameter.ExchangeType;
            // Update runs last and fills the eight tunable settings. Together with the identity
            // fields set above, this gives the copy the source's whole state.
            Update(parameter);
        }

        /// <summary>
        /// 更新可调参数
        /// </summary>
        /// <param name="parameter"></param>
        public void Update(HandicapSweepParameter parameter)
        {
            // A null parameter is ignored and every current value stays unchanged, so callers can
            // pass an optional source without checking it first.
            if (parameter != null)
            {
                TargetAmount = parameter.TargetAmount;
                EntrustBS = parameter.EntrustBS;
                EntrustType = parameter.EntrustType;
                // LimitPrice is copied here even though the parameterless constructor gives it no
                // default, so an update from a default-built source carries over whatever
                // LimitPrice that source holds.
                LimitPrice = parameter.LimitPrice;
                SweepHandicap = parameter.SweepHandicap;
                SweepRate = parameter.SweepRate;
                SweepTimeInterval = parameter.SweepTimeInterval;
                SplitType = parameter.SplitType;
            }
        }
    }
}
