/*
 * Holds one new-share subscription row as a bindable model: a selection flag, market, code and
 * name, price fields, and subscription and inquiry limits. It has no logic of its own, and every
 * property stores and reads its value through the base class's GetValue and SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Models
{
    public class NewShareInfo : BindableBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            // The lambda names the property itself, so the getter and setter share one key; a
            // copied property whose lambdas still name another property would share that
            // property's value.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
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
        ///证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 申购上限
        /// </summary>
        public int PublishAmount
        {
            // Amounts are ints while the prices below are doubles, and no range or sign check
            // happens here, so any value, including a negative one, is kept as given.
            get { return GetValue(() => PublishAmount); }
            set { SetValue(() => PublishAmount, value); }
        }

        /// <summary>
        /// 申购价格
        /// </summary>
        public double PublishPrice
        {
            get { return GetValue(() => PublishPrice); }
            set { SetValue(() => PublishPrice, value); }
        }

        /// <summary>
        /// 询价价格
        /// </summary>
        public double InquiryPrice
        {
            get { return GetValue(() => InquiryPrice); }
            set { SetValue(() => InquiryPrice, value); }
        }

        /// <summary>
        /// 认购数量
        /// </summary>
        public int SubscribeAmount
        {
            get { return GetValue(() => SubscribeAmount); }
            set { SetValue(() => SubscribeAmount, value); }
        }

        /// <summary>
        /// 第一区域询价数量上限
        /// </summary>
        public int InquiryAmount
        {
            get { return GetValue(() => InquiryAmount); }
            set { SetValue(() => InquiryAmount, value); }
        }

        /// <summary>
        /// 第二区域询价数量上限
        /// </summary>
        public int AmountMax
        {
            // AmountMax is the second region's cap beside InquiryAmount, and the two are never
            // compared with each other here.
            get { return GetValue(() => AmountMax); }
            set { SetValue(() => AmountMax, value); }
        }

        /// <summary>
        /// 可申购额度
        /// </summary>
        public int UseableAmount
        {
            get { return GetValue(() => UseableAmount); }
            set { SetValue(() => UseableAmount, value); }
        }

        /// <summary>
        /// StkcodeCtrlStr has no summary and is a plain string slot stored like the rest.
        /// </summary>
        public string StkcodeCtrlStr
        {
            get { return GetValue(() => StkcodeCtrlStr); }
            set { SetValue(() => StkcodeCtrlStr, value); }
        }
    }
}
