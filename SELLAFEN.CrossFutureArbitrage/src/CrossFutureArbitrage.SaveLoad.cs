/*
 * Checks the loaded portfolios against the contract list and persists the module's state under the
 * futures account.
 */
using SELLAFEN.DataCenter;
using System.Collections.Generic;

using QUABERIX.Core.Common;
using TORREBEX.Log;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using System.Windows;
using System.Linq;

namespace SELLAFEN.CrossFutureArbitrage
{
    public partial class CrossFutureArbitrage
    {
        #region 内部函数
        /// <summary>
        /// 交易合约信息校正
        /// </summary>
        /// <param name="codes">交易合约列表</param>
        private void ContractInfoCorrect( List<ContractCodeQueryResponse> codes)
        {

            foreach (Portfolio portfolio in CrossFutureSetting.PortfolioSetting.Portfolios)
            {
                foreach (PortfolioElement temp in portfolio.PortfolioElementCollection )
                {
                   // Each element is looked up linearly by ContractCode. When an element's
                   // OrderCode has no match, the miss is logged and the element's whole portfolio
                   // is flagged. IsOk is only ever cleared here, never set back to true, and each
                   // missing code produces its own log line.
                   ContractCodeQueryResponse code = codes.FirstOrDefault(e => (e.ContractCode == temp.OrderCode));

                   if (null == code)
                   {
                       LogRegion.AddLog("加载失败：交易合约表中无此交易合约号,"+portfolio.Name+"中的"+temp.OrderCode,HSLogLevel.Warn);
                       portfolio.IsOk = false;
                   }
                }
            }
      
        }
    

        /// <summary>
        /// 保存虚拟执行方案/策略 设置/ 各个条件下套利机会的统计数据
        /// </summary>
        public void Save()
        {
            // Runs synchronously on the UI thread so all four saves read the regions on the thread
            // that owns them. The scheme items and the order manager go under FILE_NAME_Schemes
            // and FILE_NAME_OrderManager, while the other two regions save themselves.
            Application.Current.Dispatcher.Invoke(() =>
            {
                //策略信息保存
                SELLAFENContext.EntrustData.Save(GetAccount(OptionGroupAccountType.Futures).AccountID, MODULE_MARK, FILE_NAME_Schemes, SchemesRegion.SchemeItems);

                //“虚拟内交叉套利” 每个虚拟执行方案的执行状态 及 运行参数的保存
                CFAMonitorRegion.Save();

                //统计数据保存
                CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.CF_ArbitrageDataObj.Save();

                //交易订单保存
                SELLAFENContext.EntrustData.Save(GetAccount(OptionGroupAccountType.Futures).AccountID, MODULE_MARK, FILE_NAME_OrderManager, OrderManagerRegion);
            });
        }

        public void LoadSolutionRegion()
        {

        }
      

        #endregion
   
    }
}
