namespace QUABERIX.Common.Models
{
    public interface IFundNetWorthDataList
    {
    }
}
