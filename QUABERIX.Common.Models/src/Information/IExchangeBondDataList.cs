namespace QUABERIX.Common.Models
{
    public interface IExchangeBondDataList
    {
    }
}
