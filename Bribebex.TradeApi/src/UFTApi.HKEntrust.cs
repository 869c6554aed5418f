/*
 * Places orders, cancels them and queries them by sending field packs through UfxFunction calls,
 * and turns each answer into a Reply. Every public method follows the same path. It creates an
 * empty Reply, then builds a UfxFunction with a function number and three handlers. The packer
 * handler writes the request fields, the unpacker handler copies response fields into the reply,
 * and the exception handler stores the exception message as the reply's error. The method then
 * awaits Call and returns the reply. The captured Reply is the only state the handlers share, so
 * an exception that reaches the handler ends up as an error on the returned reply.
 */
using TORREBEX.Communication;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// UFT标准API
    /// </summary>
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 新委托
        /// </summary>
        public async Task<Reply<EntrustResponse>> HKEntrust(EntrustRequest request)
        {
            // The reply exists before the call so the handler lambdas can capture and fill it. It
            // is returned whether or not an error was recorded.
            var reply = new Reply<EntrustResponse>();
            // Call is awaited before the reply is returned, so the caller receives the reply only
            // after whichever handlers Call invoked have run.
            await new UfxFunction
            {
                FunctionNo = 332712, // 融资融券8.8新委托 332712 
                PackerHandler = packer => PackHKEntrust(packer, request),
                UnPackerHandler = unpacker =>
                {
                    // This guard keeps a reply already marked as failed, for example by the
                    // exception handler, from also getting response fields.
                    if (!reply.HasError)
                    {
                        // Fields are set on the existing Response object and nothing here creates
                        // it, so Reply must already hold one when it has no error.
                        var result = reply.Response;
                        result.EntrustNo = unpacker.GetStr("ENTRUST_NO");
                        result.InitDate = unpacker.GetInt("INIT_DATE");
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            // Callers should check HasError before trusting EntrustNo and InitDate, because a
            // failed call returns this same reply with those fields unset.
            return reply;
        }

        /// <summary>
        /// Packs the order (332712), for the awaited order and the request-numbered one.
        /// </summary>
        private static void PackHKEntrust(IT2Packer packer, EntrustRequest request)
        {
            // Fields are declared first and values are appended afterwards. AddValue carries no
            // name, so the nth value fills the nth declared field. There are 18 of each here, and
            // reordering one list without the other would shift every later value into the wrong
            // field.
            packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR_TYPE, 16000000, 4);
            packer.AddField("OP_STATION", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("BRANCH_NO", T2PackerFieldType.INT_TYPE, 16000000, 4);
            packer.AddField("CLIENT_ID", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("PASSWORD", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("USER_TOKEN", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("EXCHANGE_TYPE", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("STOCK_CODE", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("ENTRUST_AMOUNT", T2PackerFieldType.INT_TYPE, 16000000, 4);
            packer.AddField("ENTRUST_PRICE", T2PackerFieldType.DOUBLE_TYPE, 16000000, 4);
            packer.AddField("ENTRUST_BS", T2PackerFieldType.CHAR_TYPE, 16000000, 4);
            packer.AddField("ENTRUST_PROP", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("MAX_PRICE_LEVELS", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("CLIENT_IP", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING_TYPE, 16000000, 4);

            // Values mirror the declaration order exactly, from OpEntrustWay for OP_ENTRUST_WAY
            // through ClientMAC for CLIENT_MAC.
            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            packer.AddValue(request.ExchangeType);
            packer.AddValue(request.StockCode);
            packer.AddValue(request.EntrustAmount);
            packer.AddValue(request.EntrustPrice);
            packer.AddValue(request.EntrustBs);
            packer.AddValue(request.EntrustProp);
            packer.AddValue(request.MaxPriceLevels);
            packer.AddValue(request.ClientGuid);
            packer.AddValue(request.ClientInfo);
            packer.AddValue(request.ClientIP);
            packer.AddValue(request.ClientMAC);
        }

        /// <summary>
        /// 撤单
        /// </summary>
        public async Task<Reply<WithdrawResponse>> HKWithdraw(WithdrawRequest request)
        {
            // The cancel uses the same capture-and-fill pattern as HKEntrust, but a successful
            // reply carries only an entrust number.
            var reply = new Reply<WithdrawResponse>();
            await new UfxFunction
            {
                FunctionNo = 332713, // 融资融券8.8撤单 332713 
                PackerHandler = packer => PackHKWithdraw(packer, request),
                UnPackerHandler = unpacker =>
                {
                    // The HasError guard works the same way as in HKEntrust: ENTRUST_NO is copied
                    // only while no error has been recorded.
                    if (!reply.HasError)
                    {
                        reply.Response.EntrustNo = unpacker.GetStr("ENTRUST_NO");
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            return reply;
        }

        /// <summary>
        /// Packs the cancel (332713), for the awaited cancel and the request-numbered one.
        /// </summary>
        private static void PackHKWithdraw(IT2Packer packer, WithdrawRequest request)
        {
            // This uses the same declare-then-append pattern as PackHKEntrust, with 13 fields and
            // 13 values. ENTRUST_NO sits between USER_TOKEN and EXCHANGE_TYPE here, so
            // request.EntrustNo must be appended at that same position.
            packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("OP_STATION", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("BRANCH_NO", T2PackerFieldType.INT_TYPE, 16000000, 4);
            packer.AddField("CLIENT_ID", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("PASSWORD", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("USER_TOKEN", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("ENTRUST_NO", T2PackerFieldType.INT_TYPE, 16000000, 4);
            packer.AddField("EXCHANGE_TYPE", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("CLIENT_IP", T2PackerFieldType.STRING_TYPE, 16000000, 4);
            packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING_TYPE, 16000000, 4);

            // The order matches the declarations above; moving EntrustNo would put the order
            // number under EXCHANGE_TYPE and shift the client fields after it.
            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            packer.AddValue(request.EntrustNo);
            packer.AddValue(request.ExchangeType);
            packer.AddValue(request.ClientGuid);
            packer.AddValue(request.ClientInfo);
            packer.AddValue(request.ClientIP);
            packer.AddValue(request.ClientMAC);
        }

        /// <summary>
        /// 委托查询
        /// </summary>
        public async Task<Reply<EntrustQryResponse>> QueryHKEntrust(EntrustQryRequest request)
        {
            // The query reads many rows into reply.Result instead of filling a single Response.
            var reply = new Reply<EntrustQryResponse>();
            await new UfxFunction
            {
                FunctionNo = 332772, // 融资融券8.8委托查询 332772 
                PackerHandler = packer =>
                {
                    // The pack is written inline rather than in a helper. POSITION_STR and
                    // REQUEST_NUM travel with the account fields, and each response row returns a
                    // POSITION_STR of its own.
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.INT_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("POSITION_STR", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("REQUEST_NUM", T2PackerFieldType.INT_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING_TYPE, 16000000, 4);

                    // These 13 values follow the 13 declarations one for one, with PositionStr and
                    // RequestNum after UserToken.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Each pass maps the unpacker's current row to one EntrustQryResponse and then
                    // advances. With three rows returned, three items are added and the loop ends
                    // once IsEOF is true. With no rows, IsEOF is true at once and Result keeps
                    // whatever Reply created it with. Unlike the other two methods, this handler
                    // has no HasError check.
                    while (!unpacker.IsEOF)
                    {
                        // IsChecked always starts false. StockName and PositionStr are read with
                        // an extra empty-string argument as a fallback, while every other field is
                        // read without one.
                        var data = new EntrustQryResponse
                        {
                            IsChecked = false,
                            InitDate = unpacker.GetInt("INIT_DATE"),
                            EntrustNo = unpacker.GetStr("ENTRUST_NO"),
                            BatchNo = unpacker.GetInt("BATCH_NO"),
                            FundAccount = unpacker.GetStr("FUND_ACCOUNT"),
                            ExchangeType = unpacker.GetStr("EXCHANGE_TYPE"),
                            StockAccount = unpacker.GetStr("STOCK_ACCOUNT"),
                            StockCode = unpacker.GetStr("STOCK_CODE"),
                            StockName = unpacker.GetStr("STOCK_NAME", ""),
                            EntrustBS = unpacker.GetChar("ENTRUST_BS"),
                            EntrustType = unpacker.GetChar("ENTRUST_TYPE"),
                            EntrustProp = unpacker.GetStr("ENTRUST_PROP"),
                            EntrustPrice = unpacker.GetDouble("ENTRUST_PRICE"),
                            EntrustAmount = unpacker.GetInt("ENTRUST_AMOUNT"),
                            BusinessAmount = unpacker.GetInt("BUSINESS_AMOUNT"),
                            EntrustStatus = unpacker.GetChar("ENTRUST_STATUS"),
                            ExchangeRate = unpacker.GetDouble("EXCHANGE_RATE"),
                            MaxPriceLevels = unpacker.GetInt("MAX_PRICE_LEVELS"),
                            TradeTimeType = unpacker.GetChar("TRADE_TIME_TYPE"),
                            PositionStr = unpacker.GetStr("POSITION_STR", ""),
                        };

                        // Rows are collected in Result rather than written to Response, so one
                        // call can return any number of entries.
                        reply.Result.Add(data);
                        // Next is the only call in the loop that advances the unpacker, so without
                        // it the loop would keep reading the same row.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            // As with the other methods, an error stored by the exception handler comes back on
            // this reply alongside any rows already added.
            return reply;
        }
    }
}
