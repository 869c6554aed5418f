/*
 * Enums for an add mode (none or rebuild) and a securities-or-credit asset property.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Advance.Models.Enums
{
    public enum AddMode
    {
        None = 0,
        Rebuild = 1,
    }

    public enum AssetProp
    {
        [Description("证券")]
        Secu = 0,

        [Description("信用")]
        Credit = 1,
    }
}
