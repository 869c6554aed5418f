/*
 * Prices one batch of options against a shared static cache, all under a single static lock.
 * OptionCalc first writes each request's option and underlying quotes into that option's cache
 * entry and flags its expiration. It then calls CalcMethod, which recomputes each flagged
 * expiration in parallel, and finally copies the computed values back out into responses. The
 * results are read from the same cache entries the quotes were written to, so the three steps must
 * run in this order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;

namespace SELLAFEN.CalculateManager
{
    public class OptionParamsCalc
    {
        /// <summary>
        /// The lock covers the whole update-calculate-read cycle, so another caller's quotes cannot
        /// overwrite this batch before its results are read back.
        /// </summary>
        static object objLock = new object();
        /// <summary>
        /// 期权指标计算
        /// </summary>
        /// <param name="OptionCodes"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<CMOptionAggregationCalcResponse> OptionCalc(List<CMOptionCodeRequest> OptionCodes)
        {
            var result = new List<CMOptionAggregationCalcResponse>();
            try
            {
                lock (objLock)
                {
                    //1 .更新基础数据
                    foreach (var item in OptionCodes)
                    {
                        // A code missing from the cache is logged and skipped here, and again when
                        // results are read, so it gets no response.
                        if (CMOptionBaseDataCache.OptionBaseDict.ContainsKey(item.OptionCode))
                        {
                            CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].BuyPrice = item.BuyPrice;
                            CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].SellPrice = item.SellPrice;
                            CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].LastPrice = item.LastPrice;
                            CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Underlying.LastPrice = item.UnderlyingLastPrice;
                            CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Underlying.BuyPrice = item.UnderlyingBuyPrice;
                            CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Underlying.SellPrice = item.UnderlyingSellPrice;
                            // This flag is what makes CalcMethod recompute the expiration; an
                            // expiration is recomputed only when its NeedCalc flag is set, whether
                            // by this call or earlier.
                            CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].OptionExpiration.NeedCalc = true;
                            CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].OptionExpiration.NeedPublish = true;
                        }
                        else
                        {
                            Debug.Print(DateTime.Now + "~Error没有找到基础数据~" + item.OptionCode + "~终止!");
                        }
                    }
                    //2 .计算
                    CalcMethod();
                    //3 .返回
                    foreach (var item in OptionCodes)
                    {
                        var re = new CMOptionAggregationCalcResponse();
                        if (CMOptionBaseDataCache.OptionBaseDict.ContainsKey(item.OptionCode))
                        {
                            // The fields are copied one by one, and several names differ between
                            // cache and response: InnerValue becomes IntrinsicValue, and
                            // TheoreticalIV becomes TheroeticalIV.
                            re = new CMOptionAggregationCalcResponse
                            {
                                OptionCode = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].OptionCode,
                                UnderlyingCode = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].UnderlyingCode,
                                LastIV = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].LastIV,
                                MidIV = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].MidIV,
                                AskIV = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].AskIV,
                                BidIV = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].BidIV,
                                TheroeticalIV = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].TheoreticalIV,
                                TheroeticalPrice = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].TheroeticalPrice,
                                IntrinsicValue = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].InnerValue,
                                TimeValue = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].TimeValue,
                                Delta = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Delta,
                                Gamma = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Gamma,
                                Psi = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Psi,
                                Rho = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Rho,
                                Theta = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Theta,
                                Vega = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Vega,
                                Vanna = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Vanna,
                                Vomma = CMOptionBaseDataCache.OptionBaseDict[item.OptionCode].Vomma
                            };
                        }
                        else
                        {
                            Debug.Print(DateTime.Now + "~Error没有找到基础数据~" + item.OptionCode + "~终止!");
                        }
                        // This filter drops any response whose OptionCode is null, including one
                        // copied from a cache entry that has no OptionCode.
                        if (re.OptionCode != null)
                        {
                            result.Add(re);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged here, for example a null request list or a cached option
                // with a null Underlying or OptionExpiration. The results collected so far are
                // then returned.
                Debug.Print(DateTime.Now + "~OptionCalc~Error~" + ex);
            }
            return result;
        }

        /// <summary>
        /// 4 .计算方法
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CalcMethod()
        {
            // Expirations are visited concurrently through their Value, so UpdateTcodesInfo calls
            // for different expirations may run on separate threads at the same time.
            Parallel.ForEach(CMOptionBaseDataCache.OptionExpirations, expiration =>
            {
                //第一步: 更新选配基础参数
                if (expiration.Value.NeedCalc)
                {
                    expiration.Value.UpdateTcodesInfo();
                }
            });
        }
    }
}
