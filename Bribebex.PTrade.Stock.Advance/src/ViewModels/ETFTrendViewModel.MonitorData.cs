/*
 * Builds a per-request snapshot of the ETF trend panel, and decides which component-stock fields
 * can be edited. CollectMonitorData copies the current monitor rows, the process record for one
 * trade request number, the component stocks and the panel's trade settings into one ETFTrendInfo.
 * It then stores that snapshot under the request number in ETFTrendViewModels. IsComponentEditable
 * combines a component's status and replace flag with the current TradeNoInfo key, and returns
 * true only for a few fixed combinations.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ViewMode for ETF Trend
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region Events

        #endregion

        #region Private

        /// <summary>
        /// 收集监控数据 初始化ProcessInfos添加
        /// </summary>
        /// <param name="tradeRequestNo"></param>
        private void CollectMonitorData(int tradeRequestNo)
        {
            // MonitorInfos is copied with ToList before conversion. ProcessInfos is filtered to
            // rows whose TradeNo equals the request number, and only the first converted row is
            // kept, so the snapshot gets the default value when no row matches.
            ETFTrendInfo value = new ETFTrendInfo()
            {
                ETFProcesDate = this.SecuUser.InitDate,
                ETFMonitorInfos = this.ConvertMonitorList(this.MonitorInfos.ToList()),
                ETFProcessInfo = this.ProcessList((from p in this.ProcessInfos
                                                       where p.TradeNo == tradeRequestNo
                                                       select p).ToList<ETFProcessInfo>()).FirstOrDefault()
            };
            foreach (ETFComponentInfo info2 in this.ComponentInfos)
            {
                // Components are keyed by ComponentCode, and the first entry with a given code
                // wins. A later duplicate code is skipped, so Add cannot meet an existing key.
                if (!value.ComponentDictionary.ContainsKey(info2.ComponentCode))
                {
                    value.ComponentDictionary.Add(info2.ComponentCode, info2);
                }
            }
            // The entrust amount and the calculated entrust amount both start from the same
            // ETFUnit value.
            value.ETFTradeInfo.ETFEntrustAmount = this.ETFUnit;
            value.ETFTradeInfo.ETFCalculateEntrustAmount = this.ETFUnit;
            value.ETFTradeInfo.ETFDealAmount = this.ETFDealAmount;
            value.ETFTradeInfo.ETFWaitAmount = this.ETFWaitAmount;
            value.ETFTradeInfo.ETFHandicapPrice = this.ETFPrice;
            value.ETFTradeInfo.ETFIOPV = this.IOPV;
            value.ETFTradeInfo.ETFEnableAmount = this.ETFEnableAmount;
            value.ETFTradeInfo.ETFRedeemAmount = this.ETFRedeemAmount;
            value.ETFTradeInfo.BasketUnit = this.BasketUnit;
            value.ETFTradeInfo.StockHandicap = this.StockPriceType;
            value.ETFTradeInfo.StocksOffsetType = this.StocksOffsetType;
            value.ETFTradeInfo.StocksOffsetAmount = this.StocksOffsetAmount;
            value.ETFTradeInfo.ETFHandicap = this.ETFPriceType;
            value.ETFTradeInfo.IsPosition = this.IsPosition;
            value.ETFTradeInfo.ExceptBuyUpCode = this.ExceptBuyUpCode;
            value.ETFTradeInfo.ExceptBuyDownCode = this.ExceptBuyDownCode;
            value.ETFTradeInfo.ExceptSellUpCode = this.ExceptSellUpCode;
            value.ETFTradeInfo.ExceptSellDownCode = this.ExceptSellDownCode;
            // The entrust list starts empty, so every new snapshot begins with no entrust
            // responses.
            value.EntrustInfos = new List<EntrustQryResponse>();
            //请求编号对应 整个ETFtrendInfo
            this.ETFTrendViewModels.Add(tradeRequestNo, value);
        }

        /// <summary>
        /// 判断成分股对应字段是否可编辑
        /// </summary>
        /// <param name="componentInfo"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private bool IsComponentEditable(ETFComponentInfo componentInfo, string fieldName)
        {
            // The result starts false, so any field name other than the three tested below is
            // never editable.
            bool result = false;
            // For the first field, a component whose Status equals the value for 51018 is locked.
            // Otherwise, the replace flags that unlock it depend on the trade key.
            if (fieldName == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57014))
            {
                if (componentInfo.Status == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018))
                {
                    result = false;
                }
                else if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54692))
                {
                    // Under key 54692, flags '0' and '1' are editable. For example, a component
                    // with flag '2' gives false here but true in the branch below.
                    result = componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1';
                }
                else
                {
                    result = componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1' || componentInfo.ReplaceFlag == '2';
                }
            }
            else if (fieldName == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57046))
            {
                // The second field is editable only under key 54692. It also needs the status not
                // to match 51018 and ReplaceFlag to be '1'.
                if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54718))
                {
                    result = false;
                }
                else if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54692))
                {
                    result = componentInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018) && componentInfo.ReplaceFlag == '1';
                }
                else
                {
                    result = false;
                }
            }
            else if (fieldName == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57076))
            {
                // Like the second field, the third field is editable only under key 54692. It
                // accepts flag '0' or '1' when the status does not match 51018.
                if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54718))
                {
                    result = false;
                }
                else if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54692))
                {
                    result = componentInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018)
                        && (componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1');
                }
                else
                {
                    result = false;
                }
            }
            // Exactly one branch at most sets the result, so this returns that branch's decision,
            // or false when no field name matched.
            return result;
        }

        #endregion
    }
}
