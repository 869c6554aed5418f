/*
 * Unit choice: a currency value or a percent, each labelled by Description.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Advance.Models.Enums
{
    public enum UnitOption
    {
        [Description("元")]
        Value,
        [Description("%")]
        Percent,
    }
}
