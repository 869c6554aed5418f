/*
 * Carries one row of new-share data: exchange, code and name, issue amount and price, the amount
 * to subscribe, its maximum, the usable amount, a control string and an IsChecked flag. Each
 * property passes through the base class's GetValue and SetValue with a lambda that names itself,
 * and no setter touches any other property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.Models
{
    public class MarginNewShareInfos : BindableBase
    {
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        public int PublishAmount
        {
            get { return GetValue(() => PublishAmount); }
            set { SetValue(() => PublishAmount, value); }
        }

        public double PublishPrice
        {
            get { return GetValue(() => PublishPrice); }
            set { SetValue(() => PublishPrice, value); }
        }
      
        /// <summary>
        /// SubscribeAmount is not clamped to AmountMax or UseableAmount here, so any limit must be
        /// applied by the code that sets it.
        /// </summary>
        public int SubscribeAmount
        {
            get { return GetValue(() => SubscribeAmount); }
            set { SetValue(() => SubscribeAmount, value); }
        }
        public int AmountMax
        {
            get { return GetValue(() => AmountMax); }
            set { SetValue(() => AmountMax, value); }
        }
        public int UseableAmount
        {
            get { return GetValue(() => UseableAmount); }
            set { SetValue(() => UseableAmount, value); }
        }
        public string StkcodeCtrlStr 
        {
            get { return GetValue(() => StkcodeCtrlStr); }
            set { SetValue(() => StkcodeCtrlStr, value); }
        }
    }
}
