namespace QUABERIX.Common.Models
{
    public interface IHSGTTradingDayInfo
    {
    }
}
