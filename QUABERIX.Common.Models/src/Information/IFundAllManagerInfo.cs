namespace QUABERIX.Common.Models
{
    public interface IFundAllManagerInfo
    {
    }
}
