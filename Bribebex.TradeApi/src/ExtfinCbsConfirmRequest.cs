
/*
 * Holds the fields of a confirmation request deriving from Request. The constructor passes the
 * IUser to the base, and each property stores its value unchanged in a private field.
 */
namespace Bribebex.TradeApi
{
    //回购委托确认(下偏移量4951W)（回购委托确认）
    public class ExtfinCbsConfirmRequest: Request//继承Request
    {
        //变量仅内部使用
        string TraderId_; string ExecId_; char TprtransStatus_; string StockAccount_; string ExchangeType_;
        
        public ExtfinCbsConfirmRequest(IUser user) : base(user) { }//构造函数进行上下文注入

        public string TraderId { get => TraderId_; set => TraderId_ = value; }
        public string ExecId { get => ExecId_; set => ExecId_ = value; }
        /// <summary>
        /// TprtransStatus is a single char that defaults to '\0' until set, and the setter accepts
        /// any character.
        /// </summary>
        public char TprtransStatus { get => TprtransStatus_; set => TprtransStatus_ = value; }
        public string StockAccount { get => StockAccount_; set => StockAccount_ = value; }
        public string ExchangeType { get => ExchangeType_; set => ExchangeType_ = value; }

    }
}
