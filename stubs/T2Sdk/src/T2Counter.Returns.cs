// Stand-in for the trading counter (see T2Counter.cs): the order and deal returns that it pushes as
// it books, fills and cancels an order, on the topics of the account's kind (server.registry names
// them), with the filter fields that kind's trade data subscribes with and the fields its parser reads; a futures
// account's as business messages of the issue type its trade data subscribe (620001).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The topics of the order and deal returns of each kind of account: cash (SecuTradeData's EntrustReturn and
        /// DealReturn, PTradeTradeData's mc2.topicname.entrust and .deal), credit (EntrustPushTopic, DealPushTopic), option
        /// (SystemSetting/Topic/OptionEntrustPush, OptionDealPush) and swap (SwapEntrustReturnTopicName, SwapDealerReturnTopicName).</summary>
        private const string SecuEntrustTopic = "secu.entrust", SecuDealTopic = "secu.deal", CreditEntrustTopic = "credit.entrust", CreditDealTopic = "credit.deal",
            OptionEntrustTopic = "option.entrust", OptionDealTopic = "option.deal", SwapEntrustTopic = "swap.entrust", SwapDealTopic = "swap.deal";

        /// <summary>The issue type of a futures account's order and fill pushes (FutuUFTTradeData's 620001), under which the server
        /// keeps a connection's subscription and sends them to it as business messages (T2StandInServer.Publish).</summary>
        private const string FutuOrderIssueType = "33101";

        /// <summary>An order's or deal's return (the server sends it a moment after its answer, a fill's deal a moment after the
        /// order's booking, a cash or credit cancel's order return a moment after its cancel deal, as the trade data take the
        /// withdrawn amount from the deal): its topic, the fields its subscribers filter by, its packet, and whether it goes
        /// a moment after the others.</summary>
        public event Action<string, IDictionary<string, string>, byte[], bool> Returned;

        /// <summary>
        /// Pushes an order as it now stands (at its booking and its cancel), or a fill by its deal alone as the trade data
        /// take a fill's amount and status from it (a swap's order too, which its trade data take them from), and with a
        /// cancel its cancel deal (real type '2'), to the account's trade data; a futures order at its booking and its cancel,
        /// and a fill by its deal a moment after the booking.
        /// </summary>
        private void PushReturns(T2Account account, T2Order order, T2Deal deal = null)
        {
            var cancel = deal == null && order.Status == '6';
            switch (account.Kind)
            {
                case "cash":
                case "credit":
                    // PTradeApi.OnEntrustReturn and OnDealReturn (UFTApi hands on to them), under its hidden lookup's names.
                    var filter = account.Kind == "cash"
                        ? new Dictionary<string, string> { { "SubBranchID", account.BranchNo.ToString() }, { "FundAccount", account.FundAccount }, { "FUND_ACCOUNT", account.FundAccount } }
                        : new Dictionary<string, string> { { "CustomizeKey", account.FundAccount } };
                    var row = new T2Row
                    {
                        { F(1356), order.Date }, { F(1690), account.BranchNo }, { F(1032), account.FundAccount }, { F(1002), order.ExchangeType }, { F(1712), order.Code },
                        { F(1736), order.Name }, { F(1760), Code(order.Code).StockType }, { F(394), order.Bs }, { F(456), order.Amount }, { F(488), order.Price }, { F(1328), order.Prop },
                        { F(1176), account.Kind == "credit" ? order.Flag : '0' }, { F(518), order.Status }, { F(2732), account.AssetProp }, { F(1426), order.No }, { "entrust_no", order.No.ToString() }
                    };
                    if (deal == null) Returned?.Invoke(account.Kind == "cash" ? SecuEntrustTopic : CreditEntrustTopic, filter, T2StandInServer.Pack(new List<T2Row> { With(row,
                        new T2Row { { F(550), order.BusinessAmount }, { F(1516), order.BusinessPrice }, { F(2756), order.WithdrawAmount }, { F(584), order.Time }, { F(1280), order.Time * 1000 } }) }), cancel);
                    if (deal == null && !cancel) return;
                    Returned?.Invoke(account.Kind == "cash" ? SecuDealTopic : CreditDealTopic, filter, T2StandInServer.Pack(new List<T2Row> { With(row, new T2Row
                    {
                        { F(550), cancel ? order.WithdrawAmount : deal.Amount }, { F(1516), cancel ? 0d : deal.Price }, { F(1204), cancel ? 0d : Turnover(order, deal.Price, deal.Amount) },
                        { F(740), cancel ? "" : deal.SerialNo.ToString() }, { F(808), cancel ? Now : deal.Time }, { F(1378), cancel ? '2' : '0' }, { F(1400), '0' }, { "withdraw_no", order.No.ToString() }
                    }) }), !cancel);
                    return;
                case "option":
                    // OptionApi.OnEntrustReturn and OnDealReturn (plain names), and OptionPTradeApi's, which reads the number
                    // under title_status and a deal's code under stock_code.
                    var fundAccount = new Dictionary<string, string> { { "fund_account", account.FundAccount } };
                    var option = new T2Row
                    {
                        { "init_date", order.Date }, { "fund_account", account.FundAccount }, { "exchange_type", order.ExchangeType }, { "option_code", order.Code }, { "stock_code", order.Code },
                        { "entrust_bs", order.Bs }, { "entrust_oc", order.Flag }, { "covered_flag", '0' }, { "entrust_amount", order.Amount }, { "entrust_price", order.Price },
                        { "entrust_prop", order.Prop }, { "entrust_status", order.Status }, { "entrust_type", '0' }, { "entrust_no", order.No.ToString() }, { "title_status", order.No.ToString() },
                        { "report_no", order.No }, { "report_time", order.Time }
                    };
                    if (deal == null) Returned?.Invoke(OptionEntrustTopic, fundAccount, T2StandInServer.Pack(new List<T2Row> { With(option,
                        new T2Row { { "business_amount", order.BusinessAmount }, { "business_price", order.BusinessPrice }, { "business_balance", order.BusinessAmount * order.BusinessPrice * Code(order.Code).Unit } }) }), false);
                    if (deal == null && !cancel) return;
                    Returned?.Invoke(OptionDealTopic, fundAccount, T2StandInServer.Pack(new List<T2Row> { With(option, new T2Row
                    {
                        { "real_date", order.Date }, { "real_type", cancel ? '2' : '0' }, { "real_status", '0' }, { "business_id", cancel ? "" : deal.SerialNo.ToString() },
                        { "business_amount", cancel ? order.WithdrawAmount : deal.Amount }, { "business_price", cancel ? 0d : deal.Price }, { "business_time", cancel ? Now : deal.Time }
                    }) }), !cancel);
                    return;
                case "swap":
                    // SwapApi.OnEntrustReturn and OnDealReturn, filtered by the account as UfxAccountID.
                    var swapAccount = new Dictionary<string, string> { { "UfxAccountID", account.FundAccount } };
                    swapOrders.TryGetValue(order, out var contract);
                    Returned?.Invoke(SwapEntrustTopic, swapAccount, T2StandInServer.Pack(new List<T2Row> { new T2Row
                    {
                        { "fund_account", account.FundAccount }, { "vc_contract_id", contract ?? "" }, { "vc_order_id", order.No.ToString() }, { "n_entrust_date", order.Date },
                        { "n_entrust_time", order.Time }, { "n_order_side", order.Bs == '1' ? 1 : 2 }, { "n_order_type", (long)T2Packer.Convert(order.Prop, 'I') }, { "vc_exchange_type", order.ExchangeType },
                        { "c_order_status", order.Status }, { "vc_security_code", order.Code }, { "vc_security_name", order.Name }, { "n_entrust_amount", order.Amount },
                        { "n_entrust_price", order.Price }, { "n_withdraw_amount", order.WithdrawAmount }, { "n_business_amount", order.BusinessAmount },
                        { "n_business_price", order.BusinessPrice }, { "n_business_balance", order.BusinessAmount * order.BusinessPrice }
                    } }), false);
                    if (deal == null && !cancel) return;
                    Returned?.Invoke(SwapDealTopic, swapAccount, T2StandInServer.Pack(new List<T2Row> { new T2Row
                    {
                        { "fund_account", account.FundAccount }, { "contract_id", contract ?? "" }, { "init_date", order.Date }, { "real_type", cancel ? '2' : '0' }, { "real_status", '0' },
                        { "exchange_type", order.ExchangeType }, { "stock_code", order.Code }, { "stock_name", order.Name }, { "entrust_bs", order.Bs == '1' ? 1 : 2 },
                        { "business_price", cancel ? 0d : deal.Price }, { "business_amount", cancel ? order.WithdrawAmount : deal.Amount }, { "business_time", cancel ? Now : deal.Time },
                        { "business_no", cancel ? "" : deal.SerialNo.ToString() }, { "business_balance", cancel ? 0d : deal.Amount * deal.Price }, { "order_id", order.No.ToString() },
                        { "withdraw_no", order.No.ToString() }, { "entrust_status", order.Status }, { "entrust_date", order.Date }
                    } }), !cancel);
                    return;
                case "futures":
                    // FutuUFTApi.OnReceivedBizMessage: the flag (a fill's 'B', an order's any other) and the fields joined by
                    // '\u0001' at the places ParseEntrustPush and ParseDealPush read, as the order and deal queries (338301,
                    // 338302) give them; a place the reader skips stays empty.
                    var content = deal == null
                        ? Joined(31, (0, order.No), (2, order.ExchangeType), (3, order.Code), (4, order.Bs), (5, order.Flag), (6, '0'), (12, order.Amount),
                            (13, order.BusinessAmount), (15, order.Price), (16, order.Status), (23, order.Time))
                        : Joined(27, (0, order.No), (2, order.ExchangeType), (3, deal.SerialNo), (4, order.Code), (5, order.Bs), (6, order.Flag), (7, deal.Price),
                            (8, deal.Amount), (9, '0'), (19, order.Status), (26, deal.Time));
                    Returned?.Invoke(FutuOrderIssueType, new Dictionary<string, string> { { "fund_account", account.FundAccount } },
                        T2StandInServer.Pack(new List<T2Row> { new T2Row { { F(882), deal == null ? 'A' : 'B' }, { F(890), content } } }), deal != null);
                    return;
            }
        }

        /// <summary>Values joined by '\u0001', each at its place of the number of places given, the others empty.</summary>
        private static string Joined(int places, params (int At, object Value)[] values)
        {
            var all = new string[places];
            foreach (var (at, value) in values) all[at] = Convert.ToString(value, CultureInfo.InvariantCulture);
            return string.Join("\u0001", all);
        }

        /// <summary>A row's fields followed by more.</summary>
        private static T2Row With(T2Row row, T2Row more)
        {
            var all = new T2Row();
            all.AddRange(row);
            all.AddRange(more);
            return all;
        }
    }
}
