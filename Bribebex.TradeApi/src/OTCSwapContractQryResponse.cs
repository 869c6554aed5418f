namespace Bribebex.TradeApi
{
    /// <summary>
    /// 收益互换合约查询应答
    /// </summary>
    public class OTCSwapContractQryResponse : Response
    {
        public char BailCheckFlag
        {
            get { return GetValue(() => BailCheckFlag); }
            set { SetValue(() => BailCheckFlag, value); }
        }

        public string BankAccount
        {
            get { return GetValue(() => BankAccount); }
            set { SetValue(() => BankAccount, value); }
        }

        public string BankAccountName
        {
            get { return GetValue(() => BankAccountName); }
            set { SetValue(() => BankAccountName, value); }
        }

        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        public double BeginPrice
        {
            get { return GetValue(() => BeginPrice); }
            set { SetValue(() => BeginPrice, value); }
        }

        public double BeginfareRate
        {
            get { return GetValue(() => BeginfareRate); }
            set { SetValue(() => BeginfareRate, value); }
        }

        public double ChasingMarginRatio
        {
            get { return GetValue(() => ChasingMarginRatio); }
            set { SetValue(() => ChasingMarginRatio, value); }
        }

        public string ClientId
        {
            get { return GetValue(() => ClientId); }
            set { SetValue(() => ClientId, value); }
        }

        public string ClientName
        {
            get { return GetValue(() => ClientName); }
            set { SetValue(() => ClientName, value); }
        }

        public double CompactAmount
        {
            get { return GetValue(() => CompactAmount); }
            set { SetValue(() => CompactAmount, value); }
        }

        public double CompactBalance
        {
            get { return GetValue(() => CompactBalance); }
            set { SetValue(() => CompactBalance, value); }
        }

        public double CompavailAmount
        {
            get { return GetValue(() => CompavailAmount); }
            set { SetValue(() => CompavailAmount, value); }
        }

        public double CompavailBalance
        {
            get { return GetValue(() => CompavailBalance); }
            set { SetValue(() => CompavailBalance, value); }
        }

        public string ConfirmArchiveNo
        {
            get { return GetValue(() => ConfirmArchiveNo); }
            set { SetValue(() => ConfirmArchiveNo, value); }
        }

        public double EndCompactAmount
        {
            get { return GetValue(() => EndCompactAmount); }
            set { SetValue(() => EndCompactAmount, value); }
        }

        public double EndCompactBalance
        {
            get { return GetValue(() => EndCompactBalance); }
            set { SetValue(() => EndCompactBalance, value); }
        }

        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        public double EndfareRate
        {
            get { return GetValue(() => EndfareRate); }
            set { SetValue(() => EndfareRate, value); }
        }

        public char EquityIncomeMode
        {
            get { return GetValue(() => EquityIncomeMode); }
            set { SetValue(() => EquityIncomeMode, value); }
        }

        public char EquityPosition
        {
            get { return GetValue(() => EquityPosition); }
            set { SetValue(() => EquityPosition, value); }
        }

        public double EvenMarginRatio
        {
            get { return GetValue(() => EvenMarginRatio); }
            set { SetValue(() => EvenMarginRatio, value); }
        }

        public string FixedInterestDirection
        {
            get { return GetValue(() => FixedInterestDirection); }
            set { SetValue(() => FixedInterestDirection, value); }
        }

        public char FixedInterestMode
        {
            get { return GetValue(() => FixedInterestMode); }
            set { SetValue(() => FixedInterestMode, value); }
        }

        public char FixedInterestPaymode
        {
            get { return GetValue(() => FixedInterestPaymode); }
            set { SetValue(() => FixedInterestPaymode, value); }
        }

        public double FixedRatio
        {
            get { return GetValue(() => FixedRatio); }
            set { SetValue(() => FixedRatio, value); }
        }

        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public double InitMarginRatio
        {
            get { return GetValue(() => InitMarginRatio); }
            set { SetValue(() => InitMarginRatio, value); }
        }

        public int InterestPeriod
        {
            get { return GetValue(() => InterestPeriod); }
            set { SetValue(() => InterestPeriod, value); }
        }

        public char OptExchangeType
        {
            get { return GetValue(() => OptExchangeType); }
            set { SetValue(() => OptExchangeType, value); }
        }

        public int OptTerm
        {
            get { return GetValue(() => OptTerm); }
            set { SetValue(() => OptTerm, value); }
        }

        public string OptUnderlyCode
        {
            get { return GetValue(() => OptUnderlyCode); }
            set { SetValue(() => OptUnderlyCode, value); }
        }

        public string OptUnderlyName
        {
            get { return GetValue(() => OptUnderlyName); }
            set { SetValue(() => OptUnderlyName, value); }
        }

        public string ProductName
        {
            get { return GetValue(() => ProductName); }
            set { SetValue(() => ProductName, value); }
        }

        public double ReferenceRatio
        {
            get { return GetValue(() => ReferenceRatio); }
            set { SetValue(() => ReferenceRatio, value); }
        }

        public double ReffetchMarginRatio
        {
            get { return GetValue(() => ReffetchMarginRatio); }
            set { SetValue(() => ReffetchMarginRatio, value); }
        }

        public int SettleDate
        {
            get { return GetValue(() => SettleDate); }
            set { SetValue(() => SettleDate, value); }
        }

        public string SwapcompactNo
        {
            get { return GetValue(() => SwapcompactNo); }
            set { SetValue(() => SwapcompactNo, value); }
        }

        public char SwapcompactStatus
        {
            get { return GetValue(() => SwapcompactStatus); }
            set { SetValue(() => SwapcompactStatus, value); }
        }

        public int YearDays
        {
            get { return GetValue(() => YearDays); }
            set { SetValue(() => YearDays, value); }
        }
        public double WarningMarginRatio { get; set; }
        public double ApplyRate { get; set; }
        public string OptclientDirection { get; set; }
        public string SettleOrgan { get; set; }
        public string ExchangeMarket { get; set; }
        public char OptSettleType { get; set; }
        public double SettlementBalance { get; set; }
        public double HoldIncomeFloat { get; set; }
        public string PositionStr { get; set; }
    }
}
