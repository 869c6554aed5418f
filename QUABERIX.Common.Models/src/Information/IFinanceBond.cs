namespace QUABERIX.Common.Models
{
    public interface IFinanceBond
    {
    }
}
