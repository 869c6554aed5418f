/*
 * Holds one shareholder-account row: exchange type, stock account, seat number, holder status,
 * main flag, holder name and ID number. Like the margin target-stock response, it derives from
 * BindableBase. It declares no fields: every getter and setter goes through GetValue or SetValue
 * with a lambda that refers to the same property.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 股东账户查询响应消息
    /// </summary>
    public class StockAccountQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        public string ExchangeType
        {
            get { return GetValue<string>(() => ExchangeType); }
            set { SetValue<string>(() => ExchangeType, value); }
        }

        public string StockAccount
        {
            get { return GetValue<string>(() => StockAccount); }
            set { SetValue<string>(() => StockAccount, value); }
        }

        public string SeatNo
        {
            get { return GetValue<string>(() => SeatNo); }
            set { SetValue<string>(() => SeatNo, value); }
        }

        /// <summary>
        /// HolderStatus and MainFlag are single-character codes; this class gives them no meaning
        /// and accepts any character.
        /// </summary>
        public char HolderStatus
        {
            get { return GetValue<char>(() => HolderStatus); }
            set { SetValue<char>(() => HolderStatus, value); }
        }

        public char MainFlag
        {
            get { return GetValue<char>(() => MainFlag); }
            set { SetValue<char>(() => MainFlag, value); }
        }

        public string HolderName
        {
            get { return GetValue<string>(() => HolderName); }
            set { SetValue<string>(() => HolderName, value); }
        }

        public string IdNo
        {
            get { return GetValue<string>(() => IdNo); }
            set { SetValue<string>(() => IdNo, value); }
        }
    }
}
