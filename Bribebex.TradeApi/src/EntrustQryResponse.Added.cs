namespace Bribebex.TradeApi
{
    /// <summary>
    /// Order-reply fields of another trading program that 018's handicap-spread screen reads: its
    /// order state, business kind and order marker. No reply of this API fills them (no file
    /// gives their wire names), so they keep their defaults.
    /// </summary>
    public partial class EntrustQryResponse
    {
        public EntrustCurrentState CurrentState { get; set; }

        public EntrustBusiness BUsiness { get; set; }

        public string Marker { get; set; }
    }

    /// <summary>
    /// The order states the handicap-spread screen compares (compare-only: no reply fills them).
    /// </summary>
    public enum EntrustCurrentState
    {
        None,
        全部成交,
        部分成交待确认,
        已撤单,
        四清委托,
        已拒绝
    }

    /// <summary>
    /// The business kind the handicap-spread screen compares (compare-only: no reply fills it).
    /// </summary>
    public enum EntrustBusiness
    {
        None,
        融资买入
    }
}
