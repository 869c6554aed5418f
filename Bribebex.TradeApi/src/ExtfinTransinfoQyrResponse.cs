/*
 * Holds one row of a query result as a set of settable properties and has no logic of its own
 * beyond storing values. Every property except PositionStr reads through the inherited GetValue
 * and writes through SetValue, passing a lambda that points back at the property being accessed.
 * This means the inherited helpers decide where values are kept and what happens when one is
 * assigned. PositionStr is a plain auto-property and skips those helpers. Instances can be used
 * wherever an IResponse is expected.
 */
using Newtonsoft.Json;
using Bribebex.WPF.Core;
namespace Bribebex.TradeApi
{
    public class ExtfinTransinfoQyrResponse : BindableBase, IResponse
    {
        /// <summary>
        /// Each getter and setter passes a lambda naming its own property; when adding or renaming
        /// a property, keep both lambdas matched to the property they sit in so the helpers address
        /// the right value.
        /// </summary>
        public int InitDate
        {
            get
            {
                // For a property that was never set, callers get whatever GetValue returns,
                // because this class assigns no defaults.
                return GetValue(() => InitDate);
            }
            set
            {
                // The new value goes straight to SetValue with no range or format check, so any
                // int is accepted.
                SetValue(() => InitDate, value);
            }
        }
        public int BranchNo
        {
            get
            {
                return GetValue(() => BranchNo);
            }
            set
            {
                SetValue(() => BranchNo, value);
            }
        }
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get
            {
                return GetValue(() => FundAccount);
            }
            set
            {
                SetValue(() => FundAccount, value);
            }
        }
        /// <summary>
        /// 股份账号
        /// </summary>
        public string StockAccount
        {
            get
            {
                return GetValue(() => StockAccount);
            }
            set
            {
                SetValue(() => StockAccount, value);
            }
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get
            {
                return GetValue(() => ExchangeType);
            }
            set
            {
                SetValue(() => ExchangeType, value);
            }
        }
        /// <summary>
        /// AgencyNo, BondInvestorType, BondInvestorId, BrpInvestorName and TraderId form one group.
        /// The Oppo-prefixed properties below repeat the same names and types, so a change to one
        /// group usually needs the matching change in the other.
        /// </summary>
        public string AgencyNo
        {
            get
            {
                return GetValue(() => AgencyNo);
            }
            set
            {
                SetValue(() => AgencyNo, value);
            }
        }
        public string BondInvestorType
        {
            get
            {
                return GetValue(() => BondInvestorType);
            }
            set
            {
                SetValue(() => BondInvestorType, value);
            }
        }
        public string BondInvestorId
        {
            get
            {
                return GetValue(() => BondInvestorId);
            }
            set
            {
                SetValue(() => BondInvestorId, value);
            }
        }
        public string BrpInvestorName
        {
            get
            {
                return GetValue(() => BrpInvestorName);
            }
            set
            {
                SetValue(() => BrpInvestorName, value);
            }
        }
        public string TraderId
        {
            get
            {
                return GetValue(() => TraderId);
            }
            set
            {
                SetValue(() => TraderId, value);
            }
        }
        /// <summary>
        /// Start of the Oppo-prefixed group, which lines up one to one with the group from AgencyNo
        /// to TraderId.
        /// </summary>
        public string OppoAgency
        {
            get
            {
                return GetValue(() => OppoAgency);
            }
            set
            {
                SetValue(() => OppoAgency, value);
            }
        }
        public string OppoBondInvestorType
        {
            get
            {
                return GetValue(() => OppoBondInvestorType);
            }
            set
            {
                SetValue(() => OppoBondInvestorType, value);
            }
        }
        public string OppoBondInvestorId
        {
            get
            {
                return GetValue(() => OppoBondInvestorId);
            }
            set
            {
                SetValue(() => OppoBondInvestorId, value);
            }
        }
        public string OppoBrpInvestorName
        {
            get
            {
                return GetValue(() => OppoBrpInvestorName);
            }
            set
            {
                SetValue(() => OppoBrpInvestorName, value);
            }
        }
        public string OppoTraderId
        {
            get
            {
                return GetValue(() => OppoTraderId);
            }
            set
            {
                SetValue(() => OppoTraderId, value);
            }
        }
        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate
        {
            get
            {
                return GetValue(() => EntrustDate);
            }
            set
            {
                SetValue(() => EntrustDate, value);
            }
        }
        /// <summary>
        /// Like the other code fields, this is a string with no validation here; any text,
        /// including null, is stored as given.
        /// </summary>
        public string EntrustProp
        {
            get
            {
                return GetValue(() => EntrustProp);
            }
            set
            {
                SetValue(() => EntrustProp, value);
            }
        }

        /// <summary>
        /// Amounts are held as double, so a value such as 0.1 is kept as the nearest binary
        /// fraction; round when displaying, summing or comparing amounts.
        /// </summary>
        public double EntrustBalance
        {
            get
            {
                return GetValue(() => EntrustBalance);
            }
            set
            {
                SetValue(() => EntrustBalance, value);
            }
        }


        /// <summary>
        /// Stored exactly as assigned; this class applies no scaling or percentage conversion.
        /// </summary>
        public double ExpireYearRate
        {
            get
            {
                return GetValue(() => ExpireYearRate);
            }
            set
            {
                SetValue(() => ExpireYearRate, value);
            }
        }

        public double BackBalance
        {
            get
            {
                return GetValue(() => BackBalance);
            }
            set
            {
                SetValue(() => BackBalance, value);
            }
        }
        /// <summary>
        /// Kept as a bare int like InitDate and EntrustDate; this class does no date parsing or
        /// checking.
        /// </summary>
        public int DateBack
        {
            get
            {
                return GetValue(() => DateBack);
            }
            set
            {
                SetValue(() => DateBack, value);
            }
        }
        /// <summary>
        /// ReportID and OrigReportID are separate strings; nothing here links them or checks that
        /// they differ.
        /// </summary>
        public string ReportID
        {
            get
            {
                return GetValue(() => ReportID);
            }
            set
            {
                SetValue(() => ReportID, value);
            }
        }
        /// <summary>
        ///委托状态
        /// </summary>
        public char TprtransStatus
        {
            get
            {
                return GetValue(() => TprtransStatus);
            }
            set
            {
                SetValue(() => TprtransStatus, value);
            }
        }
        public string Remark
        {
            get
            {
                return GetValue(() => Remark);
            }
            set
            {
                SetValue(() => Remark, value);
            }
        }

        /// <summary>
        /// 委托类型
        /// </summary>
        public string TrdsubType
        {
            get
            {
                return GetValue(() => TrdsubType);
            }
            set
            {
                SetValue(() => TrdsubType, value);
            }
        }

        public string OrigReportID
        {
            get
            {
                return GetValue(() => OrigReportID);
            }
            set
            {
                SetValue(() => OrigReportID, value);
            }
        }
        /// <summary>
        /// Whole-number count; negative values are not rejected by this class.
        /// </summary>
        public int ImpawnstockCount
        {
            get
            {
                return GetValue(() => ImpawnstockCount);
            }
            set
            {
                SetValue(() => ImpawnstockCount, value);
            }
        }
        /// <summary>
        /// CompactTerm and BackTerm are plain ints whose unit is not fixed by this class.
        /// </summary>
        public int CompactTerm
        {
            get
            {
                return GetValue(() => CompactTerm);
            }
            set
            {
                SetValue(() => CompactTerm, value);
            }
        }
        public int BackTerm
        {
            get
            {
                return GetValue(() => BackTerm);
            }
            set
            {
                SetValue(() => BackTerm, value);
            }
        }
        /// <summary>
        /// Unlike every other property in this class, it uses its own backing field instead of
        /// GetValue and SetValue, so whatever those helpers do on assignment does not happen for
        /// it.
        /// </summary>
        public string PositionStr { set; get; }
        /// <summary>
        /// 成交编号
        /// </summary>
        public string TradeID
        {
            get
            {
                return GetValue(() => TradeID);
            }
            set
            {
                SetValue(() => TradeID, value);
            }
        }
        public string SeatNo
        {
            get
            {
                return GetValue(() => SeatNo);
            }
            set
            {
                SetValue(() => SeatNo, value);
            }
        }
        /// <summary>
        /// OrderID, ExecId and TradeID are independent strings; this class does not check that they
        /// agree with one another.
        /// </summary>
        public string OrderID
        {
            get
            {
                return GetValue(() => OrderID);
            }
            set
            {
                SetValue(() => OrderID, value);
            }
        }
        public string ExecId
        {
            get
            {
                return GetValue(() => ExecId);
            }
            set
            {
                SetValue(() => ExecId, value);
            }
        }
    }
}
