/*
 * Enumerates three named modes, numbered by default as Mini 0, Normal 1, Hind 2.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    public enum ShowMode
    {
        Mini,      
        Normal,
        Hind,
    }
}
