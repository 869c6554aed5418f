/*
 * Queries an option account's asset, margin and risk figures by sending one request through a UFX
 * function call and collecting the returned rows into a reply. The packer callback writes the
 * sender header, the shared request fields, then this query's fields in a fixed positional order.
 * The unpacker callback walks the result set row by row, copying named columns into one response
 * object per row. An exception passed to the exception handler is stored on the reply as a
 * message, so callers must check the reply for an error as well as reading its results.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi
    {
        /// <summary>
        /// The reply is created before the call and filled only through the callbacks, so its
        /// contents are complete once the awaited Call returns.
        /// </summary>
        public async Task<Reply<OptionQryAssetResponse>> OptionQryAsset(OptionQryAssetRequest request)
        {
            var reply = new Reply<OptionQryAssetResponse>();
            // The function number picks the remote service, and the values packed below must match
            // the field layout that service expects.
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362846,
                PackerHandler = packer =>
                {
                    // Packing is positional: no field names are sent, so the order of these calls
                    // is the wire layout, and inserting, removing or reordering any line shifts
                    // every later field.
                    packSender(packer);
                    packRequestSender(packer, request);
                    // BranchNo is packed here and again three values later; each copy fills its
                    // own slot, so dropping one would misalign everything after it.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // A fixed character is sent in this slot, between the password and the user
                    // token, no matter what the request holds.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.Reserve);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.OptionAccount);
                    packer.AddValue(request.Market);
                    packer.AddValue(request.UnderlyingSecuId);
                    packer.AddValue(request.ContractId);
                    packer.AddValue(request.ReportNo);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.BusinessFlag);
                    packer.AddValue(request.RelatedNo);
                    packer.AddValue(request.RelatedRowid);
                    packer.AddValue(request.RelatedPosition);
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Each loop pass reads one result row. An empty result set skips the loop,
                    // leaving Result with no entries and no error set.
                    while (!unpacker.IsEOF)
                    {
                        var response = new OptionQryAssetResponse();
                        // The account is not read from the row but copied from the request, so
                        // every response carries the account that was queried.
                        response.FundAccount = request.FundAccount;
                        // Each numeric column is read by name with 0 as the second argument. Where
                        // that argument is the fallback for a missing column, a 0 here cannot tell
                        // an absent column from a real zero balance.
                        response.TotalAsset = unpacker.GetDouble("fundbln", 0);
                        response.FundAsset = unpacker.GetDouble("fundavl", 0);
                        response.EnableBalance = unpacker.GetDouble("assureenablebalance", 0);
                        response.EnableBailBalance = unpacker.GetDouble("remainbailbalance", 0);
                        response.UsedBailBalance = unpacker.GetDouble("usedbailbalance", 0);
                        response.IncomeBalance = unpacker.GetDouble("morebln", 0);
                        response.RiskDegree = unpacker.GetDouble("riskdegree1", 0);
                        response.RealRiskDegree = unpacker.GetDouble("realriskdegree1", 0);
                        response.RealUsedBail = unpacker.GetDouble("exebail", 0);
                        response.FetchBalance = unpacker.GetDouble("fetchbln", 0);
                        // Text columns such as the currency are read with an empty string as the
                        // second argument.
                        response.MoneyType = unpacker.GetStr("moneytype", "");
                        response.BeginBalance = unpacker.GetDouble("beginbalance", 0);
                        response.AssetBalance = unpacker.GetDouble("assetbln", 0);
                        response.CurrentBalance = unpacker.GetDouble("edlbln", 0);
                        response.NetAsset = unpacker.GetDouble("accountassetbln", 0);
                        response.FutuAsset = unpacker.GetDouble("futuassetbln", 0);
                        response.StockAsset = unpacker.GetDouble("stockassetbln", 0);
                        response.BondAsset = unpacker.GetDouble("bondassetbln", 0);
                        response.RepoAsset = unpacker.GetDouble("repoassetbln", 0);
                        response.OptionAsset = unpacker.GetDouble("optassetbln", 0);
                        response.OtherAsset = unpacker.GetDouble("exbghassetbln", 0);
                        response.AccountCode = unpacker.GetStr("AccountCode", "");
                        response.AssetNo = unpacker.GetStr("assetserial", "");
                        response.OccurFrozenBalance = unpacker.GetDouble("frzfundbln", 0);
                        response.UnFrozenBalanceT = unpacker.GetDouble("unfrzfundbln", 0);
                        response.BusinessFrozenBalance = unpacker.GetDouble("bizfrzfundbln", 0);
                        response.BusinessUnfrozenBalance = unpacker.GetDouble("bizunfrzfundbln", 0);
                        response.UncomeAssetBalance = unpacker.GetDouble("uncomeassetbln", 0);
                        response.AssureRealBalance = unpacker.GetDouble("assurerealbln", 0);
                        response.ExelockBailBalance = unpacker.GetDouble("exelockbailbln", 0);
                        response.ExefrozenBalance = unpacker.GetDouble("exefrzbail", 0);
                        response.OptadvanceBalance = unpacker.GetDouble("pretownbln", 0);
                        response.DebitInterest = unpacker.GetDouble("debitinterest", 0);
                        // CurrentBalance was already set from the same column above; this second
                        // read writes the same value again.
                        response.CurrentBalance = unpacker.GetDouble("edlbln", 0);
                        response.HedgeExchRiskDegree = unpacker.GetDouble("hedgeexchriskdegree", 0);
                        response.ShortBalance = unpacker.GetDouble("shortbln", 0);
                        response.CombBailBalance = unpacker.GetDouble("combusedbln", 0);
                        response.SplitMargin = unpacker.GetDouble("combrestoredbln", 0);
                        response.RealCombBailBalance = unpacker.GetDouble("realcombusedbln", 0);
                        response.RealSplitMargin = unpacker.GetDouble("realcombrestoredbln", 0);
                        response.SplitRiskDegree = unpacker.GetDouble("combrestoredradln", 0);
                        response.RealSplitRiskDegree = unpacker.GetDouble("realcombrestoredradln", 0);
                        // These four exchange risk degrees come from generically named columns,
                        // and this mapping is the only place that ties each column to its meaning.
                        response.SseRiskDegree = unpacker.GetDouble("remblk1", 0);
                        response.RealSseRiskDegree = unpacker.GetDouble("remblk2", 0);
                        response.SzseRiskDegree = unpacker.GetDouble("remblk3", 0);
                        response.RealSzseRiskDegree = unpacker.GetDouble("remblk4", 0);
                        response.MarginInclRlt = unpacker.GetDouble("riskdegree2", 0);
                        response.MarketValue = unpacker.GetDouble("marketfundbln", 0);
                        response.FrozenBalance = unpacker.GetDouble("frozenbalance", 0);
                        response.UnfrozenBalance = unpacker.GetDouble("unfrozenbalance", 0);
                        response.CompactInterest = unpacker.GetDouble("compactdebiinterest", 0);
                        response.ClearBalance = unpacker.GetDouble("clearbalance", 0);
                        response.WithholdingAmount = unpacker.GetDouble("withholdingamounts", 0);
                        response.FrozenExecCash = unpacker.GetDouble("frozenexecutedcash", 0);
                        response.FrozenExecFee = unpacker.GetDouble("frozenexecutedfee", 0);
                        response.PayLater = unpacker.GetDouble("paylater", 0);
                        response.PreadvaPay = unpacker.GetDouble("preadvapay", 0);
                        response.OrigBanlance = unpacker.GetDouble("origbalance", 0);
                        response.DepositWithdraw = unpacker.GetDouble("depositwithdraw", 0);
                        response.TradeNetting = unpacker.GetDouble("tradeNetting", 0);
                        response.ForceFreezeAmount = unpacker.GetDouble("forcefreezeamounts", 0);
                        // Result is used without being created here, so the Reply constructor has
                        // to supply the list.
                        reply.Result.Add(response);
                        // Advancing the cursor is what lets IsEOF eventually become true; without
                        // this call the loop would keep reading the same row.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the message is kept. Nothing clears Result, so rows added before the
                    // failure stay in the reply next to the error.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The reply is returned after Call completes, whether it holds rows, an error, or
            // both.
            return reply;
        }
    }
}
