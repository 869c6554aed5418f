namespace QUABERIX.Common.Models
{
    public interface IFinanceEPS
    {
    }
}
