namespace QUABERIX.Adapter.Quote
{
    public class VirtualQuoteBase
    {
        public string GetGilCode(string marketCode)
        {
            return marketCode;
        }
    }
}
