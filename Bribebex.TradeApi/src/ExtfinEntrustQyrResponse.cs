/*
 * Holds one record from an entrust query reply as a bindable object that implements IResponse.
 * Most properties store their values through the base class's GetValue and SetValue, and each
 * passes a lambda that names the property itself. A later block of plain auto-properties keeps its
 * values in ordinary backing fields instead. The only computed logic is CanCancel, which reads
 * EntrustStatus each time it is evaluated. No call order is required, because callers just set
 * whichever fields a reply carries and read them back.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Both bases are needed: BindableBase supplies the GetValue and SetValue storage, and
    /// IResponse lets instances be handled as query replies. Properties not set from a reply keep
    /// their type defaults.
    /// </summary>
    public class ExtfinEntrustQyrResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// The lambda given to GetValue and SetValue tells the base class which property is meant.
        /// A copied line must have both lambdas renamed, or two properties end up reading and
        /// writing the same entry.
        /// </summary>
        public int InitDate { get => GetValue(() => InitDate); set => SetValue(() => InitDate, value); }
        public string FundAccount { get => GetValue(() => FundAccount); set => SetValue(() => FundAccount, value); }
        public string StockAccount { get => GetValue(() => StockAccount); set => SetValue(() => StockAccount, value); }
        public int BranchNo { get => GetValue(() => BranchNo); set => SetValue(() => BranchNo, value); }
        public string PropStockAccount { get => GetValue(() => PropStockAccount); set => SetValue(() => PropStockAccount, value); }
        public string PropBranchNo { get => GetValue(() => PropBranchNo); set => SetValue(() => PropBranchNo, value); }
        public string PropSeatNo { get => GetValue(() => PropSeatNo); set => SetValue(() => PropSeatNo, value); }
        public string SeatNo { get => GetValue(() => SeatNo); set => SetValue(() => SeatNo, value); }
        public string ClientID { get => GetValue(() => ClientID); set => SetValue(() => ClientID, value); }
        public string ReportAccount { get => GetValue(() => ReportAccount); set => SetValue(() => ReportAccount, value); }
        /// <summary>
        /// The money and amount fields use double and int exactly as declared. Nothing in this
        /// class converts or rounds them between set and get.
        /// </summary>
        public double EntrustBalance { get => GetValue(() => EntrustBalance); set => SetValue(() => EntrustBalance, value); }
        public int EntrustAmount { get => GetValue(() => EntrustAmount); set => SetValue(() => EntrustAmount, value); }
        public int OrigEntrustDate { get => GetValue(() => OrigEntrustDate); set => SetValue(() => OrigEntrustDate, value); }
        public double BackBalance { get => GetValue(() => BackBalance); set => SetValue(() => BackBalance, value); }
        public string CbpcontractID { get => GetValue(() => CbpcontractID); set => SetValue(() => CbpcontractID, value); }
        public int DateBack { get => GetValue(() => DateBack); set => SetValue(() => DateBack, value); }
        public string CbpBusinessID { get => GetValue(() => CbpBusinessID); set => SetValue(() => CbpBusinessID, value); }
        /// <summary>
        /// CanCancel has no stored value and is recomputed from this char on every read. An unset
        /// status stays at the char default '\0'.
        /// </summary>
        public char EntrustStatus { get => GetValue(() => EntrustStatus); set => SetValue(() => EntrustStatus, value); }
        /// <summary>
        /// CanCancel is true only for the statuses of EntrustStatusConfig.CanCancelComponentStatus
        /// ('0' to '4' and '7'), so a filled, cancelled or rejected order, or one whose status was
        /// never set ('\0'), cannot be cancelled.
        /// </summary>
        public bool CanCancel => EntrustStatusConfig.CanCancelComponentStatus.Contains(EntrustStatus.ToString());
        public string StockCode { get => GetValue(() => StockCode); set => SetValue(() => StockCode, value); }
        public string StockName { get => GetValue(() => StockName); set => SetValue(() => StockName, value); }
        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }
        /// <summary>
        /// EntrustType and EntrustBS are single chars, like EntrustStatus. Their readable texts
        /// live in the separate *Trans strings further down.
        /// </summary>
        public char EntrustType { get => GetValue(() => EntrustType); set => SetValue(() => EntrustType, value); }
        public string EntrustProp { get => GetValue(() => EntrustProp); set => SetValue(() => EntrustProp, value); }
        public char EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value); }
        /// <summary>
        /// PositionStr is a plain auto-property placed among the GetValue/SetValue properties.
        /// Setting it does not go through SetValue, so whatever the base class does on SetValue
        /// does not happen for this value.
        /// </summary>
        public string PositionStr { get; set; }
        public string EntrustNo { get => GetValue(() => EntrustNo); set => SetValue(() => EntrustNo, value); }
        public double PrevBalance { get => GetValue(() => PrevBalance); set => SetValue(() => PrevBalance, value); }
        public string CancelSerialno { get => GetValue(() => CancelSerialno); set => SetValue(() => CancelSerialno, value); }
        public string ReportID { get => GetValue(() => ReportID); set => SetValue(() => ReportID, value); }
        public string JoinReportID { get => GetValue(() => JoinReportID); set => SetValue(() => JoinReportID, value); }
        public string Remark { get => GetValue(() => Remark); set => SetValue(() => Remark, value); }
        public int CompactTerm { get => GetValue(() => CompactTerm); set => SetValue(() => CompactTerm, value); }
        public double ExpireYearRate { get => GetValue(() => ExpireYearRate); set => SetValue(() => ExpireYearRate, value); }
        public double ClearBalance { get => GetValue(() => ClearBalance); set => SetValue(() => ClearBalance, value); }
        public int CurrDate { get => GetValue(() => CurrDate); set => SetValue(() => CurrDate, value); }
        public int CurrTime { get => GetValue(() => CurrTime); set => SetValue(() => CurrTime, value); }
        public string CancelInfo { get => GetValue(() => CancelInfo); set => SetValue(() => CancelInfo, value); }
        public string AgencyNo { get => GetValue(() => AgencyNo); set => SetValue(() => AgencyNo, value); }
        public string BondInvestorType { get => GetValue(() => BondInvestorType); set => SetValue(() => BondInvestorType, value); }
        public string BondInvestorId { get => GetValue(() => BondInvestorId); set => SetValue(() => BondInvestorId, value); }
        public string BondInvestorName { get => GetValue(() => BondInvestorName); set => SetValue(() => BondInvestorName, value); }
        public string TraderId { get => GetValue(() => TraderId); set => SetValue(() => TraderId, value); }
        public string OppoAgency { get => GetValue(() => OppoAgency); set => SetValue(() => OppoAgency, value); }
        public string OppoBondInvestorType { get => GetValue(() => OppoBondInvestorType); set => SetValue(() => OppoBondInvestorType, value); }
        public string OppoBondInvestorId { get => GetValue(() => OppoBondInvestorId); set => SetValue(() => OppoBondInvestorId, value); }
        public string OppoBondInvestorName { get => GetValue(() => OppoBondInvestorName); set => SetValue(() => OppoBondInvestorName, value); }
        public string OppoTraderId { get => GetValue(() => OppoTraderId); set => SetValue(() => OppoTraderId, value); }
        public string TrdsubType { get => GetValue(() => TrdsubType); set => SetValue(() => TrdsubType, value); }
        public string OrderID { get => GetValue(() => OrderID); set => SetValue(() => OrderID, value); }
        public int ImpawnstockCount { get => GetValue(() => ImpawnstockCount); set => SetValue(() => ImpawnstockCount, value); }
        public string TradeID { get => GetValue(() => TradeID); set => SetValue(() => TradeID, value); }
        public int DisposalFlag { get => GetValue(() => DisposalFlag); set => SetValue(() => DisposalFlag, value); }
        public int GraceDays { get => GetValue(() => GraceDays); set => SetValue(() => GraceDays, value); }

        /// <summary>
        /// Every property from here to CompoFlag is a plain auto-property. Their values sit in
        /// compiler-generated fields rather than the base class's storage, and assigning them never
        /// calls SetValue.
        /// </summary>
        public string QuoteNo { get; set; }
        public string AccountCode { get; set; }
        /// <summary>
        /// The *Trans strings are independent of the raw codes they sit beside. Nothing in this
        /// class derives them, so EntrustStatusTrans can disagree with EntrustStatus unless the
        /// code that fills the object keeps them in step.
        /// </summary>
        public string EntrustStatusTrans { get; set; }
        public string EntrustPropTrans { get; set; }
        public string EntrustTypeTrans { get; set; }
        public string ExchangeTypeTrans { get; set; }
        public string EntrustBSTrans { get; set; }
        public string EntrustOC { get; set; }
        public string EntrustOCTrans { get; set; }
        /// <summary>
        /// The fill quantities and values start at 0 when a reply does not set them. A zero
        /// therefore cannot tell "no fill" apart from "field not supplied".
        /// </summary>
        public int WithdrawAmount { get; set; }
        public int BusinessAmount { get; set; }
        public double BusinessPrice { get; set; }
        public double BusinessBalance { get; set; }
        public string CoveredFlag { get; set; }
        public string CoveredFlagTrans { get; set; }
        public string OfferType { get; set; }
        public string HedgeType { get; set; }
        public int FexMinVolume { get; set; }
        /// <summary>
        /// AssetProp is a char, like the status codes above, and defaults to '\0' when not set.
        /// </summary>
        public char AssetProp { get; set; }
        public string CashGroupProp { get; set; }
        public string CbpconferID { get; set; }
        public string SchemeCode { get; set; }
        public string ExportTime { get; set; }
        public int CreateTime { get; set; }
        public string BatchNo { get; set; }
        public string SettleWay { get; set; }
        public string TradeReportType { get; set; }
        public string CompoFlag { get; set; }


        /// <summary>
        /// The empty constructor leaves every property at its default: null strings, 0 for numbers
        /// and '\0' for chars. CanCancel is therefore false on a newly built instance until
        /// EntrustStatus is assigned.
        /// </summary>
        public ExtfinEntrustQyrResponse()
        {
        }
        /// <summary>
        /// Entrusts uses block-bodied accessors but stores its value the same way as the
        /// expression-bodied properties. Its lambda, like theirs, must name this property.
        /// </summary>
        public string Entrusts { get { return GetValue(() => Entrusts); } set { SetValue(() => Entrusts, value); } }
    }
}
