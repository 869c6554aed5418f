namespace QUABERIX.Common.Models
{
    public interface IFundAllValueInfo
    {
    }
}
