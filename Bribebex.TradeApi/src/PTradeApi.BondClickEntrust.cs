/*
 * Sends three bond requests through a UFX service: a click-to-deal order, a response order to a
 * click deal, and a trade cancellation. Each method creates a Reply, configures a UfxFunction on
 * SysNodeId with a function number and three callbacks, awaits Call, and returns the reply. The
 * packer callback first declares column names and types, then appends the values in exactly the
 * same order. The unpacker copies the entrust number into the response, and the exception callback
 * records the failure message on the same reply. That reply is the only state the callbacks share
 * with the caller, so the caller must check HasError instead of expecting an exception.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 提供PTrade交易接口所需的实现。
    /// </summary>
    public partial class PTradeApi
    {
        #region Request

        /// <summary>
        /// 请求债券点击成交委托。
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>请求结果。</returns>
        public async Task<Reply<BondClickEntrustResponse>> RequestBondClickEntrust(BondClickEntrustRequest request)
        {
            // The reply is created before the call and captured by all three callbacks, so
            // whatever they set on it is what this method returns; the exception callback below
            // stores the message on it rather than rethrowing.
            var reply = new Reply<BondClickEntrustResponse>();
            // The stock account is looked up once from the exchange type before packing starts,
            // and that value is sent as STOCK_ACCOUNT rather than any account field carried on the
            // request.
            var stockAccount = GetStockAccount(request.ExchangeType);

            // Awaiting Call means the reply is handed back only after the call has completed.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362217,
                PackerHandler = packer =>
                {
                    // HeaderPacker declares the shared leading columns before this method's own
                    // columns. RequestPacker fills the same leading position before the body
                    // values, so the two calls must stay paired and in these places.
                    HeaderPacker(packer);
                    // Twenty-nine body columns follow, all with the same size arguments. Values
                    // are matched by position, so the Nth AddValue below fills the Nth column
                    // declared here.
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OP_BRANCH_NO", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("CUST_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ASSET_PROP", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EXCHANGE_TYPE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("STOCK_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("STOCK_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ENTRUST_AMOUNT", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ENTRUST_PRICE", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("ENTRUST_BS", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("TRADER_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AGENCY_NO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BOND_INVESTOR_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BOND_INVESTOR_TYPE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BRP_INVESTOR_NAME", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ANONYMOUS_FLAG", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ACCOUNT_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ASSET_NO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("PT_ENTRUST_SRC", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("SETTLE_TYPE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("MIN_DEAL_AMOUNT", T2PackerFieldType.INT, 16000000, 4);

                    // Values are added in the same order as the columns, 29 values for 29 fields.
                    // Adding, dropping or moving an entry on only one side shifts every later
                    // value into the wrong column; for example, the price would land in
                    // ENTRUST_AMOUNT and the side flag in ENTRUST_PRICE.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    // ClientId fills CUST_CODE and BranchNo fills OP_BRANCH_NO; the pairing comes
                    // from position, not from matching names.
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    // The precomputed stockAccount goes here, in the STOCK_ACCOUNT slot between
                    // EXCHANGE_TYPE and STOCK_CODE.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.TraderId);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.AnonymousFlag);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.SettleType);
                    packer.AddValue(request.MinDealAmount);
                },
                UnPackerHandler = unpacker =>
                {
                    // The entrust number is read only when no error has been recorded; an error
                    // reply leaves the response's EntrustNo unset.
                    if (!reply.HasError)
                    {
                        // ExtractEntrustNo pulls the number out of the unpacked result, and
                        // FormatMessage combines it with the request's exchange type before it is
                        // stored.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), request.ExchangeType);
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();

            // The reply is returned whether it holds a response or an error; callers tell the two
            // apart by HasError.
            return reply;
        }

        /// <summary>
        /// 请求债券点击成交应答委托。
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>请求结果。</returns>
        public async Task<Reply<BondClickRspEntrustResponse>> BondClickComfirmEntrust(BondClickRspEntrustRequest request)
        {
            // The steps match the order request: the reply is captured by the callbacks and
            // returned after the awaited call, with errors stored on it.
            var reply = new Reply<BondClickRspEntrustResponse>();
            // As in the order request, the account comes from the exchange type and fills
            // STOCK_ACCOUNT instead of a request field.
            var stockAccount = GetStockAccount(request.ExchangeType);

            // This uses function number 362218, one above the order request's 362217; the rest of
            // the setup follows the same pattern.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362218,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Thirty-seven columns follow. The first nineteen match the order request.
                    // After them come the counterparty block, QUOTE_ID, SETTLE_TYPE,
                    // SETTLE_PERIOD, the client fields, CHANNEL_NO and APPL_AEQ_NUM. There is no
                    // ANONYMOUS_FLAG.
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OP_BRANCH_NO", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("CUST_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ASSET_PROP", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EXCHANGE_TYPE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("STOCK_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("STOCK_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ENTRUST_AMOUNT", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ENTRUST_PRICE", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("ENTRUST_BS", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("TRADER_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AGENCY_NO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BOND_INVESTOR_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BOND_INVESTOR_TYPE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BRP_INVESTOR_NAME", T2PackerFieldType.STRING, 16000000, 4);
                    // The five OPPO_ columns sit between BRP_INVESTOR_NAME and QUOTE_ID, so the
                    // five Oppo values must sit in the same place in the value list.
                    packer.AddField("OPPO_TRADER_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OPPO_AGENCY", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OPPO_BOND_INVESTOR_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OPPO_BOND_INVESTOR_TYPE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OPPO_BRP_INVESTOR_NAME", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("QUOTE_ID", T2PackerFieldType.STRING, 16000000, 4);
                    // SETTLE_TYPE comes earlier here than in the order request, right after
                    // QUOTE_ID, and the values list keeps it in that same position.
                    packer.AddField("SETTLE_TYPE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("SETTLE_PERIOD", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ACCOUNT_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ASSET_NO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("PT_ENTRUST_SRC", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("CHANNEL_NO", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("APPL_AEQ_NUM", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("MIN_DEAL_AMOUNT", T2PackerFieldType.INT, 16000000, 4);

                    // The values mirror the 37 columns one for one, starting with the same
                    // nineteen as the order request.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.TraderId);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.BondInvestorType);
                    packer.AddValue(request.BrpInvestorName);
                    // The counterparty values are written in the same order as their OPPO_
                    // columns: trader, agency, investor id, investor type, investor name.
                    packer.AddValue(request.OppoTraderId);
                    packer.AddValue(request.OppoAgency);
                    packer.AddValue(request.OppoBondInvestorId);
                    packer.AddValue(request.OppoBondInvestorType);
                    packer.AddValue(request.OppoBrpInvestorName);
                    // QuoteId, SettleType and SettlePeriod follow the counterparty values,
                    // matching QUOTE_ID, SETTLE_TYPE and SETTLE_PERIOD.
                    packer.AddValue(request.QuoteId);
                    packer.AddValue(request.SettleType);
                    packer.AddValue(request.SettlePeriod);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                    // ChannelNo and ApplAeqNum come just before MinDealAmount, matching the last
                    // three columns CHANNEL_NO, APPL_AEQ_NUM and MIN_DEAL_AMOUNT.
                    packer.AddValue(request.ChannelNo);
                    packer.AddValue(request.ApplAeqNum);
                    packer.AddValue(request.MinDealAmount);
                },
                UnPackerHandler = unpacker =>
                {
                    if (!reply.HasError)
                    {
                        // The entrust number is handled as in the order request: it is skipped
                        // when an error is present, and otherwise formatted with the request's
                        // exchange type.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), request.ExchangeType);
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The failure message becomes the reply's error, so the unpacker's HasError
                    // check above skips the response.
                    reply.SetError(ex.Message);
                },
            }.Call();

            return reply;
        }

        /// <summary>
        /// 请求债券交易撤单。
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>请求结果。</returns>
        public async Task<Reply<BondTradeCancelResponse>> RequestBondTradeCancel(BondTradeCancelRequest request)
        {
            // The cancellation carries no exchange type, so there is no stock account lookup and
            // no STOCK_ACCOUNT column.
            var reply = new Reply<BondTradeCancelResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362219,
                PackerHandler = packer =>
                {
                    // The same header pairing applies: HeaderPacker before the columns and
                    // RequestPacker before the values.
                    HeaderPacker(packer);
                    // Fifteen columns are declared. After the seven operator and account fields
                    // come BUSINESS_ID, CBPCONFER_ID and REMARK, then the client fields and
                    // PT_ENTRUST_SRC. There is no price, amount or settlement data.
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OP_BRANCH_NO", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("CUST_CODE", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BUSINESS_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CBPCONFER_ID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("REMARK", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("PT_ENTRUST_SRC", T2PackerFieldType.INT, 16000000, 4);

                    // Fifteen values follow, in the same order as the fifteen columns.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // BusinessId, CbpconferId and Remark fill BUSINESS_ID, CBPCONFER_ID and REMARK
                    // in that order.
                    packer.AddValue(request.BusinessId);
                    packer.AddValue(request.CbpconferId);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // As in the other two requests, a failure is copied onto the reply as an error
                    // by the ExceptionHandler.
                    if (!reply.HasError)
                    {
                        // Unlike the two order methods, this passes the literal "Count" to
                        // FormatMessage instead of an exchange type; the result is still stored in
                        // EntrustNo.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "Count");
                    }
                },
                ExceptionHandler = ex =>
                {
                    // As in the other methods, the error is stored on the reply and the awaited
                    // call still returns normally to this method.
                    reply.SetError(ex.Message);
                },
            }.Call();

            // The reply is returned in either state, error or response, for the caller to check.
            return reply;
        }

        #endregion Request
    }
}
