namespace QUABERIX.Common.Models
{
    public interface IFinanceData
    {
    }
}
