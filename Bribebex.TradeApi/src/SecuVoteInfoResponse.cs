/*
 * Holds one shareholder meeting record: meeting and company identity, a BeginDate/EndDate window,
 * exchange, stock, voting-power text and whether a vote button may be shown. The type has no logic
 * of its own; callers fill the properties and read them back. Every property except PositionStr
 * keeps its value through the base class's GetValue and SetValue, while PositionStr uses an
 * ordinary private field. It implements IResponse, so it can be passed wherever that interface is
 * expected.
 */
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    ///<summary>議案回應資料取回
    /// 
    /// </summary>
    public class SecuVoteInfoResponse : BindableBase, IResponse
    {
        ///<summary>會議起始日
        /// 
        /// </summary>
        public int InitDate
        {
            // The getter and setter each pass the base class a lambda that names this same
            // property, and every property below follows that pattern, so when a property is
            // copied both lambdas must be changed to name the new property.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        ///<summary>公司名稱
        /// 
        /// </summary>
        public string CompanyName
        {
            get { return GetValue(() => CompanyName); }
            set { SetValue(() => CompanyName, value); }
        }

        ///<summary>公司長名稱
        /// 
        /// </summary>
        public string CompanyNameLong
        {
            get { return GetValue(() => CompanyNameLong); }
            set { SetValue(() => CompanyNameLong, value); }
        }

        ///<summary>Wsk 取得的同 StockCode
        /// 
        /// </summary>
        public string CompanyCode
        {
            // CompanyCode and StockCode are separate stored values; nothing in this class copies
            // one into the other, so whoever fills the response has to set both.
            get { return GetValue(() => CompanyCode); }
            set { SetValue(() => CompanyCode, value); }
        }

        ///<summary>開始時間
        /// 
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        ///<summary>結束時間
        /// 
        /// </summary>
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        ///<summary>會議類別
        /// 
        /// </summary>
        public char MeetingType
        {
            get { return GetValue(() => MeetingType); }
            set { SetValue(() => MeetingType, value); }
        }

        ///<summary>會議類別名稱
        /// 
        /// </summary>
        public string MeetingName
        {
            get { return GetValue(() => MeetingName); }
            set { SetValue(() => MeetingName, value); }
        }

        ///<summary>會議次數
        /// 
        /// </summary>
        public string MeetingSeq
        {
            get { return GetValue(() => MeetingSeq); }
            set { SetValue(() => MeetingSeq, value); }
        }


        ///<summary>交易所類別 
        /// 
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// Backing field for PositionStr; assignments to it bypass SetValue, so whatever SetValue
        /// does when a value changes does not happen for this property.
        /// </summary>
        private string _positionStr;

        ///<summary>可投票權數
        /// 
        /// </summary>
        public string PositionStr
        {
            get { return _positionStr; }
            set { _positionStr = value; }
        }


        ///<summary>是否可顯示投票按鈕
        /// 
        /// </summary>
        public bool IsShowVoteBtn
        {
            // Only stores the flag; this class does not compute it from the dates or from any
            // other property, so whoever fills the response must set it.
            get { return GetValue(() => IsShowVoteBtn); }
            set { SetValue(() => IsShowVoteBtn, value); }
        }

        ///<summary>股票代號
        /// 
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        ///<summary>股票名稱
        /// 
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        ///<summary>股東戶持股》停招
        /// 
        /// </summary>
        public string SType
        {
            get { return GetValue(() => SType); }
            set { SetValue(() => SType, value); }
        }


        ///<summary>庫存日
        /// 
        /// </summary>
        public int RegDate
        {
            get { return GetValue(() => RegDate); }
            set { SetValue(() => RegDate, value); }
        }
    }

}
