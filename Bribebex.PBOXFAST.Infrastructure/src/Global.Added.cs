namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class Global
    {
        // The market code of 031's quote-list product request and the two index codes it picks from
        // the reply: no file gives them, so they are opaque tokens (the request names no market the
        // quote server knows, and no reply row is taken for an index).
        public string ExchangeTypeMarketCodeStatic { get; set; } = "{Global:ExchangeTypeMarketCodeStatic}";
        public static string SzMarketStockStatic = "{Global:SzMarketStockStatic}";
        public static string ShMarketStockStatic = "{Global:ShMarketStockStatic}";

        /// <summary>The per-row custom data another version kept with imported basket rows.</summary>
        public BasketConfigDataHelper BasketConfigDataHelper { get; } = new BasketConfigDataHelper();
    }
}
