namespace QUABERIX.Common.Models
{
    public interface IFundAllPerformanceInfo
    {
    }
}
