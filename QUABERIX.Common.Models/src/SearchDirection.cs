namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 按偏移取数据时的方向：向前（更早）或向后（更新）。
    /// </summary>
    public enum SearchDirection
    {
        /// <summary>从起点向更早的数据取</summary>
        Backward = 0,
        Before = Backward,
        former = Backward,
        Ahead = Backward,
        LEFT = Backward,
        Up = Backward,
        /// <summary>从起点向更新的数据取</summary>
        Forward = 1,
        Right = Forward,
        Down = Forward
    }
}
