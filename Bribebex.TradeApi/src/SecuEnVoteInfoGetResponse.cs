/*
 * Carries one record describing a company meeting and a security tied to it: company and stock
 * codes and names, exchange type, several dates, and single-character status codes. The class has
 * no logic of its own. Each property except PositionStr reads and writes through the inherited
 * BindableBase GetValue and SetValue, passing a lambda that names the property, so those values
 * are kept by the base class and no field is declared for them. PositionStr alone is backed by a
 * private field. Implementing IResponse lets instances be passed wherever that interface is the
 * expected type.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Has no constructor or validation, so callers fill the properties one by one in any order,
    /// and no property depends on another.
    /// </summary>
    public class SecuEnVoteInfoGetResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Backing store for PositionStr only; it is null until PositionStr is assigned, and it is
        /// never passed to SetValue.
        /// </summary>
        private string positionStr;

        /// <summary>
        /// InitDate and the other date properties (BeginDate, EndDate, RegisterDate, LastTradeDate,
        /// DisclosureDate, MeetingDate) are plain int values, not DateTime. Nothing here checks or
        /// orders them, so for example EndDate is not required to come after BeginDate.
        /// </summary>
        public int InitDate
        {
            get
            {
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
        /// MeetingType, DealStatus and StockHoldFlag hold one char each; the class attaches no
        /// meaning to particular characters and accepts any value.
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

        /// <summary>
        /// MeetingSeq is kept as a string, so it is stored as given with no numeric parsing or
        /// range check.
        /// </summary>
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
        /// ExchangeType is a free string here, with no check that it matches any known set of
        /// values.
        /// </summary>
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

        public string SortName
        {
            get
            {
                return base.GetValue<string>(() => this.SortName);
            }
            set
            {
                base.SetValue<string>(() => this.SortName, value);
            }
        }

        public char DealStatus
        {
            get
            {
                return base.GetValue<char>(() => this.DealStatus);
            }
            set
            {
                base.SetValue<char>(() => this.DealStatus, value);
            }
        }

        public char StockHoldFlag
        {
            get
            {
                return base.GetValue<char>(() => this.StockHoldFlag);
            }
            set
            {
                base.SetValue<char>(() => this.StockHoldFlag, value);
            }
        }

        /// <summary>
        /// CompanyNameLong is stored separately from CompanyName; neither is filled in from the
        /// other.
        /// </summary>
        public string CompanyNameLong
        {
            get
            {
                return base.GetValue<string>(() => this.CompanyNameLong);
            }
            set
            {
                base.SetValue<string>(() => this.CompanyNameLong, value);
            }
        }

        public int DisclosureDate
        {
            get
            {
                return base.GetValue<int>(() => this.DisclosureDate);
            }
            set
            {
                base.SetValue<int>(() => this.DisclosureDate, value);
            }
        }

        public int MeetingDate
        {
            get
            {
                return base.GetValue<int>(() => this.MeetingDate);
            }
            set
            {
                base.SetValue<int>(() => this.MeetingDate, value);
            }
        }

        /// <summary>
        /// Unlike the other properties, PositionStr reads and writes the positionStr field
        /// directly, so assigning it does not go through the base class SetValue call.
        /// </summary>
        public string PositionStr
        {
            get
            {
                return this.positionStr;
            }
            set
            {
                this.positionStr = value;
            }
        }
    }
}
