/*
 * Holds one asset-query result: fund, futures-fund and shareholder account codes, the asset and
 * combination it belongs to, and balance, cost, bail and credit figures as doubles with an integer
 * Date. Every property reads and writes through the inherited GetValue and SetValue, passing a
 * lambda that names the property itself. No backing fields are declared here, so the base class
 * keeps each value. No property is computed from another: totals such as TotalAssetBalance are
 * stored as given, not summed from the other figures.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class AmAssetQryResponse : BindableBase,IResponse
    {
        public bool IsDefault
        {
            // The lambda names this property and identifies it to the base class, so a getter or
            // setter copied to a new property must have its lambda changed to the new name.
            get { return GetValue(() => IsDefault); }
            set { SetValue(() => IsDefault, value); }
        }

        /// <summary>
        /// 资金账户
        /// </summary>
        public string CapitalAccount
        {
            get { return GetValue(() => CapitalAccount); }
            set { SetValue(() => CapitalAccount, value); }
        }

        /// <summary>
        /// 期货资金账户
        /// </summary>
        public string CapitalAccountQh
        {
            get { return GetValue(() => CapitalAccountQh); }
            set { SetValue(() => CapitalAccountQh, value); }
        }

        /// <summary>
        /// 股东代码
        /// </summary>
        public string AccountCode
        {
            get { return GetValue(() => AccountCode); }
            set { SetValue(() => AccountCode, value); }
        }

        /// <summary>
        /// 资产编号
        /// </summary>
        public string AssetNo
        {
            get { return GetValue(() => AssetNo); }
            set { SetValue(() => AssetNo, value); }
        }

        /// <summary>
        /// 资产名称
        /// </summary>
        public string AssetName
        {
            get { return GetValue(() => AssetName); }
            set { SetValue(() => AssetName, value); }
        }

        public int CustodionBank
        {
            get { return GetValue(() => CustodionBank); }
            set { SetValue(() => CustodionBank, value); }
        }

        /// <summary>
        /// AssetProp is a single char, not a string, so any code longer than one character cannot
        /// be stored here.
        /// </summary>
        public char AssetProp
        {
            get { return GetValue(() => AssetProp); }
            set { SetValue(() => AssetProp, value); }
        }


        public string CombiNo
        {
            get { return GetValue(() => CombiNo); }
            set { SetValue(() => CombiNo, value); }
        }


        public string CombiName
        {
            get { return GetValue(() => CombiName); }
            set { SetValue(() => CombiName, value); }
        }
        /// <summary>
        /// The double figures repeat the GetValue and SetValue pattern on one line each, and the
        /// same rule holds: each lambda must name its own property.
        /// </summary>
        public double BondBuyValue { get { return GetValue(() => BondBuyValue); } set { SetValue(() => BondBuyValue, value); } }
        public double BuyCost { get { return GetValue(() => BuyCost); } set { SetValue(() => BuyCost, value); } }
        public double CreditBuyBalance { get { return GetValue(() => CreditBuyBalance); } set { SetValue(() => CreditBuyBalance, value); } }
        public double CreditFetchBalance { get { return GetValue(() => CreditFetchBalance); } set { SetValue(() => CreditFetchBalance, value); } }
        public double CreditLimitBalance { get { return GetValue(() => CreditLimitBalance); } set { SetValue(() => CreditLimitBalance, value); } }
        public double EnableBail { get { return GetValue(() => EnableBail); } set { SetValue(() => EnableBail, value); } }
        public double FetchBalance { get { return GetValue(() => FetchBalance); } set { SetValue(() => FetchBalance, value); } }
        public double FundBalance { get { return GetValue(() => FundBalance); } set { SetValue(() => FundBalance, value); } }
        public double InvestBalance { get { return GetValue(() => InvestBalance); } set { SetValue(() => InvestBalance, value); } }
        public double MarginExposure { get { return GetValue(() => MarginExposure); } set { SetValue(() => MarginExposure, value); } }
        public double SellCost { get { return GetValue(() => SellCost); } set { SetValue(() => SellCost, value); } }
        public double StockBail { get { return GetValue(() => StockBail); } set { SetValue(() => StockBail, value); } }
        public double StockBalance { get { return GetValue(() => StockBalance); } set { SetValue(() => StockBalance, value); } }
        public double TotalAssetBalance { get { return GetValue(() => TotalAssetBalance); } set { SetValue(() => TotalAssetBalance, value); } }
        /// <summary>
        /// Date is a plain int rather than a DateTime, so any conversion to a calendar date falls
        /// to the caller.
        /// </summary>
        public int Date { get { return GetValue(() => Date); } set { SetValue(() => Date, value); } }
    }

}
