namespace QUABERIX.Common.Models
{
    public interface IQuoteExtendData
    {
    }
}
