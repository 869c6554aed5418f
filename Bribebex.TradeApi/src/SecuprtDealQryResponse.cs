/*
 * Holds one record of query results as settable properties and implements IResponse so it can be
 * passed wherever that interface is expected. The properties use two kinds of storage. Most order,
 * fill and counterparty fields keep their values in the inherited GetValue/SetValue store, keyed
 * by a lambda that names the property. The rest, including every Trans text field, are plain
 * wrappers over the private fields declared below. No property validates, converts or derives
 * anything, so what a caller assigns is what reads back.
 */
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Derives from BindableBase only to get the GetValue/SetValue store that 25 of the properties
    /// use. The 19 field-backed properties make no calls into the base class at all.
    /// </summary>
    public class SecuprtDealQryResponse : BindableBase, IResponse
    {
        #region Private Fields

        /// <summary>
        /// Backing fields for the properties that bypass the base-class store. Each field is
        /// touched only through its matching property here. Adding another field-backed property
        /// therefore needs both a field in this region and a plain accessor below.
        /// </summary>
        private string m_strPositionStr;

        private string m_strEntrustPropTrans;

        private string m_strEntrustTypeTrans;

        private string m_strExchangeTypeTrans;

        private string m_strEntrustBSTrans;

        private string m_strEntrustOC;

        private string m_strEntrustOCTrans;

        private string m_strCoveredFlag;

        private string m_strCoveredFlagTrans;

        private string m_strHedgeType;

        private int m_nFexMinVolume;

        private string m_strAccountCode;

        private string m_strAssetNo;

        private char m_cAssetProp;

        private int m_nRepurchaseDate;

        private string m_strExportTime;

        private string m_strSchemeCode;

        private double m_dbExpireYearRate;

        private string m_strCompoFlag;

        #endregion Private Fields
        public int InitDate
        {
            // The lambda must name this same property, because GetValue and SetValue identify the
            // stored value by the property the expression points at. A copied accessor whose
            // lambda still names the old property would read and write that property's value.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        public string BusinessId
        {
            get { return GetValue(() => BusinessId); }
            set { SetValue(() => BusinessId, value); }
        }

        public string CbpBusinessId
        {
            get { return GetValue(() => CbpBusinessId); }
            set { SetValue(() => CbpBusinessId, value); }
        }

        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// Held as a single char, while its text form sits separately in EntrustBSTrans. Nothing in
        /// this class keeps the two in step, so setting one leaves the other unchanged.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }

        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// Amounts are int, while prices and BusinessBalance are double. A caller filling these
        /// from wider numeric input has to narrow it before assigning.
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public char RealType
        {
            get { return GetValue(() => RealType); }
            set { SetValue(() => RealType, value); }
        }

        public char RealStatus
        {
            get { return GetValue(() => RealStatus); }
            set { SetValue(() => RealStatus, value); }
        }

        /// <summary>
        /// This value is not computed from BusinessPrice and BusinessAmount, nor checked against
        /// them. It holds whatever was assigned, even if it differs from their product.
        /// </summary>
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        public int BusinessTime
        {
            get { return GetValue(() => BusinessTime); }
            set { SetValue(() => BusinessTime, value); }
        }

        /// <summary>
        /// From here on, the Trans fields and the other field-backed properties read and write only
        /// their private field. They never go through the base class, so whatever SetValue does on
        /// assignment does not happen for them.
        /// </summary>
        public string PositionStr
        {
            get { return m_strPositionStr; }
            set { m_strPositionStr = value; }
        }

        public string EntrustPropTrans
        {
            get { return m_strEntrustPropTrans; }
            set { m_strEntrustPropTrans = value; }
        }

        public string EntrustTypeTrans
        {
            get { return m_strEntrustTypeTrans; }
            set { m_strEntrustTypeTrans = value; }
        }

        public string ExchangeTypeTrans
        {
            get { return m_strExchangeTypeTrans; }
            set { m_strExchangeTypeTrans = value; }
        }

        public string EntrustBSTrans
        {
            get { return m_strEntrustBSTrans; }
            set { m_strEntrustBSTrans = value; }
        }

        /// <summary>
        /// Kept as a string, unlike the char codes such as EntrustBS. Its text counterpart is
        /// EntrustOCTrans, and the two are set independently.
        /// </summary>
        public string EntrustOC
        {
            get { return m_strEntrustOC; }
            set { m_strEntrustOC = value; }
        }

        public string EntrustOCTrans
        {
            get { return m_strEntrustOCTrans; }
            set { m_strEntrustOCTrans = value; }
        }

        public string CoveredFlag
        {
            get { return m_strCoveredFlag; }
            set { m_strCoveredFlag = value; }
        }

        public string CoveredFlagTrans
        {
            get { return m_strCoveredFlagTrans; }
            set { m_strCoveredFlagTrans = value; }
        }

        public string HedgeType
        {
            get { return m_strHedgeType; }
            set { m_strHedgeType = value; }
        }

        /// <summary>
        /// Reads as 0 until assigned, because the backing int field has no initializer.
        /// </summary>
        public int FexMinVolume
        {
            get { return m_nFexMinVolume; }
            set { m_nFexMinVolume = value; }
        }

        public string AccountCode
        {
            get { return m_strAccountCode; }
            set { m_strAccountCode = value; }
        }

        public string AssetNo
        {
            get { return m_strAssetNo; }
            set { m_strAssetNo = value; }
        }

        /// <summary>
        /// Reads as '\0' until assigned, because nothing sets a default for m_cAssetProp.
        /// </summary>
        public char AssetProp
        {
            get { return m_cAssetProp; }
            set { m_cAssetProp = value; }
        }

        public int RepurchaseDate
        {
            get { return m_nRepurchaseDate; }
            set { m_nRepurchaseDate = value; }
        }

        public string ExportTime
        {
            get { return m_strExportTime; }
            set { m_strExportTime = value; }
        }

        /// <summary>
        /// The counterparty fields go back to the base-class store, even though they sit between
        /// two runs of field-backed properties. Order in the file says nothing about how a property
        /// is stored.
        /// </summary>
        public string OppoAgency
        {
            get { return GetValue(() => OppoAgency); }
            set { SetValue(() => OppoAgency, value); }
        }

        public string OppoBondInvestorType
        {
            get { return GetValue(() => OppoBondInvestorType); }
            set { SetValue(() => OppoBondInvestorType, value); }
        }

        public string OppoBondInvestorId
        {
            get { return GetValue(() => OppoBondInvestorId); }
            set { SetValue(() => OppoBondInvestorId, value); }
        }

        public string OppoBrpInvestorName
        {
            get { return GetValue(() => OppoBrpInvestorName); }
            set { SetValue(() => OppoBrpInvestorName, value); }
        }

        public string OppoTraderId
        {
            get { return GetValue(() => OppoTraderId); }
            set { SetValue(() => OppoTraderId, value); }
        }

        /// <summary>
        /// The last field-backed group. Like the others, it has no change handling, and its values
        /// read as null or 0 until set.
        /// </summary>
        public string SchemeCode
        {
            get { return m_strSchemeCode; }
            set { m_strSchemeCode = value; }
        }

        public double ExpireYearRate
        {
            get { return m_dbExpireYearRate; }
            set { m_dbExpireYearRate = value; }
        }

        public string CompoFlag
        {
            get { return m_strCompoFlag; }
            set { m_strCompoFlag = value; }
        }
    }
}
