namespace Bribebex.TradeApi
{
    /// <summary>
    /// Numbers in the hidden field-name table of the fields that PTradeApi.BondTradeCancel.cs declares through
    /// CommonKeyId, each the number that the other pieces pack the same value under.
    /// </summary>
    internal enum CommonKeyId
    {
        AccountCode = 612,
        AssetNo = 4240,
        AssetProp = 2732,
        BranchNo = 1690,
        ClientGuid = 8686,
        ClientIP = 8418,
        ClientId = 3628,
        ClientInfo = 8712,
        ClientMAC = 8440,
        EntrustNo = 346,
        ExchangeType = 1002,
        ExecId = 32978,
        FundAccount = 1032,
        OpEntrustWay = 5508,
        OpStation = 5540,
        Password = 94,
        PtEntrustSrc = 8936,
        StockAccount = 4210,
        TradereportType = 53220,
        UserToken = 142,
    }
}
