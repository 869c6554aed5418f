namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向利率换算查询应答
    /// </summary>
    public class IntentionExchangeRateGetResponse : Response
    {
        public double DownRate
        {
            get { return GetValue(() => DownRate); }
            set { SetValue(() => DownRate, value); }
        }

        public int DownTerm
        {
            get { return GetValue(() => DownTerm); }
            set { SetValue(() => DownTerm, value); }
        }

        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        public int ModifyDate
        {
            get { return GetValue(() => ModifyDate); }
            set { SetValue(() => ModifyDate, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        public double RateDiff
        {
            get { return GetValue(() => RateDiff); }
            set { SetValue(() => RateDiff, value); }
        }

        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        public double UpRate
        {
            get { return GetValue(() => UpRate); }
            set { SetValue(() => UpRate, value); }
        }

        public int UpTerm
        {
            get { return GetValue(() => UpTerm); }
            set { SetValue(() => UpTerm, value); }
        }
    }
}
