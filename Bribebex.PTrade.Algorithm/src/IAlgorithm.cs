using System;
using System.Collections.Generic;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 股票交易算法类
    /// </summary>
    public interface IAlgorithm
    {
        /// <summary>
        /// 算法类型
        /// </summary>
        AlgorithmType AlgorithmType { get; }
        /// <summary>
        /// 算法状态
        /// </summary>
        AlgorithmStatus AlgorithmStatus { get; }

        /// <summary>
        /// 股票代码
        /// </summary>
        string StockCode { get; set; }
        /// <summary>
        /// 交易市场
        /// </summary>
        string ExchangeType { get; set; }
        /// <summary>
        /// 股东代码
        /// </summary>
        string MarketCode { get; set; }
        /// <summary>
        /// 股票类型
        /// </summary>
        string StockType { get; set; }
        /// <summary>
        /// 交易方向(买卖方向)
        /// </summary>
        char EntrustBS { get; set; }
        /// <summary>
        /// 计划委托数量
        /// </summary>
        int PlanAmount { get; set; }
        /// <summary>
        /// 已委托数量
        /// </summary>
        int OrderAmount { get; set; }
        /// <summary>
        /// 已成交数量
        /// </summary>
        int BusinessAmount { get; set; }
        /// <summary>
        /// 未委托数量
        /// </summary>
        int RemainAmount { get; set; }
        /// <summary>
        /// 算法进度
        /// </summary>
        double Progress { get; }

        /// <summary>
        /// 算法参数
        /// </summary>
        IAlgorithmParameter Parameter { get; set; }

        /// <summary>
        /// 初始化算法
        /// </summary>
        void Init();
        /// <summary>
        /// 启动算法
        /// </summary>
        void Start();
        /// <summary>
        /// 暂停算法
        /// </summary>
        void Stop();
        /// <summary>
        /// 终止算法
        /// </summary>
        void Cancel();

        /// <summary>
        /// 刷新委托列表
        /// </summary>
        /// <param name="entrusts">委托列表</param>
        void Refresh(IEnumerable<EntrustInfo> entrusts);

        /// <summary>
        /// 用算法管理的委托更新至algo实例中，包含成交信息与委托状态
        /// </summary>
        /// <param name="entrust">委托</param>
        void UpdateEntrustInfo(EntrustInfo entrust);

        /// <summary>
        /// 下达一条新委托事件
        /// </summary>
        event AlgorithmOrderCreatedEventHandler AlgorithmOrderCreated;
    }
}
