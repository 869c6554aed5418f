namespace QUABERIX.Common.Models
{
    public interface IFundAllBaseInfo
    {
    }
}
