/*
 * Reply shape for stopping a backtest: just an error number and text.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    /// <summary>
    /// 停止回测
    /// </summary>
    internal class JsonBackTestStop
    {
        public int error_no { get; set; }
        public string error_info { get; set; }
    }
}
