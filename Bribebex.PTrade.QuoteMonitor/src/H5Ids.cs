namespace Bribebex.PTrade.QuoteMonitor
{
    // The H5 function, group and field ids the quote monitor (QuoteMonitorByH5ViewModel) reads from
    // the quote server's messages. Those this part's own requests and replies show take their values
    // (DataHandleHelper: 48 a record's product code, 20018 the market's MIC in a code-list reply, 167
    // the block code of a record, 20030 the records of a code-list or snapshot reply). A real-data push
    // comes under the function its subscription is made with (H5SdkHelper.Subscribe, 4001). No file
    // gives the others; they take the enum's implicit values (tokens), so a query reply is told apart
    // only under its value (the one after 4001).
    public enum HsFunctionID : uint
    {
        HSFID_ON_RECV_REAL_DATA = 4001,
        HSFID_QUERY_REPLY,
    }

    public enum HsGroupID
    {
        HSGID_QUERY_RESULT,
        HSGID_REALDATA_INFO = 20030,
    }

    public enum HsFieldID
    {
        HSFLD_CODE = 48,
        HSFLD_SETCODE = 167,
        HSFLD_MARKET = 20018,
    }
}
