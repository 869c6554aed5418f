/*
 * Holds one row of a historical vote-result reply as typed properties: int day and time values,
 * single-character codes, text fields, an int amount and a double price. Every property except
 * PositionStr keeps its value through the base class's GetValue and SetValue helpers, each keyed
 * by a lambda that names the property itself, so the class declares no backing field for them.
 * PositionStr alone keeps its value in the private _Position field. No property reads or depends
 * on another, so the fields can be filled in any order.
 */
namespace Bribebex.TradeApi
{
    using Bribebex.WPF.Core;

    public class SecuHisVoteResultResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Backing store for PositionStr only; writes to it never go through SetValue, so whatever
        /// that helper does on assignment is not done for this value.
        /// </summary>
        private string _Position;

        /// <summary>
        /// Day values in this class are plain ints; nothing here checks their range or format, and
        /// what GetValue returns for a property never set is decided by the base class.
        /// </summary>
        public int InitDate
        {
            get
            {
                // The lambda picks the storage key by naming this same property, so the getter and
                // the setter must name the same member, or they would read and write different
                // entries.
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
        /// A char is a value type, so this code can never be null, unlike the string properties
        /// around it; no allowed set of characters is checked here.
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

        public int RegisterDate
        {
            get
            {
                return base.GetValue<int>(() => this.RegisterDate);
            }
            set
            {
                base.SetValue<int>(() => this.RegisterDate, value);
            }
        }

        public int LastTradeDate
        {
            get
            {
                return base.GetValue<int>(() => this.LastTradeDate);
            }
            set
            {
                base.SetValue<int>(() => this.LastTradeDate, value);
            }
        }

        /// <summary>
        /// StockName and StockCode are separate strings; setting one never updates the other.
        /// </summary>
        public string StockName
        {
            get
            {
                return base.GetValue<string>(() => this.StockName);
            }
            set
            {
                base.SetValue<string>(() => this.StockName, value);
            }
        }

        /// <summary>
        /// Held as a single string; the class does no parsing of its content.
        /// </summary>
        public string VoteInfo
        {
            get
            {
                return base.GetValue<string>(() => this.VoteInfo);
            }
            set
            {
                base.SetValue<string>(() => this.VoteInfo, value);
            }
        }

        /// <summary>
        /// Single-character code like MeetingType; any char value is accepted.
        /// </summary>
        public char VoteType
        {
            get
            {
                return base.GetValue<char>(() => this.VoteType);
            }
            set
            {
                base.SetValue<char>(() => this.VoteType, value);
            }
        }

        public string StockCode
        {
            get
            {
                return base.GetValue<string>(() => this.StockCode);
            }
            set
            {
                base.SetValue<string>(() => this.StockCode, value);
            }
        }

        /// <summary>
        /// ClientId, StockAccount and ExchangeType are free strings and may be null or empty; no
        /// lookup or check ties them together here.
        /// </summary>
        public string ClientId
        {
            get
            {
                return base.GetValue<string>(() => this.ClientId);
            }
            set
            {
                base.SetValue<string>(() => this.ClientId, value);
            }
        }

        public string StockAccount
        {
            get
            {
                return base.GetValue<string>(() => this.StockAccount);
            }
            set
            {
                base.SetValue<string>(() => this.StockAccount, value);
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
        /// The amount is a whole-number int, so it cannot exceed 2,147,483,647; the class never
        /// multiplies it by BusinessPrice, so any total is left to the caller.
        /// </summary>
        public int BusinessAmount
        {
            get
            {
                return base.GetValue<int>(() => this.BusinessAmount);
            }
            set
            {
                base.SetValue<int>(() => this.BusinessAmount, value);
            }
        }

        /// <summary>
        /// A double holds binary floating point, so a price such as 0.1 is stored only
        /// approximately; compare prices with a tolerance rather than with ==.
        /// </summary>
        public double BusinessPrice
        {
            get
            {
                return base.GetValue<double>(() => this.BusinessPrice);
            }
            set
            {
                base.SetValue<double>(() => this.BusinessPrice, value);
            }
        }

        public int BusinessDate
        {
            get
            {
                return base.GetValue<int>(() => this.BusinessDate);
            }
            set
            {
                base.SetValue<int>(() => this.BusinessDate, value);
            }
        }

        /// <summary>
        /// Time is kept as an int apart from BusinessDate; combining the two into one moment is
        /// left to the caller.
        /// </summary>
        public int BusinessTime
        {
            get
            {
                return base.GetValue<int>(() => this.BusinessTime);
            }
            set
            {
                base.SetValue<int>(() => this.BusinessTime, value);
            }
        }

        public string WithdrawReason
        {
            get
            {
                return base.GetValue<string>(() => this.WithdrawReason);
            }
            set
            {
                base.SetValue<string>(() => this.WithdrawReason, value);
            }
        }

        /// <summary>
        /// Another single-character code, accepted as given with no check.
        /// </summary>
        public char SpareFlag
        {
            get
            {
                return base.GetValue<char>(() => this.SpareFlag);
            }
            set
            {
                base.SetValue<char>(() => this.SpareFlag, value);
            }
        }

        public string Remark
        {
            get
            {
                return base.GetValue<string>(() => this.Remark);
            }
            set
            {
                base.SetValue<string>(() => this.Remark, value);
            }
        }

        /// <summary>
        /// Field-backed property outside the GetValue and SetValue store; as a string it may be
        /// null, and nothing here trims or checks it.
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
