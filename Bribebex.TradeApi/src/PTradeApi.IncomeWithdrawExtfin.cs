/*
 * Sends three requests to a backend service through UfxFunction and maps each answer into a typed
 * Reply: IncomeWithdraw (keyed by an entrust number), ExtfinBpnEntrust and ExtfinBprEntrust. Each
 * method first creates an empty reply. It then builds a UfxFunction with a function number and
 * three callbacks. The packer callback declares the request's columns and then appends one row of
 * values in the same order. The unpacker callback copies result fields into reply.Response, and
 * the exception callback stores the exception message on the reply with SetError. Only the Bpn
 * path also hands the new order to UfxCallback.HandleEntrustReply as an entrust record.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// P系统交易服务，集成证券买卖、收益凭证
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region ISecuApi买卖 ====================================================
        /// <summary>
        /// 收益凭证撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<IncomeWithdrawResponse>> IncomeWithdraw(IncomeWithdrawRequest request)
        {
            // The reply exists before the call so the packer, unpacker and exception callbacks can
            // all write into the same object; it is returned whether the call succeeded or an
            // error was recorded.
            Reply<IncomeWithdrawResponse> reply = new Reply<IncomeWithdrawResponse>();
            // Only the first segment of the entrust number is kept, and it is kept before packing,
            // so both the value sent and the default used when unpacking field 346 are the trimmed
            // number.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);
            // The stock account is worked out from the exchange type before the packer runs, so
            // the callback only appends the ready string.
            string stockAccount = GetStockAccount(request.ExchangeType);

            // FunctionNo selects the backend operation; the three methods here differ mainly in
            // this number, their column lists and what they read back.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362221,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // Each AddField declares one column by field number and type, and the AddValue
                    // calls below supply one value per column in the same order: here 11 columns
                    // meet 11 values, ending with field 346 paired with EntrustNo. Adding or
                    // reordering a column without the matching value shifts every later value into
                    // the wrong column.
                    packer.AddField(5508, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1690, T2PackerFieldType.UINT32, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(142, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1032, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(94, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(2732, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(1002, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(4210, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(346, T2PackerFieldType.STR, 16000000, 4);

                    // RequestPacker sits between the column declarations and the values in all
                    // three methods; keep it there, since AddValue takes no field number and
                    // values line up with columns only by position.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.EntrustNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // The entrust number is read back from field 346, the same field it was sent
                    // in, with the trimmed request value as the default when the answer lacks it.
                    reply.Response.EntrustNo = unpacker.GetStr(346, request.EntrustNo);
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); }
            }.Call();

            return reply;
        }
        #endregion ISecuApi买卖买卖 ====================================================

        #region ITradeApi信用交易 ====================================================

        /// <summary>
        /// Bpn委托下单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinBpnEntrustResponse>> ExtfinBpnEntrust(ExtfinBpnEntrustRequest request)
        {
            Reply<ExtfinBpnEntrustResponse> reply = new Reply<ExtfinBpnEntrustResponse>();
            // Like the withdrawal, a Bpn order sends the stock account derived from the exchange
            // type; the Bpr call below sends neither.
            string stockAccount = GetStockAccount(request.ExchangeType);

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362222,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // 34 columns meet 34 values below. The first ten match the withdrawal's
                    // layout, and order-specific fields follow. Besides 1690, the UINT32 columns
                    // are 456, 8936, 32852 and 32882, so EntrustAmount, PtEntrustSrc, DisposalFlag
                    // and GraceDays are packed as integer columns.
                    packer.AddField(5508, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1690, T2PackerFieldType.UINT32, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(142, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1032, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(94, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(2732, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(1002, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(4210, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1712, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(456, T2PackerFieldType.UINT32, 16000000, 4);
                    packer.AddField(394, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(8686, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8712, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8418, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8440, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8936, T2PackerFieldType.UINT32, 16000000, 4);
                    packer.AddField(31796, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(31822, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(11486, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(32710, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(9556, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(28978, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(31704, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(31564, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(32772, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(11972, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(32794, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(32830, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(31904, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(3612, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(32852, T2PackerFieldType.UINT32, 16000000, 4);
                    packer.AddField(32882, T2PackerFieldType.UINT32, 16000000, 4);

                    RequestPacker(packer, request);

                    // Values follow the column order exactly; for example the eleventh value,
                    // StockCode, fills column 1712, and the last two, DisposalFlag and GraceDays,
                    // fill columns 32852 and 32882.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.OppoAgency);
                    packer.AddValue(request.OppoTraderId);
                    packer.AddValue(request.CbpconferId);
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.EntrustBalance);
                    packer.AddValue(request.DateBack);
                    packer.AddValue(request.ExpireYearRate);
                    packer.AddValue(request.PropSeatNo);
                    packer.AddValue(request.BackTerm);
                    packer.AddValue(request.AgencyNo);
                    packer.AddValue(request.BondInvestorId);
                    packer.AddValue(request.TraderId);
                    packer.AddValue(request.OppoBondInvestorId);
                    packer.AddValue(request.Remark);
                    packer.AddValue(request.DisposalFlag);
                    packer.AddValue(request.GraceDays);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Fields are read by number: the entrust number through ExtractEntrustNo, the
                    // serial number from 6678 with "" as default, and the init date from 1356 with
                    // 0 as default.
                    ExtfinBpnEntrustResponse i = reply.Response;
                    i.EntrustNo = ExtractEntrustNo(unpacker);
                    i.SerialNo = unpacker.GetStr(6678, "");
                    i.InitDate = unpacker.GetInt(1356, 0);

                    // FormatMessage rewrites the number using the exchange type before the
                    // callback runs, so the returned response and the record passed on carry the
                    // same number. That record is built mostly from the request: EntrustingAmount
                    // starts equal to EntrustAmount, EntrustPrice takes ExpireYearRate, and status
                    // and type are both '0'.
                    i.EntrustNo = FormatMessage(i.EntrustNo, request.ExchangeType);

                    // 回调报单
                    UfxCallback.HandleEntrustReply(new EntrustQryResponse()
                    {
                        InitDate = i.InitDate,
                        EntrustNo = i.EntrustNo,
                        ExchangeType = request.ExchangeType,
                        StockCode = request.StockCode,
                        FundAccount = request.FundAccount,
                        EntrustBS = request.EntrustBs,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustPrice = request.ExpireYearRate,
                        EntrustStatus = '0',
                        EntrustType = '0',
                        EntrustTime = i.EntrustTime,
                        EntrustProp = "a",
                        QuoteNo = "",
                    }, false);
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); }
            }.Call();

            return reply;
        }

        /// <summary>
        /// Bpr委托下单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtfinBprEntrustResponse>> ExtfinBprEntrust(ExtfinBprEntrustRequest request)
        {
            // A Bpr request sends no exchange type or stock account, so no GetStockAccount lookup
            // is made here.
            Reply<ExtfinBprEntrustResponse> reply = new Reply<ExtfinBprEntrustResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362223,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // 14 columns meet 14 values. The first eight are the same columns the other
                    // two calls start with. Next come the four client columns 8686, 8712, 8418 and
                    // 8440, in the same order as in the Bpn call, and last 32916 and 32948 for
                    // OrigReportId and OriginalDate.
                    packer.AddField(5508, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1690, T2PackerFieldType.UINT32, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(142, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1032, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(94, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(2732, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(8686, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8712, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8418, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8440, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(32916, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(32948, T2PackerFieldType.STR, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.OrigReportId);
                    packer.AddValue(request.OriginalDate);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Only the entrust number and serial number are read back; unlike the Bpn path
                    // there is no FormatMessage step and no entrust callback, so the number stays
                    // as ExtractEntrustNo returns it.
                    ExtfinBprEntrustResponse i = reply.Response;
                    i.EntrustNo = ExtractEntrustNo(unpacker);
                    i.SerialNo = unpacker.GetStr(6678, "");
                },
                ExceptionHandler = (ex) => { reply.SetError(ex.Message); }
            }.Call();

            // The same reply object comes back on success and on error; only the unpacker fills
            // Response, so callers should check for a recorded error before relying on EntrustNo
            // or SerialNo.
            return reply;
        }
        #endregion ITradeApi信用交易 ====================================================
    }
}
