/*
 * Bindable record for one fund split or merge entrust, holding account, stock, entrust, business,
 * return and contact fields. Each property is stored through GetValue and SetValue keyed by the
 * property named in its lambda, so every assignment raises change notification for that property.
 * The only logic is CanCancel, which is derived from EntrustStatus on every read.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public class FundSplitMergeEntrustInfo : BindableBase {
        public int InfoType {
            get { return GetValue(() => InfoType); }
            set { SetValue(() => InfoType, value); }
        }

        /// <summary>
        /// Dates and times are held as plain ints; nothing here parses or checks them.
        /// </summary>
        public int InitDate {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        public string FundAccount {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public string StockAccount {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }

        public string StockCode {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public string ExchangeType {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string EntrustNo {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        public int EntrustTime {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// EntrustStatus, EntrustBS and EntrustType are single-character codes, and CanCancel is
        /// the only code here that reads one of them.
        /// </summary>
        public char EntrustStatus {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        public char EntrustBS {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public char EntrustType {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        public string EntrustProp {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }

        public double EntrustPrice {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// EntrustAmount and BusinessAmount are stored independently, and nothing here checks one
        /// against the other.
        /// </summary>
        public int EntrustAmount {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public int BusinessAmount {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public int BranchNo {
            get { return GetValue(() => BranchNo); }
            set { SetValue(() => BranchNo, value); }
        }

        public int CurrDate {
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); }
        }

        public int CurrTime {
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); }
        }

        public string ClientId {
            get { return GetValue(() => ClientId); }
            set { SetValue(() => ClientId, value); }
        }

        /// <summary>
        /// EntrustBalance, BusinessBalance, Discount and Fare are likewise independent doubles with
        /// no computed link.
        /// </summary>
        public double EntrustBalance {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        public int ReportTime {
            get { return GetValue(() => ReportTime); }
            set { SetValue(() => ReportTime, value); }
        }

        public string AllotNo {
            get { return GetValue(() => AllotNo); }
            set { SetValue(() => AllotNo, value); }
        }

        public double BusinessBalance {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        public string ReturnCode {
            get { return GetValue(() => ReturnCode); }
            set { SetValue(() => ReturnCode, value); }
        }

        public string ReturnInfo {
            get { return GetValue(() => ReturnInfo); }
            set { SetValue(() => ReturnInfo, value); }
        }

        public int BusinessFlag {
            get { return GetValue(() => BusinessFlag); }
            set { SetValue(() => BusinessFlag, value); }
        }

        public string BusinessName {
            get { return GetValue(() => BusinessName); }
            set { SetValue(() => BusinessName, value); }
        }

        public double Discount {
            get { return GetValue(() => Discount); }
            set { SetValue(() => Discount, value); }
        }

        public string TransCode {
            get { return GetValue(() => TransCode); }
            set { SetValue(() => TransCode, value); }
        }

        public double Fare {
            get { return GetValue(() => Fare); }
            set { SetValue(() => Fare, value); }
        }

        public string PositionStr {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        public string RelationName {
            get { return GetValue(() => RelationName); }
            set { SetValue(() => RelationName, value); }
        }

        public string RelationTel {
            get { return GetValue(() => RelationTel); }
            set { SetValue(() => RelationTel, value); }
        }
        
        /// <summary>
        /// string.Contains checks whether the status character is one of '5', '6', '8' or '9'. Any
        /// other status counts as cancellable, including the default '\0' of an unset field. For
        /// example, '2' gives true and '8' gives false.
        /// </summary>
        public bool CanCancel => !"5689".Contains(EntrustStatus.ToString());
    }
}
