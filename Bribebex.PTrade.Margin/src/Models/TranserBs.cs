using System.ComponentModel;

namespace Bribebex.PTrade.Margin.Models
{
    /// <summary>
    /// No explicit values: InAccount is 0, OutAccount 1, so reordering swaps direction.
    /// </summary>
    public enum TranserBs
    {
        [Description("划入信用账户")]
        InAccount,

        [Description("划出信用账户")]
        OutAccount,

        /// <summary>The buy side the style converter compares (nothing sets it).</summary>
        Buy,
    }
}
