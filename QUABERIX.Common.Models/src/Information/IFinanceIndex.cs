namespace QUABERIX.Common.Models
{
    public interface IFinanceIndex
    {
    }
}
