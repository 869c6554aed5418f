/*
 * Holds one row of a vote-information reply: company, meeting and exchange details, with day
 * values as ints and MeetingType as a char. Every property except PositionStr keeps its value
 * through the base class's GetValue and SetValue helpers, keyed by a lambda that names the
 * property, while PositionStr uses the private _Position field. Its properties match the
 * meeting-related ones of SecuHisVoteResultResponse but include none of that class's stock,
 * account or business fields.
 */
namespace Bribebex.TradeApi
{
    using Bribebex.WPF.Core;

    public class SecuVoteInfoGetResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Backing store for PositionStr only; its writes bypass SetValue.
        /// </summary>
        private string _Position;

        public int InitDate
        {
            get
            {
                // The lambda names this same property, which is how GetValue and SetValue agree on
                // one storage key.
                return base.GetValue<int>(() => this.InitDate);
            }
            set
            {
                base.SetValue<int>(() => this.InitDate, value);
            }
        }

        public string CompanyName
        {
            get
            {
                return base.GetValue<string>(() => this.CompanyName);
            }
            set
            {
                base.SetValue<string>(() => this.CompanyName, value);
            }
        }

        public string CompanyCode
        {
            get
            {
                return base.GetValue<string>(() => this.CompanyCode);
            }
            set
            {
                base.SetValue<string>(() => this.CompanyCode, value);
            }
        }

        /// <summary>
        /// BeginDate and EndDate are separate ints; nothing here requires BeginDate to be at or
        /// before EndDate.
        /// </summary>
        public int BeginDate
        {
            get
            {
                return base.GetValue<int>(() => this.BeginDate);
            }
            set
            {
                base.SetValue<int>(() => this.BeginDate, value);
            }
        }

        public int EndDate
        {
            get
            {
                return base.GetValue<int>(() => this.EndDate);
            }
            set
            {
                base.SetValue<int>(() => this.EndDate, value);
            }
        }

        /// <summary>
        /// As a char it can never be null; no allowed codes are checked.
        /// </summary>
        public char MeetingType
        {
            get
            {
                return base.GetValue<char>(() => this.MeetingType);
            }
            set
            {
                base.SetValue<char>(() => this.MeetingType, value);
            }
        }

        public string MeetingName
        {
            get
            {
                return base.GetValue<string>(() => this.MeetingName);
            }
            set
            {
                base.SetValue<string>(() => this.MeetingName, value);
            }
        }

        public string MeetingSeq
        {
            get
            {
                return base.GetValue<string>(() => this.MeetingSeq);
            }
            set
            {
                base.SetValue<string>(() => this.MeetingSeq, value);
            }
        }

        public string ExchangeType
        {
            get
            {
                return base.GetValue<string>(() => this.ExchangeType);
            }
            set
            {
                base.SetValue<string>(() => this.ExchangeType, value);
            }
        }

        /// <summary>
        /// String outside the GetValue and SetValue store; may be null.
        /// </summary>
        public string PositionStr
        {
            get
            {
                return this._Position;
            }
            set
            {
                this._Position = value;
            }
        }
    }
}
