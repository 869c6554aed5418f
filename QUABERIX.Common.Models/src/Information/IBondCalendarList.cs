namespace QUABERIX.Common.Models
{
    public interface IBondCalendarList
    {
    }
}
