/*
 * Holds the state of one futures-spot arbitrage as properties stored through the base Setting's
 * GetValue/SetValue, and recomputes fill progress and basis from the trade responses recorded on
 * its spot and futures targets. Update sums the responses of every spot target in DealTargetDict
 * and of FutureTarget, counts the targets that reached their target amount, and marks the
 * arbitrage ended once that count reaches ArbitrageEntrustNumber. On that transition, for index
 * arbitrage with IsApplyOrRedeem set, it calls Apply_Redeem once and clears the flag. Apply_Redeem
 * reads the template settings on the UI dispatcher, chooses ETF application or redemption from the
 * directions and the markets of the build and close spot lists, and sends each request on its own
 * task, logging results back through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELLAFEN.Common;
using System.Windows;
using System.Windows.Markup;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// No property here has a backing field of its own; each one reads and writes through
    /// GetValue/SetValue inherited from Setting, keyed by the property named in the lambda.
    /// </summary>
    public class ArbitrageData : Setting
    {
        /// <summary>
        /// 期货标的
        /// </summary>
        public DealTargetFutu FutureTarget
        {
            get
            {
                // Update reads Responses and TargetDealAmount from this target and overwrites its
                // DealAmount. The constructor assigns a new instance, so it is non-null unless a
                // caller later assigns null.
                return GetValue(() => FutureTarget);
            }
            set
            {
                SetValue(() => FutureTarget, value);
            }
        }

        /// <summary>
        /// 套利触发日期格式
        /// </summary>
        public string ArbitrageTriggerDateFormat
        {
            get
            {
                return GetValue(() => ArbitrageTriggerDateFormat);
            }
            set
            {
                SetValue(() => ArbitrageTriggerDateFormat, value);
            }
        }

        /// <summary>
        /// 现货套利触发时间格式
        /// </summary>
        public string ArbitrageTriggerTimeFormat
        {
            get
            {
                return GetValue(() => ArbitrageTriggerTimeFormat);
            }
            set
            {
                SetValue(() => ArbitrageTriggerTimeFormat, value);
            }
        }

        /// <summary>
        /// 策略方向
        /// </summary>
        public ArbitrageDirections Direction
        {
            get
            {
                // Apply_Redeem checks this together with ArbitrageDirection: only
                // BuildTypePositive with Long, or BuildTypeReverse with Short, goes on to any ETF
                // request. Inside, Long and Short pick opposite actions for the same template
                // layout.
                return GetValue(() => Direction);
            }
            set
            {
                SetValue(() => Direction, value);
            }
        }

        /// <summary>
        /// 策略编号
        /// </summary>
        public string TemplateID
        {
            get
            {
                // Apply_Redeem looks up the DetailTemplateSetting whose TemplateID equals this
                // value. If none matches, no ETF request is sent.
                return GetValue(() => TemplateID);
            }
            set
            {
                SetValue(() => TemplateID, value);
            }
        }

        /// <summary>
        /// 篮子批号
        /// </summary>
        public int StockBatchNo
        {
            get
            {
                // Passed to ApplyEtf with each ETF application. RedeemEtf is called without it.
                return GetValue(() => StockBatchNo);
            }
            set
            {
                SetValue(() => StockBatchNo, value);
            }
        }

        /// <summary>
        /// 策略触发时间
        /// </summary>
        public DateTime ArbitrageTriggerTime
        {
            get
            {
                return GetValue(() => ArbitrageTriggerTime);
            }
            set
            {
                SetValue(() => ArbitrageTriggerTime, value);
            }
        }

        /// <summary>
        /// 套利编号
        /// </summary>
        public string ArbitrageTransactionID
        {
            get
            {
                // Used as the prefix of every log line that Apply_Redeem writes for application
                // and redemption results.
                return GetValue(() => ArbitrageTransactionID);
            }
            set
            {
                SetValue(() => ArbitrageTransactionID, value);
            }
        }

        /// <summary>
        /// 套利方向
        /// </summary>
        public ArbitrageDirectionEnum ArbitrageDirection
        {
            get
            {
                return GetValue(() => ArbitrageDirection);
            }
            set
            {
                SetValue(() => ArbitrageDirection, value);
            }
        }
        /// <summary>
        /// 参考基差
        /// </summary>
        public double ArbitrageReferenceBasis
        {
            get
            {
                // Update sets this to ArbitrageDealBasis plus ArbitrageSuspendedPoint, and only
                // when PortfolioFutuNum is non-zero. Otherwise it keeps whatever value was last
                // assigned.
                return GetValue(() => ArbitrageReferenceBasis);
            }
            set
            {
                SetValue(() => ArbitrageReferenceBasis, value);
            }
        }
        /// <summary>
        /// 成交基差
        /// </summary>
        public double ArbitrageDealBasis
        {
            get
            {
                // Recomputed by Update from the summed spot and futures balances. See the worked
                // example in Update.
                return GetValue(() => ArbitrageDealBasis);
            }
            set
            {
                SetValue(() => ArbitrageDealBasis, value);
            }
        }
        /// <summary>
        /// 停牌点数
        /// </summary>
        public double ArbitrageSuspendedPoint
        {
            get
            {
                // Added to the deal basis to give ArbitrageReferenceBasis. Update never changes
                // it.
                return GetValue(() => ArbitrageSuspendedPoint);
            }
            set
            {
                SetValue(() => ArbitrageSuspendedPoint, value);
            }
        }
        /// <summary>
        /// 期货成交额
        /// </summary>
        public double ArbitrageFutureDeal
        {
            get
            {
                // Overwritten on each Update with the sum of BusinessBalance over all FutureTarget
                // responses.
                return GetValue(() => ArbitrageFutureDeal);
            }
            set
            {
                SetValue(() => ArbitrageFutureDeal, value);
            }
        }

        /// <summary>
        /// 现货成交额
        /// </summary>
        public double ArbitrageSpotDeal
        {
            get
            {
                // Overwritten on each Update with the sum of BusinessBalance over the responses of
                // every spot target.
                return GetValue(() => ArbitrageSpotDeal);
            }
            set
            {
                SetValue(() => ArbitrageSpotDeal, value);
            }
        }

        /// <summary>
        /// 委托前基差
        /// </summary>
        public double ArbitrageBeforeEntrustBasis
        {
            get
            {
                return GetValue(() => ArbitrageBeforeEntrustBasis);
            }
            set
            {
                SetValue(() => ArbitrageBeforeEntrustBasis, value);
            }
        }

        /// <summary>
        /// 委托前盘口
        /// </summary>
        public double ArbitrageBeforeEntrustHandicap
        {
            get
            {
                return GetValue(() => ArbitrageBeforeEntrustHandicap);
            }
            set
            {
                SetValue(() => ArbitrageBeforeEntrustHandicap, value);
            }
        }

        /// <summary>
        /// 交易类型
        /// </summary>
        public ArbitrageTradeCategoriesEnum ArbitrageTradeCategories
        {
            get
            {
                // Only IndexArbitrage lets Update trigger Apply_Redeem when the arbitrage
                // completes.
                return GetValue(() => ArbitrageTradeCategories);
            }
            set
            {
                SetValue(() => ArbitrageTradeCategories, value);
            }
        }

        /// <summary>
        /// 套利状态
        /// </summary>
        public ArbitrageStatusEnum ArbitrageState
        {
            get
            {
                // Starts as ArbitrageIng from the constructor. Update sets it to ArbitrageEnd when
                // enough targets are filled, and back to ArbitrageIng when they are not.
                return GetValue(() => ArbitrageState);
            }
            set
            {
                SetValue(() => ArbitrageState, value);
            }
        }

        /// <summary>
        /// 合约总笔数
        /// </summary>
        public int ArbitrageEntrustNumber
        {
            get
            {
                // Threshold Update compares the count of filled targets against. When the count
                // reaches it, Update writes the count back, so the value can rise but is never
                // lowered there.
                return GetValue(() => ArbitrageEntrustNumber);
            }
            set
            {
                SetValue(() => ArbitrageEntrustNumber, value);
            }
        }

        /// <summary>
        /// 交易合约笔数
        /// </summary>
        public int ArbitrageDealNumber
        {
            get
            {
                // Set by Update to the number of targets, spot and futures, whose traded amount
                // reached their target amount.
                return GetValue(() => ArbitrageDealNumber);
            }
            set
            {
                SetValue(() => ArbitrageDealNumber, value);
            }
        }

        /// <summary>
        /// 委托后基差
        /// </summary>
        public double ArbitrageAfterEntrustBasis
        {
            get
            {
                return GetValue(() => ArbitrageAfterEntrustBasis);
            }
            set
            {
                SetValue(() => ArbitrageAfterEntrustBasis, value);
            }
        }
        /// <summary>
        /// 委托后盘口
        /// </summary>
        public double ArbitrageAfterEntrustHandicap
        {
            get
            {
                return GetValue(() => ArbitrageAfterEntrustHandicap);
            }
            set
            {
                SetValue(() => ArbitrageAfterEntrustHandicap, value);
            }
        }

        
        /// <summary>
        /// 套利组合名称
        /// </summary>
        public string ArbitrageCombinationName
        {
            get
            {
                return GetValue(() => ArbitrageCombinationName);
            }
            set
            {
                SetValue(() => ArbitrageCombinationName, value);
            }
        }

        /// <summary>
        /// 漲停家數
        /// </summary>
        public int ArbitrageLimitUpStockNumber
        {
            get
            {
                return GetValue(() => ArbitrageLimitUpStockNumber);
            }
            set
            {
                SetValue(() => ArbitrageLimitUpStockNumber, value);
            }
        }
        /// <summary>
        /// 跌停家數
        /// </summary>
        public int ArbitrageLimitDownStockNumber
        {
            get
            {
                return GetValue(() => ArbitrageLimitDownStockNumber);
            }
            set
            {
                SetValue(() => ArbitrageLimitDownStockNumber, value);
            }
        }
        /// <summary>
        /// 停牌家數
        /// </summary>
        public int ArbitrageSuspendedStockNumber
        {
            get
            {
                return GetValue(() => ArbitrageSuspendedStockNumber);
            }
            set
            {
                SetValue(() => ArbitrageSuspendedStockNumber, value);
            }
        }
        /// <summary>
        /// 套利所屬模版名稱
        /// </summary>
        public string ArbitrageTemplateName
        {
            get
            {
                return GetValue(() => ArbitrageTemplateName);
            }
            set
            {
                SetValue(() => ArbitrageTemplateName, value);
            }
        }
        /// <summary>
        /// 单边状态
        /// </summary>
        public string ArbitrageManualUnilateralState
        {
            get
            {
                return GetValue(() => ArbitrageManualUnilateralState);
            }
            set
            {
                SetValue(() => ArbitrageManualUnilateralState, value);
            }
        }

        /// <summary>
        /// 指數份數
        /// </summary>
        public int IndexAmount
        {
            // Number of index units the spot basket represents. It divides the spot value in the
            // basis formula.
            get { return GetValue(() => IndexAmount); }
            set { SetValue(() => IndexAmount, value); }
        }
        /// <summary>
        /// 期货合约乘数
        /// </summary>
        public int FutuContractMultiplier
        {
            // Divides both the spot and futures per-unit values in the basis formula, turning
            // money amounts into index points.
            get { return GetValue(() => FutuContractMultiplier); }
            set { SetValue(() => FutuContractMultiplier, value); }
        }

        /// <summary>
        /// 是否使用ETF申赎
        /// </summary>
        public bool IsApplyOrRedeem
        {
            get
            {
                // One-shot flag. Update clears it right after calling Apply_Redeem, so later
                // Updates that still find the arbitrage complete do not send ETF requests again.
                return GetValue(() => IsApplyOrRedeem);
            }
            set
            {
                SetValue(() => IsApplyOrRedeem, value);
            }
        }
        /// <summary>
        /// 期货组合的期货数量
        /// </summary>
        public int PortfolioFutuNum
        {
            get
            {
                // Number of futures contracts in the portfolio. It divides the futures balance in
                // the basis formula, and zero makes Update skip the basis calculation entirely.
                return GetValue(() => PortfolioFutuNum);
            }
            set
            {
                SetValue(() => PortfolioFutuNum, value);
            }
        }
        /// <summary>
        /// 預估現金
        /// </summary>
        public double ForecastCash
        {
            get
            {
                // Added to the summed spot balance before it is converted to index points in
                // Update.
                return GetValue(() => ForecastCash);
            }
            set
            {
                SetValue(() => ForecastCash, value);
            }
        }
        /// <summary>
        /// 交易标的
        /// </summary>
        public Dictionary<string, DealTarget> DealTargetDict
        {
            get
            {
                // Spot targets; Update uses only the values, never the keys. Update locks on the
                // dictionary instance itself, so assigning a new dictionary through this setter
                // changes the object that Update locks on.
                return GetValue(() => DealTargetDict);
            }
            set
            {
                SetValue(() => DealTargetDict, value);
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public ArbitrageData()
        {
            // Sets up an empty spot target set, an in-progress state and a fresh futures target,
            // so Update can run straight after construction without null checks.
            this.DealTargetDict = new Dictionary<string, DealTarget>();
            this.ArbitrageState = ArbitrageStatusEnum.ArbitrageIng;
            this.FutureTarget = new DealTargetFutu();
        }

        /// <summary>
        /// 更新信息
        /// </summary>
        public void Update()
        {
            // Other code that changes these targets' responses must lock the same dictionary
            // object to be excluded while the totals are computed.
            lock (DealTargetDict)
            {
                int count = 0;
                double spotdeal = 0;
                double futudeal = 0;
                // Each spot target's traded amount starts at zero, while spotdeal keeps adding
                // across all targets.
                foreach (var key in DealTargetDict.Values)
                {
                    int amount = 0;
                    foreach (var r in key.Responses.Values)
                    {
                        spotdeal += r.BusinessBalance;
                        amount += r.BusinessAmount;
                    }
                    // A spot target counts as filled once its summed BusinessAmount reaches
                    // TargetDealAmount. A target whose TargetDealAmount is 0 counts as filled even
                    // with no responses, since 0 >= 0.
                    if (amount >= key.TargetDealAmount)
                        count++;
                }

                // Reset before re-summing so that repeated Update calls recompute DealAmount
                // instead of adding to the last total.
                FutureTarget.DealAmount = 0;
                foreach (var key in FutureTarget.Responses.Values)
                {
                    FutureTarget.DealAmount += key.BusinessAmount;
                    futudeal += key.BusinessBalance;
                }
                // Unlike spot targets, a futures target with TargetDealAmount 0 is never counted
                // as filled.
                if (FutureTarget.DealAmount >= FutureTarget.TargetDealAmount && FutureTarget.TargetDealAmount != 0)
                    count++;
                // Example: three spot targets plus the futures target with ArbitrageEntrustNumber
                // 4. Once all four are filled, count is 4 and the arbitrage ends; with three
                // filled it stays ArbitrageIng. If ArbitrageEntrustNumber is 0, any call ends it,
                // even with count 0.
                if (count >= ArbitrageEntrustNumber)
                {
                    ArbitrageState = ArbitrageStatusEnum.ArbitrageEnd;
                    ArbitrageEntrustNumber = count;
                    // Runs on every Update that finds the arbitrage complete, not only the first;
                    // the IsApplyOrRedeem check stops it from repeating.
                    if (ArbitrageTradeCategories == ArbitrageTradeCategoriesEnum.IndexArbitrage && IsApplyOrRedeem)
                    { 
                        //若策略使用ETF申赎，开启赎回
                        Apply_Redeem();
                        // Apply_Redeem only starts tasks and returns, so this runs before those
                        // requests finish. It also runs when Apply_Redeem caught an exception, so
                        // a failed attempt is not retried.
                        IsApplyOrRedeem = false;
                    }
                }
                else
                    ArbitrageState = ArbitrageStatusEnum.ArbitrageIng;

                // Written on both branches, so ArbitrageDealNumber always reflects the latest
                // count.
                ArbitrageDealNumber = count;
                ArbitrageSpotDeal = spotdeal;
                ArbitrageFutureDeal = futudeal;

                // Example: spot balance 1,000,000 plus ForecastCash 20,000, IndexAmount 1,
                // multiplier 300 gives 3400. A futures balance of 1,005,000 over PortfolioFutuNum
                // 1 and multiplier 300 gives 3350. The deal basis is 50.
                if (PortfolioFutuNum != 0)
                {
                    ArbitrageDealBasis = ((ArbitrageSpotDeal + ForecastCash) / this.IndexAmount) / this.FutuContractMultiplier - (futudeal / this.PortfolioFutuNum) / this.FutuContractMultiplier;
                    // The reference basis adds the configured suspended-stock points on top of the
                    // deal basis.
                    ArbitrageReferenceBasis = ArbitrageDealBasis + ArbitrageSuspendedPoint;
                }
                    
            }

        }
        /// <summary>
        /// 发起申请/赎回
        /// </summary>
        private void Apply_Redeem()
        {
            // Catches exceptions thrown while reading settings and starting tasks. Exceptions
            // raised inside the started tasks are outside this try.
            try
            {
                // Example: BuildTypePositive with Short, or BuildTypeReverse with Long, skips the
                // whole method body.
                if ((ArbitrageDirection == ArbitrageDirectionEnum.BuildTypePositive && Direction == ArbitrageDirections.Long)
                    || (ArbitrageDirection == ArbitrageDirectionEnum.BuildTypeReverse && Direction == ArbitrageDirections.Short))
                {
                    FutureSpotSetting set = null;
                    // Container is read on the UI thread through a blocking Invoke, so set is
                    // assigned before the lookup below. If Container is not a FutureSpotArbitrage,
                    // the cast yields null and the following access throws into the catch.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        set = (Container as FutureSpotArbitrage).FutureSpotSetting;
                    });
                    // Takes the first template whose TemplateID matches this arbitrage's
                    // TemplateID.
                    DetailTemplateSetting detailset = set.TemplateSet.TemplateList.FirstOrDefault(a => a.TemplateID == this.TemplateID);
                    //当前策略含有ETF模块
                    if (detailset != null)
                    {
                        // ETF requests go out only when the template's build/close setting has
                        // IsOpenEtfBuyReedem enabled.
                        if (detailset.BuildCloseSetting.IsOpenEtfBuyReedem)
                        {
                            // Captured once here so every task below shares the same adapter
                            // instance.
                            TradeAdapter tradeadapter = (Container as FutureSpotArbitrage).TradeAdapter;
                            // True when every entry in the build spot list has one of the two
                            // market values compared here. An empty list also yields true.
                            Func<DetailTemplateSetting, bool> isbuildsopt = b =>
                            {
                                foreach (var key in b.BuildCloseSetting.BuildSpotCode.ComTemplateList)
                                {
                                    if (key.Market != "«¿¡÷" && key.Market != "√¿¡÷")
                                        return false;
                                }
                                return true;
                            };
                            // Same test applied to the close spot list.
                            Func<DetailTemplateSetting, bool> ispingsopt = b =>
                            {
                                foreach (var key in b.BuildCloseSetting.CloseSpot.ComTemplateList)
                                {
                                    if (key.Market != "«¿¡÷" && key.Market != "√¿¡÷")
                                        return false;
                                }
                                return true;
                            };
                            ////////////////////////////////////////////////////////////////////////////////////////////////
                            //构建的为现货卖出 平仓的为现货买入 买入的ETF会先卖出 现货没有平仓 使用ETF替代现货（买入ETF）
                            if (Direction == ArbitrageDirections.Long)
                            {
                                // For Long, the build list alone matching both markets means
                                // applying for each ETF. The close list alone matching means
                                // redeeming each ETF. When both lists match, or neither does,
                                // nothing is sent.
                                if (isbuildsopt(detailset) && !ispingsopt(detailset))
                                {
                                    // One task per ETF template entry, so requests run in parallel
                                    // and their log lines can arrive in any order. Each
                                    // iteration's key is a fresh variable, so each task sees its
                                    // own entry.
                                    foreach (var key in detailset.BuildCloseSetting.EtfTemplate.EtfTemplateList)
                                    {
                                        Task.Factory.StartNew(() =>
                                        {
                                            // The batch number ties the ETF application to this
                                            // arbitrage's stock basket.
                                            ETFApplyResonse error = tradeadapter.ApplyEtf(key, this.StockBatchNo);
                                            // On error the log shows ApplyCode and ErrorInfo; on
                                            // success it shows the ETF name and ApplyCode.
                                            if (error.IsError)
                                            {
                                                // Logging goes through the UI dispatcher because
                                                // AddLog is called from a worker task here.
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    //写入日志信息
                                                    (Container as FutureSpotArbitrage).LogRegion.AddLog(string.Format("{0}套利{1} 申购失败 原因:{2}", this.ArbitrageTransactionID, error.ApplyCode, error.ErrorInfo), TORREBEX.Log.HSLogLevel.Info);
                                                });
                                            }
                                            else
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    //写入日志信息
                                                    (Container as FutureSpotArbitrage).LogRegion.AddLog(string.Format("{0}套利 下发ETF[{1}]申购 申请编号:{2}", this.ArbitrageTransactionID, key.Name, error.ApplyCode), TORREBEX.Log.HSLogLevel.Info);
                                                });
                                        });
                                    }
                                }
                                // Mirrors the application case: only the close list matches, so
                                // each ETF is redeemed.
                                if (!isbuildsopt(detailset) && ispingsopt(detailset))
                                {
                                    foreach (var key in detailset.BuildCloseSetting.EtfTemplate.EtfTemplateList)
                                    {
                                        Task.Factory.StartNew(() =>
                                        {
                                            // RedeemEtf takes only the ETF entry; the result
                                            // carries RedeemCode and, on error, ErrorInfo.
                                            ETFRedeemResponse error2 = tradeadapter.RedeemEtf(key);
                                            if (error2.IsError)
                                            {
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    //写入日志信息
                                                    (Container as FutureSpotArbitrage).LogRegion.AddLog(string.Format("{0}套利{1} 赎回失败 原因:{2}", this.ArbitrageTransactionID, error2.RedeemCode, error2.ErrorInfo), TORREBEX.Log.HSLogLevel.Info);
                                                });
                                            }
                                            else
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    //写入日志信息
                                                    (Container as FutureSpotArbitrage).LogRegion.AddLog(string.Format("{0}套利 下发ETF[{1}]赎回 赎回编号:{2}", this.ArbitrageTransactionID, key.Name, error2.RedeemCode), TORREBEX.Log.HSLogLevel.Info);
                                                });
                                        });
                                    }
                                }
                            }
                            //构建的为现货买入 平仓的为现货卖出 买入的ETF会先卖出 现货卖出会处理为空仓 使用ETF替代现货（赎回ETF）
                            if (Direction == ArbitrageDirections.Short)
                            {
                                // For Short the choice is reversed from Long: when only the close
                                // list matches, each ETF is applied for.
                                if (!isbuildsopt(detailset) && ispingsopt(detailset))
                                {
                                    foreach (var key in detailset.BuildCloseSetting.EtfTemplate.EtfTemplateList)
                                    {
                                        Task.Factory.StartNew(() =>
                                        {
                                            ETFApplyResonse error = tradeadapter.ApplyEtf(key, this.StockBatchNo);
                                            if (error.IsError)
                                            {
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    //写入日志信息
                                                    (Container as FutureSpotArbitrage).LogRegion.AddLog(string.Format("{0}套利{1} 申购失败 原因:{2}", this.ArbitrageTransactionID, error.ApplyCode, error.ErrorInfo), TORREBEX.Log.HSLogLevel.Info);
                                                });
                                            }
                                            else
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    //写入日志信息
                                                    (Container as FutureSpotArbitrage).LogRegion.AddLog(string.Format("{0}套利 下发ETF[{1}]申购 申请编号:{2}", this.ArbitrageTransactionID, key.Name, error.ApplyCode), TORREBEX.Log.HSLogLevel.Info);
                                                });
                                        });
                                    }
                                }
                                // For Short, when only the build list matches, each ETF is
                                // redeemed.
                                if (isbuildsopt(detailset) && !ispingsopt(detailset))
                                {
                                    foreach (var key in detailset.BuildCloseSetting.EtfTemplate.EtfTemplateList)
                                    {
                                        // The outer task only starts an inner task that makes the
                                        // redeem request, then finishes.
                                        Task.Factory.StartNew(() =>
                                        {
                                            Task.Factory.StartNew(() =>
                                            {
                                                // The result is logged the same way as in the Long
                                                // redemption branch.
                                                ETFRedeemResponse error2 = tradeadapter.RedeemEtf(key);
                                                if (error2.IsError)
                                                {
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        //写入日志信息
                                                        (Container as FutureSpotArbitrage).LogRegion.AddLog(string.Format("{0}套利{1} 赎回失败 原因:{2}", this.ArbitrageTransactionID, error2.RedeemCode, error2.ErrorInfo), TORREBEX.Log.HSLogLevel.Info);
                                                    });
                                                }
                                                else
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        //写入日志信息
                                                        (Container as FutureSpotArbitrage).LogRegion.AddLog(string.Format("{0}套利 下发ETF[{1}]赎回 赎回编号:{2}", this.ArbitrageTransactionID, key.Name, error2.RedeemCode), TORREBEX.Log.HSLogLevel.Info);
                                                    });
                                            });
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes to the shared logger.
                // Nothing is written to the arbitrage's own log region.
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }
    }
}
