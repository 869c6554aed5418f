/*
 * Consumes queued T2 push messages and routes each one by its function number, which is read from
 * settings for every comparison rather than held as a constant. Scheme status notices trigger
 * scheme refreshes, and scheme instance notices set a detail-update flag. Subscription pushes fill
 * stock data, and deal pushes update schemes, filtered by IsH5Mode, CurrUser, CurrSchemeInfo and
 * CurrSchemeInsInfo. Each branch obtains an unpacker from UcfContext.T2, reads its fields and then
 * releases it. The small predicates compare a response's identifiers with the stored old scheme
 * selections or with the day's strategy lists.
 */
using System;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 算法服务
    /// </summary>
    public partial class AlgoBarService : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// 推送消息处理
        /// </summary>
        private void HandlerDataPush()
        {
            // GetConsumingEnumerable blocks while the queue is empty and ends only once the queue
            // is marked complete for adding, so this loop runs for the queue's whole lifetime.
            foreach (var data in DataTableToCSVQueue.GetConsumingEnumerable())
            {
                // The try wraps each message separately, so a message that throws is logged and
                // the loop moves on to the next one.
                try
                {
                    // Item3 carries the function number that picks the branch, and Item2 carries
                    // the packed body handed to the unpacker.
                    var funcNo = data.Item3;
                    // A function number that matches none of the branches below is dropped without
                    // any action.
                    if (funcNo == SettingService.Read<string>(ReqNo.NOTICE_SCHEME_STATUS)
                     || funcNo == SettingService.Read<string>(ReqNo.NOTICE_H5STRATEGY_STATUS)
                     || funcNo == SettingService.Read<string>(ReqNo.NOTICE_SCHEME_INFO))
                    {
                        //算法状态有变化
                        long schemecode = 0;
                        var unpack = UcfContext.T2.GetT2UnPacker(data.Item2);
                        if (!unpack.IsEmpty)
                        {
                            // The scheme code stays 0 when the packer is empty, and that 0 is what
                            // gets passed on to the refresh.
                            schemecode = unpack.GetInt64(Field.FIELD_SCHEME_CODE);
                        }
                        UcfContext.T2.ReleaseT2UnPacker(unpack);

                        // In H5 mode two refreshes run, first with 0 and then with the pushed
                        // code, so an empty packer leads to two refreshes with 0.
                        if (IsH5Mode)  //如果是H5模式，子算法状态也会推送当前的子算法所属的算法状态
                        {
                            //刷新算法信息
                            TryRefreshSchemeInfos(0);
                        }

                        //刷新算法信息
                        TryRefreshSchemeInfos(schemecode);
                    }
                    else if (funcNo == SettingService.Read<string>(ReqNo.NOTICE_SCHEME_INS_STATUS))
                    {
                        //算法子信息状态有变化
                        long schemecode = 0;
                        var unpack = UcfContext.T2.GetT2UnPacker(data.Item2);
                        if (!unpack.IsEmpty)
                        {
                            schemecode = unpack.GetInt64(Field.FIELD_SCHEME_CODE);
                        }
                        // A code of 0, including the default from an empty packer, never sets the
                        // flag.
                        if (schemecode>0)
                        {
                            if (CurrSchemeInfo?.SchemeCode == schemecode)
                            {
                                // Only a flag is set here, and only for the scheme currently
                                // selected; a push for scheme 7 while scheme 5 is current changes
                                // nothing.
                                TimerUpdateDetail = true;
                            }
                        }
                        // The unpacker is released only after the scheme code has been read and
                        // compared.
                        UcfContext.T2.ReleaseT2UnPacker(unpack);
                    }
                    else if (funcNo == SettingService.Read<string>(ReqNo.QUERY_ALGO_INFO_PUSH)
                     || funcNo == SettingService.Read<string>(ReqNo.QUERY_H5STRATEGY_INFO_PUSH)
                     || funcNo == SettingService.Read<string>(ReqNo.QUERY_RESEARCH_INFO_PUSH)
                     || funcNo == SettingService.Read<string>(ReqNo.QUERY_SCHEMESTOCK_INFO_PUSH)
                     || funcNo == SettingService.Read<string>(ReqNo.QUERY_ORGMODEL_INFO_PUSH)
                     || funcNo == SettingService.Read<string>(ReqNo.QUERY_ORGMODELSTOCK_INFO_PUSH))
                    {
                        //算法订阅推送或者H5策略推送
                        long schemecode = 0;
                        // These fields default to empty strings, so an empty packer leaves the
                        // instance code empty, which the account checks below accept.
                        string schemeinscode = string.Empty;
                        string reportcode = string.Empty;
                        string marketno = string.Empty;
                        var unpack = UcfContext.T2.GetT2UnPacker(data.Item2);
                        try
                        {
                        if (!unpack.IsEmpty)
                        {
                            schemecode = unpack.GetInt64(Field.FIELD_SCHEME_CODE);
                            schemeinscode = unpack.GetStr(Field.FIELD_SCHEME_INS_CODE);
                            reportcode = unpack.GetStr(Field.FIELD_REPORT_CODE);
                            marketno = unpack.GetStr(Field.FIELD_MARKET_NO);
                        }

                        // H5 mode filters by account alone and skips the scheme, report code and
                        // market checks that strategy mode applies.
                        if (IsH5Mode)  //H5模式处理
                        {
                            // The push passes when it carries no instance code or one equal to the
                            // current fund account; with CurrUser null, only an empty code passes.
                            if (string.IsNullOrEmpty(schemeinscode) || schemeinscode == CurrUser?.FundAccount)
                            {
                                // The stock code is read from the same unpacker before the finally
                                // block releases it.
                                var stockCode = unpack.GetStr(Field.FIELD_STOCK_CODE);
                                // An empty stock code skips the fill.
                                if (stockCode != "")
                                {
                                    FillStockData(schemecode, stockCode, reportcode, marketno);
                                }
                            }
                        }
                        else   //算法策略模式
                        {
                            // Strategy mode needs every level to match. For example, a push for
                            // scheme 5, report code A and market 1 fills only while scheme 5 is
                            // current and the current instance has report code A and market 1; any
                            // difference drops it.
                            if (string.IsNullOrEmpty(schemeinscode) || schemeinscode == CurrUser?.FundAccount)
                            {
                                // A scheme code of 0 never fills, even when the current scheme is
                                // unset.
                                if (schemecode > 0)
                                {
                                    if (CurrSchemeInfo?.SchemeCode == schemecode)
                                    {
                                        // An empty report code is rejected before comparing, so it
                                        // cannot match an instance whose report code is also
                                        // empty.
                                        if (!string.IsNullOrEmpty(reportcode))
                                        {
                                            if (CurrSchemeInsInfo?.ReportCode == reportcode)
                                            {
                                                if (CurrSchemeInsInfo?.MarketNo == marketno)
                                                {
                                                    var stockCode = unpack.GetStr(Field.FIELD_STOCK_CODE);
                                                    if (stockCode != "")
                                                    {
                                                        FillStockData(schemecode, stockCode, reportcode, marketno);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        }
                        finally
                        {
                            // The packer is released whether or not a call above throws.
                            UcfContext.T2.ReleaseT2UnPacker(unpack);
                        }
                    }
                    else if (funcNo == SettingService.Read<string>(ReqNo.QUERY_ALGO_FUND_DEAL_INFO_PUSH))
                    {
                        //算法成交订阅推送
                        long schemecode = 0;
                        // These fields default to empty, as in the subscription branch, so an
                        // empty packer still passes the account check.
                        string schemeinscode = string.Empty;
                        string reportcode = string.Empty;
                        string marketno = string.Empty;
                        var unpack = UcfContext.T2.GetT2UnPacker(data.Item2);
                        try
                        {
                        if (!unpack.IsEmpty)
                        {
                            schemecode = unpack.GetInt64(Field.FIELD_SCHEME_CODE);
                            schemeinscode = unpack.GetStr(Field.FIELD_SCHEME_INS_CODE);
                            reportcode = unpack.GetStr(Field.FIELD_REPORT_CODE);
                            marketno = unpack.GetStr(Field.FIELD_MARKET_NO);
                        }

                        if (IsH5Mode)  //H5模式处理
                        {
                            if (string.IsNullOrEmpty(schemeinscode) || schemeinscode == CurrUser?.FundAccount)
                            {
                                var stockCode = unpack.GetStr(Field.FIELD_STOCK_CODE);
                                // A deal is applied only when both the entrust number and the
                                // stock code are non-empty.
                                if (!string.IsNullOrEmpty(unpack.GetStr(Field.FIELD_ENTRUST_NO)) && !string.IsNullOrEmpty(stockCode))
                                {
                                    // UpdateSchemes receives the live unpacker, so it has to read
                                    // everything it needs before the finally block releases it.
                                    UpdateSchemes(unpack);
                                }
                            }
                        }
                        else   //算法策略模式
                        {
                            // Same chain as the subscription branch: account, non-zero scheme
                            // equal to the current scheme, non-empty matching report code, then
                            // market.
                            if (string.IsNullOrEmpty(schemeinscode) || schemeinscode == CurrUser?.FundAccount)
                            {
                                if (schemecode > 0)
                                {
                                    if (CurrSchemeInfo?.SchemeCode == schemecode)
                                    {
                                        if (!string.IsNullOrEmpty(reportcode))
                                        {
                                            if (CurrSchemeInsInfo?.ReportCode == reportcode)
                                            {
                                                if (CurrSchemeInsInfo?.MarketNo == marketno)
                                                {
                                                    var stockCode = unpack.GetStr(Field.FIELD_STOCK_CODE);
                                                    if (!string.IsNullOrEmpty(unpack.GetStr(Field.FIELD_ENTRUST_NO)) && !string.IsNullOrEmpty(stockCode))
                                                    {
                                                        // As in H5 mode, the unpacker itself is passed on
                                                        // and released only after UpdateSchemes returns.
                                                        UpdateSchemes(unpack);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        }
                        finally
                        {
                            // As above, the packer is released whether or not a call above throws.
                            UcfContext.T2.ReleaseT2UnPacker(unpack);
                        }
                    }

                }
                catch (Exception ex)
                {
                    //日志
                    LogHelper.LogException(ex);
                }
            }
        }

        /// <summary>
        /// True when the response's scheme code equals the stored old scheme's; with OldSchemeInfo
        /// null, the code is compared against null.
        /// </summary>
        private bool IsOldSchemeInfo(QuerySchemeInfoResponse info)
        {
            return info.SchemeCode == OldSchemeInfo?.SchemeCode;
        }

        /// <summary>
        /// strategyId是否在今日策略列表里
        /// </summary>
        private bool IsCurrDayStrategy(QuerySchemeInfoResponse info)
        {
            // Tests the response's strategy id against CurrDayStrategyList.
            return CurrDayStrategyList.Contains(info.StrategyId);
        }

        /// <summary>
        /// strategyId是否不在今日策略列表里
        /// </summary>
        private bool IsNotCurrDayStrategy(QuerySchemeInfoResponse info)
        {
            // Exact negation of IsCurrDayStrategy over the same list.
            return !CurrDayStrategyList.Contains(info.StrategyId);
        }

        /// <summary>
        /// Same scheme code comparison as IsOldSchemeInfo.
        /// </summary>
        private bool MatchesOldSchemeInfo(QuerySchemeInfoResponse info)
        {
            return info.SchemeCode == OldSchemeInfo?.SchemeCode;
        }

        /// <summary>
        /// Matches on report code and scheme code but ignores the instance code; with
        /// OldSchemeInsInfo null, both sides are compared against null.
        /// </summary>
        private bool MatchesOldSchemeInsReport(QuerySchemeInsInfoResponse info)
        {
            return info.ReportCode == OldSchemeInsInfo?.ReportCode
                && info.SchemeCode == OldSchemeInsInfo?.SchemeCode;
        }

        /// <summary>
        /// Stricter than MatchesOldSchemeInsReport, because the instance code must match as well.
        /// </summary>
        private bool MatchesOldSchemeIns(QuerySchemeInsInfoResponse info)
        {
            return info.SchemeInsCode == OldSchemeInsInfo?.SchemeInsCode
                && info.ReportCode == OldSchemeInsInfo?.ReportCode
                && info.SchemeCode == OldSchemeInsInfo?.SchemeCode;
        }

        /// <summary>
        /// This check and the two predicates below use dayTradeStrategyList rather than
        /// CurrDayStrategyList.
        /// </summary>
        private bool IsHisStrategy(QueryHisSchemeInfoResponse info)
        {
            return dayTradeStrategyList.Contains(info.StrategyId);
        }

        private bool IsHisStrategyDetail(QueryHisSchemeDetailInfoResponse info)
        {
            return dayTradeStrategyList.Contains(info.StrategyId);
        }

        /// <summary>
        /// Same list test applied to an H5 strategy response.
        /// </summary>
        private bool IsHisH5Strategy(QueryH5StrategyInfoResponse info)
        {
            return dayTradeStrategyList.Contains(info.StrategyId);
        }
    }
}
