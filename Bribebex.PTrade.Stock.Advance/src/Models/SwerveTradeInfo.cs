/*
 * Carries the settings and live state of one position-switch order, covering what to sell, its
 * price inputs, quantity, entrust and request numbers, direction, mode, status and selection.
 * InfoId identifies each instance: the parameterless constructor fills it with a fresh GUID
 * string, and the other constructor takes it from the caller. Most properties go through the
 * BindableBase GetValue/SetValue helpers. The id, stock type, the three opening prices, the
 * entrust price and the ignore flag are plain auto-properties instead, so whatever SetValue does
 * on a change does not happen for them.
 */
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 换仓交易参数
    /// </summary>
    public class SwerveTradeInfo : BindableBase
    {
        public SwerveTradeInfo()
        {
            // Guid.NewGuid().ToString() gives the default hyphenated form of 32 hex digits in
            // groups of 8, 4, 4, 4 and 12, so each new instance gets an id that is unique in
            // practice.
            InfoId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 以指定参数ID创建换仓参数
        /// </summary>
        /// <param name="infoId">参数ID</param>
        public SwerveTradeInfo(string infoId)
        {
            // Taken as is, with no null, empty or duplicate check, so keeping ids distinct across
            // instances is up to the caller.
            InfoId = infoId;
        }

        /// <summary>
        /// 参数ID
        /// </summary>
        public string InfoId { get; set; }

        /// <summary>
        /// 卖出证券类型
        /// </summary>
        public string StockType { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set
            {
                SetValue(() => ExchangeType, value);
            }
        }

        /// <summary>
        /// 交易板块
        /// </summary>
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set
            {
                SetValue(() => MarketCode, value);
            }
        }

        /// <summary>
        /// 卖出证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set
            {
                SetValue(() => StockCode, value);
            }
        }

        /// <summary>
        /// 卖出证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set
            {
                SetValue(() => StockName, value);
            }
        }

        /// <summary>
        /// 基准价
        /// </summary>
        public double BasePrice
        {
            // A double with no range check; nothing in this class derives it from, or compares it
            // with, the opening prices or EntrustPrice.
            get { return GetValue(() => BasePrice); }
            set
            {
                SetValue(() => BasePrice, value);
            }
        }
        /// <summary>
        /// 开盘价1
        /// </summary>
        public double PriceOne { get; set; }

        /// <summary>
        /// 开盘价2
        /// </summary>
        public double PriceTwo { get; set; }

        /// <summary>
        /// 开盘价3
        /// </summary>
        public double PriceThree { get; set; }

        /// <summary>
        /// 涨跌比
        /// </summary>
        public double RiseFallRatio
        {
            // Stored as a raw double with no sign or range enforced, and this class never applies
            // it to BasePrice.
            get { return GetValue(() => RiseFallRatio); }
            set
            {
                SetValue(() => RiseFallRatio, value);
            }
        }

        /// <summary>
        /// 回调比
        /// </summary>
        public double CallbackRatio
        {
            // Same as RiseFallRatio: a raw double with no bounds and no use inside this class.
            get { return GetValue(() => CallbackRatio); }
            set
            {
                SetValue(() => CallbackRatio, value);
            }
        }

        /// <summary>
        /// 报价对象
        /// </summary>
        public string PriceProp
        {
            get { return GetValue(() => PriceProp); }
            set
            {
                SetValue(() => PriceProp, value);
            }
        }

        /// <summary>
        /// 报价偏移
        /// </summary>
        public int PriceOffset
        {
            // An int with no bounds, so negative offsets are accepted as they are.
            get { return GetValue(() => PriceOffset); }
            set
            {
                SetValue(() => PriceOffset, value);
            }
        }

        /// <summary>
        /// A plain auto-property that starts at 0.0, so a zero price cannot be told apart from one
        /// that was never set.
        /// </summary>
        public double EntrustPrice{ get; set; }

        /// <summary>
        /// 单笔申报数量
        /// </summary>
        public int? EntrustAmount
        {
            // Nullable, so null means no quantity entered, and readers must check HasValue before
            // using the number.
            get { return GetValue(() => EntrustAmount); }
            set
            {
                SetValue(() => EntrustAmount, value);
            }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set
            {
                SetValue(() => EntrustNo, value);
            }
        }

        /// <summary>
        /// 委托请求号
        /// </summary>
        public int RequestId
        {
            // An int; SwerveTradeMessage carries an int RequestId as well.
            get { return GetValue(() => RequestId); }
            set
            {
                SetValue(() => RequestId, value);
            }
        }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBs
        {
            // A single char code whose allowed characters are neither defined nor checked here.
            get { return GetValue(() => EntrustBs); }
            set
            {
                SetValue(() => EntrustBs, value);
            }
        }

        /// <summary>
        /// 委托类型
        /// </summary>
        public SwerveEntrustMode EntrustMode
        {
            // Typed as SwerveEntrustMode, so only that enum's type is accepted, though unnamed
            // numeric casts are not blocked.
            get { return GetValue(() => EntrustMode); }
            set
            {
                SetValue(() => EntrustMode, value);
            }
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        public string InitDate
        {
            // Kept as a string rather than a DateTime, so no date format is parsed or checked.
            get { return GetValue(() => InitDate); }
            set
            {
                SetValue(() => InitDate, value);
            }
        }

        /// <summary>
        /// 交易状态
        /// </summary>
        public char Status
        {
            // Like EntrustBs, a bare char with no set of allowed values enforced in this class.
            get { return GetValue(() => Status); }
            set
            {
                SetValue(() => Status, value);
            }
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        public bool IsChecked
        {
            // The selection state is held in the model next to the order data rather than in a
            // separate list.
            get { return GetValue(() => IsChecked); }
            set
            {
                SetValue(() => IsChecked, value);
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set
            {
                SetValue(() => Remark, value);
            }
        }

        /// <summary>
        /// 拆单类型
        /// </summary>
        public SplitTypeEnum SplitType
        {
            get { return GetValue(() => SplitType); }
            set
            {
                SetValue(() => SplitType, value);
            }
        }

        /// <summary>
        /// 是否忽略价格一
        /// </summary>
        public bool IsIgnorePriceOne
        {
            // Nothing in this class reads the flag, and PriceOne keeps its value whatever the flag
            // holds.
            get { return GetValue(() => IsIgnorePriceOne); }
            set
            {
                SetValue(() => IsIgnorePriceOne, value);
            }
        }

        /// <summary>
        /// 是否可忽略该委托
        /// </summary>
        public bool CanIgnoreFlag { get; set; }

    }
}
