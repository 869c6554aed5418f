namespace Bribebex.TradeApi
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Bribebex.Core;
    using Bribebex.Debug;
    using Bribebex.WPF.Core;
    using TORREBEX.Communication;
    using TORREBEX.WPF.Core;
    using TORREBEX.Log;

    public partial class PTradeApi
    {
        /// <summary>
        /// Pages through bond orders on the UFX counter and merges every page into one response.
        /// The loop sends one request per page and stops only when the reply's LastRowId field
        /// comes back as an empty string.
        /// </summary>
        public async Task<Reply<BondTradeEntrustQryResponse>> BondTradeEntrustQry(BondTradeEntrustQryRequest request)
        {
            var reply = new Reply<BondTradeEntrustQryResponse>();
            string stockAccount = GetStockAccountByExchangeType(request.ExchangeType);
            string positionStr = string.Empty;
            // 'F' starts the loop. The unpack handler sets it to 'N' when the last page is seen,
            // and only 'N' ends the do-while.
            char pageFlag = 'F';
            // Counts completed calls, so zero means the first page. An empty first page is
            // reported as an error, while an empty later page simply ends the loop.
            int count = 0;
            do
            {
                // Each pass builds a new UfxFunction. The handlers capture reply, pageFlag and
                // count, so changes made while unpacking are seen by the loop condition after the
                // await.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = (int)Funcno.BondTradeEntrustQry,
                    PackerHandler = packer =>
                    {
                        // Field declarations below must keep the same order and count as the
                        // AddValue calls further down, because values are matched to fields by
                        // position.
                        HeaderPacker(packer);
                        packer.AddField((int)CommonKeyId.OpEntrustWay,
                         T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField((int)CommonKeyId.OpStation,
                         T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.BranchNo,
                         T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField((int)CommonKeyId.ClientId,
                         T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.FundAccount,
                         T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.Password,
                         T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.UserToken,
                         T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.AssetProp,
                         T2PackerFieldType.Char, 16000000, 4);

                        // The stock account is not taken from the request. It is looked up from
                        // ExchangeType before the loop and reused on every page.
                        packer.AddField((int)CommonKeyId.StockAccount,//证券账户
                            T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.StockCode,
                            T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.EnEntrustStatus,//委托状态
                            T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.EnEntrustProp,
                            T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.EntrustType,
                            T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField((int)CommonKeyId.EntrustNo,
                            T2PackerFieldType.String, 16000000, 4);
                        // The PositionStr field is sent with the value of the local positionStr,
                        // not with a value from the request.
                        packer.AddField((int)CommonKeyId.PositionStr,
                            T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.QueryRequestNum,
                            T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField((int)CommonKeyId.QueryFlag,
                           T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField((int)CommonKeyId.ClientGuid,
                           T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.ClientInfo,
                           T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.ClientIP,
                           T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.ClientMAC,
                           T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.AccountCode,
                           T2PackerFieldType.String, 16000000, 4);
                        packer.AddField((int)CommonKeyId.AssetNo,
                           T2PackerFieldType.String, 16000000, 4);

                        // RequestPacker runs after all fields are declared and before any value is
                        // added. Keep new fields above it and new values below it, in matching
                        // order.
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(stockAccount);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.EnEntrustStatus);
                        packer.AddValue(request.EnEntrustProp);
                        packer.AddValue(request.EntrustType);
                        packer.AddValue(request.EntrustNo);
                        // The local positionStr is sent on every page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.QueryFlag);

                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // A reply already marked as an error is left untouched, so rows and paging
                        // fields are not read from it.
                        if (!reply.HasError)
                        {
                            
                            // CurrentIndex and PositionStr are overwritten on each page, so after
                            // the loop they hold the values from the last page only.
                            reply.Response.CurrentIndex = GetPackField<int>(unpacker, (int)CommonKeyId.CurrentIndex);
                            reply.Response.PositionStr = GetPackField<string>(unpacker, (int)CommonKeyId.PositionStr);

                            var entrusts = ToList<BondTradeEntrustQryItem>(unpacker);

                            // On the first page the list is taken as is. Later pages are appended
                            // with Concat, so rows keep the counter's order across pages.
                            if (reply.Response.Entrusts == null)
                            {
                                reply.Response.Entrusts = entrusts;
                            }
                            else
                            {
                                reply.Response.Entrusts = reply.Response.Entrusts.Concat(entrusts).ToList();
                            }

                            // Only an empty string counts as the end. Any other value, including
                            // one equal to an earlier page's, keeps the loop running.
                            var rowId = GetPackField<string>(unpacker, (int)CommonKeyId.LastRowId);

                            if (rowId == string.Empty)
                            {
                                pageFlag = 'N';

                                // Both conditions are needed. An empty page after rows were
                                // already collected must not wipe the list or raise an error.
                                if (count == 0 && entrusts.Count() <= 0)
                                {
                                    // The list is set to an empty list, not left null, so callers
                                    // can enumerate Entrusts even when the error is set.
                                    reply.Response.Entrusts = new List<BondTradeEntrustQryItem>();
                                    reply.SetError("查询结果为空");
                                }
                            }
                        }
                    },

                    ExceptionHandler = ex =>
                    {
                        // The exception message becomes the reply's error text. Later pages then
                        // skip unpacking because HasError is checked first.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                count++;
            } while (pageFlag != 'N');
            return reply;
        }
        /// <summary>
        /// Enters a withdrawal for an existing bond order through function 362219 and returns the
        /// entrust number the counter assigns.
        /// </summary>
        public async Task<Reply<BondTradeWithdrawEnterResponse>> BondTradeWithdrawEnter(BondTradeWithdrawEnterRequest request)
        {
            var reply = new Reply<BondTradeWithdrawEnterResponse>();
            // The stock account is derived from the exchange type, as in the order query, rather
            // than read from the request.
            string stockAccount = GetStockAccountByExchangeType(request.ExchangeType);
            // The request's EntrustNo is replaced in place with GetEntrustNo's result before
            // packing, so the caller's request object is changed by this call.
            request.EntrustNo = GetEntrustNo(request.EntrustNo);

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362219,
                PackerHandler = packer =>
                {
                    // Fields and values must stay in the same order, from OpEntrustWay through
                    // PtEntrustSrc, because they are paired by position.
                    HeaderPacker(packer);
                    packer.AddField((int)CommonKeyId.OpEntrustWay,
                     T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.OpStation,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.BranchNo,
                     T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientId,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.FundAccount,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.Password,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.UserToken,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AssetProp,
                     T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ExchangeType,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.StockAccount,//证券账户
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.EntrustNo,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientGuid,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientInfo,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientIP,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientMAC,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AccountCode,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.AssetNo,
                        T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.PtEntrustSrc,
                         T2PackerFieldType.Int, 16000000, 4);

                    // RequestPacker sits between the field declarations and the values, matching
                    // the order used by the other calls in this class.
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
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    if (!reply.HasError)
                    {
                        // The number read by ExtractEntrustNo is passed through FormatMessage with
                        // an empty second argument before it is stored.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "");
                    }
                },

                ExceptionHandler = ex =>
                {
                    // Failures are returned as error text on the reply rather than thrown to the
                    // caller.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;

        }
        /// <summary>
        /// Cancels a bond order through function 362249. A successful call returns a reply with no
        /// fields filled in.
        /// </summary>
        public async Task<Reply<BondTradeCancelResponse>> BondTradeCancel(BondTradeCancelRequest request)
        {
            var reply = new Reply<BondTradeCancelResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362249,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // These declarations use MaxFieldLength, not the 16000000 length used by the
                    // other functions in this class.
                    packer.AddField((int)CommonKeyId.CurrentIndex,
                     T2PackerFieldType.Int, MaxFieldLength, 4);
                    packer.AddField((int)CommonKeyId.ClientGuid,
                        T2PackerFieldType.String, MaxFieldLength, 4);
                    packer.AddField((int)CommonKeyId.UfxEntrustType,
                        T2PackerFieldType.String, MaxFieldLength, 4);
                    packer.AddField((int)CommonKeyId.DecentType,
                        T2PackerFieldType.Char, MaxFieldLength, 4);
                    packer.AddField((int)CommonKeyId.SmsType,
                     T2PackerFieldType.Char, MaxFieldLength, 4);

                    // The values below are added in their own order after RequestPacker. Each one
                    // is paired with a field by position.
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
                    packer.AddValue(request.EntrustNo);

                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // The counter's reply carries nothing that is read here. Success is simply the
                    // absence of an error.
                    if (!reply.HasError)
                    {

                    }
                },

                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
        /// <summary>
        /// Confirms a bond trade report through function 362248, identified by ExecId and
        /// TradereportType, and returns the entrust number from the reply.
        /// </summary>
        public async Task<Reply<BondTradeRelconfirmResponse>> BondTradeRelconfirm(BondTradeRelconfirmRequest request)
        {
            var reply = new Reply<BondTradeRelconfirmResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362248,
                PackerHandler = packer =>
                {
                    // Unlike the withdrawal call, this request declares no AssetProp, ExchangeType
                    // or stock account. The field list and value list must still match
                    // one-for-one.
                    HeaderPacker(packer);
                    packer.AddField((int)CommonKeyId.OpEntrustWay,
                     T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.OpStation,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.BranchNo,
                     T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientId,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.FundAccount,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.Password,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.UserToken,
                     T2PackerFieldType.String, 16000000, 4);
                    
                    packer.AddField((int)CommonKeyId.ExecId,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.TradereportType,
                     T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientGuid,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientInfo,
                    T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientIP,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.ClientMAC,
                     T2PackerFieldType.String, 16000000, 4);
                    packer.AddField((int)CommonKeyId.PtEntrustSrc,
                     T2PackerFieldType.Int, 16000000, 4);
                    // RequestPacker is called after the last declaration, PtEntrustSrc, and before
                    // the first value.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    
                    // ExecId and TradereportType follow UserToken here because their fields are
                    // declared in that position.
                    packer.AddValue(request.ExecId);
                    packer.AddValue(request.TradereportType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    if (!reply.HasError)
                    {
                        // The entrust number is read and formatted the same way as in
                        // BondTradeWithdrawEnter.
                        reply.Response.EntrustNo = FormatMessage(ExtractEntrustNo(unpacker), "");
                    }
                },

                ExceptionHandler = ex =>
                {
                    // The exception text becomes the error, and the reply is still returned
                    // normally.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
    }
}
