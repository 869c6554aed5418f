/*
 * Sends a list of imported basket orders to the trading back end one at a time. It picks the
 * account from the node type and the first order, rejects orders whose trade date or order-book
 * price fails, and stamps OrderTime and AssetProp. A single switch then sets per-kind direction
 * codes and calls the matching send method. Orders rejected inside the loop get DealFlag "0" and
 * an EntrustErrInfo text, and BackStreamWriter appends them as CSV rows through the shared
 * backupTable and BackupStreamWriter. The order-book and unsupported-kind rejects also go into
 * _delayedCompleteInfoCol. Two background loops keep calling ProcessingEntrustData or
 * WatchOrderEvent, and the ChangerToModel overloads build fresh order copies that take status and
 * fill figures from a pushed update message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;


namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketSimpleViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {

        /// <summary>
        /// Writes one CSV row (time, entry number, error text, fund account) to the backup file.
        /// backupTable is reused as a one-row scratch table, and its column count decides how many
        /// fields are written. Rows.Add fills columns by position, so the table needs at least four
        /// columns or DataTable throws. Any extra columns are written with their default value,
        /// which is an empty field when none is set.
        /// </summary>
        void BackStreamWriter(string entrustNo, string errorInfo, string fundAccount)
        {
            // Emptying the table first makes Rows[0] below always the row added on the next line,
            // never a row from an earlier call.
            backupTable.Rows.Clear();
            // The time is local wall-clock time in 24-hour form, for example 14:05:09; no date is
            // written in the row.
            backupTable.Rows.Add(DateTime.Now.ToString("HH:mm:ss"), entrustNo, errorInfo, fundAccount);


            // The builder holds the single data row; this method writes no header line.
            StringBuilder sbheader = new StringBuilder();
            for (int j = 0; j < backupTable.Columns.Count; j++)
            {
                // A DBNull cell prints as an empty string, so an unset column gives an empty field
                // rather than an exception.
                var data = backupTable.Rows[0][j].ToString();
                // Double quotes are turned into spaces instead of being doubled, so a field never
                // carries a quote of its own; the text a"b,c becomes a b,c and is then wrapped as
                // "a b,c".
                data = data.Replace("\"", " ");
                if (data.Contains(',') ||
                        data.Contains('"') ||
                        data.Contains('\r') ||
                        data.Contains('\n'))
                {
                    // Wrapping keeps a comma or line break inside one column; for example A1,C1
                    // rejected is written as "A1,C1 rejected" and stays a single cell.
                    data = string.Format("\"{0}\"", data);
                }
                sbheader.Append(data);
                // The separator goes only between fields, so a four-column row has exactly three
                // commas outside quoted text.
                if (j < backupTable.Columns.Count - 1) sbheader.Append(",");
            }
            // The row text is written followed by the writer's line terminator.
            BackupStreamWriter.WriteLine(sbheader);
            BackupFileStream.Flush();
        }

        /// <summary>
        /// 向底层Api同步发送订单信息
        /// </summary>
        /// <param name="list"></param>
        private void SendToApi(List<BasketImportEntrustInfo> list)
        {
            // user stays null only when no account is found; both branches below return before the
            // send loop in that case, so the loop can rely on a non-null user.
            User user = null;
            // On a broker node one account serves the whole list, chosen from the first entry's
            // EntrustBs, so every entry in a call goes out under the same login. An empty list
            // makes FirstOrDefault return null, and the EntrustBs read then throws
            // NullReferenceException.
            if (SecuUser.NodeType == NodeType.Broker)
            {
                //判断期现
                BasketImportEntrustInfo basketEntrust = list.FirstOrDefault();
                // The order of these checks depends on the enum order: every value from FutuSpecKD
                // upward goes to FutuUser, and the option range is only checked after that. Adding
                // or reordering enum members changes which account an order uses.
                if (basketEntrust.EntrustBs >= EntrustBsEnum.FutuSpecKD) user = FutuUser;
                else if (basketEntrust.EntrustBs >= EntrustBsEnum.OptBuyO && basketEntrust.EntrustBs <= EntrustBsEnum.OptCovUnLock) user = OptionUser;
                else user = SecuUser;

                // Null here means the login picked for that kind (FutuUser, OptionUser or
                // SecuUser) is not set; every entry in the list is passed to SetEntrustUserInvalid
                // and nothing is sent.
                if (user == null)
                {
                    list.ForEach(i => { SetEntrustUserInvalid(i); });
                    return;
                }

                // In broker mode FundAccount packs three '^'-separated parts: "A1^B2^C3" gives
                // AccountCode "A1", AssetNo "B2" and CombiNo "C3". Fewer than three parts make
                // split[1] or split[2] throw IndexOutOfRangeException, and parts after the third
                // are ignored. Only the first entry is split here.
                var split = basketEntrust.FundAccount.Split('^');
                basketEntrust.AccountCode = split[0];
                basketEntrust.AssetNo = split[1];
                basketEntrust.CombiNo = split[2];
            }
            else
            {
                //获取账户
                user = MultiAccountService.GetUser(list.FirstOrDefault().FundAccount);
                // Outside broker mode the account comes from MultiAccountService by the first
                // entry's FundAccount and is used for every entry whatever its own FundAccount; an
                // empty list throws here too, on the FundAccount read.
                if (user == null)
                {
                    // Same handling as the broker branch: every entry is marked invalid and the
                    // method returns without sending anything.
                    list.ForEach(i => { SetEntrustUserInvalid(i); });
                    return;
                }
            }
            //发往底层委托
            foreach (var basketEntrust in list)
            {
                //非交易日 跳过
                if (basketEntrust.TradeDate != 0 && basketEntrust.TradeDate != SecuUser.InitDate)
                {
                    // A TradeDate of 0 means no date was imported, and the entry passes. Any other
                    // value must equal SecuUser.InitDate; in broker mode that holds even when the
                    // order goes out under FutuUser or OptionUser.
                    basketEntrust.DealFlag = "0";
                    basketEntrust.EntrustErrInfo = "交易日期错误";
                    // This reject goes to LogHelper and the backup file, but unlike the order-book
                    // and unsupported-kind rejects it is not added to _delayedCompleteInfoCol.
                    LogHelper.LogInfo(string.Format("向底层Api发送委托失败,账户:{0},证券代码:{1},交易日期:{2}不是最新交易日:{3}", basketEntrust.FundAccount, basketEntrust.QuoteNo, basketEntrust.TradeDate, SecuUser.InitDate), null);
                    // The error field built here always contains a comma between FundAccount and
                    // ComponentCode, so BackStreamWriter writes it quoted.
                    BackStreamWriter(basketEntrust.EntrustNo, $"{basketEntrust.FundAccount},{basketEntrust.ComponentCode}向底层发送委托{basketEntrust.EntrustErrInfo}", basketEntrust.FundAccount);
                    // continue drops only this entry; the rest of the list is still sent.
                    continue;
                }

                //盘口价委托
                if (!string.IsNullOrEmpty(basketEntrust.EntrustHandicap))
                {
                    // A non-empty EntrustHandicap means the price comes from
                    // GetEntrustHandicpPrice and overwrites any imported EntrustPrice; a result of
                    // zero or less rejects the entry below.
                    basketEntrust.EntrustPrice = GetEntrustHandicpPrice(basketEntrust);
                    //错误委托
                    if (basketEntrust.EntrustPrice <= 0)
                    {
                        // This reject is queued in _delayedCompleteInfoCol and written to the
                        // backup file, but nothing goes to LogHelper.
                        basketEntrust.DealFlag = "0";
                        basketEntrust.EntrustErrInfo = "无盘口行情时，不允许走盘口委托";
                        _delayedCompleteInfoCol.Add(basketEntrust);
                        BackStreamWriter(basketEntrust.EntrustNo, $"{basketEntrust.FundAccount},{basketEntrust.ComponentCode}向底层发送委托{basketEntrust.EntrustErrInfo}", basketEntrust.FundAccount);
                        continue;
                    }

                }

                // OrderTime is the local time as an integer HHmmss, so leading zeros are lost:
                // 09:31:05 becomes "093105" and then 93105. Only entries that passed both checks
                // above get a value here.
                basketEntrust.OrderTime = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));

                // AssetProp is copied from the chosen account before dispatch, so every send
                // method below sees the account's value rather than an imported one.
                basketEntrust.AssetProp = user.AssetProp;
                // Each case sets the direction codes the send call needs before it is made.
                // EntrustBS '1' is buy and '2' is sell, and EntrustOC 'O', 'C' or 'X' is open,
                // close or exercise for options. The cases follow the kinds' numeric order.
                switch (basketEntrust.EntrustBs)
                {
                    // The when guard sends a TWAP plain buy past this case, and because no other
                    // case matches SecuBuy it reaches default; SecuSell below has the same guard.
                    case EntrustBsEnum.SecuBuy when basketEntrust.AlgoType != AlgoTypeEnum.TWAP:
                        basketEntrust.EntrustBS = '1';
                        // OnExchangeFundEntrust serves plain buy and sell and also the two
                        // bond-pledge kinds further down.
                        OnExchangeFundEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.SecuSell when basketEntrust.AlgoType != AlgoTypeEnum.TWAP:
                        basketEntrust.EntrustBS = '2';
                        OnExchangeFundEntrust(basketEntrust, user);
                        break;
                    // SecuWith sets no direction code and goes through OnInterBoardBondEntrust,
                    // the same call IncomeWithdraw uses further down.
                    case EntrustBsEnum.SecuWith:
                        OnInterBoardBondEntrust(basketEntrust, user);
                        break;
                    // The plain option kinds map to EntrustBS/EntrustOC pairs: OptBuyO '1'/'O',
                    // OptBuyC '1'/'C', OptSellO '2'/'O' and OptSellC '2'/'C'. Only the covered
                    // kinds set CoveredFlag, so here it keeps whatever value the entry already
                    // holds.
                    case EntrustBsEnum.OptBuyO:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustOC = 'O';
                        OptionEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.OptBuyC:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustOC = 'C';
                        OptionEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.OptSellO:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustOC = 'O';
                        OptionEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.OptSellC:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustOC = 'C';
                        OptionEntrustAsync(basketEntrust, user);
                        break;
                    // The covered open sells ('2'/'O') and the covered close buys ('1'/'C'); both
                    // also set CoveredFlag '1' before the same OptionEntrustAsync call.
                    case EntrustBsEnum.OptCovO:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustOC = 'O';
                        basketEntrust.CoveredFlag = '1';
                        OptionEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.OptCovC:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustOC = 'C';
                        basketEntrust.CoveredFlag = '1';
                        OptionEntrustAsync(basketEntrust, user);
                        break;
                    // Exercise is sent as a sell with EntrustOC 'X' through the same
                    // OptionEntrustAsync call as the trade kinds.
                    case EntrustBsEnum.OptExer:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustOC = 'X';
                        OptionEntrustAsync(basketEntrust, user);
                        break;
                    // The option cancel sets no direction code and hands the entry to
                    // OptionWithdrawAsync as it stands.
                    case EntrustBsEnum.OptWith:
                        OptionWithdrawAsync(basketEntrust, user);
                        break;
                    // Cover lock and unlock differ only by EntrustBS, '1' for lock and '2' for
                    // unlock; neither sets EntrustOC.
                    case EntrustBsEnum.OptCovLock:
                        basketEntrust.EntrustBS = '1';
                        OptionCoverTransfer(basketEntrust, user);
                        break;
                    case EntrustBsEnum.OptCovUnLock:
                        basketEntrust.EntrustBS = '2';
                        OptionCoverTransfer(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCollBuy:
                        basketEntrust.EntrustBS = '1';
                        // Only an empty string is replaced by the default. A null EntrustProp
                        // fails the == "" test and stays null, and an imported value such as "x"
                        // is kept.
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        // CashGroupProp '1' is used by the plain credit cases and '2' by the special
                        // (…S) cases below. The EntrustType codes differ by case and are not the same
                        // for buy and sell.
                        basketEntrust.CashGroupProp = '1';
                        // OnMrgEntrust serves CrdCollBuy, CrdCollSell and the CrdFinaBuy,
                        // CrdSecuSell, CrdCouVou and CrdCouPay kinds, in both the plain and
                        // special groups.
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCollSell:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    // Collateral submit and return default EntrustProp to "b" and go through
                    // FreezeAsync. The financing and lending cases below keep "k" and use
                    // OnMrgEntrust.
                    case EntrustBsEnum.CrdCollSub:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "b" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        FreezeAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCollRet:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "b" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        FreezeAsync(basketEntrust, user);
                        break;
                    // EntrustType '6' is shared by CrdFinaBuy and CrdCouPay, and '7' by
                    // CrdSecuSell and CrdCouVou; the same pairing holds in the special group.
                    case EntrustBsEnum.CrdFinaBuy:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '6';
                        basketEntrust.CashGroupProp = '1';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdSecuSell:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '7';
                        basketEntrust.CashGroupProp = '1';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCouVou:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '7';
                        basketEntrust.CashGroupProp = '1';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCouPay:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '6';
                        basketEntrust.CashGroupProp = '1';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    // The two cash kinds take their own defaults and methods: CrdCashCou defaults
                    // to "L" and calls EntrustMarginSecuReturn, while CrdCashRepay defaults to "c"
                    // and calls EntrustMarginCashReturn.
                    case EntrustBsEnum.CrdCashCou:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "L" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        EntrustMarginSecuReturn(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCashRepay:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "c" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        EntrustMarginCashReturn(basketEntrust, user);
                        break;
                    // These special (…S) cases repeat the credit cases above with CashGroupProp '2'. Keep
                    // both groups in step when codes change.
                    case EntrustBsEnum.CrdFinaBuyS:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '6';
                        basketEntrust.CashGroupProp = '2';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdSecuSellS:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        // The assignment order differs from the plain group. This has no effect,
                        // because all fields are set before OnMrgEntrust runs.
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '7';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCouVouS:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '7';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCouPayS:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '6';
                        OnMrgEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCashCouS:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "L" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '9';
                        EntrustMarginSecuReturn(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdCashRepayS:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "c" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '9';
                        EntrustMarginCashReturn(basketEntrust, user);
                        break;
                    // MaxPriceLevel is 0 for the enhanced-limit variants and 1 for the auction-limit
                    // variants.
                    case EntrustBsEnum.HKBuyLimit:
                        // All four HK kinds go through OnInterBoardStkEntrust; only EntrustBS and
                        // MaxPriceLevel tell them apart.
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.MaxPriceLevel = 0;
                        OnInterBoardStkEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.HKSellLimit:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.MaxPriceLevel = 0;
                        OnInterBoardStkEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.HKBuyPrice:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.MaxPriceLevel = 1;
                        OnInterBoardStkEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.HKSellPrice:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.MaxPriceLevel = 1;
                        OnInterBoardStkEntrust(basketEntrust, user);
                        break;
                    // Both bond-pledge cases force EntrustProp "z" and ignore the imported value.
                    // The pledge-in sells and the pledge-out buys here.
                    case EntrustBsEnum.ImpawnIn:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = "z";
                        // The pledge kinds share OnExchangeFundEntrust with plain SecuBuy and
                        // SecuSell but have no TWAP guard, so they are sent whatever AlgoType
                        // holds.
                        OnExchangeFundEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.ImpawnOut:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = "z";
                        OnExchangeFundEntrust(basketEntrust, user);
                        break;
                    // HKWithdraw sets no direction code and hands the entry unchanged to
                    // OnInterBoardWithdraw.
                    case EntrustBsEnum.HKWithdraw:
                        OnInterBoardWithdraw(basketEntrust, user);
                        break;
                    case EntrustBsEnum.AHEntrustBuy:
                        basketEntrust.EntrustBS = '1';
                        AHEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.AHEntrustSell:
                        basketEntrust.EntrustBS = '2';
                        AHEntrust(basketEntrust, user);
                        break;
                    // AHWithdraw sets no direction code and is handled by
                    // OnOptAcctStockEntrstWithdraw.
                    case EntrustBsEnum.AHWithdraw:
                        OnOptAcctStockEntrstWithdraw(basketEntrust, user);
                        break;
                    case EntrustBsEnum.CrdtWithdraw:
                        OnMrgWithdraw(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuWithdraw:
                        FutuWithdrawAsync(basketEntrust, user);
                        break;
                    // In the futures cases HedgeType picks speculation, hedging or arbitrage ('0', '1'
                    // or '2'). EntrustOC and EntrustBS together give the open/close and buy/sell pair.
                    case EntrustBsEnum.FutuSpecKD:
                        // The last two letters of each futures kind pick the pair: KD gives
                        // EntrustOC '1' and EntrustBS '1', KK gives '1' and '2', PD gives '2' and
                        // '2', and PK gives '2' and '1'. The Spec, Hedg and Inte groups repeat
                        // this table.
                        basketEntrust.HedgeType = '0';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '1';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuSpecPD:
                        basketEntrust.HedgeType = '0';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '2';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuSpecKK:
                        basketEntrust.HedgeType = '0';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '2';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuSpecPK:
                        basketEntrust.HedgeType = '0';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '1';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuHedgKD:
                        basketEntrust.HedgeType = '1';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '1';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuHedgPD:
                        basketEntrust.HedgeType = '1';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '2';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuHedgKK:
                        basketEntrust.HedgeType = '1';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '2';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuHedgPK:
                        basketEntrust.HedgeType = '1';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '1';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuInteKD:
                        basketEntrust.HedgeType = '2';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '1';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuIntePD:
                        basketEntrust.HedgeType = '2';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '2';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuInteKK:
                        basketEntrust.HedgeType = '2';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '2';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    case EntrustBsEnum.FutuIntePK:
                        basketEntrust.HedgeType = '2';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '1';
                        FutuEntrustAsync(basketEntrust, user);
                        break;
                    // Third-board buy and sell set only EntrustBS before OnThirdTradeEntrust;
                    // ThirdBoardWithdraw goes to OnThirdTradeWithdraw with nothing set.
                    case EntrustBsEnum.ThirdBoardBuy:
                        basketEntrust.EntrustBS = '1';
                        OnThirdTradeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.ThirdBoardSell:
                        basketEntrust.EntrustBS = '2';
                        OnThirdTradeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.ThirdBoardWithdraw:
                        OnThirdTradeWithdraw(basketEntrust, user);
                        break;
                    // Agreement buy and sell go through EntrustSecuprt with EntrustBS '1' or '2'.
                    case EntrustBsEnum.AgreementBuy:
                        basketEntrust.EntrustBS = '1';
                        EntrustSecuprt(basketEntrust, user);
                        break;
                    case EntrustBsEnum.AgreementSell:
                        basketEntrust.EntrustBS = '2';
                        EntrustSecuprt(basketEntrust, user);
                        break;
                    // Each cancel goes through the cancel of its own order kind.
                    case EntrustBsEnum.AgreementWithdraw:
                        SecuCancelAsync(basketEntrust, user);
                        break;
                    // BatchEntrust and the Extfin, SecBpr and Algo calls below take the account
                    // first and the entry second. IncomeWithdraw is the exception and reuses
                    // OnInterBoardBondEntrust with the entry first.
                    case EntrustBsEnum.IncomeBuy:
                        basketEntrust.EntrustBS = '1';
                        BatchEntrust(user, basketEntrust);
                        break;
                    case EntrustBsEnum.IncomeSell:
                        basketEntrust.EntrustBS = '2';
                        BatchEntrust(user, basketEntrust);
                        break;
                    case EntrustBsEnum.IncomeWithdraw:
                        OnInterBoardBondEntrust(basketEntrust, user);
                        break;
                    // Each Extfin pair has its own method: Bpn uses
                    // RepurchaseTransactionStatement, Bpr uses OpenTransactionStatement and CbsBpr
                    // uses CallSettlementOrder, each with EntrustBS '1' or '2'. ExtfinWithdraw
                    // goes to CancelTransactionStatement.
                    case EntrustBsEnum.ExtfinBpnBuy:
                        basketEntrust.EntrustBS = '1';
                        RepurchaseTransactionStatement(user, basketEntrust);
                        break;
                    case EntrustBsEnum.ExtfinBpnSell:
                        basketEntrust.EntrustBS = '2';
                        RepurchaseTransactionStatement(user, basketEntrust);
                        break;
                    case EntrustBsEnum.ExtfinBprBuy:
                        basketEntrust.EntrustBS = '1';
                        OpenTransactionStatement(user, basketEntrust);
                        break;
                    case EntrustBsEnum.ExtfinBprSell:
                        basketEntrust.EntrustBS = '2';
                        OpenTransactionStatement(user, basketEntrust);
                        break;
                    case EntrustBsEnum.ExtfinCbsBprBuy:
                        basketEntrust.EntrustBS = '1';
                        CallSettlementOrder(user, basketEntrust);
                        break;
                    case EntrustBsEnum.ExtfinCbsBprSell:
                        basketEntrust.EntrustBS = '2';
                        CallSettlementOrder(user, basketEntrust);
                        break;
                    case EntrustBsEnum.ExtfinWithdraw:
                        CancelTransactionStatement(user, basketEntrust);
                        break;
                    // SecBpr buy and sell share EntrustBasketComponent with EntrustBS '1' or '2',
                    // and SecBprWithdraw uses WithdrawBasketComponent.
                    case EntrustBsEnum.SecBprBuy:
                        basketEntrust.EntrustBS = '1';
                        EntrustBasketComponent(user, basketEntrust);
                        break;
                    case EntrustBsEnum.SecBprSell:
                        basketEntrust.EntrustBS = '2';
                        EntrustBasketComponent(user, basketEntrust);
                        break;
                    case EntrustBsEnum.SecBprWithdraw:
                        WithdrawBasketComponent(user, basketEntrust);
                        break;
                    // Algo and AlgoForced set no codes; the entry goes unchanged to
                    // SchemeOrderBasketComponent or CancelSchemeBasketComponent.
                    case EntrustBsEnum.Algo:
                        SchemeOrderBasketComponent(user, basketEntrust);
                        break;
                    case EntrustBsEnum.AlgoForced:
                        CancelSchemeBasketComponent(user, basketEntrust);
                        break;
                    // Unknown types, and TWAP plain buy and sell, are marked failed, added to
                    // _delayedCompleteInfoCol and logged to the backup file.
                    default:
                        //不支持的委托业务类型
                        basketEntrust.DealFlag = "0";
                        basketEntrust.EntrustErrInfo = "委托业务类型暂不支持!";
                        _delayedCompleteInfoCol.Add(basketEntrust);
                        // Unlike the trade-date reject, nothing is written to LogHelper here.
                        BackStreamWriter(basketEntrust.EntrustNo, $"{basketEntrust.FundAccount},{basketEntrust.ComponentCode}向底层发送委托{basketEntrust.EntrustErrInfo}", basketEntrust.FundAccount);
                        break;
                }

            }

        }

        /// <summary>
        /// Returns true when the login for userType exists and has the same FundAccount as the
        /// entry. On false the reason is left in EntrustErrInfo and DealFlag is untouched, so the
        /// caller decides how to mark the entry. Credit and Option first check that their login
        /// exists; every other UserType is compared against SecuUser without that check.
        /// </summary>
        private bool CheckAccountGroupOrPassword(BasketImportEntrustInfo basketEntrust, UserType userType)
        {
            if (userType == UserType.Credit)
            {
                // This check comes before the FundAccount read, so a missing credit login gives
                // its own message rather than a NullReferenceException.
                if (CreUser == null)
                {
                    basketEntrust.EntrustErrInfo = "请先登录信用账户";
                    return false;
                }

                // The comparison is ordinal, case-sensitive string equality, so "ab1" and "AB1"
                // count as different accounts.
                if (CreUser.FundAccount != basketEntrust.FundAccount)
                {
                    basketEntrust.EntrustErrInfo = "账户不相同";
                    return false;
                }
                return true;
            }
            else if (userType == UserType.Option)
            {
                // Same order as the credit branch: the null check guards the FundAccount read
                // below.
                if (OptionUser == null)
                {
                    basketEntrust.EntrustErrInfo = "请先登录期权账户";
                    return false;
                }
                if (OptionUser.FundAccount != basketEntrust.FundAccount)
                {
                    basketEntrust.EntrustErrInfo = "账户不相同";
                    return false;
                }
                return true;
            }
            else
            {
                // Any userType other than Credit and Option lands here.
                if (SecuUser.FundAccount != basketEntrust.FundAccount)
                {
                    basketEntrust.EntrustErrInfo = "账户不相同";
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 处理接收主推回报
        /// </summary>
        protected void HandleReturnCocurrent()
        {
            // The loop runs on a thread-pool task, and the method returns at once. There is no
            // exit condition, so the loop stops only if ProcessingEntrustData throws, and that
            // exception stays in the task, which is not kept.
            Task.Run(() =>
            {
                while (true)
                {
                    // NodeType is read again on every pass, so a change of node type takes effect
                    // on the next pass. On a Broker node a pass calls nothing and the loop goes
                    // straight round again.
                    switch (SecuUser.NodeType)
                    {
                        case NodeType.Broker:
                            break;
                        default:
                            ProcessingEntrustData();
                            break;
                    }

                }
            });
        }

        /// <summary>
        /// 主推信息处理队列
        /// </summary>
        protected void HandleMessageCocurrent()
        {
            // A second endless thread-pool loop, started separately from HandleReturnCocurrent.
            // Both branches call WatchOrderEvent, so the node type makes no difference, and the
            // pace of the loop is set by how long WatchOrderEvent takes.
            Task.Run(() =>
            {
                while (true)
                {
                    switch (SecuUser.NodeType)
                    {
                        case NodeType.Broker:
                            WatchOrderEvent();
                            break;
                        default:
                            WatchOrderEvent();
                            break;
                    }

                }
            });
        }

        /// <summary>
        /// 将主推信息转换为篮子单信息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="basketEntrust"></param>
        /// <returns></returns>
        private BasketImportEntrustInfo ChangerToModel(SecuEntrustUpdateMessage message, BasketImportEntrustInfo basketEntrust)
        {
            // Builds a new entry rather than updating the stored one. EntrustStatus,
            // BusinessPrice, BusinessAmount, BusinessBalance and WithdrawAmount come from the
            // message, and the rest from basketEntrust. Properties not listed, such as DealFlag,
            // AccountCode, TradeDate or EntrustHandicap, keep whatever a new
            // BasketImportEntrustInfo starts with. EntrustNo.ToString() throws
            // NullReferenceException if EntrustNo is null. Of the three overloads, only this one
            // copies WithdrawErrorInfo.
            return new BasketImportEntrustInfo()
            {
                QuoteNo = basketEntrust.QuoteNo,
                FundAccount = basketEntrust.FundAccount,
                EntrustNo = basketEntrust.EntrustNo.ToString(),
                AlgoInfo = basketEntrust.AlgoInfo,
                EntrustDate = basketEntrust.EntrustDate,
                EntrustTime = basketEntrust.EntrustTime,
                EntrustStatus = message.EntrustStatus,
                EntrustProp = basketEntrust.EntrustProp,
                EntrustPrice = basketEntrust.EntrustPrice,
                EntrustAmount = basketEntrust.EntrustAmount,
                OrderAmount = basketEntrust.OrderAmount,
                Progress = basketEntrust.Progress,
                ExchangeType = basketEntrust.ExchangeType,
                EntrustBs = basketEntrust.EntrustBs,
                EntrustOC = basketEntrust.EntrustOC,
                ComponentCode = basketEntrust.ComponentCode,
                BusinessPrice = message.BusinessPrice,
                BusinessAmount = message.BusinessAmount,
                BusinessBalance = message.BusinessBalance,
                CreateTime = basketEntrust.CreateTime,
                OrderTime = basketEntrust.OrderTime,
                WithdrawAmount = message.WithdrawAmount,
                CoveredFlag = basketEntrust.CoveredFlag,
                MaxPriceLevel = basketEntrust.MaxPriceLevel,
                EntrustErrInfo = basketEntrust.EntrustErrInfo,
                AssetProp = basketEntrust.AssetProp,
                WithdrawErrorInfo= basketEntrust.WithdrawErrorInfo
            };
        }
        /// <summary>
        /// Same mapping as the SecuEntrustUpdateMessage overload, with status and fill figures
        /// taken from a margin update. WithdrawErrorInfo is not copied, so the new entry keeps
        /// whatever a new BasketImportEntrustInfo holds for it.
        /// </summary>
        private BasketImportEntrustInfo ChangerToModel(MarginEntrustUpdateMessage message, BasketImportEntrustInfo basketEntrust)
        {
            return new BasketImportEntrustInfo()
            {
                QuoteNo = basketEntrust.QuoteNo,
                FundAccount = basketEntrust.FundAccount,
                EntrustNo = basketEntrust.EntrustNo.ToString(),

                AlgoInfo = basketEntrust.AlgoInfo,
                EntrustDate = basketEntrust.EntrustDate,
                EntrustTime = basketEntrust.EntrustTime,
                EntrustStatus = message.EntrustStatus,
                EntrustProp = basketEntrust.EntrustProp,
                EntrustPrice = basketEntrust.EntrustPrice,
                EntrustAmount = basketEntrust.EntrustAmount,
                OrderAmount = basketEntrust.OrderAmount,
                Progress = basketEntrust.Progress,
                ExchangeType = basketEntrust.ExchangeType,
                EntrustBs = basketEntrust.EntrustBs,
                EntrustOC = basketEntrust.EntrustOC,
                ComponentCode = basketEntrust.ComponentCode,

                BusinessPrice = message.BusinessPrice,

                BusinessAmount = message.BusinessAmount,

                BusinessBalance = message.BusinessBalance,
                CreateTime = basketEntrust.CreateTime,
                OrderTime = basketEntrust.OrderTime,
                WithdrawAmount = message.WithdrawAmount,
                CoveredFlag = basketEntrust.CoveredFlag,
                MaxPriceLevel = basketEntrust.MaxPriceLevel,
                EntrustErrInfo = basketEntrust.EntrustErrInfo,
                AssetProp = basketEntrust.AssetProp,
            };
        }


        /// <summary>
        /// Same mapping again for option updates, also without WithdrawErrorInfo. The three
        /// overloads otherwise copy the same fields, so a change to the copied fields has to be
        /// made in each of them to keep them in step.
        /// </summary>
        private BasketImportEntrustInfo ChangerToModel(OptionEntrustUpdateMessage message, BasketImportEntrustInfo basketEntrust)
        {
            return new BasketImportEntrustInfo()
            {
                QuoteNo = basketEntrust.QuoteNo,
                FundAccount = basketEntrust.FundAccount,
                EntrustNo = basketEntrust.EntrustNo.ToString(),

                AlgoInfo = basketEntrust.AlgoInfo,
                EntrustDate = basketEntrust.EntrustDate,
                EntrustTime = basketEntrust.EntrustTime,
                EntrustStatus = message.EntrustStatus,
                EntrustProp = basketEntrust.EntrustProp,
                EntrustPrice = basketEntrust.EntrustPrice,
                EntrustAmount = basketEntrust.EntrustAmount,
                OrderAmount = basketEntrust.OrderAmount,
                Progress = basketEntrust.Progress,
                ExchangeType = basketEntrust.ExchangeType,
                EntrustBs = basketEntrust.EntrustBs,
                EntrustOC = basketEntrust.EntrustOC,
                ComponentCode = basketEntrust.ComponentCode,

                BusinessPrice = message.BusinessPrice,

                BusinessAmount = message.BusinessAmount,

                BusinessBalance = message.BusinessBalance,
                CreateTime = basketEntrust.CreateTime,
                OrderTime = basketEntrust.OrderTime,
                WithdrawAmount = message.WithdrawAmount,
                CoveredFlag = basketEntrust.CoveredFlag,
                MaxPriceLevel = basketEntrust.MaxPriceLevel,
                EntrustErrInfo = basketEntrust.EntrustErrInfo,
                AssetProp = basketEntrust.AssetProp,
            };
        }
    }
}
