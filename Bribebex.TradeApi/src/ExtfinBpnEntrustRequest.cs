
/*
 * Holds the fields of a bond entrust request as a plain settable object. The constructor hands the
 * IUser to the Request base, and each property reads and writes only its own private backing
 * field, with no checks or conversion. Any field left unset keeps its type default: strings stay
 * null, numbers stay 0 and EntrustBs stays '\0'.
 */
namespace Bribebex.TradeApi
{
    //标准债券(下偏移量3905B)（订单委托）
    public class ExtfinBpnEntrustRequest : Request//继承Request
    {
        //变量仅内部使用
        double EntrustBalance_; string StockAccount_; string ExchangeType_; string StockCode_; int EntrustAmount_; char EntrustBs_; int DateBack_; double ExpireYearRate_; string PropSeatNo_; int BackTerm_; string AgencyNo_; string BondInvestorId_; string BrpInvestorName_;
        string TraderId_; string OppoAgency_; string OppoBondInvestorId_; string OppoTraderId_; string Remark_; int DisposalFlag_; int GraceDays_;

        /// <summary>
        /// Only the user is passed on to the Request base constructor, and no field is set here.
        /// </summary>
        public ExtfinBpnEntrustRequest(IUser user) : base(user) { }//构造函数进行上下文注入

        /// <summary>
        /// EntrustBalance and ExpireYearRate are double, so a value such as 0.1 is stored as the
        /// nearest binary fraction rather than an exact decimal.
        /// </summary>
        public double EntrustBalance { get => EntrustBalance_; set => EntrustBalance_ = value; }
        public string StockAccount { get => StockAccount_; set => StockAccount_ = value; }
        public string ExchangeType { get => ExchangeType_; set => ExchangeType_ = value; }
        public string StockCode { get => StockCode_; set => StockCode_ = value; }
        public int EntrustAmount { get => EntrustAmount_; set => EntrustAmount_ = value; }
        /// <summary>
        /// EntrustBs holds a single char, and the setter accepts any character.
        /// </summary>
        public char EntrustBs { get => EntrustBs_; set => EntrustBs_ = value; }
        public int DateBack { get => DateBack_; set => DateBack_ = value; }
        public double ExpireYearRate { get => ExpireYearRate_; set => ExpireYearRate_ = value; }
        public string PropSeatNo { get => PropSeatNo_; set => PropSeatNo_ = value; }
        public int BackTerm { get => BackTerm_; set => BackTerm_ = value; }
        public string AgencyNo { get => AgencyNo_; set => AgencyNo_ = value; }
        public string BondInvestorId { get => BondInvestorId_; set => BondInvestorId_ = value; }
        public string BrpInvestorName { get => BrpInvestorName_; set => BrpInvestorName_ = value; }
        public string TraderId { get => TraderId_; set => TraderId_ = value; }
        public string OppoAgency { get => OppoAgency_; set => OppoAgency_ = value; }
        public string OppoBondInvestorId { get => OppoBondInvestorId_; set => OppoBondInvestorId_ = value; }
        public string OppoTraderId { get => OppoTraderId_; set => OppoTraderId_ = value; }
        public string Remark { get => Remark_; set => Remark_ = value; }
        /// <summary>
        /// DisposalFlag and GraceDays are plain ints with no range check, so negative values are
        /// kept as given.
        /// </summary>
        public int DisposalFlag { get => DisposalFlag_; set => DisposalFlag_ = value; }
        public int GraceDays { get => GraceDays_; set => GraceDays_ = value; }

    }
}
