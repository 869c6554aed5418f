namespace QUABERIX.Common.Models
{
    public interface IFundBasicData
    {
    }
}
