namespace Bribebex.TradeApi
{
    /// <summary>
    /// 展期委托查询应答
    /// </summary>
    public class IntentionExtendEntrustQryResponse : Response
    {
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public double EntrustRate
        {
            get { return GetValue(() => EntrustRate); }
            set { SetValue(() => EntrustRate, value); }
        }

        public int EntrustTerm
        {
            get { return GetValue(() => EntrustTerm); }
            set { SetValue(() => EntrustTerm, value); }
        }

        public char IntentionType
        {
            get { return GetValue(() => IntentionType); }
            set { SetValue(() => IntentionType, value); }
        }

        public string OrderId
        {
            get { return GetValue(() => OrderId); }
            set { SetValue(() => OrderId, value); }
        }

        public char OrderStatus
        {
            get { return GetValue(() => OrderStatus); }
            set { SetValue(() => OrderStatus, value); }
        }

        /// <summary>
        /// Whether the order can be cancelled: its status is one that IntentionEntrustQryResponse lets cancel.
        /// </summary>
        public bool CanCancel
        {
            get { return FieldNameTable.FieldNames.Get(4102).Contains(OrderStatus.ToString()); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        public int RecoverDate
        {
            get { return GetValue(() => RecoverDate); }
            set { SetValue(() => RecoverDate, value); }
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

        public int WithdrawAmount
        {
            get { return GetValue(() => WithdrawAmount); }
            set { SetValue(() => WithdrawAmount, value); }
        }
    }
}
