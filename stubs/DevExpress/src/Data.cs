// Stand-in for DevExpress (DevExpress.Data, DevExpress.XtraGrid, DevExpress.XtraPrinting): sort and export options.
namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.XtraGrid
{
    /// <summary>Custom sorts a column through the grid's CustomColumnSort event.</summary>
    public enum ColumnSortMode { Default, Custom }
}

namespace DevExpress.XtraPrinting
{
    /// <summary>Text writes each cell as text; Value writes numbers as numbers.</summary>
    public enum TextExportMode { Value, Text }

    public abstract class ExportOptionsBase
    {
        public TextExportMode TextExportMode { get; set; }
    }

    public class CsvExportOptions : ExportOptionsBase { }

    public class XlsExportOptions : ExportOptionsBase { }

    public class XlsxExportOptions : ExportOptionsBase { }
}
