namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向证券费率查询应答
    /// </summary>
    public class IntentionCodeRateGetResponse : Response
    {
        public double BorrowRate
        {
            get { return GetValue(() => BorrowRate); }
            set { SetValue(() => BorrowRate, value); }
        }

        public double BorrowRatio
        {
            get { return GetValue(() => BorrowRatio); }
            set { SetValue(() => BorrowRatio, value); }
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

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        public double LendRate
        {
            get { return GetValue(() => LendRate); }
            set { SetValue(() => LendRate, value); }
        }

        public double LendRatio
        {
            get { return GetValue(() => LendRatio); }
            set { SetValue(() => LendRatio, value); }
        }

        public double MarginRate
        {
            get { return GetValue(() => MarginRate); }
            set { SetValue(() => MarginRate, value); }
        }

        public char MarkerRefflag
        {
            get { return GetValue(() => MarkerRefflag); }
            set { SetValue(() => MarkerRefflag, value); }
        }

        public int OrderSide
        {
            get { return GetValue(() => OrderSide); }
            set { SetValue(() => OrderSide, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        public int ReportUnit
        {
            get { return GetValue(() => ReportUnit); }
            set { SetValue(() => ReportUnit, value); }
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

        public char StockStatus
        {
            get { return GetValue(() => StockStatus); }
            set { SetValue(() => StockStatus, value); }
        }
    }
}
