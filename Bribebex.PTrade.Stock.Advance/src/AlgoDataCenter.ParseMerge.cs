/*
 * Turns unpacked response rows about algorithmic trading schemes, their instructions, entrusts and
 * deals into response objects, then merges those objects into this data center's stored
 * collections. Each Parse method reads named fields, uses a default for any missing field and
 * derives a few values. Each Merge method looks up a matching stored item: if there is none it
 * adds the new one and returns true, otherwise it may update the stored item in place by that
 * type's own newness rule. UpdateSchemeStatistics refreshes a stored scheme's totals from an
 * instruction row while holding syncObj1.
 */
using System;
using System.Windows;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using TORREBEX.Communication;
using Bribebex.PTrade.Core;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using Bribebex.Core;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Runtime.Remoting.Contexts;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoDataCenter : BindableBase
    {
        /// <summary>
        /// Builds a scheme record from one row. ExchangeType is copied from this data center's own
        /// property, not from the row. OriginNo falls back to SchemeCode when origin_no is absent,
        /// so a row without it is looked up by its own scheme code in MergeSchemeInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private QuerySchemeInfoResponse ParseSchemeInfo(TORREBEX.Communication.IT2UnPacker data)
        {
            QuerySchemeInfoResponse queryResponse = new QuerySchemeInfoResponse();
            queryResponse.FundAccount = data.GetStr("fund_account", "");
            queryResponse.AssetProp = data.GetChar("asset_prop", ' ');
            queryResponse.ExchangeType = ExchangeType;
            queryResponse.SchemeCode = data.GetInt64("scheme_code", 0);
            queryResponse.OriginNo = data.GetInt64("origin_no", queryResponse.SchemeCode);
            queryResponse.StrategyId = data.GetInt("strategy_id", 0);
            queryResponse.StrategyName = data.GetStr("strategy_name", "");
            queryResponse.CreateDate = data.GetInt("create_date", 0);
            queryResponse.CreateTime = data.GetInt("create_time", 0);
            queryResponse.SchemeStatus = data.GetChar("scheme_status", ' ');
            queryResponse.RevokeCause = data.GetStr("revoke_cause", "");
            queryResponse.SchemeStartTime = data.GetStr("scheme_start_time", "");
            queryResponse.SchemeEndTime = data.GetStr("scheme_end_time", "");
            queryResponse.StrategyProviderId = data.GetInt("strategy_provider_id", 0);
            queryResponse.SchemeStopFlag = data.GetChar("scheme_stop_flag", ' ');
            queryResponse.ProfitBalance = data.GetDouble("profit_balance", 0);
            queryResponse.Fee = data.GetDouble("total_fee", 0);
            // Net profit is profit_balance minus total_fee, e.g. 120.5 profit and 3.5 fee give
            // 117.
            queryResponse.ProfitBalanceContainFee = (queryResponse.ProfitBalance - queryResponse.Fee);
            queryResponse.TotalInsAmount = data.GetDouble("total_ins_amount", 0);
            queryResponse.TotalDealAmount = data.GetDouble("total_deal_amount", 0);
            // Schedule is the filled percentage, rounded to two places, and is set only when both
            // totals are positive. Otherwise it keeps the object's default. For example, 2500
            // dealt of 10000 instructed gives 25, and 1 of 3 gives 33.33.
            if (queryResponse.TotalInsAmount > 0 && queryResponse.TotalDealAmount > 0)
            {
                double schedule = (queryResponse.TotalDealAmount / queryResponse.TotalInsAmount) * 100;
                queryResponse.Schedule = Math.Round(schedule, 2);
            }
            queryResponse.UpdateItemId = data.GetInt("update_item_id", 0);
            // A null default lets the check below tell an absent field apart from an empty one.
            // Only a non-null value is searched.
            string algostrategyparams = data.GetStr("algostrategy_params", null);
            queryResponse.AlgostrategyParams = algostrategyparams;
            if (algostrategyparams != null)
            {
                // The pattern matches auth_balance[...] with an optional minus sign and optional
                // decimals. The wrapper is stripped from the whole match and the rest is cast,
                // falling back to 0. For example, "auth_balance[50000.5]" yields 50000.5.
                Match match = Regex.Match(algostrategyparams, @"auth_balance\[(-?\d+(\.\d*)?)\]");
                if (match.Success)
                {
                    queryResponse.SchemeAuthBalance = ObjectHelper.CastTo<double>(match.Value.Replace("auth_balance[", "").Replace("]", ""), 0);
                }
                else
                {
                    // target_amount is tried only when no auth_balance entry matched. If neither
                    // matches, SchemeAuthBalance stays at its default.
                    match = Regex.Match(algostrategyparams, @"target_amount\[(-?\d+(\.\d*)?)\]");
                    if (match.Success)
                    {
                        queryResponse.SchemeAuthBalance = ObjectHelper.CastTo<double>(match.Value.Replace("target_amount[", "").Replace("]", ""), 0);
                    }
                    
                }
                // end_date is searched on its own, whether or not a balance was found. It accepts
                // only unsigned digits, so "end_date[-5]" does not match and EndDate keeps its
                // default.
                match = Regex.Match(algostrategyparams, @"end_date\[(\d+)\]");
                if (match.Success)
                {
                    queryResponse.EndDate = ObjectHelper.CastTo<int>(match.Value.Replace("end_date[", "").Replace("]", ""), 0);
                }
            }
            return queryResponse;
        }

        /// <summary>
        /// Builds an instruction record from one row. Its fee comes from the "fee" field, not
        /// "total_fee". MessageId is read here because MergeSchemeInsInfo compares it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private QuerySchemeInsInfoResponse ParseSchemeInsInfo(TORREBEX.Communication.IT2UnPacker data)
        {
            QuerySchemeInsInfoResponse queryResponse = new QuerySchemeInsInfoResponse();
            queryResponse.FundAccount = data.GetStr("fund_account", "");
            queryResponse.AssetProp = data.GetChar("asset_prop", ' ');
            queryResponse.StrategyId = data.GetInt("strategy_id", 0);
            queryResponse.SchemeInsCode = data.GetStr("scheme_ins_code", "");
            queryResponse.AlgoStatus = data.GetChar("algo_status", ' ');
            queryResponse.MarketNo = data.GetStr("market_no", "");
            queryResponse.ReportCode = data.GetStr("report_code", "");
            queryResponse.StockName = data.GetStr("stock_name", "");
            queryResponse.EntrustDirection = data.GetStr("entrust_direction", "");
            queryResponse.InsAmount = data.GetDouble("ins_amount", 0);
            queryResponse.InsPrice = data.GetDouble("ins_price", 0);
            queryResponse.EntrustAmount = data.GetDouble("entrust_amount", 0);
            queryResponse.DealAmount = data.GetDouble("deal_amount", 0);
            queryResponse.DealBalance = data.GetDouble("deal_balance", 0);
            queryResponse.DealAvgPrice = data.GetDouble("deal_avg_price", 0);
            queryResponse.EntrustTimes = data.GetInt("entrust_times", 0);
            queryResponse.CanceledTimes = data.GetInt("canceled_times", 0);
            queryResponse.Message = data.GetStr("message", "");
            queryResponse.SchemeCode = data.GetInt64("scheme_code", 0);
            // This uses the same fallback as schemes: a missing origin_no takes the scheme code.
            // UpdateSchemeStatistics uses OriginNo to find the parent scheme.
            queryResponse.OriginNo = data.GetInt64("origin_no", queryResponse.SchemeCode);
            queryResponse.ProfitBalance = data.GetDouble("profit_balance", 0);
            queryResponse.Fee = data.GetDouble("fee", 0);
            queryResponse.ProfitBalanceContainFee = (queryResponse.ProfitBalance - queryResponse.Fee);
            queryResponse.UpdateItemId = data.GetInt("update_item_id", 0);
            queryResponse.MessageId = data.GetInt("message_id", 0);
            return queryResponse;
        }

        /// <summary>
        /// Builds an entrust record from one row. Every field falls back to an empty string, a
        /// space char or zero when the row lacks it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private QueryAlgoEntrustResponse ParseAlgoEntrust(TORREBEX.Communication.IT2UnPacker data)
        {
            QueryAlgoEntrustResponse queryResponse = new QueryAlgoEntrustResponse();
            queryResponse.FundAccount = data.GetStr("fund_account", "");
            queryResponse.AssetProp = data.GetChar("asset_prop", ' ');
            queryResponse.EntrustNo = data.GetStr("entrust_no", "");
            queryResponse.EntrustNoS = data.GetStr("entrust_no_s", "");
            queryResponse.MarketNo = data.GetStr("market_no", "");
            queryResponse.StockCode = data.GetStr("stock_code", "");
            queryResponse.StockName = data.GetStr("stock_name", "");
            queryResponse.EntrustStatus = data.GetChar("entrust_status", ' ');
            queryResponse.EntrustPrice = data.GetDouble("entrust_price", 0);
            queryResponse.EntrustDirection = data.GetStr("entrust_direction", "");
            queryResponse.EntrustDate = data.GetInt("entrust_date", 0);
            queryResponse.EntrustTime = data.GetInt("entrust_time", 0);
            queryResponse.EntrustAmount = data.GetDouble("entrust_amount", 0);
            queryResponse.DealAmount = data.GetDouble("deal_amount", 0);
            queryResponse.DealBalance = data.GetDouble("deal_balance", 0);
            queryResponse.WithdrawAmount = data.GetDouble("withdraw_amount", 0);
            queryResponse.SchemeCode = data.GetInt64("scheme_code", 0);
            queryResponse.RevokeCause = data.GetStr("revoke_cause", "");
            queryResponse.ReportSerialNoBranch = data.GetStr("report_serial_no_branch", "");
            // CancelInfo and RevokeCause are both filled from the same revoke_cause field.
            queryResponse.CancelInfo = data.GetStr("revoke_cause", "");
            queryResponse.AlgoOrdid = data.GetStr("algo_ordid", "");
            queryResponse.StrategyId = data.GetInt("strategy_id", 0);
            queryResponse.StrategyName = data.GetStr("strategy_name", "");
            queryResponse.SchemeId = data.GetStr("scheme_id","");
            queryResponse.SchemeInsSerialNo = data.GetStr("scheme_ins_serial_no","");
            queryResponse.OriginAlgoOrdid = data.GetStr("origin_algo_ordid","");
            // When entrust_no_s is missing or empty, ext_str is used instead. The method checks
            // after the normal read, so a non-empty entrust_no_s always wins.
            if (string.IsNullOrEmpty(queryResponse.EntrustNoS))
            {
                queryResponse.EntrustNoS = data.GetStr("ext_str", "");
            }
            return queryResponse;
        }

        /// <summary>
        /// Builds a deal record from one row. EntrustNoS uses the same ext_str fallback as
        /// entrusts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private QueryAlgoDealResponse ParseAlgoDeal(TORREBEX.Communication.IT2UnPacker data)
        {
            QueryAlgoDealResponse queryResponse = new QueryAlgoDealResponse();
            queryResponse.FundAccount = data.GetStr("fund_account", "");
            queryResponse.AssetProp = data.GetChar("asset_prop", ' ');
            queryResponse.DealDate = data.GetInt("deal_date", 0);
            queryResponse.DealTime = data.GetInt("deal_time", 0);
            queryResponse.DealNo = data.GetStr("deal_no", "");
            queryResponse.EntrustNo = data.GetStr("entrust_no", "");
            queryResponse.EntrustNoS = data.GetStr("entrust_no_s", "");
            queryResponse.MarketNo = data.GetStr("market_no", "");
            queryResponse.StockCode = data.GetStr("stock_code", "");
            queryResponse.StockName = data.GetStr("stock_name", "");
            queryResponse.EntrustDirection = data.GetStr("entrust_direction", "");
            queryResponse.DealAmount = data.GetDouble("deal_amount", 0);
            queryResponse.DealBalance = data.GetDouble("deal_balance", 0);
            queryResponse.DealPrice = data.GetDouble("deal_price", 0);
            queryResponse.TotalFee = data.GetDouble("total_fee", 0);
            queryResponse.SchemeCode = data.GetInt64("scheme_code", 0);
            queryResponse.StrategyId = data.GetInt("strategy_id", 0);
            queryResponse.StrategyName = data.GetStr("strategy_name", "");
            if (string.IsNullOrEmpty(queryResponse.EntrustNoS))
            {
                queryResponse.EntrustNoS = data.GetStr("ext_str", "");
            }
            return queryResponse;
        }

        /// <summary>
        /// The lookup key is the passed account and asset property plus the item's OriginNo, not
        /// the item's own account fields. A new scheme is stored through UpdateSchemeInfo, and a
        /// SchemeDataChangedMessage carrying its scheme code and strategy id is published. Only
        /// this case returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MergeSchemeInfo(string infoAccount, char assetProp, QuerySchemeInfoResponse itemData)
        {
            bool added = false;
            QuerySchemeInfoResponse queryScheme = this.GetSchemeInfo(infoAccount, assetProp, itemData.OriginNo);
            if (queryScheme == null)
            {
                this.UpdateSchemeInfo(itemData);
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDataChangedMessage>>().Publish(new SchemeDataChangedMessage(itemData.SchemeCode, itemData.StrategyId));
                added = true;
            }
            else if ((itemData.SchemeCode > queryScheme.SchemeCode) || (itemData.SchemeCode == queryScheme.SchemeCode && itemData.UpdateItemId > queryScheme.UpdateItemId))
            {
                // The stored scheme takes the incoming data only when the incoming SchemeCode is
                // higher, or the code is equal and UpdateItemId is higher. For example, with
                // stored (7, 3), incoming (7, 2) or (7, 3) is ignored, while (7, 4) or (8, 0)
                // replaces it.
                queryScheme.UpdateData(itemData);
            }
            return added;
        }

        /// <summary>
        /// Copies scheme-level totals carried on an instruction row into the parent scheme found by
        /// account, asset property and OriginNo. If no such scheme is stored, nothing changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSchemeStatistics(QuerySchemeInsInfoResponse queryResponse, TORREBEX.Communication.IT2UnPacker data)
        {
            // The lookup and all the writes happen under syncObj1. That way the profit, fee,
            // totals and schedule are changed together as one step.
            lock (this.syncObj1)
            {
                QuerySchemeInfoResponse queryScheme = this.GetSchemeInfo(queryResponse.FundAccount, queryResponse.AssetProp, queryResponse.OriginNo);
                if (queryScheme != null)
                {
                    // These are read from the raw row with the scheme's field names. The values
                    // that ParseSchemeInsInfo stored on the instruction, such as its "fee", are
                    // not used here.
                    queryScheme.ProfitBalance = data.GetDouble("profit_balance", 0);
                    queryScheme.Fee = data.GetDouble("total_fee", 0);
                    queryScheme.ProfitBalanceContainFee = (queryScheme.ProfitBalance - queryScheme.Fee);
                    queryScheme.TotalInsAmount = data.GetDouble("total_ins_amount", 0);
                    queryScheme.TotalDealAmount = data.GetDouble("total_deal_amount", 0);
                    // When either total is zero, the earlier Schedule value is kept rather than
                    // reset.
                    if (queryScheme.TotalInsAmount > 0 && queryScheme.TotalDealAmount > 0)
                    {
                        double schedule = (queryScheme.TotalDealAmount / queryScheme.TotalInsAmount) * 100;
                        queryScheme.Schedule = Math.Round(schedule, 2);
                    }
                }
            }
        }

        /// <summary>
        /// GetSchemeDetailInfo decides which stored instruction matches. An existing one is updated
        /// only when the incoming MessageId is strictly greater, so equal or older messages are
        /// dropped. Unlike schemes, no change message is published on add.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MergeSchemeInsInfo(QuerySchemeInsInfoResponse itemData)
        {
            bool added = false;
            QuerySchemeInsInfoResponse queryScheme = this.GetSchemeDetailInfo(itemData);
            if (queryScheme == null)
            {
                this.UpdateSchemeDetail(itemData);
                added = true;
            }
            else if (itemData.MessageId > queryScheme.MessageId)
            {
                queryScheme.UpdateData(itemData);
            }
            return added;
        }

        /// <summary>
        /// When an entrust is already stored, the stored object's IsNeedUpdate decides whether the
        /// incoming one replaces its data. The method returns true only when a new entrust was
        /// added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MergeAlgoEntrust(QueryAlgoEntrustResponse itemData)
        {
            bool added = false;
            QueryAlgoEntrustResponse queryScheme = this.GetSchemeEntrust(itemData);
            if (queryScheme == null)
            {
                this.AddSchemeEntrust(itemData);
                added = true;
            }
            else if (queryScheme.IsNeedUpdate(itemData))
            {
                queryScheme.Update(itemData);
            }
            return added;
        }

        /// <summary>
        /// A deal is only ever added: once GetSchemeDeal finds a match, the incoming item is
        /// ignored and false is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MergeAlgoDeal(QueryAlgoDealResponse itemData)
        {
            bool added = false;
            QueryAlgoDealResponse queryScheme = this.GetSchemeDeal(itemData);
            if (queryScheme == null)
            {
                this.AddSchemeDeal(itemData);
                added = true;
            }
            return added;
        }
    }
}
