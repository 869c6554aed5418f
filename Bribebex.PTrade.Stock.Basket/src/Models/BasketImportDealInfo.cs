/*
 * Holds one trade fill for a basket import: account, order and request numbers, stock code, side,
 * quantity, price, amount and time. Each property reads and writes its value through the base
 * class's GetValue and SetValue, keyed by a lambda naming that property, so the class declares no
 * backing fields.
 */
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// 单笔成交
    /// </summary>
    public class BasketImportDealInfo : BindableBase
    {

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            // The lambda names the property itself, so the getter and setter share one stored
            // slot.
            get { return GetValue<string>(() => FundAccount); }
            set { SetValue<string>(() => FundAccount, value); }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue<string>(() => EntrustNo); }
            set { SetValue<string>(() => EntrustNo, value); }
        }

        /// <summary>
        /// 申请编号
        /// </summary>
        public string BusinessId
        {
            get { return GetValue<string>(() => BusinessId); }
            set { SetValue<string>(() => BusinessId, value); }
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue<string>(() => StockCode); }
            set { SetValue<string>(() => StockCode, value); }
        }

        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS
        {
            // The side is a single char, not an EntrustBsEnum, so an enum-based lookup such as
            // GetUserType needs the char mapped to a member first.
            get
            {
                return GetValue<char>(() => EntrustBS);
            }
            set
            {
                SetValue<char>(() => EntrustBS, value);
            }

        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue<int>(() => BusinessAmount); }
            set { SetValue<int>(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            // Price and amount are stored separately from the balance and nothing here multiplies
            // them.
            get { return GetValue<double>(() => BusinessPrice); }
            set { SetValue<double>(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {
            // Kept as its own value, not computed from BusinessAmount times BusinessPrice, so it
            // holds whatever the caller sets.
            get { return GetValue<double>(() => BusinessBalance); }
            set { SetValue<double>(() => BusinessBalance, value); }
        }

        /// <summary>
        /// 成交时间
        /// </summary>
        public int BusinessTime
        {
            // The time is held as a plain integer with no parsing or range check here.
            get { return GetValue<int>(() => BusinessTime); }
            set { SetValue<int>(() => BusinessTime, value); }
        }

    }
}
