namespace QUABERIX.Common.Models
{
    public interface ICalendarList
    {
    }
}
