namespace QUABERIX.Common.Models
{
    public class ExchangeBondParams
    {
    }
}
