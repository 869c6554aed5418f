namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 证券的静态信息。
    /// </summary>
    public class StaticSnapshot
    {
        public string ProdCode { get; set; }
        public string MarketCode { get; set; }
        /// <summary>注册制标志</summary>
        public bool RegFlag { get; set; }
    }
}
