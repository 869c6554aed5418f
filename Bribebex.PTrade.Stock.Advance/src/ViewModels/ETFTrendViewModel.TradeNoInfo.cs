/*
 * Keeps per-trade-number ETF process state for the panel. It marks a trade's process as failed,
 * decides whether a component's batch order should be skipped because of its limit-up or
 * limit-down status, and rebuilds the displayed process list. The methods share the
 * ETFTrendViewModels dictionary, keyed by trade number, and read the error text from logBuilder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Threading;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF通道视图模型
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region methods

        /// <summary>
        /// 异常情况
        /// </summary>
        private void NotExistedData(int tradeNo)
        {
            // Unknown trade numbers are ignored without any error. The stored text is whatever
            // logBuilder holds at call time, so the log must be written before this call.
            if (ETFTrendViewModels.ContainsKey(tradeNo))
            {
                ETFProcessInfo processInfo = ETFTrendViewModels[tradeNo].ETFProcessInfo;
                processInfo.HasError = true;
                processInfo.ProcessErrorInfo = logBuilder.ToString();
            }
        }

        /// <summary>
        /// 添加处理例外内容
        /// </summary>
        /// <param name="entrustBs">委托方向</param>
        /// <param name="componentInfo">成份信息</param>
        /// <returns>每一有例外内容的结果</returns>
        private ETFBatchEntrustExceptInfo AddBatchEntrustExceptInfo(char entrustBs, ETFComponentInfo componentInfo)
        {
            // The result starts as not excluded. Because each pair of checks is an if/else-if, at
            // most one rule can set it.
            ETFBatchEntrustExceptInfo batchEntrustExceptInfo = new ETFBatchEntrustExceptInfo();
            // Only '1' takes the buy branch; any other character takes the sell branch. Example:
            // status UpLimit, entrustBs '2' and ExceptSellUpCode true give IsNeedExcept true with
            // the sell limit-up message.
            if (entrustBs == '1')
            {
                if ((componentInfo.Status == ETFEntrustStatus.UpLimit) && (ExceptBuyUpCode))
                {
                    batchEntrustExceptInfo.IsNeedExcept = true;
                    batchEntrustExceptInfo.ExceptInfo = string.Format("例外买入涨停代码设置为是：{0}", componentInfo.ComponentCode);
                }
                else if ((componentInfo.Status == ETFEntrustStatus.DownLimit) && (ExceptBuyDownCode))
                {
                    batchEntrustExceptInfo.IsNeedExcept = true;
                    batchEntrustExceptInfo.ExceptInfo = string.Format("例外买入跌停代码设置为是：{0}", componentInfo.ComponentCode);
                }
            }
            else
            {
                if ((componentInfo.Status == ETFEntrustStatus.UpLimit) && (ExceptSellUpCode))
                {
                    batchEntrustExceptInfo.IsNeedExcept = true;
                    batchEntrustExceptInfo.ExceptInfo = string.Format("例外卖出涨停代码设置为是：{0}", componentInfo.ComponentCode);
                }
                else if ((componentInfo.Status == ETFEntrustStatus.DownLimit) && (ExceptSellDownCode))
                {
                    batchEntrustExceptInfo.IsNeedExcept = true;
                    batchEntrustExceptInfo.ExceptInfo = string.Format("例外卖出跌停代码设置为是：{0}", componentInfo.ComponentCode);
                }
            }
            return batchEntrustExceptInfo;
        }

        /// <summary>
        /// 通道过程变化的处理
        /// 不同之处：显示所有还是过程进行中的数据时
        /// </summary>
        /// <param name="showAllMsg"> 显示所有过程信息，默认是false 否</param>
        private void TradeNoInfoChanged(bool showAllMsg)
        {
            if (ETFTrendViewModels.Count == 0)
            {
                // With no trade numbers the method returns early, so ProcessInfos keeps its
                // previous contents instead of being cleared.
                return;
            }

            List<ETFProcessInfo> listProcessInfos=new List<ETFProcessInfo>();
            if (showAllMsg)
            {
                // When true, only trade numbers that have at least one entrust record add their
                // process info.
                ETFTrendViewModels.Values
                    .Where(s => s.EntrustInfos.Count != 0)
                    .ToList()
                    .ForEach(s => listProcessInfos.Add(s.ETFProcessInfo));
            }
            else
            {
                // When false, every trade number's process info is added, even with no entrust
                // records.
                ETFTrendViewModels.Values
                    .ToList()
                    .ForEach(s => listProcessInfos.Add(s.ETFProcessInfo));
            }
            // ProcessInfos gets a new collection on each call rather than being updated in place.
            ProcessInfos = ProcessList(listProcessInfos).GoObservableCollection();
        }
        #endregion
    }
}
