using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.EventHandler;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    /// <summary>
    /// Runs factor backtests over a stock pool. Events report completion, errors, progress,
    /// cancellation, and failed stop attempts. Stop cannot halt a running backtest directly, so
    /// completion or progress events may still arrive after Stop returns true. Handlers must
    /// tolerate results for a backtest they consider stopped. Position codes are 1 for left, 2 for
    /// middle, 3 reserved, and 4 for right. Period codes run from 1 (day) to 5 (year).
    /// GetBackTestResult returns an empty list on failure, never null, while GetBacktestProgress
    /// returns null on failure.
    /// </summary>
    public interface IBackTestService : ILoginPlugin
    {
        /// <summary>
        /// 回测开始
        /// </summary>
        /// <param name="parames"></param>
        Task<BackTestResult> Start(BackTestParameter parames);

        /// <summary>
        /// 回测结束（由于无法直接停止回测，所以，回测线程还是有可能会返回回测数据）。
        /// </summary>
        /// <returns>回测是否成功结束，true表示成功，false表示失败</returns>
        Task<bool> Stop(BackTestResult parames);




        /// <summary>
        /// 回测完成事件
        /// </summary>
        event BackTestCompleteEvent BackTestCompleteEventHandler;

        /// <summary>
        /// 回测异常事件
        /// </summary>
        event BackTestErrorEvent BackTestErrorEventHandler;

        /// <summary>
        /// 透传回测进度事件
        /// </summary>
        event BackTestProgressEvent BackTestProgressEventHandler;

        /// <summary>
        /// 停止回测（由于无法直接停止回测，所以，回测线程还是有可能会返回回测数据）失败事件
        /// </summary>
        event EventHandler<string> BackTestStopFailedEventHandler;

        /// <summary>
        /// 停止回测
        /// </summary>
        event BackTestCancleEvent BackTestCancleEventHandler;
        /// <summary>
        ///  是否在回测中
        /// </summary>
        bool IsRunning { get; }
        /// <summary>
        /// 根据位置获取股票集合
        /// </summary>
        /// <param name="result">回测返回对象</param>
        /// <param name="position">1：左侧 4: 右侧</param>
        /// <returns></returns>
        Task<IList<StockPoolComponent>> GetStockPoolComponentByPosition(BackTestResult result, int position);
        #region API服务调用方法

        /// <summary>
        /// 查询回测结果列表
        /// </summary>
        /// <param name="backtestID">回测ID</param>
        /// <param name="position">位置,1表示左边,2表示中间,3表示预留,4表示右边</param>
        /// <param name="period">周期,有日月年季，1表示日 2表示周 3表示月 4表示季 5表示年</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <param name="offset">偏移量</param>
        /// <returns>成功返回list,失败返回一个空的List</returns>
        Task<List<BackTestDetails>> GetBackTestResult(string backtestID, int position, int period, DateTime startTime, DateTime endTime, int offset);

        /// <summary>
        /// 查询回测进度
        /// </summary>
        /// <param name="backtestID">回测ID</param>
        /// <param name="offset">偏移量</param>
        /// <returns>成功返回 回测进度 类型,失败返回null</returns>
        BackTestProgress GetBacktestProgress(string backtestID, int offset);

        /// <summary>
        /// 获取因子列表
        /// </summary>
        /// <returns></returns>
        Task<Result<FolderFactorList>> GetFactorListTree();
        #endregion
    }
}
