namespace SELLAFEN
{
    /// <summary>An option order under the names of 062 DataApi.FutureOptionActions: this version's StockOptionEntrustRequest, its account and side read as AccountId and OptionEntrustBs.</summary>
    public class OptionOrderRequest : StockOptionEntrustRequest
    {
        public string AccountId
        {
            get { return AccountID; }
            set { AccountID = value; }
        }

        public EntrustBS OptionEntrustBs
        {
            get { return EntrustBS; }
            set { EntrustBS = value; }
        }
    }

    /// <summary>An option exercise to place.</summary>
    public class OptionActionRequest : Request
    {
        public string AccountId { get; set; }

        public string StockAccountId { get; set; }

        public string OrderReference { get; set; }

        public string DerivationCode { get; set; }

        public string ExchangeType { get; set; }

        public CoveredFlag OptionCoveredFlag { get; set; }

        public string OptionActionType { get; set; }

        public int ActionAmount { get; set; }
    }

    /// <summary>Query of the covered-stock positions of the logged-in option account.</summary>
    public class OptionCoveredQueryRequest
    {

    }

    /// <summary>Query of the exercise batches of the logged-in option account.</summary>
    public class OptionActionBatchQueryRequest
    {

    }

    /// <summary>Query of the exercise details of one order reference.</summary>
    public class OptionActionDetailQueryRequest
    {
        public string OptionAccountId { get; set; }

        public string OrderReference { get; set; }
    }
}
