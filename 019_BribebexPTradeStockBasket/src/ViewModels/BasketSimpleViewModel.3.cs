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
        /// Writes one failed order as a CSV line in the backup file, holding the time, order
        /// number, error text and fund account.
        /// </summary>
        void BackStreamWriter(string entrustNo, string errorInfo, string fundAccount)
        {
            // The table is cleared first so it holds only this entry, which is why Rows[0] below
            // is always the row just added.
            OkIc1p5OE3.Rows.Clear();
            // Time is written as HH:mm:ss, so the backup only tells entries apart within one day.
            OkIc1p5OE3.Rows.Add(DateTime.Now.ToString("HH:mm:ss"), entrustNo, errorInfo, fundAccount);


            StringBuilder sbheader = new StringBuilder();
            for (int j = 0; j < OkIc1p5OE3.Columns.Count; j++)
            {
                var data = OkIc1p5OE3.Rows[0][j].ToString();
                // Double quotes are replaced with spaces before the check below, so field text
                // never holds a quote that would need escaping.
                data = data.Replace("\"", " ");
                // A field that holds a comma or a line break is wrapped in quotes so it stays a
                // single CSV column.
                if (data.Contains(',') ||
                        data.Contains('"') ||
                        data.Contains('\r') ||
                        data.Contains('\n'))
                {
                    data = string.Format("\"{0}\"", data);
                }
                sbheader.Append(data);
                // A comma goes between columns but not after the last one, so each line has
                // exactly Columns.Count fields.
                if (j < OkIc1p5OE3.Columns.Count - 1) sbheader.Append(",");
            }
            // Each call writes one whole line.
            BackupStreamWriter.WriteLine(sbheader);
            // The stream is flushed after every line so logged failures are already on disk if the
            // process stops later.
            BackupFileStream.Flush();
        }

        /// <summary>
        /// 向底层Api同步发送订单信息
        /// </summary>
        /// <param name="list"></param>
        private void SendToApi(List<BasketImportEntrustInfo> list)
        {
            // Chooses the logged-in user that will send the whole list, then sends each order
            // according to its business type.
            User user = null;
            // On Broker nodes the account is picked from the business type of the first order, so
            // every order in the list is expected to share that account kind.
            if (SecuUser.NodeType == NodeType.Broker)
            {
                //判断期现
                BasketImportEntrustInfo basketEntrust = list.FirstOrDefault();
                // The order of these checks depends on the enum order: every value from 港股通开仓买卖
                // upward goes to FutuUser, and the option range is only checked after that. Adding
                // or reordering enum members changes which account an order uses.
                if (basketEntrust.EntrustBs >= EntrustBsEnum.港股通开仓买卖) user = FutuUser;
                else if (basketEntrust.EntrustBs >= EntrustBsEnum.期权买入开仓 && basketEntrust.EntrustBs <= EntrustBsEnum.期权备兑转平) user = OptionUser;
                else user = SecuUser;

                // If the needed account is not logged in, nothing is sent and every order in the
                // list is passed to BasketListAdd instead.
                if (user == null)
                {
                    list.ForEach(i => { BasketListAdd(i); });
                    return;
                }

                // FundAccount must hold at least three '^'-separated parts, such as "A^B^C" giving
                // AccountCode A, AssetNo B and CombiNo C. With fewer parts, indexing split throws.
                // Only the first order gets these fields set.
                var split = basketEntrust.FundAccount.Split('^');
                basketEntrust.AccountCode = split[0];
                basketEntrust.AssetNo = split[1];
                basketEntrust.CombiNo = split[2];
            }
            else
            {
                //获取账户
                user = MultiAccountService.GetUser(list.FirstOrDefault().FundAccount);
                // When no user matches, the orders are passed to BasketListAdd and none is sent.
                if (user == null)
                {
                    list.ForEach(i => { BasketListAdd(i); });
                    return;
                }
            }
            //发往底层委托
            foreach (var basketEntrust in list)
            {
                //非交易日 跳过
                if (basketEntrust.TradeDate != 0 && basketEntrust.TradeDate != SecuUser.InitDate)
                {
                    // DealFlag "0" marks an order that was not sent.
                    basketEntrust.DealFlag = "0";
                    basketEntrust.EntrustErrInfo = "交易日期错误";
                    LogHelper.LogInfo(string.Format("向底层Api发送委托失败,账户:{0},证券代码:{1},交易日期:{2}不是最新交易日:{3}", basketEntrust.FundAccount, basketEntrust.QuoteNo, basketEntrust.TradeDate, SecuUser.InitDate), null);
                    BackStreamWriter($"{basketEntrust.FundAccount},{basketEntrust.ComponentCode}向底层发送委托{basketEntrust.EntrustErrInfo}");
                    continue;
                }

                //盘口价委托
                if (!string.IsNullOrEmpty(basketEntrust.EntrustHandicap))
                {
                    // An order with a handicap value is priced from the current quote, and any
                    // price from the import is overwritten.
                    basketEntrust.EntrustPrice = GetQuotePrice(basketEntrust);
                    //错误委托
                    if (basketEntrust.EntrustPrice <= 0)
                    {
                        basketEntrust.DealFlag = "0";
                        basketEntrust.EntrustErrInfo = "无盘口行情时，不允许走盘口委托";
                        Fw1cKZobpT.Add(basketEntrust);
                        BackStreamWriter($"{basketEntrust.FundAccount},{basketEntrust.ComponentCode}向底层发送委托{basketEntrust.EntrustErrInfo}");
                        continue;
                    }

                }

                // OrderTime is the local time read as an HHmmss number, so 09:30:05 becomes 93005
                // because the leading zero is lost.
                basketEntrust.OrderTime = Convert.ToInt32(DateTime.Now.ToString("HHmmss"));

                // AssetProp always comes from the chosen user, not from the import.
                basketEntrust.AssetProp = user.AssetProp;
                // Each case sets the direction codes the send call needs before it is made.
                // EntrustBS '1' is buy and '2' is sell, and EntrustOC 'O', 'C' or 'X' is open,
                // close or exercise for options.
                switch (basketEntrust.EntrustBs)
                {
                    // Plain buy and sell orders are sent only when the algo type is not TWAP. A
                    // TWAP buy or sell matches no case and falls through to default, where it is
                    // marked unsupported.
                    case EntrustBsEnum.买入 when basketEntrust.AlgoType != AlgoTypeEnum.TWAP:
                        basketEntrust.EntrustBS = '1';
                        Send(basketEntrust, user);
                        break;
                    case EntrustBsEnum.卖出 when basketEntrust.AlgoType != AlgoTypeEnum.TWAP:
                        basketEntrust.EntrustBS = '2';
                        Send(basketEntrust, user);
                        break;
                    case EntrustBsEnum.申购:
                        Subscription(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权买入开仓:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustOC = 'O';
                        OptionSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权买入平仓:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustOC = 'C';
                        OptionSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权卖出开仓:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustOC = 'O';
                        OptionSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权卖出平仓:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustOC = 'C';
                        OptionSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权备兑开仓:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustOC = 'O';
                        // CoveredFlag '1' marks a covered position. Covered open sells and covered
                        // close buys.
                        basketEntrust.CoveredFlag = '1';
                        OptionSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权备兑平仓:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustOC = 'C';
                        basketEntrust.CoveredFlag = '1';
                        OptionSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权行权:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustOC = 'X';
                        OptionSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权拆分合并:
                        OptionSplitAndMerge(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权备兑转开:
                        basketEntrust.EntrustBS = '1';
                        OptionCoverTransfer(basketEntrust, user);
                        break;
                    case EntrustBsEnum.期权备兑转平:
                        basketEntrust.EntrustBS = '2';
                        OptionCoverTransfer(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融资买入:
                        basketEntrust.EntrustBS = '1';
                        // A default EntrustProp is put in only when the imported value is an empty
                        // string. Any value that was supplied is kept.
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        // CashGroupProp '1' is used by the plain credit cases and '2' by the _融资账户
                        // cases below. The EntrustType codes differ by case and are not the same
                        // for buy and sell.
                        basketEntrust.CashGroupProp = '1';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融资卖出:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        FinancingBuy(basketEntrust, user);
                        break;
                    // Forced financing orders default EntrustProp to "b" and go through
                    // CompulsoryEntrustData. The forced securities-lending cases below keep "k"
                    // and use FinancingBuy.
                    case EntrustBsEnum.融资强制买入:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "b" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        CompulsoryEntrustData(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融资强制卖出:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "b" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        CompulsoryEntrustData(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融券买入:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '6';
                        basketEntrust.CashGroupProp = '1';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融券卖出:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '7';
                        basketEntrust.CashGroupProp = '1';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融券强制买入:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '7';
                        basketEntrust.CashGroupProp = '1';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融券强制卖出:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        // This forced-buy/forced-sell pair uses EntrustType '7' for buy and '6'
                        // for sell, the reverse of the plain securities-lending buy and sell.
                        basketEntrust.EntrustType = '6';
                        basketEntrust.CashGroupProp = '1';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.信用账户卖券还款:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "L" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        CrdConvert(basketEntrust, user);
                        break;
                    case EntrustBsEnum.信用账户买券还券:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "c" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '9';
                        basketEntrust.CashGroupProp = '1';
                        CrdConvertStock(basketEntrust, user);
                        break;
                    // These _融资账户 cases repeat the credit cases above with CashGroupProp '2'. Keep
                    // both groups in step when codes change.
                    case EntrustBsEnum.融资买入_融资账户:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.EntrustType = '6';
                        basketEntrust.CashGroupProp = '2';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融资卖出_融资账户:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '7';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融券买入_融资账户:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '7';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.融券卖出_融资账户:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "k" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '6';
                        FinancingBuy(basketEntrust, user);
                        break;
                    case EntrustBsEnum.信用账户卖券还款_融资账户:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "L" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '9';
                        CrdConvert(basketEntrust, user);
                        break;
                    case EntrustBsEnum.信用账户买券还券_融资账户:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = basketEntrust.EntrustProp == "" ? "c" : basketEntrust.EntrustProp;
                        basketEntrust.CashGroupProp = '2';
                        basketEntrust.EntrustType = '9';
                        CrdConvertStock(basketEntrust, user);
                        break;
                    // MaxPriceLevel is 0 for the five-level variants and 1 for the one-level
                    // variants.
                    case EntrustBsEnum.maxpricelevel买五:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.MaxPriceLevel = 0;
                        ExchangeOrder(basketEntrust, user);
                        break;
                    case EntrustBsEnum.maxpricelevel卖五:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.MaxPriceLevel = 0;
                        ExchangeOrder(basketEntrust, user);
                        break;
                    case EntrustBsEnum.maxpricelevel买一:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.MaxPriceLevel = 1;
                        ExchangeOrder(basketEntrust, user);
                        break;
                    case EntrustBsEnum.maxpricelevel卖一:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.MaxPriceLevel = 1;
                        ExchangeOrder(basketEntrust, user);
                        break;
                    // Both graded-share cases force EntrustProp "z" and ignore the imported value.
                    // 申购 sells and 认购 buys here.
                    case EntrustBsEnum.分级A股申购:
                        basketEntrust.EntrustBS = '2';
                        basketEntrust.EntrustProp = "z";
                        Send(basketEntrust, user);
                        break;
                    case EntrustBsEnum.分级A股认购:
                        basketEntrust.EntrustBS = '1';
                        basketEntrust.EntrustProp = "z";
                        Send(basketEntrust, user);
                        break;
                    case EntrustBsEnum.ETF现金转账:
                        ETFCashTransfer(basketEntrust, user);
                        break;
                    case EntrustBsEnum.港股通买入:
                        basketEntrust.EntrustBS = '1';
                        AHEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.港股通卖出:
                        basketEntrust.EntrustBS = '2';
                        AHEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.港股通立即转股:
                        ChinaAHETransferStock(basketEntrust, user);
                        break;
                    case EntrustBsEnum.沪股通立即强赎下次生效:
                        AChinaSHFCoverasap(basketEntrust, user);
                        break;
                    case EntrustBsEnum.深股通立即强赎下次生效:
                        ChinaAHFCoverasap(basketEntrust, user);
                        break;
                    // In the hedge cases HedgeType picks the market ('0', '1' or '2'). EntrustOC
                    // and EntrustBS together give the open/close and buy/sell pair.
                    case EntrustBsEnum.港股通开仓买卖:
                        basketEntrust.HedgeType = '0';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '1';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.港股通平仓买卖:
                        basketEntrust.HedgeType = '0';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '2';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.港股通平仓卖买:
                        basketEntrust.HedgeType = '0';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '2';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.港股通开仓卖买:
                        basketEntrust.HedgeType = '0';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '1';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.沪股通开仓买卖:
                        basketEntrust.HedgeType = '1';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '1';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.沪股通平仓买卖:
                        basketEntrust.HedgeType = '1';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '2';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.沪股通平仓卖买:
                        basketEntrust.HedgeType = '1';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '2';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.沪股通开仓卖买:
                        basketEntrust.HedgeType = '1';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '1';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.深股通开仓买卖:
                        basketEntrust.HedgeType = '2';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '1';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.深股通平仓买卖:
                        basketEntrust.HedgeType = '2';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '2';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.深股通平仓卖买:
                        basketEntrust.HedgeType = '2';
                        basketEntrust.EntrustOC = '1';
                        basketEntrust.EntrustBS = '2';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.深股通开仓卖买:
                        basketEntrust.HedgeType = '2';
                        basketEntrust.EntrustOC = '2';
                        basketEntrust.EntrustBS = '1';
                        HedgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.质押入库初始化:
                        basketEntrust.EntrustBS = '1';
                        ProEntrustSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.质押出库初始化:
                        basketEntrust.EntrustBS = '2';
                        ProEntrustSend(basketEntrust, user);
                        break;
                    case EntrustBsEnum.质押初始化:
                        ProEntrustInit(basketEntrust, user);
                        break;
                    case EntrustBsEnum.质押入库:
                        basketEntrust.EntrustBS = '1';
                        EBankEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.质押出库:
                        basketEntrust.EntrustBS = '2';
                        EBankEntrust(basketEntrust, user);
                        break;
                    // The national-debt pledge initialisation cases and bond transfer use the same
                    // ChinaAHETransferStock call as the immediate share transfer.
                    case EntrustBsEnum.沪市国债质押初始化:
                        ChinaAHETransferStock(basketEntrust, user);
                        break;
                    case EntrustBsEnum.沪市国债质押申报集中交易委托:
                        basketEntrust.EntrustBS = '1';
                        NationalDebtPledge(basketEntrust, user);
                        break;
                    case EntrustBsEnum.沪市国债质押解除申报:
                        basketEntrust.EntrustBS = '2';
                        NationalDebtPledge(basketEntrust, user);
                        break;
                    case EntrustBsEnum.深市国债质押初始化:
                        ChinaAHETransferStock(basketEntrust, user);
                        break;
                    case EntrustBsEnum.深市国债质押申报集中交易委托:
                        basketEntrust.EntrustBS = '1';
                        APledgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.深市国债质押解除申报:
                        basketEntrust.EntrustBS = '2';
                        APledgeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.盘后固定价买入委托当日申报:
                        basketEntrust.EntrustBS = '1';
                        AfterHoursEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.盘后固定价卖出委托当日申报:
                        basketEntrust.EntrustBS = '2';
                        AfterHoursEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.大宗交易买入:
                        basketEntrust.EntrustBS = '1';
                        BlockTradeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.大宗交易卖出:
                        basketEntrust.EntrustBS = '2';
                        BlockTradeEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.国债质押出库:
                        NationalDebtDigUp(basketEntrust, user);
                        break;
                    case EntrustBsEnum.协议回购买入:
                        basketEntrust.EntrustBS = '1';
                        AgreementRepurchase(basketEntrust, user);
                        break;
                    case EntrustBsEnum.协议回购卖出:
                        basketEntrust.EntrustBS = '2';
                        AgreementRepurchase(basketEntrust, user);
                        break;
                    case EntrustBsEnum.债券转托管:
                        ChinaAHETransferStock(basketEntrust, user);
                        break;
                    case EntrustBsEnum.LOF申购赎回:
                        LofEntrust(basketEntrust, user);
                        break;
                    case EntrustBsEnum.跨系统的ETF申购赎回委托:
                        CrossETF(basketEntrust, user);
                        break;
                    // Unknown types, and TWAP plain buy and sell, are marked failed, added to
                    // Fw1cKZobpT and logged to the backup file.
                    default:
                        //不支持的委托业务类型
                        basketEntrust.DealFlag = "0";
                        basketEntrust.EntrustErrInfo = "委托业务类型暂不支持!";
                        Fw1cKZobpT.Add(basketEntrust);
                        BackStreamWriter($"{basketEntrust.FundAccount},{basketEntrust.ComponentCode}向底层发送委托{basketEntrust.EntrustErrInfo}");
                        break;
                }

            }

        }

        /// <summary>
        /// Returns false and sets EntrustErrInfo when the account of the needed type is not logged
        /// in, or when its FundAccount differs from the order's. Returns true otherwise.
        /// </summary>
        private bool CheckAccountGroupOrPassword(BasketImportEntrustInfo basketEntrust, UserType userType)
        {
            if (userType == UserType.Credit)
            {
                if (CreUser == null)
                {
                    basketEntrust.EntrustErrInfo = "请先登录信用账户";
                    return false;
                }

                if (CreUser.FundAccount != basketEntrust.FundAccount)
                {
                    basketEntrust.EntrustErrInfo = "账户不相同";
                    return false;
                }
                return true;
            }
            else if (userType == UserType.Option)
            {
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
                // The stock path does no login check and reads SecuUser directly, so SecuUser must
                // be set before this is called.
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
            // Runs a loop on a pool thread that never ends. NodeType is read on every pass, so a
            // change of node type takes effect straight away. On Broker nodes a pass does no work.
            Task.Run(() =>
            {
                while (true)
                {
                    switch (SecuUser.NodeType)
                    {
                        case NodeType.Broker:
                            break;
                        default:
                            NormalReturn();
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
            // Runs a loop that never ends on a pool thread. Each pass handles push messages by the
            // path for the current node type.
            Task.Run(() =>
            {
                while (true)
                {
                    switch (SecuUser.NodeType)
                    {
                        case NodeType.Broker:
                            BrokerMessage();
                            break;
                        default:
                            NormalMessage();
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
            // Builds a new record rather than changing the stored one. Status, traded price,
            // amount, balance and withdrawn amount come from the push message, and every other
            // field is copied from the stored order. EntrustNo is turned into a string.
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
        /// Same mapping for margin push messages, except that WithdrawErrorInfo is not carried over
        /// and stays at its default.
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
        /// Same mapping for option push messages. WithdrawErrorInfo is not carried over here
        /// either.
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
