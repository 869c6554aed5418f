namespace QUABERIX.Common.Models
{
    public interface IEconomicCalendarList
    {
    }
}
