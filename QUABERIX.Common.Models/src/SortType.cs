namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 排序方向。
    /// </summary>
    public enum SortType
    {
        ASC = 0,
        Desc = 1,
        Descending = Desc,
        /// <summary>按代码、名称排序</summary>
        ByProdCodeName = 2
    }
}
