using Bribebex.WPF.Core;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Each balance is kept in the BindableBase store instead of a backing field, so changes reach
    /// bound views. The same three amounts mean per-currency or summary values, depending on the
    /// row.
    /// </summary>
    public class ClientCapitalQryResponse : BindableBase,IResponse
    {
        /// <summary>
        /// 资金余额 (CurrentBalance)
        /// 
        /// 币种账户资金 ：资产余额
        /// 
        /// 汇总资金 ：资产余额按照市场折算价折算成单一币种的资产总额
        /// </summary>
        public double CurrentBalance
        {
            get { return GetValue<double>(() => CurrentBalance); }
            // The lambda names the property for the store and for change notice, so it must point
            // at this same property. The setters below follow the same pattern.
            set { SetValue<double>(() => CurrentBalance, value); }
        }
        /// <summary>
        /// 可用资金(EnableBalance)
        /// 
        /// 币种账户资金 ：该币种的资金可用余额
        /// 
        /// 汇总资金 ：资产余额按照风险折算系数折算成单一币种的资产总额
        /// </summary>
        public double EnableBalance
        {
            get { return GetValue<double>(() => EnableBalance); }
            set { SetValue<double>(() => EnableBalance, value); }
        }
        /// <summary>
        /// 可取资金(FetchBalance)
        /// 
        /// 币种账户资金 ：该币种的资金可取余额
        /// 
        /// 汇总资金 ：资产余额按照风险折算系数折算成单一币种的资产总额 - 该币种品种的所有仓位冻结（OTC挂单冻结、开仓挂单冻结、提币冻结等）
        /// </summary>
        public double FetchBalance
        {
            get { return GetValue<double>(() => FetchBalance); }
            set { SetValue<double>(() => FetchBalance, value); }
        }
        /// <summary>
        /// 币种(MoneyType)
        /// 
        /// 对于账户类型查询，MoneyType 字段可以不传入值，查询所有币种的账户 , val= HKD,USD,CNY
        /// </summary>
        public string MoneyType
        {
            // This is the currency in which the three balances on this row are expressed.
            get { return GetValue<string>(() => MoneyType); }
            set { SetValue<string>(() => MoneyType, value); }
        }
        /// <summary>
        /// 股东账号(StockAccount)
        /// 
        /// 客户证券资金账号
        /// </summary>
        public string StockAccount
        {
            get { return GetValue<string>(() => StockAccount); }
            set { SetValue<string>(() => StockAccount, value); }
        }
    }
}
