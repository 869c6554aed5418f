/*
 * Holds one record of a vote result reply as an object a UI can bind to. It implements IResponse
 * and inherits BindableBase instead of Response. Every property except PositionStr keeps its value
 * through the base class's GetValue and SetValue rather than in a field of this class. PositionStr
 * alone reads and writes a local field.
 */
using Newtonsoft.Json;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    #region 场次投票结果查询
    public class SecuVoteResultResponse : BindableBase, IResponse
    {
        #region Value
        /// <summary>
        /// Backing field for PositionStr only; the other properties need no field here because
        /// their getters and setters go to the base class.
        /// </summary>
        string positionStr;
        #endregion

        #region Property
        /// <summary>
        /// Each accessor passes the base class a lambda that names this same property, and that
        /// lambda is how GetValue and SetValue tell the values apart. When a line is copied for a
        /// new property, the lambda in both the getter and the setter must be changed to the new
        /// name.
        /// </summary>
        public int InitDate { get { return base.GetValue(() => InitDate); } set { base.SetValue(() => InitDate, value); } }
        public string CompanyName { get { return base.GetValue(() => CompanyName); } set { base.SetValue(() => CompanyName, value); } }
        public string MeetingSeq { get { return base.GetValue(() => MeetingSeq); } set { base.SetValue(() => MeetingSeq, value); } }
        public string FundAccount { get { return base.GetValue(() => FundAccount); } set { base.SetValue(() => FundAccount, value); } }
        public string CompanyCode { get { return base.GetValue(() => CompanyCode); } set { base.SetValue(() => CompanyCode, value); } }
        public int BeginDate { get { return base.GetValue(() => BeginDate); } set { base.SetValue(() => BeginDate, value); } }
        public int EndDate { get { return base.GetValue(() => EndDate); } set { base.SetValue(() => EndDate, value); } }
        /// <summary>
        /// MeetingType, VoteType and SpareFlag each hold one char code rather than a string, so a
        /// multi-character value cannot be stored in them.
        /// </summary>
        public char MeetingType { get { return base.GetValue(() => MeetingType); } set { base.SetValue(() => MeetingType, value); } }
        public string MeetingName { get { return base.GetValue(() => MeetingName); } set { base.SetValue(() => MeetingName, value); } }
        public int RegisterDate { get { return base.GetValue(() => RegisterDate); } set { base.SetValue(() => RegisterDate, value); } }
        public int LastTradeDate { get { return base.GetValue(() => LastTradeDate); } set { base.SetValue(() => LastTradeDate, value); } }
        public string StockName { get { return base.GetValue(() => StockName); } set { base.SetValue(() => StockName, value); } }
        public string VoteInfo { get { return base.GetValue(() => VoteInfo); } set { base.SetValue(() => VoteInfo, value); } }
        public char VoteType { get { return base.GetValue(() => VoteType); } set { base.SetValue(() => VoteType, value); } }
        public string StockCode { get { return base.GetValue(() => StockCode); } set { base.SetValue(() => StockCode, value); } }
        public string ClientId { get { return base.GetValue(() => ClientId); } set { base.SetValue(() => ClientId, value); } }
        public string StockAccount { get { return base.GetValue(() => StockAccount); } set { base.SetValue(() => StockAccount, value); } }
        public string ExchangeType { get { return base.GetValue(() => ExchangeType); } set { base.SetValue(() => ExchangeType, value); } }
        /// <summary>
        /// BusinessAmount is an int while BusinessPrice is a double, so fractional amounts cannot
        /// be held.
        /// </summary>
        public int BusinessAmount { get { return base.GetValue(() => BusinessAmount); } set { base.SetValue(() => BusinessAmount, value); } }
        public double BusinessPrice { get { return base.GetValue(() => BusinessPrice); } set { base.SetValue(() => BusinessPrice, value); } }
        public int BusinessDate { get { return base.GetValue(() => BusinessDate); } set { base.SetValue(() => BusinessDate, value); } }
        public int BusinessTime { get { return base.GetValue(() => BusinessTime); } set { base.SetValue(() => BusinessTime, value); } }
        public string WithdrawReason { get { return base.GetValue(() => WithdrawReason); } set { base.SetValue(() => WithdrawReason, value); } }
        public char SpareFlag { get { return base.GetValue(() => SpareFlag); } set { base.SetValue(() => SpareFlag, value); } }
        public string Remark { get { return base.GetValue(() => Remark); } set { base.SetValue(() => Remark, value); } }
        /// <summary>
        /// Unlike the properties above, this one goes through neither GetValue nor SetValue, so
        /// whatever those calls do for the other properties is not done when it changes.
        /// </summary>
        public string PositionStr { get => positionStr; set => positionStr = value; }
        #endregion
    }
    #endregion
}
