namespace QUABERIX.Common.Models
{
    public interface IBondHistoryDataList
    {
    }
}
