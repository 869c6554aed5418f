namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权代码查询应答
    /// </summary>
    public class OptionQryOptionCodeResponse : Response
    {
        public int AmountPerHand
        {
            get { return GetValue(() => AmountPerHand); }
            set { SetValue(() => AmountPerHand, value); }
        }

        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        public char CallOrPut
        {
            get { return GetValue(() => CallOrPut); }
            set { SetValue(() => CallOrPut, value); }
        }

        public string ContractCode
        {
            get { return GetValue(() => ContractCode); }
            set { SetValue(() => ContractCode, value); }
        }

        public string ContractId
        {
            get { return GetValue(() => ContractId); }
            set { SetValue(() => ContractId, value); }
        }

        public string ContractName
        {
            get { return GetValue(() => ContractName); }
            set { SetValue(() => ContractName, value); }
        }

        public int ContractUnit
        {
            get { return GetValue(() => ContractUnit); }
            set { SetValue(() => ContractUnit, value); }
        }

        public char CoverStatus
        {
            get { return GetValue(() => CoverStatus); }
            set { SetValue(() => CoverStatus, value); }
        }

        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        public char EuroOrUs
        {
            get { return GetValue(() => EuroOrUs); }
            set { SetValue(() => EuroOrUs, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public int ExeBeginDate
        {
            get { return GetValue(() => ExeBeginDate); }
            set { SetValue(() => ExeBeginDate, value); }
        }

        public int ExeEndDate
        {
            get { return GetValue(() => ExeEndDate); }
            set { SetValue(() => ExeEndDate, value); }
        }

        public double ExercisePrice
        {
            get { return GetValue(() => ExercisePrice); }
            set { SetValue(() => ExercisePrice, value); }
        }

        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        public int MaturityDate
        {
            get { return GetValue(() => MaturityDate); }
            set { SetValue(() => MaturityDate, value); }
        }

        public string MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }

        public string MsgCode
        {
            get { return GetValue(() => MsgCode); }
            set { SetValue(() => MsgCode, value); }
        }

        public string MsgText
        {
            get { return GetValue(() => MsgText); }
            set { SetValue(() => MsgText, value); }
        }

        public int OpenDate
        {
            get { return GetValue(() => OpenDate); }
            set { SetValue(() => OpenDate, value); }
        }

        public double OpenPrice
        {
            get { return GetValue(() => OpenPrice); }
            set { SetValue(() => OpenPrice, value); }
        }

        public string OptionClassId
        {
            get { return GetValue(() => OptionClassId); }
            set { SetValue(() => OptionClassId, value); }
        }

        public string OptionClassName
        {
            get { return GetValue(() => OptionClassName); }
            set { SetValue(() => OptionClassName, value); }
        }

        public string OptionCode
        {
            get { return GetValue(() => OptionCode); }
            set { SetValue(() => OptionCode, value); }
        }

        public char OptionMode
        {
            get { return GetValue(() => OptionMode); }
            set { SetValue(() => OptionMode, value); }
        }

        public string OptionName
        {
            get { return GetValue(() => OptionName); }
            set { SetValue(() => OptionName, value); }
        }

        public char OptionType
        {
            get { return GetValue(() => OptionType); }
            set { SetValue(() => OptionType, value); }
        }

        public double PriceStep
        {
            get { return GetValue(() => PriceStep); }
            set { SetValue(() => PriceStep, value); }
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

        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }
    }
}
