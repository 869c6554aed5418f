using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 算法参数
    /// </summary>
    public interface IAlgorithmParameter
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        int BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        int EndTime { get; set; }

        /// <summary>
        /// 最大委托数量
        /// </summary>
        int MaxEntrustAmount { get; set; }

        /// <summary>
        /// 拆分单时间间隔
        /// </summary>
        int EntrustInterval { get; set; }

        /// <summary>
        /// 撤单时间间隔,单位s，为0，则不会撤单
        /// </summary>
        int WithdrawTime { get; set; }

        /// <summary>
        /// 委托价格(0-市价,1-买1价,2-卖1价,3-最新价)
        /// </summary>
        Handicap Handicap { get; set; }

        /// <summary>
        /// 委托限价(跟最好价格的偏移量，取负数则为不优于指定价格)
        /// </summary>
        int PriceOffset { get; set; }

    }

    /// <summary>
    /// 分时切分算法参数
    /// </summary>
    public interface ISliceAlgorithmParameter : IAlgorithmParameter
    {
        /// <summary>
        /// 分段时间间隔
        /// </summary>
        int SliceTimeStep { get; set; }
    }
}
