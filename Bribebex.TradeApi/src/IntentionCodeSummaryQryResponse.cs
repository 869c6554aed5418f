using System.Collections.ObjectModel;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向证券汇总查询应答
    /// </summary>
    public class IntentionCodeSummaryQryResponse : Response
    {
        public int BorrowEnableAmount
        {
            get { return GetValue(() => BorrowEnableAmount); }
            set { SetValue(() => BorrowEnableAmount, value); }
        }

        public int LendEnableAmount
        {
            get { return GetValue(() => LendEnableAmount); }
            set { SetValue(() => LendEnableAmount, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// The target summaries of this code, which the borrowing channel attaches after both queries.
        /// </summary>
        public ObservableCollection<IntentionTargetSummaryQryResponse> IntentionTargetSummaryInfos
        {
            get { return GetValue(() => IntentionTargetSummaryInfos); }
            set { SetValue(() => IntentionTargetSummaryInfos, value); }
        }
    }
}
