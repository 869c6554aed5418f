/*
 * Builds one CPR record per underlying and expiry date from a snapshot of option products, then
 * ranks each breed's expiries as main, secondary or other month. After InitBasicData has filled
 * optionProductList and CPRModels, AppendQueue feeds incoming quote snapshots through a queue that
 * is drained on a pool worker. For each option snapshot, CaculatorCPR works out three put/call
 * ratios for the matching month and for the whole breed, and UpdateOurOption writes them to the
 * console. InitBasicData must run before any snapshot is appended, because CaculatorCPR reads both
 * lists without null checks.
 */
using Amib.Threading;
using QUABERIX.Common.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace QUABERIX.QuoteDataProcess
{
    public class CPRManage
    {
        /// <summary>
        /// 快照列表中的期权产品品种全集
        /// </summary>
        List<QuoteSnapshot> optionProductList;
        /// <summary>
        /// One entry per underlying and expiry pair; MonthLevel is assigned by InitBasicData and
        /// only read afterwards.
        /// </summary>
        public List<CPRModel> CPRModels { get; set; }
        /// <summary>
        /// 持仓及成交队列
        /// </summary>
        ConcurrentQueue<QuoteSnapshot> _contracts;
        /// <summary>
        /// Runs every queue drain, so CPR calculations happen off the caller's thread while the
        /// caller waits for them.
        /// </summary>
        SmartThreadPool _pool;
        /// <summary>
        /// Serialises drains so two workers never calculate at the same time.
        /// </summary>
        private readonly object _syncRoot = new object();

        public CPRManage()
        {
            _contracts = new ConcurrentQueue<QuoteSnapshot>();
            _pool = new SmartThreadPool();
        }

        /// <summary>
        /// 初始化CPR数据
        /// </summary>
        /// <param name="optionProductList">产品品种集合</param>
        public void InitBasicData(List<QuoteSnapshot> optionProductList, List<QuoteSnapshot> underlyingList)
        {
            this.optionProductList = optionProductList;
            this.CPRModels = new List<CPRModel>();
            var breedCodeList = new List<string>();
            foreach (var underlyingItem in underlyingList)
            {
                // These are the distinct expiry dates of this underlying's options, in ascending
                // order. An underlying with no options adds no models, but its breed code is still
                // registered below.
                var contractList = optionProductList
                    .Where(d => d.Underlying == underlyingItem.ProdCode)
                    .Select(d => d.ExpireDate)
                    .Distinct()
                    .OrderBy(d => d)
                    .ToList();
                var breedCode = Common(underlyingItem);
                foreach (var contractExpireDate in contractList)
                {
                    var cprItem = new CPRModel();
                    cprItem.Underlying = underlyingItem.ProdCode;
                    cprItem.ExpireDate = contractExpireDate;
                    cprItem.BreedCode = breedCode;
                    this.CPRModels.Add(cprItem);
                }
                // Several underlyings can share one breed code, so duplicates are skipped.
                if (!breedCodeList.Exists(d => d == breedCode))
                {
                    breedCodeList.Add(breedCode);
                }
            }

            foreach (var breedCode in breedCodeList)
            {
                // Ranks expiries across all underlyings of the breed. OrderBy is stable, so if
                // underlyings A and B both have the earliest expiry, A's model (added first)
                // becomes MainMonth and B's becomes SecondaryMonth.
                var tmpCPRModels = CPRModels.Where(d => d.BreedCode == breedCode).OrderBy(d => d.ExpireDate).ToList();
                for (int i = 0; i < tmpCPRModels.Count(); i++)
                {
                    // Find returns the first model with this expiry and underlying, which is the
                    // same object listed in tmpCPRModels unless duplicates exist.
                    var cprItem = this.CPRModels.Find(d => d.ExpireDate == tmpCPRModels[i].ExpireDate && d.Underlying == tmpCPRModels[i].Underlying);
                    if (cprItem != null)
                    {
                        if (i == 0)
                        {
                            cprItem.MonthLevel = CPRModel.MonthLevelType.MainMonth;
                        }
                        else if (i == 1)
                        {
                            cprItem.MonthLevel = CPRModel.MonthLevelType.SecondaryMonth;
                        }
                        else
                        {
                            cprItem.MonthLevel = CPRModel.MonthLevelType.Other;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 打平处理
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private string Common(QuoteSnapshot d)
        {
            // 从标的物找品种代码
            if (string.IsNullOrWhiteSpace(d.Underlying))
            {
                // Breed code for non-"XSHG" products is the code with every non-digit removed, so
                // "X12Y3" becomes "123" and a code without digits becomes empty. "XSHG" codes are
                // kept as they are.
                if (d.Mic != "XSHG")
                {
                    return Regex.Replace(d.ProdCode, "[^\\d]", "");
                }
                else
                {
                    return d.ProdCode;
                }
            }
            else
            {
                if (d.Mic != "XSHG")
                {
                    return Regex.Replace(d.Underlying, "[^\\d]", "");
                }
                else
                {
                    return d.Underlying; ;
                }
            }

        }



        /// <summary>
        /// 处理持仓及成交
        /// </summary>
        /// <param name="snapshot"></param>
        public void AppendQueue(QuoteSnapshot snapshot)
        {
            // The snapshot is queued before taking the lock, so a drain already running may
            // process it. This caller's own drain may then find the queue empty.
            _contracts.Enqueue(snapshot);
            // The lock lets one drain run at a time; a caller that waited drains what was queued
            // meanwhile.
            lock (_syncRoot)
            {
                // Result blocks the caller until the worker has emptied the queue.
                _ = _pool.QueueWorkItem(() =>
                {
                    QuoteSnapshot item = null;
                    //获取通道队列
                    while (_contracts.TryDequeue(out item))
                    {
                        CaculatorCPR(item);
                    }
                    // The return value is discarded; it exists only so that Result has a value to
                    // wait for.
                    return false;
                }, WorkItemPriority.Normal).Result;
            }
        }

        private void CaculatorCPR(QuoteSnapshot snapshot)
        {
            // Snapshots with no Underlying are ignored, so underlying quotes themselves trigger no
            // calculation.
            if (string.IsNullOrWhiteSpace(snapshot.Underlying))
            {
                return;
            }
            // Only options in the initial product list, matched on both ProdCode and MarketCode,
            // cause a recalculation. The ratios are summed from optionProductList entries, not
            // from this snapshot's fields.
            if (optionProductList.Exists(d => d.ProdCode == snapshot.ProdCode && d.MarketCode == snapshot.MarketCode))
            {

                // 判断是主月还是次主月
                var breedCode = Common(snapshot);
                var tmpMainMonthCPR = CPRModels.Find(d => d.BreedCode == breedCode && d.MonthLevel == CPRModel.MonthLevelType.MainMonth);
                // The main month is recalculated only when the snapshot belongs to that exact
                // underlying and expiry.
                if (tmpMainMonthCPR != null && tmpMainMonthCPR.Underlying == snapshot.Underlying && tmpMainMonthCPR.ExpireDate == snapshot.ExpireDate)
                {
                    // 主月计算 降第一行数据
                    var lst = CaculatorAndGetDataSource(new List<CPRModel> { tmpMainMonthCPR });
                    UpdateOurOption(lst, tmpMainMonthCPR.MonthLevel, breedCode);
                }
                var tmpSecondaryMainMonthCPR = CPRModels.Find(d => d.BreedCode == breedCode && d.MonthLevel == CPRModel.MonthLevelType.SecondaryMonth);
                if (tmpSecondaryMainMonthCPR != null && tmpSecondaryMainMonthCPR.Underlying == snapshot.Underlying && tmpSecondaryMainMonthCPR.ExpireDate == snapshot.ExpireDate)
                {
                    // 次主月计算 降第二行数据
                    var lst = CaculatorAndGetDataSource(new List<CPRModel> { tmpSecondaryMainMonthCPR });
                    UpdateOurOption(lst, tmpSecondaryMainMonthCPR.MonthLevel, breedCode);
                }
                // 计算 降第三行
                var otherMonthCPRList = CPRModels.Where(d => d.BreedCode == breedCode).ToList();
                var sumLst = CaculatorAndGetDataSource(otherMonthCPRList);
                UpdateOurOption(sumLst, CPRModel.MonthLevelType.Other, breedCode);
            }
        }

        private void UpdateOurOption(List<decimal> lst, CPRModel.MonthLevelType monthLevel, string breedCode)
        {
            // lst holds three values in the order produced by CaculatorAndGetDataSource; index 0,
            // 1 and 2 map to the three target keys. Any extra index would get an empty key.
            for (int i = 0; i < lst.Count(); i++)
            {
                var targetKey = string.Empty;
                switch (i)
                {
                    case 0:
                        targetKey = "OUROpenInterestRatioValue";
                        break;
                    case 1:
                        targetKey = "OURTradeAmountOIValue";
                        break;
                    case 2:
                        targetKey = "OURTradeDQOIValue";
                        break;
                    default:
                        break;
                }

                var dlName = string.Empty;
                switch (monthLevel)
                {
                    case CPRModel.MonthLevelType.Other:
                        dlName = "降第三行";
                        break;
                    case CPRModel.MonthLevelType.MainMonth:
                        dlName = "降第一行";
                        break;
                    case CPRModel.MonthLevelType.SecondaryMonth:
                        dlName = "降第二行";
                        break;
                    default:
                        break;
                }
                // PadRight pads short breed codes with '0' to six characters, so "123" becomes
                // "123000"; longer codes are unchanged.
                var info = string.Format("TargetKey【{0}】_Product【{1}】_Condition【{2}】", targetKey, breedCode.PadRight(6, '0'), dlName);
                Console.WriteLine(string.Format("Before-applyBreedGraphCaculatorCPRModels【{0}】，{1}", lst[i], info));
            }
        }

        /// <summary>
        /// Returns exactly three ratios, each the put total divided by the call total, summed over
        /// every option of the given models: TotalAmount first, TotalBalance second, Position
        /// third.
        /// </summary>
        private List<decimal> CaculatorAndGetDataSource(List<CPRModel> cprModelList)
        {
            var result = new List<decimal>();
            decimal totalCallCountCPR1 = 0;
            decimal sumCallCountCPR1 = 0;
            decimal totalPutCountCPR1 = 0;
            decimal sumPutCountCPR1 = 0;
            decimal totalCallCountCPR2 = 0;
            decimal sumCallCountCPR2 = 0;
            foreach (var cprItem in cprModelList)
            {
                // This query is re-enumerated by each of the six sums below, so the product list
                // is scanned six times per model.
                var tmpCPRByCodeAndMonth = optionProductList.Where(d => d.Underlying == cprItem.Underlying && d.ExpireDate == cprItem.ExpireDate);
                totalCallCountCPR1 += tmpCPRByCodeAndMonth.Where(d => d.CallPut == "C").Sum(d => d.TotalAmount);
                sumCallCountCPR1 += tmpCPRByCodeAndMonth.Where(d => d.CallPut == "P").Sum(d => d.TotalAmount);
                totalPutCountCPR1 += tmpCPRByCodeAndMonth.Where(d => d.CallPut == "C").Sum(d => d.TotalBalance);
                sumPutCountCPR1 += tmpCPRByCodeAndMonth.Where(d => d.CallPut == "P").Sum(d => d.TotalBalance);
                totalCallCountCPR2 += tmpCPRByCodeAndMonth.Where(d => d.CallPut == "C").Sum(d => d.Position);
                sumCallCountCPR2 += tmpCPRByCodeAndMonth.Where(d => d.CallPut == "P").Sum(d => d.Position);
            }
            // Defaults to 1 when the call total is zero or negative, which includes an empty model
            // list. For example, call TotalAmount 200 and put TotalAmount 150 give 0.75.
            var OUROpenInterestRatioValue = decimal.One;
            if (totalCallCountCPR1 > 0)
            {
                OUROpenInterestRatioValue = sumCallCountCPR1 / totalCallCountCPR1;
            }
            result.Add(OUROpenInterestRatioValue);
            var OURTradeAmountOIValue = decimal.One;
            if (totalPutCountCPR1 > 0)
            {
                // Same rule using TotalBalance: calls 400 and puts 600 give 1.5.
                OURTradeAmountOIValue = sumPutCountCPR1 / totalPutCountCPR1;
            }
            result.Add(OURTradeAmountOIValue);
            var OURTradeDQOIValue = decimal.One;
            if (totalCallCountCPR2 > 0)
            {
                // Same rule using Position; a breed with no call position reports 1.
                OURTradeDQOIValue = sumCallCountCPR2 / totalCallCountCPR2;
            }
            result.Add(OURTradeDQOIValue);
            return result;
        }
    }
}
