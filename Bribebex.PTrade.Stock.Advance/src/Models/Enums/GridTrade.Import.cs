/*
 * Grid-trade import status, from not imported through importing to success or failure, each with a
 * Description label.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Advance.Models.Enums
{
    public enum GridTradeImportStatus
    {
        [Description("未导入")]
        NotImport,

        [Description("导入中")]
        Importing,

        [Description("成功")]
        Success,

        [Description("失败")]
        Failed,
    }
}
