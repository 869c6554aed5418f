using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 交易接口实现
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 收益凭证预约申购委托
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<IncomeBondEntrustResponse>> IncomeBondEntrust(IncomeBondEntrustRequest request)
        {
            // The reply is created before the call so the unpacker and exception handler can fill
            // it. When the call fails, it keeps an empty response plus the error message.
            var reply = new Reply<IncomeBondEntrustResponse>();

            // Awaiting Call is what keeps the handlers' writes to the reply finished before it is
            // returned. ConfigureAwait(false) means the method does not resume on the caller's
            // context.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362250,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("LIMIT", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("LOCATION", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("NODEID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("MOBILETEL", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("INCOME_BUDGETED", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_AMOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_EFFICIENCY", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("RELATED_INFO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_PHRASE", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_WAY", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("MAC_ADDRESS", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("EXTSYSID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Char, 16000000, 4);
                    // 客户资源编码
                    packer.AddField("ORG_CODE", T2PackerFieldType.String, 16000000, 4);

                    packer.AddField("REMARK2", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("QUOTE_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BONDTSTFLAG", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("COMMBARGAIN_PRICE", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("INCOME_RATE", T2PackerFieldType.Long, 16000000, 4);

                    // After RequestPacker, values are written positionally against the fields
                    // declared above. Reordering, adding or removing one of these lines shifts
                    // which field each value lands in.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // When the reply has no ENTRUST_NO, the number the caller supplied is echoed
                    // back, so callers cannot tell a server-assigned number from their own.
                    reply.Response.EntrustNo = unpacker.GetStr("ENTRUST_NO", request.EntrustNo);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call().ConfigureAwait(false);

            return reply;
        }



        /// <summary>
        /// 收益凭证预约赎回委托
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<IncomeBondWithdrawResponse>> IncomeBondWithdraw(IncomeBondWithdrawRequest request)
        {
            // Every handler writes into this one reply, which is returned whatever the outcome.
            var reply = new Reply<IncomeBondWithdrawResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362251,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("LIMIT", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("LOCATION", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("NODEID", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("MOBILETEL", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_WAY", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("MAC_ADDRESS", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("EXTSYSID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Int, 16000000, 4);

                    // Values are positional, so their order here must be kept in step with the
                    // AddField sequence.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // If the server omits ENTRUST_NO, the withdrawn order's number from the
                    // request is returned.
                    reply.Response.EntrustNo = unpacker.GetStr("ENTRUST_NO", request.EntrustNo);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call().ConfigureAwait(false);

            return reply;
        }

        /// <summary>
        /// 收益凭证转让预约申购委托
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<IncomeBondPutBackEntrustResponse>> IncomeBondPutBackEntrust(IncomeBondPutBackEntrustRequest request)
        {
            // The response object is filled by the unpacker, and the same values feed the entrust
            // push.
            var reply = new Reply<IncomeBondPutBackEntrustResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362252,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("LIMIT", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("LOCATION", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("NODEID", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("MOBILETEL", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ASSET_PROP", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("STOCK_CODE", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_PROP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_AMOUNT", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("ENTRUST_WAY", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("MAC_ADDRESS", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("EXTSYSID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Int, 16000000, 4);


                    // Values are positional. Moving the asset, stock or amount lines changes which
                    // declared field receives them.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // The first read uses an empty default. If that yields null or empty,
                    // ENTRUST_NO is read again without a default, so that overload's own behaviour
                    // for a missing field decides the result.
                    var response = reply.Response;
                    response.EntrustNo = unpacker.GetStr("ENTRUST_NO", "");
                    if (string.IsNullOrEmpty(response.EntrustNo))
                    {
                        response.EntrustNo = unpacker.GetStr("ENTRUST_NO");
                    }
                    // INIT_DATE defaults to 0 when absent, and that 0 is also pushed with the
                    // entrust record below.
                    response.InitDate = unpacker.GetInt("INIT_DATE", 0);

                    // The new order is pushed to UfxCallback at once, built from the request plus
                    // the returned number and date. EntrustingAmount starts equal to EntrustAmount
                    // and the status is '2'. This push only happens inside the unpacker, so a call
                    // that throws pushes nothing.
                    UfxCallback.PushEntrust(new EntrustQryResponse {
                        EntrustNo = response.EntrustNo,
                        InitDate = response.InitDate,
                        StockCode = request.StockCode,
                        FundAccount = request.FundAccount,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustStatus = '2',
                        EntrustProp = request.EntrustProp,
                        QuoteNo = request.QuoteNo
                    }, false);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call().ConfigureAwait(false);

            return reply;
        }


        /// <summary>
        /// 收益凭证转让预约申购撤单委托
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<IncomeBondPutBackWithdrawResponse>> IncomeBondPutBackWithdraw(IncomeBondPutBackWithdrawRequest request)
        {
            // The reply is filled by the handlers and returned even when the call fails.
            var reply = new Reply<IncomeBondPutBackWithdrawResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362253,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("LIMIT", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("LOCATION", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("NODEID", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("MOBILETEL", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_NO", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ENTRUST_WAY", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("MAC_ADDRESS", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("EXTSYSID", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Int, 16000000, 4);

                    // As in the other order calls, the order of the AddValue lines decides which
                    // field each value fills.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // The cancelled order's own number is the fallback when the reply lacks
                    // ENTRUST_NO.
                    reply.Response.EntrustNo = unpacker.GetStr("ENTRUST_NO", request.EntrustNo);
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call().ConfigureAwait(false);

            return reply;
        }


        /// <summary>
        /// 限售股质押式回购额度查询 [功能号 562038]
        /// <para>获取当前账户可用限售股质押式回购额度余额</para>
        /// </summary>
        /// <param name="request">请求包</param>
        public async Task<Reply<ExtsecuLimitStockQryResponse>> Query562038(ExtsecuLimitStockQryRequest request)
        {
            // One reply object is shared across every page of the query.
            var reply = new Reply<ExtsecuLimitStockQryResponse>();
            char pageFlag = 'N';
            // count is updated from each page but is not used to decide whether paging continues.
            int count = 0;
            string positionStr = "";

            // 功能号回调
            Action<IT2Packer> PackerHandler = packer =>
            {
                // This query does not call HeaderPacker or RequestPacker. Only the fields declared
                // here are sent, and the values below follow them by position.
                packer.AddField("IFLAG", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("ICOUNT", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("ISTART_POS", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("BRANCH_NO", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("CLIENT_ID", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("FUND_ACCOUNT", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("EXTSYSID", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.Char, 16000000, 4);
                // 客户资源编码
                packer.AddField("ORG_CODE", T2PackerFieldType.String, 16000000, 4);

                // The first request sends 'N' with an empty position string. Later requests send
                // whatever the previous reply left in pageFlag and positionStr.
                packer.AddValue(pageFlag);
                // SysConfig.PageSize sets how many rows are requested per page. The server's
                // PAGE_FLAG, not this size, decides whether another page is requested.
                packer.AddValue(SysConfig.PageSize);
                packer.AddValue(positionStr);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
            };
            // 异常回调
            Action<Exception> ExceptionHandler = ex => { reply.SetError(ex.Message); };
            // 回包回调
            Action<IT2UnPacker> UnPackerHandler = unpacker =>
            {
                // 填充返回数据信息
                var response = reply.Response;
                // Paging state lives in locals captured by both handlers. The server's PAGE_FLAG,
                // COUNT and POSITION_STR overwrite them here, and the next request's PackerHandler
                // reads them back, so each follow-up page starts at the position the previous
                // reply returned.
                pageFlag = unpacker.GetChar("PAGE_FLAG");
                count = unpacker.GetInt("COUNT", 0);
                positionStr = unpacker.GetStr("POSITION_STR");

                // Each page overwrites these fields rather than adding to them, so the reply
                // carries the values of the last page unpacked.
                response.ExistDebts = unpacker.GetFixedInt("EXIST_DEBTS");
                response.PurBalAmt = unpacker.GetFixedInt("PUR_BAL_AMT");
                response.Interest = unpacker.GetFixedInt("INTEREST");
                response.IncomePurBalAmt = unpacker.GetFixedInt("INCOME_PUR_BAL_AMT");
                response.IncomeInterest = unpacker.GetFixedInt("INCOME_INTEREST");
                // When the server omits these fields, the explicit defaults are used: unchecked,
                // independent, not matched, or '0'.
                response.CheckFlagNorm = unpacker.GetChar("CHECK_FLAG_NORM", EnumCheckFlagNorm.UNCHECK);
                response.CheckFlag = unpacker.GetChar("CHECK_FLAG", EnumCheckFlag.INDEPENDENT);
                response.ProcessFlag = unpacker.GetChar("PROCESS_FLAG", '0');
                response.StockAccount = unpacker.GetStr("STOCK_ACCOUNT");
                response.SecuBizScopeFlag = unpacker.GetChar("SECU_BIZ_SCOPE_FLAG", '0');
                response.SecuId = unpacker.GetStr("SECU_ID", "");
                response.BanlInstanInfo = unpacker.GetInt("BANL_INSTAN_INFO");
                response.IssueOfferPricedisc = unpacker.GetInt("ISSUE_OFFERPRICE_DISC");
                response.EstInterest = unpacker.GetInt("EST_INTEREST");
                response.BanlAmountC = unpacker.GetInt("BANL_AMOUNT_C");
                response.TestpaperMatchFlag = unpacker.GetChar("TESTPAPER_MATCH_FLAG", EnumTestpaperMatchFlag.NotMatch);
                response.BusinessOpDate = unpacker.GetInt("BUSINESS_OP_DATE");
                response.BusinessStartTime = unpacker.GetStr("BUSINESS_START_TIME");
                response.BusinessEndTime = unpacker.GetStr("BUSINESS_END_TIME");
                response.Ext1 = unpacker.GetStr("EXT1");
                response.Ext2 = unpacker.GetStr("EXT2");
            };

            // 完成回调
            Action<bool> CompleteHandler = null;
            CompleteHandler = success =>
            {
                // A failed call stops paging. Its error has already been written to the reply by
                // ExceptionHandler.
                if (success == false) return;
                if (pageFlag == 'Y')
                {
                    // Follow-up pages are started with Call(false) and are not awaited here. The
                    // outer await only covers the first request, so the reply can be returned
                    // before later pages have filled it.
                    new UfxFunction(SysNodeId)
                    {
                        FunctionNo = UfxFunctionNo.ExtsecuLimitStockQry,
                        PackerHandler = PackerHandler,
                        UnPackerHandler = UnPackerHandler,
                        CompleteHandler = CompleteHandler,
                        ExceptionHandler = ExceptionHandler,
                    }.Call(false);
                }
            };

            // UfxFunctionNo.ExtsecuLimitStockQry is used here and for every follow-up page, so all
            // pages go to the same function.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = UfxFunctionNo.ExtsecuLimitStockQry,
                PackerHandler = PackerHandler,
                UnPackerHandler = UnPackerHandler,
                CompleteHandler = CompleteHandler,
                ExceptionHandler = ExceptionHandler,
            }.Call().ConfigureAwait(false);
            // The reply is returned both on success and on error. Callers must check its error
            // state rather than rely on an exception.
            return reply;
        }


    }
}
