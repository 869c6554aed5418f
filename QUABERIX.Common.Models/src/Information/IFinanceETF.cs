namespace QUABERIX.Common.Models
{
    public interface IFinanceETF
    {
    }
}
