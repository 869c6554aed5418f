/*
 * Represents one futures order for a selectable list. On top of the stock order fields it adds an
 * exchange, a hedge flag, an open-close direction, a withdrawn amount and the message returned by
 * a withdrawal. Each property is stored through the BindableBase GetValue and SetValue helpers,
 * keyed by a lambda naming the property. Unlike the stock order model, it has no stock price
 * field, and its status is named EntrustStatus.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// 量化交易期货委托数据
    /// </summary>
    public class QuantizationTradeFutureEntrustData:BindableBase
    {
        /// <summary>
        /// 初始化<see cref="QuantizationTradeFutureEntrustData"/>的新实例。
        /// </summary>
        public QuantizationTradeFutureEntrustData()
        {

        }

        /// <summary>
        /// 选中标志
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 是否允许撤单
        /// </summary>
        public bool IsCanWithDraw
        {
            // The withdraw flag is stored on its own and is not derived from EntrustStatus or
            // WithDrawAmount.
            get { return GetValue(() => IsCanWithDraw); }
            set { SetValue(() => IsCanWithDraw, value); }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// 期货代码
        /// </summary>
        public string FutureCode
        {
            get { return GetValue(() => FutureCode); }
            set { SetValue(() => FutureCode, value); }
        }
        /// <summary>
        /// 委托方向
        /// </summary>
        public string EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal? EntrustPrice
        {
            // Prices and amounts are nullable decimals, so an unknown figure stays null instead of
            // 0.
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public decimal? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 成交均价
        /// </summary>
        public decimal? BusinessBalance
        {
            // This value is stored as supplied; nothing here computes it from BusinessAmount or
            // any price.
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public decimal? BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }
        /// <summary>
        /// 交易所
        /// </summary>
        public string Exchange
        {
            get { return GetValue(() => Exchange); }
            set { SetValue(() => Exchange, value); }
        }
        /// <summary>
        /// 投机套保标识
        /// </summary>
        public string HedgeType
        {
            // HedgeType and FuturesDirection are strings, so their codes are whatever the source
            // supplies and are not checked here.
            get { return GetValue(() => HedgeType); }
            set { SetValue(() => HedgeType, value); }
        }
        /// <summary>
        /// 开平方向
        /// </summary>
        public string FuturesDirection
        {
            get { return GetValue(() => FuturesDirection); }
            set { SetValue(() => FuturesDirection, value); }
        }
        /// <summary>
        /// 委托撤单数量
        /// </summary>
        public decimal? WithDrawAmount
        {
            // Nothing here ties the withdrawn amount to EntrustAmount or BusinessAmount, and no
            // check keeps withdrawn plus filled within the ordered amount.
            get { return GetValue(() => WithDrawAmount); }
            set { SetValue(() => WithDrawAmount, value); }
        }
        /// <summary>
        /// 委托撤单返回信息
        /// </summary>
        public string ErrorMessage
        {
            // Holds the text from a withdrawal attempt and is set independently of WithDrawAmount,
            // so clearing or replacing it is left to the caller.
            get { return GetValue(() => ErrorMessage); }
            set { SetValue(() => ErrorMessage, value); }
        }
    }
}
