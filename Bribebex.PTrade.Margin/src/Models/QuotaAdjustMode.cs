/*
 * Names three quota adjustment kinds, each carrying display text in a Description attribute.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.Margin.Models
{
    public enum QuotaAdjustMode
    {
        [Description("融资额度调整")]
        FinanceAdjust,

        [Description("融券额度调整")]
        SecurityAdjust,

        [Description("总额度调整")]
        TotalAdjust,
    }
}
