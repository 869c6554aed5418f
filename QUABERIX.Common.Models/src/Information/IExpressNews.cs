namespace QUABERIX.Common.Models
{
    public interface IExpressNews
    {
    }
}
