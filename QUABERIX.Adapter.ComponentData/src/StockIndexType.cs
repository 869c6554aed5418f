namespace QUABERIX.Adapter.ComponentData
{
    /// <summary>
    /// Index families; values follow declaration order, so append rather than insert.
    /// </summary>
    public enum StockIndexType
    {
        SH,     //上证指数
        SZ,      //深证指数
        CSI,  //中证指数
        CNI,//国证指数
        HK,//香港指数
    }
}
