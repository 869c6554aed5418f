#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using DevExpress.Xpf.Charts;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

#endregion Using Directives

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region 属性变更

        #endregion 属性变更

        #region 定时刷新

        #endregion 定时刷新



        private List<ETFMonitorInfo> ConvertMonitorList(List<ETFMonitorInfo> x)
        {
            var modelList = new List<ETFMonitorInfo>();
            return x.Select(x1 => new ETFMonitorInfo
            {
                ETFCode = x1.ETFCode,
                TradingDay = x1.TradingDay,
                LastPrice = x1.LastPrice,
                IOPV = x1.IOPV,
                CalculateIOPV = x1.CalculateIOPV,
                BuyIOPV = x1.BuyIOPV,
                SellIOPV = x1.SellIOPV,
                Spread = x1.Spread,
                Direction = x1.Direction,
                PremiumBuy = x1.PremiumBuy,
                PremiumSell = x1.PremiumSell,
                PremiumSpread = x1.PremiumSpread,
                PremiumProfit = x1.PremiumProfit,
                DiscountBuy = x1.DiscountBuy,
                DiscountSell = x1.DiscountSell,
                DiscountSpread = x1.DiscountSpread,
                DiscountProfit = x1.DiscountProfit,
                Expenses = x1.Expenses,
                Attack = x1.Attack,
                RedemptionExpenses = x1.RedemptionExpenses,
                ETFAttack = x1.ETFAttack,
                EnableBalance = x1.EnableBalance,
                CalculateCostBalance = x1.CalculateCostBalance,
                BuyCostBalance = x1.BuyCostBalance,
                SellCostBalance = x1.SellCostBalance,
                BuyReplaceBalance = x1.BuyReplaceBalance,
                SellReplaceBalance = x1.SellReplaceBalance,
                BuyImpactBalance = x1.BuyImpactBalance,
                SellImpactBalance = x1.SellImpactBalance,
                IsMonitor = x1.IsMonitor,
                PremiumProfitRadio = x1.PremiumProfitRadio,
                DiscountProfitRadio = x1.DiscountProfitRadio,
                EstimateBalance = x1.EstimateBalance,
                TriggerCount = x1.TriggerCount,
                Status = x1.Status,
            }).ToList();
        }

        /// <summary>
        /// 加载申赎流程数据
        /// </summary>
        private List<ETFProcessInfo> ProcessList(List<ETFProcessInfo> x)
        {
            var processList = new List<ETFProcessInfo>();
            return x.Select(x1 => new ETFProcessInfo
            {
                TradeNo = x1.TradeNo,
                IsChecked = x1.IsChecked,
                ETFCode = x1.ETFCode,
                Direction = x1.Direction,
                BasketUnit = x1.BasketUnit,
                Status = x1.Status,
                EntrustCount = x1.EntrustCount,
                CompleteCount = x1.CompleteCount,
                EstimateBalance = x1.EstimateBalance,
                ReplaceBalance = x1.ReplaceBalance,
                BuyBalance = x1.BuyBalance,
                SellBalance = x1.SellBalance,
                BeginTime = x1.BeginTime,
                EndTime = x1.EndTime,
                TradeType = x1.TradeType,
                HasError = x1.HasError,
                ProcessErrorInfo = x1.ProcessErrorInfo,
                RedemptionEntrustIsSuccess = x1.RedemptionEntrustIsSuccess,
                IsBatchEntrustComplete = x1.IsBatchEntrustComplete,
                ETFCodeEntrustNos = x1.ETFCodeEntrustNos,
                IsStart = x1.IsStart,
                IncomeBalance = x1.IncomeBalance
            }).ToList();

        }

        private List<ETFComponentInfo> ConvertList(List<ETFComponentInfo> x)
        {
            List<ETFComponentInfo> list;
            lock (keySyncAdd)
            {
                list = x.Select(x1 => new ETFComponentInfo
                {
                    Status = x1.Status
                    , ComponentTradeStatus = x1.ComponentTradeStatus
                    , ComponentPrice = x1.ComponentPrice
                    , IsChecked = x1.IsChecked
                    , ComponentStockType = x1.ComponentStockType
                    , ComponentMarket = x1.ComponentMarket
                    , ComponentCode = x1.ComponentCode
                    , ComponentName = x1.ComponentName
                    , ComponentUnit = x1.ComponentUnit
                    , ComponentAmount = x1.ComponentAmount
                    , EntrustAmount = x1.EntrustAmount
                    , DealAmount = x1.DealAmount
                    , WaitAmount = x1.WaitAmount
                    , EnableAmount = x1.EnableAmount
                    , HoldAmount = x1.HoldAmount
                    , MarketValue = x1.MarketValue
                    , ChangePct = x1.ChangePct
                    , Schedule = x1.Schedule
                    , IsScheduleVisibility = x1.IsScheduleVisibility
                    , ReplaceFlag = x1.ReplaceFlag
                    , IsReplace = x1.IsReplace
                    , IsReplaceVisibility = x1.IsReplaceVisibility
                    , IsPosition = x1.IsPosition
                    , IsPositionVisibility = x1.IsPositionVisibility
                    , ReplaceRatio = x1.ReplaceRatio
                    , ReplaceBalance = x1.ReplaceBalance
                    , PreClose = x1.PreClose
                    , LastPrice = x1.LastPrice
                    , BuyHandicapPrice = x1.BuyHandicapPrice
                    , SellHandicapPrice = x1.SellHandicapPrice
                    , CalculateEntrustAmount = x1.CalculateEntrustAmount
                    , LastRequestId = x1.LastRequestId
                    , ComponentEntrustNos = x1.ComponentEntrustNos
                }).ToList();
            }

            return list;
        }

        private List<EntrustQryResponse> ConvertList1(List<EntrustQryResponse> x)
        {
            var list = new List<EntrustQryResponse>();
            lock (keySync)
            {
                list = x.Select(x1 => new EntrustQryResponse
                {
                    EntrustNo = x1.EntrustNo
                }).ToList();
            }

            return list;
        }

        private ETFProcessInfo ProcessModel(List<ETFProcessInfo> items)
        {
            var model = new ETFProcessInfo();
            return items.Select(x => new ETFProcessInfo
            {
                TradeNo = x.TradeNo
            }).FirstOrDefault();
        }

        private ETFMonitorInfo MonitorInfosModel(List<ETFMonitorInfo> items)
        {
            var model = new ETFMonitorInfo();
            return items.Select(x => new ETFMonitorInfo
            {
                IOPV = x.IOPV
            }).FirstOrDefault();
        }

    }
}
