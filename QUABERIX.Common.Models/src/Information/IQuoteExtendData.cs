namespace QUABERIX.Common.Models
{
    public interface IQuoteExtendData
    {
        string ProdCode { get; set; }
        string MarketCode { get; set; }
        string GilCode { get; set; }
    }
}
