namespace QUABERIX.Common.Models
{
    public interface IExchangeBondDataExtend
    {
    }
}
