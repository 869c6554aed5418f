/*
 * Fetches option positions by calling a remote function over the UFX channel in pages and
 * flattening every returned row into one reply. Each pass builds a fresh UfxFunction whose unpack
 * handler turns rows into OptionQryPositionResponse items and appends them to a single shared
 * reply. The handlers write to locals captured from the method (the page flag, the row count, the
 * reply), and the loop condition reads them after each call returns. Paging stops on an error,
 * when the last row's flag is not '1', or when a page holds fewer rows than the requested page
 * size.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        public async Task<Reply<OptionQryPositionResponse>> OptionQryPosition(OptionQryPositionRequest request)
        {
            // Starts as '1' and changes only when a row is read, so a page with no rows leaves the
            // previous value in place. That page still ends the loop, because its count is 0.
            var pageFlag = '1';
            // Created once, outside the loop, so rows from every page land in the same Result and
            // an error from any page is seen by the loop condition.
            var reply = new Reply<OptionQryPositionResponse>();
            var count = request.QueryRequestNum;
            var positionStr = "";
            do
            {
                // Reset on each pass so the loop condition compares only this page's row count
                // with the page size. For example, with QueryRequestNum 50, a page of 50 rows
                // keeps paging and a page of 20 stops it.
                count = 0;
                // A new function object is built per page, but its handlers close over the
                // method's locals. That is how the parsed rows, the flag and the count reach the
                // loop condition.
                var ufx = new UfxFunction(this.t2DataHandler, SysNodeId)
                {
                    FunctionNo = 362847,
                    PackerHandler = packer =>
                    {
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // On an empty result the body never runs: nothing is added, count stays 0,
                        // and paging ends.
                        while (!unpacker.IsEOF)
                        {
                            // Overwritten on every row, so the flag on the last row of a page
                            // decides whether another page is requested. A row without the field
                            // counts as '1'.
                            pageFlag = unpacker.GetChar("position_flag", '1');
                            var item = new OptionQryPositionResponse();
                            // fund_account is read again further down, and the later assignment is
                            // the value the item keeps.
                            item.FundAccount = unpacker.GetStr("fund_account", "");
                            item.ExchangeType = unpacker.GetStr("exchange_type", "");
                            item.OptionAccount = unpacker.GetStr("option_account", "");
                            item.HoldType = unpacker.GetChar("hold_type", '0');
                            item.OptionCode = unpacker.GetStr("option_code", "");
                            item.StockCode = unpacker.GetStr("stock_code", "");
                            item.ContractCode = unpacker.GetStr("contract_code", "");
                            item.OptionName = unpacker.GetStr("option_name", "");
                            // Missing option_type falls back to the null character, while the
                            // other char fields here fall back to '0'.
                            item.OptionType = unpacker.GetChar("option_type", '\0');
                            item.CurrentAmount = unpacker.GetInt("current_amount", 0);
                            item.HoldAmount = unpacker.GetInt("hold_amount", 0);
                            item.EnableAmount = unpacker.GetInt("enable_amount", 0);
                            item.CostPrice = unpacker.GetDouble("cost_price", 0d);
                            item.MarketValue = unpacker.GetDouble("market_value", 0d);
                            item.CostBalance = unpacker.GetDouble("cost_balance", 0d);
                            item.IncomeBalance = unpacker.GetDouble("income_balance", 0d);
                            item.RealHoldMargin = unpacker.GetDouble("real_hold_margin", 0d);
                            item.StaticHoldMargin = unpacker.GetDouble("static_hold_margin", 0d);
                            item.ExercisePrice = unpacker.GetDouble("exercise_price", 0d);
                            item.ExerciseDate = unpacker.GetInt("exercise_date", 0);
                            item.ExerciseIncome = unpacker.GetDouble("exercise_income", 0d);
                            item.AmountPerHand = unpacker.GetInt("amount_per_hand", 0);
                            // Kept in a method local rather than on the item, so after the loop
                            // only the last row's value remains.
                            positionStr = unpacker.GetStr("position_str", "");
                            item.AccountCode = unpacker.GetStr("account_code", "");
                            item.AssetNo = unpacker.GetStr("asset_no", "");
                            item.BeginCost = unpacker.GetDouble("begin_cost", 0d);
                            item.CurrentCost = unpacker.GetDouble("current_cost", 0d);
                            item.UncomeBuyAmount = unpacker.GetInt("uncome_buy_amount", 0);
                            item.UncomeSellAmount = unpacker.GetInt("uncome_sell_amount", 0);
                            item.PreBuyBalance = unpacker.GetDouble("pre_buy_balance", 0d);
                            item.PreSellBalance = unpacker.GetDouble("pre_sell_balance", 0d);
                            item.RealBuyAmount = unpacker.GetInt("real_buy_amount", 0);
                            item.RealSellAmount = unpacker.GetInt("real_sell_amount", 0);
                            item.TodayBuyFee = unpacker.GetDouble("today_buy_fee", 0d);
                            item.TodaySellFee = unpacker.GetDouble("today_sell_fee", 0d);
                            item.RealCurrentAmount = unpacker.GetInt("real_current_amount", 0);
                            item.FrozenAmount = unpacker.GetInt("frozen_amount", 0);
                            item.UnFrozenAmount = unpacker.GetInt("unfrozen_amount", 0);
                            item.BusinessFrozenAmount = unpacker.GetInt("business_frozen_amount", 0);
                            item.RealUnfrozenAmount = unpacker.GetInt("real_unfrozen_amount", 0);
                            item.UncomeAmount = unpacker.GetInt("uncome_amount", 0);
                            item.HoldIncomeFloat = unpacker.GetDouble("hold_income_float", 0d);
                            item.FoptBalance = unpacker.GetDouble("fopt_balance", 0d);
                            item.OptTotalMargin = unpacker.GetDouble("opt_total_margin", 0d);
                            item.EntrustDropAmount = unpacker.GetInt("entrust_drop_amount", 0);
                            // real_open_amount is assigned again further down from the same field,
                            // and that later assignment is the one kept.
                            item.RealOpenAmount = unpacker.GetInt("real_open_amount", 0);
                            item.FundAccount = unpacker.GetStr("fund_account", "");
                            item.StockAccount = unpacker.GetStr("stock_account", "");
                            item.CoveredFlag = unpacker.GetChar("covered_flag", '0');
                            item.OptBln = unpacker.GetDouble("opt_bln", 0d);
                            item.OptTrdFrz = unpacker.GetInt("opt_trd_frz", 0);
                            item.OptTrdUfz = unpacker.GetInt("opt_trd_ufz", 0);
                            item.OptTrdOtd = unpacker.GetInt("opt_trd_otd", 0);
                            item.OptTrdBln = unpacker.GetInt("opt_trd_bln", 0);
                            item.OptClrFrz = unpacker.GetInt("opt_clr_frz", 0);
                            item.OptClrUfz = unpacker.GetInt("opt_clr_ufz", 0);
                            item.OptClrOtd = unpacker.GetInt("opt_clr_otd", 0);
                            item.OptBcost = unpacker.GetDouble("opt_bcost", 0d);
                            item.OptPlamt = unpacker.GetDouble("opt_plamt", 0d);
                            item.OptPlamtRlt = unpacker.GetDouble("opt_plamt_rlt", 0d);
                            item.OptPremium = unpacker.GetDouble("opt_premium", 0d);
                            item.OptCvdAsset = unpacker.GetInt("opt_cvd_asset", 0);
                            item.OptClsProfit = unpacker.GetDouble("opt_cls_profit", 0d);
                            item.SumClsProfit = unpacker.GetDouble("sum_cls_profit", 0d);
                            item.OptFloatProfit = unpacker.GetDouble("opt_float_profit", 0d);
                            item.OptClsUnmatched = unpacker.GetInt("opt_cls_unmatched", 0);
                            item.OptDailyOpenRlt = unpacker.GetInt("opt_daily_open_rlt", 0);
                            item.CombedQty = unpacker.GetInt("combed_qty", 0);
                            item.ExerciseAvl = unpacker.GetDouble("exercise_avl", 0d);
                            item.ProfigCost = unpacker.GetDouble("profig_cost", 0d);
                            item.ProfitPrice = unpacker.GetDouble("profit_price", 0d);
                            item.EntrustOpenAmount = unpacker.GetInt("entrust_open_amount", 0);
                            item.DropAmount = unpacker.GetInt("drop_amount", 0);
                            item.DropBalance = unpacker.GetDouble("drop_balance", 0d);
                            item.OpenAmount = unpacker.GetInt("open_amount", 0);
                            item.OpenBalance = unpacker.GetDouble("open_balance", 0d);
                            item.RealDropAmount = unpacker.GetInt("real_drop_amount", 0);
                            item.RealDropBalance = unpacker.GetDouble("real_drop_balance", 0d);
                            item.RealOpenAmount = unpacker.GetInt("real_open_amount", 0);
                            item.RealOpenBalance = unpacker.GetDouble("real_open_balance", 0d);
                            item.LastPrice = unpacker.GetDouble("last_price", 0d);
                            item.AvgPrice = unpacker.GetDouble("avg_price", 0d);
                            item.BuyCostBalance = unpacker.GetDouble("buy_cost_balance", 0d);
                            item.ExecutableOption = unpacker.GetInt("executable_option", 0);
                            item.LockablePosition = unpacker.GetInt("lockable_position", 0);
                            item.ExecutableUnderlying = unpacker.GetInt("executable_underlying", 0);
                            item.LockedPosition = unpacker.GetInt("locked_position", 0);
                            item.UsableLockedPosition = unpacker.GetInt("usable_locked_position", 0);

                            // Rows are appended in the order received, page after page, with no
                            // de-duplication across pages.
                            reply.Result.Add(item);
                            // Advancing the unpacker is what eventually makes IsEOF true. Without
                            // it the loop would keep re-reading the same row.
                            unpacker.Next();
                            // Counts only rows fully read on this page. The loop condition depends
                            // on this number.
                            count++;
                        }
                    },
                    ExceptionHandler = e =>
                    {
                        // Only the message is kept. Rows already added from earlier pages or
                        // earlier rows stay in Result, so a caller can get partial data alongside
                        // an error.
                        reply.SetError(e.Message);
                    }
                };

                // The loop condition reads pageFlag, count and reply right after this await. It
                // therefore relies on the unpack and exception handlers having finished by the
                // time Call completes.
                await ufx.Call();
            }
            while ((!reply.HasError) && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum));
            // If QueryRequestNum is 0 or negative, paging goes on while pages return rows, so an
            // empty page also ends it.
            return reply;
        }
    }
}
