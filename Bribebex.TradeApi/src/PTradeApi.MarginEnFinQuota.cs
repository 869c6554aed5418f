/*
 * Queries a margin trading account through the UFX function gateway for three things: capital
 * balances, purchase quotas, and a paged list of collateral securities. Each public method builds
 * a Reply and returns it at once with an error if ReloginRequired is set. Otherwise it runs a
 * UfxFunction whose PackerHandler writes the header, field declarations and values, and whose
 * UnPackerHandler turns each returned row into a response object added to reply.Result. Failures
 * go to the ExceptionHandler, which stores them on the reply and passes the message to
 * DetectReloginRequired. The collateral query repeats the call, carrying a position string from
 * the last row of one page into the next request.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 普通交易

        /// <summary>
        /// Runs function 362826 once and returns each returned row as a CapitalQryResponse holding
        /// the available, real-time buy and real-time sell balances; the result list stays empty if
        /// no rows come back.
        /// </summary>
        public async Task<Reply<CapitalQryResponse>> QueryMarginEnFinCapital(CapitalQryRequest request)
        {
            var reply = new Reply<CapitalQryResponse>();
            // When a relogin is pending nothing is sent; the reply carries the error set by
            // ReplyWithError and an empty result.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // The handlers below write into reply, which is returned after Call completes.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362826,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // Each AddField declares one input column, and the values added further down
                    // follow this order one to one, so a new field needs its value added at the
                    // same position.
                    packer.AddField(FidConst.FID_OP_ENTRUST_WAY, T2PackerFieldType.C, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_OP_STATION, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_BRANCH_NO, T2PackerFieldType.I, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_INPUT_CUSTID, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_OP_RANDOMCODE, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_ASSET_PROP, T2PackerFieldType.C, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CURRENCY_VALUE, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_INVESTOR_PASSWD, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CUST_CLIENT_ID_LOGIN, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CLIENT_INFO, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CLIENT_IP, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CLIENT_MAC, T2PackerFieldType.S, 16_000000, 0x04);

                    RequestPacker(packer, request);

                    // FundAccount fills the FID_CURRENCY_VALUE column and UserToken the
                    // FID_OP_RANDOMCODE column, matching the positions declared above.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // One response is built per row until the unpacker reaches EOF; Next must be
                    // called on each pass or the loop would keep reading the same row.
                    while (!unpacker.IsEOF)
                    {
                        // Columns are read by numeric id, with 0 passed as the default for each
                        // balance.
                        var response = new CapitalQryResponse
                        {
                            //可用余额
                            EnableBalance = unpacker.GetDouble(5818, 0),
                            //实时买入
                            RealBuyBalance = unpacker.GetDouble(27312, 0),
                            //实时卖出
                            RealSellBalance = unpacker.GetDouble(7332, 0),
                        };
                        reply.Result.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // The exception becomes an error on the reply instead of escaping, and its
                    // message is also checked by DetectReloginRequired.
                    reply.SetError(ex.Message);
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Follows the same pattern as the capital query but uses function 362831, returning the
        /// exchange type, stock account and two quota amounts for each row.
        /// </summary>
        public async Task<Reply<PurchaseQuotaQryResponse>> QueryMarginPurchaseQuota(PurchaseQuotaQryRequest request)
        {
            var reply = new Reply<PurchaseQuotaQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362831,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // The field order differs from the capital query: the currency and password
                    // columns come before the random-code and asset-prop columns, and the values
                    // below follow that order.
                    packer.AddField(FidConst.FID_OP_ENTRUST_WAY, T2PackerFieldType.C, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_OP_STATION, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_BRANCH_NO, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_INPUT_CUSTID, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CURRENCY_VALUE, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_INVESTOR_PASSWD, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_OP_RANDOMCODE, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_ASSET_PROP, T2PackerFieldType.C, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CUST_CLIENT_ID_LOGIN, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CLIENT_INFO, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CLIENT_IP, T2PackerFieldType.S, 16_000000, 0x04);
                    packer.AddField(FidConst.FID_CLIENT_MAC, T2PackerFieldType.S, 16_000000, 0x04);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // result is the same list as reply.Result, taken once before the loop.
                    var result = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // FundAccount is copied from the request rather than read from the row, so
                        // every row carries the account that was queried.
                        var response = new PurchaseQuotaQryResponse
                        {
                            ExchangeType = unpacker.GetStr(1002),
                            StockAccount = unpacker.GetStr(4210, ""),
                            EnableAmount = unpacker.GetInt(6768),
                            StibEnableQuota = unpacker.GetInt(31526),
                            FundAccount = request.FundAccount
                        };
                        result.Add(response);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // The failure is kept on the reply, which is still returned after Call.
                    reply.SetError(ex.Message);
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            return reply;
        }

        #endregion


        #region 融资融券业务

        /// <summary>
        /// 查询担保证券
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<MarglorneVexInfoQryResponse>> QueryMarglorneVexInfo(MarglorneVexInfoQryRequest request)
        {
            var reply = new Reply<MarglorneVexInfoQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // positionStr is empty for the first request. Afterwards it holds the PositionStr of
            // the last row received, and the next request sends that back as FID_POSITION_STR.
            var positionStr = "";
            // pageFlag starts as '1' so the first pass runs; after each call it holds the flag
            // read from the last row.
            char pageFlag = '1';
            // count is seeded with the requested page size only to gate the first pass, so a
            // QueryRequestNum below 1 means no call is made and an empty reply is returned.
            int count = request.QueryRequestNum;
            
            // Paging continues while no error is recorded, the last row's flag is '1', and the
            // previous page returned at least one row. Example: with QueryRequestNum 50, a first
            // page of 50 rows flagged '1' leads to a second call that sends the 50th row's
            // position; if that page returns 12 rows flagged '0', the loop ends with 62 results.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Reset so that count ends up as the number of rows in this page; a page with no
                // rows leaves it at 0 and stops the loop.
                count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362832,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(FidConst.FID_OP_ENTRUST_WAY, T2PackerFieldType.C, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_OP_STATION, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_BRANCH_NO, T2PackerFieldType.I, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_INPUT_CUSTID, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_OP_RANDOMCODE, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_ASSET_PROP, T2PackerFieldType.C, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_CURRENCY_VALUE, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_INVESTOR_PASSWD, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_POSITION_STR, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_QUERY_REQUEST_NUM, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_CUST_CLIENT_ID_LOGIN, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_CLIENT_INFO, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_CLIENT_IP, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_CLIENT_MAC, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_ACCOUNT_CODE, T2PackerFieldType.S, 16_000000, 0x04);
                        packer.AddField(FidConst.FID_ASSET_NO, T2PackerFieldType.S, 16_000000, 0x04);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The position from the previous page, read when the packer runs on this
                        // pass.
                        packer.AddValue(positionStr);
                        // The requested page size is sent unchanged on every pass.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Read for each row with '1' as the default, so only the last row of a
                            // page decides whether another page is requested.
                            pageFlag = unpacker.GetChar(17582, '1');
                            var response = new MarglorneVexInfoQryResponse
                            {
                                ExchangeType = unpacker.GetStr(1002, ""),
                                StockCode = unpacker.GetStr(1712, ""),
                                StockName = unpacker.GetStr(1736, ""),
                                //担保比例
                                AssureRatio = unpacker.GetDouble(38004, 0),
                                //折算后担保比例
                                FloatRatio = unpacker.GetDouble(38032, 0),
                                //担保证券状态
                                AssureStatus = unpacker.GetChar(38058, '0'),
                                //折算价
                                AssetPrice = unpacker.GetDouble(13438, 0),
                                //指定定位串
                                PositionStr = unpacker.GetStr(3536, ""),
                                //参与分派盈余折算价
                                FairPrice = unpacker.GetDouble(38088, 0),
                                //参与分派盈余折算价标志
                                FairPriceFalg = unpacker.GetChar(38112, '0'),
                                //担保品的合同到期日
                                CollateralEndDate = unpacker.GetInt(38146, 0),
                            };
                            // Overwritten on every row, so after the page it holds the last row's
                            // position.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // This sets the reply's error state, which the loop condition checks
                        // before the next pass.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // A page whose last row has an empty position string ends paging even when the
                // flag is still '1'. A page with no rows leaves positionStr unchanged, and the
                // count of 0 ends the loop instead.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // The reply holds the rows from every page in the order received, together with any
            // error from the last call.
            return reply;
        }

        #endregion
    }
}
