// Stand-in for DevExpress WPF (DevExpress.Xpf.Grid): whether a column's filter is set, which 019's basket order screen reads.

namespace DevExpress.Xpf.Grid
{
    public partial class GridColumn
    {
        /// <summary>True while the column's filter keeps only some rows.</summary>
        public bool IsFiltered => Owner != null && Owner.IsFilteredBy(this);
    }

    public abstract partial class DataControlBase
    {
        internal bool IsFilteredBy(GridColumn column) => filters.ContainsKey(column);
    }
}
