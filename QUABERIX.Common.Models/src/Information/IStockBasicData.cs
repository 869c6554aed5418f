namespace QUABERIX.Common.Models
{
    public interface IStockBasicData
    {
    }
}
