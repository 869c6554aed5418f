// Left out of the build: members of PTradeApi from another version (moved out of their pieces).
// Nothing calls them, and they use members that no file holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        // from PTradeApi.SecuBprBpnEntrust.cs
        public async Task<Reply<ExtfinEntrustQyrResponse>> ExtfinEntrustQyr(ExtfinEntrustQyrRequest request)
        {
            Reply<ExtfinEntrustQyrResponse> reply = new Reply<ExtfinEntrustQyrResponse>();

            UfxFunction function = new UfxFunction(SysNodeId) { FunctionNo = 210101, ResponseHandlerEnabled = false};
            // Empty on the first call. It is rewritten before each further page request, so the
            // same packer handler sends the new position.
            string positionStr = "";
            function.PackerHandler = (packer) =>
            {
                TradePublic.AddCommReqFields(packer);
                
                packer.AddField(UfxField.ExtfinMarketCode, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.ExtfinTradeCode, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.FundAccount, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.EntrustNo, T2PackerFieldType.Number, 16000000, 4);
                packer.AddField(UfxField.EntrustStatus, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.StockCodeLabel, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.StockCode, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.EntrustBs, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.DateLable, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.BeginDate, T2PackerFieldType.Number, 16000000, 4);
                packer.AddField(UfxField.EndDate, T2PackerFieldType.Number, 16000000, 4);
                packer.AddField(UfxField.PostionType, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.PostionStr, T2PackerFieldType.Character, 16000000, 4);
                packer.AddField(UfxField.RequestNum, T2PackerFieldType.Number, 16000000, 4);

                // The market and trade codes depend only on whether ExchangeType is "0". "0" sends
                // the pair ("0", "1"), and every other exchange type sends ("2", "F"). So the
                // request's ExchangeType is passed through only for "0".
                if (request.ExchangeType == "0")
                {
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue("1");
                }
                else
                {
                    packer.AddValue("2");
                    packer.AddValue("F");
                }
                
                packer.AddValue(request.FundAccount);
                // Entrust number 0 sends no single-order filter. The 0 below is sent as the
                // position type.
                packer.AddValue(0);
                // With the All option, an empty status is sent, so the status filter is not
                // applied.
                packer.AddValue(request.QueryOption == EntrustQueryOption.All ? "" : request.EntrustStatus);
                // StockCodeLabel is "1" only when a stock code is given, and "0" asks for all
                // codes. StockCode must not be null, because Length is read here.
                packer.AddValue(request.StockCode.Length == 0 ? "0" : "1");
                packer.AddValue(request.StockCode);
                packer.AddValue(request.EntrustBS);
                packer.AddValue(request.DatePosFlag);
                packer.AddValue(request.BeginDate);
                packer.AddValue(request.EndDate);
                packer.AddValue(0);
                packer.AddValue(positionStr);
                packer.AddValue(request.QueryCount);


            };
            // Declared outside the handler so it keeps counting across every page fetched through
            // Request(function, reply). The 1000 test below compares against this running total,
            // not against the rows of the current page.
            int count = 0;
            function.UnPackerHandler = (unpacker) =>
            {
                IT2ResultSet result = unpacker.GetResultSetRef(0);
                if (result == null)
                {
                    // Errors found while unpacking go through the same handler as call failures,
                    // so the caller sees them as an error on the reply.
                    function.ExceptionHandler(new Exception("订单为空"));
                    return;
                }
                // An empty result set is a valid answer. It yields an empty array and a completed
                // reply, not an error.
                if(!result.Next())
                {
                    reply.Response.Entrusts = new EntrustQryResponse[0];
                    reply.SetReply();
                    return;
                }
                // LocateCount defaults to -1 when the row has no such field, so a negative value
                // means the back office gave no row count. This is reported as an error instead of
                // returning a partial list.
                int locateCount = result.GetInt32F(UfxField.LocateCount, -1);

                if (locateCount < 0)
                {
                    function.ExceptionHandler(new Exception("请求笔数大于现有订单"));
                    return;
                }

                List<EntrustQryResponse> entrustList = new List<EntrustQryResponse>();
                EntrustQryResponse entrustInfo;
                for (int i = 0; i < locateCount; i++)
                {
                    count++;
                    entrustInfo = new EntrustQryResponse()
                    {
                        DealAveragePrice = result.GetDoubleF(UfxField.HistoryAvgPrice),
                        EntrustAmount = result.GetDoubleF(UfxField.BusinessAmount),
                        EntrustBS = result.GetCharF(UfxField.BsFlag),
                        EntrustNo = FormatMessage(result.GetStrF(UfxField.EntrustNo), request.ExchangeType),
                        EntrustPrice = result.GetDoubleF(UfxField.BusinessPrice),
                        EntrustProp = result.GetStrF(UfxField.EntrustProp),
                        EntrustStatus = PackEntrustStatus(result.GetCharF(UfxField.EntrustStatus)),
                        EntrustTime = (result.GetInt32F(UfxField.EntrustTime) / 1000).ToString("D6"),
                        EntrustType = PackEntrustType(result.GetCharF(UfxField.EntrustType)),
                        ExchangeType = result.GetStrF(UfxField.ExchangeType),
                        FundAccount = result.GetStrF(UfxField.FundAccount),
                        InitDate = result.GetStrF(UfxField.EntrustDate),
                        StockCode = result.GetStrF(UfxField.StockCode),
                        StockName = result.GetStrF(UfxField.StockName),
                        RepurchaseDate = result.GetInt32F(UfxField.RepurchaseDate),
                        PtEntrustSrc = result.GetStrF(UfxField.PtEntrustSrc),
                        WithdrawAmount = result.GetDoubleF(UfxField.BusinessBalance),
                        CoveredAmount = result.GetDoubleF(UfxField.CoveredNumber),
                        CjAmount = result.GetDoubleF(UfxField.BusinessAmount) - result.GetDoubleF(UfxField.BusinessBalance),
                        CjBalance = result.GetDoubleF(UfxField.SrvFund),
                    };

                    if (entrustInfo.EntrustStatus == EntrustStatus.Partial)
                    {
                        // For partly filled orders, the shown price is BusinessBalance /
                        // BusinessAmount rounded to 3 places. For example, 10050 / 100 gives
                        // 100.5.
                        entrustInfo.EntrustPrice = Math.Round(result.GetDoubleF(UfxField.BusinessBalance) / result.GetDoubleF(UfxField.BusinessAmount), 3);
                    }

                    if(entrustInfo.EntrustStatus == EntrustStatus.PartialWithdrawn)
                    {
                        // For partly withdrawn orders, the price is WithdrawAmount /
                        // BusinessAmount rounded to 3 places, replacing BusinessPrice.
                        entrustInfo.EntrustPrice = Math.Round(result.GetDoubleF(UfxField.WithdrawAmount) / result.GetDoubleF(UfxField.BusinessAmount), 3);
                    }

                    entrustList.Add(entrustInfo);

                    // Only the last row publishes the list. Every other row advances the cursor,
                    // so each pass of the loop reads a new record.
                    if (i == num - 1)
                    {
                        reply.Response.Entrusts = entrustList.ToArray();

                        reply.SetReply();
                    }
                    else
                        result.Next();
                }
                // Fewer than 1000 rows in total ends the query with what was collected. Once 1000
                // or more have been read, the next page is requested using the serial number of
                // the row after the last one read.
                if (count < 1000)
                {
                    reply.Response.Entrusts = entrustList.ToArray();

                    reply.SetReply();
                }
                else 
                {
                    // Moves the cursor past the last row consumed by the loop, so SerialNo is read
                    // from the row that follows it.
                    result.Next();
                    int sNo = result.GetInt32F(UfxField.SerialNo);
                    // The new serial number is put in front of earlier positions, joined with "|".
                    // For example, sNo 1000 with an empty positionStr gives "1000|". The packer
                    // handler captures positionStr, so the next Request sends this value.
                    positionStr = sNo.ToString() + "|" + positionStr;
                    Request(function, reply);
                }
                
            };
            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };
            await function.Call();

            return reply;
        }

        // from PTradeApi.SecuprtEntrust.cs
        /// <summary>
        /// 委托查询
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>应答</returns>
        public async Task<Reply<SecuprtEntrustQryResponse>> SecuprtEntrustQryAsync(SecuprtEntrustQryRequest request)
        {
            // Credit-account queries go through a separate path and never use the paged loop
            // below.
            if (request.AssetProp == ASSET_PROP_SECU_CREDIT) {
                return await CreditEntrustQryAsync(request);
            }
            var reply = new Reply<SecuprtEntrustQryResponse> { };
            var positionStr = "0";
            char pageFlag = PAGEFLAG_FALSE;
            // QueryRequestNum must hold a whole number, because int.Parse throws on null or
            // non-numeric text. The same string is also sent unchanged as the page size.
            var count = int.Parse(request.QueryRequestNum);
            Func<Task> query = async () => {
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362205,
                    PackerHandler = Packer,
                    UnPackerHandler = delegate (IT2UnPacker unpacker) {
                        // The position string from the reply becomes the start position of the
                        // next page request, because Packer reads the captured positionStr on
                        // every call. When it equals POSITION_FALSE, pageFlag is set so the loop
                        // ends.
                        positionStr = unpacker.GetStr(FieldNameTable.FieldNames.Get(5707));
                        pageFlag = positionStr == POSITION_FALSE ? PAGEFLAG_TRUE : PAGEFLAG_FALSE;
                        var status = unpacker.GetStr(FieldNameTable.FieldNames.Get(15798));
                        // Read the first character only when the status string is non-empty; a
                        // null or empty value here throws. Only credit-return queries that are not
                        // of the QUERYTYPE_UNNERPASS type are filtered, and they keep just the
                        // rows whose status starts with '9'. All other queries add every row.
                        if (request.EntrustProp == ENTRUSTPROP_CREDIT_RET && request.QueryType != QUERYTYPE_UNNERPASS && status[0] != '9') {
                            return;
                        }
                        reply.AddResponse(unpacker, Convert);
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message),
                }.Call();
            };
            // Pages are fetched in steps of 50, and the loop stops early once the gateway signals
            // that there are no more pages. For example, a QueryRequestNum of "120" gives at most
            // three calls, with count going 120, 70, 20 and then -30. A count of zero or less
            // sends no request at all.
            while (pageFlag == PAGEFLAG_FALSE && count > 0) {
                await query();
                count -= 50;
            }
            // Rows from every page fetched are gathered into this single reply. An error on any
            // page is recorded through SetError, and the loop still continues while count remains
            // above zero.
            return reply;
            // The AddValue calls below must follow the same order and count as the AddField
            // declarations above. Values are matched to fields by position, not by name.
            void Packer(IT2Packer packer) {
                HeaderPacker(packer);
                packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(3536), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(6116), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(26116), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(15798), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.String, 16000000, 4);
                RequestPacker(packer, request);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                // The first call starts from position "0". Later calls resume from the position
                // returned by the previous page.
                packer.AddValue(positionStr);
                packer.AddValue(request.QueryRequestNum);
                packer.AddValue(request.EnEntrustProp);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.QueryType);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            }
        }

        // from PTradeApi.ISecuApiMembers.cs
        /// <summary>撤销策略明细(按页面上选择的策略标的代码进行整体撤销，包括底仓)</summary>
        public async Task<Reply<SchemeDetailCancelResponse>> SchemeDetailCancelAll(SchemeDetailCancelRequest request)
        {
            var reply = new Reply<SchemeDetailCancelResponse>();
            var fn = new UfxFunction(SysNodeId);
            fn.FunctionNo = 5180951;
            // Unlike the single cancel, this call declares no business-name field, so only six
            // values follow.
            Action<IT2Packer> packerHandler = packer =>
            {
                HeaderPacker(packer);
                packer.AddField(SystemSettings.PTrade.OpStation, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.ExchangeType, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.FundAccount, T2PackerFieldType.STR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.AssetProp, T2PackerFieldType.CHAR, 16000000, (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.SchemeDetailCancelObjs, T2PackerFieldType.RAW, 16000000,
                    (int)T2PackerColFlag.RowIndependent);
                packer.AddField(SystemSettings.PTrade.Password, T2PackerFieldType.STR, 16000000,
                    (int)T2PackerColFlag.RowIndependent);

                //自动赋值
                RequestPacker(packer, request);

                // The cancel objects are packed into one RAW buffer. That buffer fills the
                // SchemeDetailCancelObjs column.
                var schemeDetailCancelObjs = PackSchemeDetailCancelObjs(request.SchemeDetailCancelObjs);
                packer.AddValue(request.OpStation);//操作席位号
                packer.AddValue(request.ExchangeType);//交易市场
                packer.AddValue(request.FundAccount);//资产账户
                packer.AddValue(request.AssetProp);//资产单元
                packer.AddValue(schemeDetailCancelObjs);
                packer.AddValue(request.Password);//口令
            };
            Action<IT2UnPacker> unPackerHandler = unpacker =>
            {
                // The Result field is read with a null default. When the server sends no nested
                // packet, no rows are added and only the top-level error is set.
                var result = unpacker.GetRaw(SystemSettings.PTrade.Result, null);
                if (result != null)
                {
                    var unpacker_subscheme = UcfContext.T2.GetT2UnPacker(result);
                    while (!unpacker_subscheme.IsEOF)
                    {
                        // Rows here carry only the error code and message, not the scheme or
                        // instrument codes.
                        var resp = new SchemeDetailCancelResponse
                        {
                            ErrorNo = unpacker_subscheme.GetInt(SystemSettings.PTrade.ErrCode, 0),//错误代码
                            ErrorInfo = unpacker_subscheme.GetStr(SystemSettings.PTrade.ErrInfo, ""),//错误信息
                        };
                        reply.Result.Add(resp);
                        unpacker_subscheme.Next();
                    }
                }
                // The overall error is set whether or not any rows were returned.
                reply.SetError(unpacker.GetInt(SystemSettings.PTrade.ErrCode, 0),
                    unpacker.GetStr(SystemSettings.PTrade.ErrInfo, ""));
            };
            Action<Exception> exHandler = ex =>
            {
                var ufx_ex = ex as UfxException;
                if (ufx_ex != null)
                {
                    reply.SetError(ufx_ex.ExceptionCode, ufx_ex.Message);
                    return;
                }

                reply.SetError(ex.Message);
            };

            fn.PackerHandler = packerHandler;
            fn.UnPackerHandler = unPackerHandler;
            fn.ExceptionHandler = exHandler;

            await fn.Call();

            return reply;
        }

        // from PTradeApi_Ex.cs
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

        // from PTradeApi.HKPositionPrice.cs
		/// <summary>
		/// Pages through historical Hong Kong orders for the date range in the request, using the
		/// same cursor and page_flag rules as the other queries.
		/// </summary>
		public async Task<Reply<HKHisEntrustQryResponse>> GetHisHKEntrust(HKHisEntrustQryRequest request)
		{
			Reply<HKHisEntrustQryResponse> reply = new Reply<HKHisEntrustQryResponse>();

			var count = request.QueryRequestNum;
			string positionStr = "";
			char pageFlag = '1';

			while (!reply.HasError && pageFlag == '1' && count >= 1)
			{
				count = 0;
				await new UfxFunction(SysNodeId)
				{
					FunctionNo = 362885,
					PackerHandler = (packer) =>
					{
						// The same order rule applies here: there are nineteen fields and nineteen
						// values, matched by position.
						HeaderPacker(packer);
						packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
						packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("assetprop", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("date_from", T2PackerFieldType.Int, 16000000, 4);
						packer.AddField("date_to", T2PackerFieldType.Int, 16000000, 4);
						packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
						packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("assetcode", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
						// begin_date is sent with request.BeginDate, the same value already sent
						// as date_from.
						packer.AddField("begin_date", T2PackerFieldType.Int, 16000000, 4);

						RequestPacker(packer, request);
						packer.AddValue(request.OpEntrustWay);
						packer.AddValue(request.OpStation);
						packer.AddValue(request.BranchNo);
						packer.AddValue(request.ClientId);
						packer.AddValue(request.FundAccount);
						packer.AddValue(request.Password);
						packer.AddValue(request.UserToken);
						packer.AddValue(request.AssetProp);
						// BeginDate and EndDate fill date_from and date_to.
						packer.AddValue(request.BeginDate);
						packer.AddValue(request.EndDate);
						packer.AddValue(positionStr);
						packer.AddValue(request.QueryRequestNum);
						packer.AddValue(request.ClientGuid);
						packer.AddValue(request.ClientInfo);
						packer.AddValue(request.ClientIP);
						packer.AddValue(request.ClientMAC);
						packer.AddValue(request.AccountCode);
						packer.AddValue(request.AssetNo);
						packer.AddValue(request.BeginDate);
					},
					UnPackerHandler = (unpacker) =>
					{
						while (!unpacker.IsEOF)
						{
							pageFlag = unpacker.GetChar("page_flag", '1');
							HKHisEntrustQryResponse entrust = new HKHisEntrustQryResponse
							{
								EntrustNo = unpacker.GetInt("entrust_no"),
								FundAccount = unpacker.GetStr("fund_account"),
								ExchangeType = unpacker.GetStr("exchange_type"),
								StockAccount = unpacker.GetStr("stock_account"),
								StockCode = unpacker.GetStr("stock_code"),
								StockName = unpacker.GetStr("stock_name", ""),
								SecuType = unpacker.GetEnum("stock_type", DConst.SysEntrustType.STOCK),
								EntrustDirection = unpacker.GetEnum("entrust_direction", DConst.EntrustDirection.BUY),
								EntrustProp = unpacker.GetStr("entrust_prop"),
								EntrustAmount = unpacker.GetInt("entrust_amount"),
								EntrustPrice = unpacker.GetDouble("entrust_price"),
								MatchAmount = unpacker.GetInt("business_amount"),
								MatchPrice = unpacker.GetDouble("business_price"),
								EntrustBalance = unpacker.GetDouble("entrust_balance", 0),
								MatchBalance = unpacker.GetDouble("business_balance", 0),
								AssetPrice = unpacker.GetDouble("asset_price"),
								CompactId = unpacker.GetStr("fund_account", ""),
								CompactType = unpacker.GetEnum("fund_account", DConst.CompactType.NORMAL),
								MoneyType = unpacker.GetStr("money_type"),
								ExecType = unpacker.GetInt("business_type"),
								EntrustDate = unpacker.GetInt("entrust_date"),
								EntrustTime = unpacker.GetInt("entrust_time"),
								ReportTime = unpacker.GetInt("report_time", 0),
								MatchTime = unpacker.GetInt("business_time", 0),
								EntrustNo2 = unpacker.GetInt("entrust_no2", 0),
								EntrustType = unpacker.GetStr("entrust_type", ""),
								Confirm = unpacker.GetStr("confirm", ""),
								RevokedNo = unpacker.GetInt("revoked_no", 0),
								EntrustStatus = unpacker.GetEnum("entrust_status", '9'),
								FrozenCode = unpacker.GetInt("frozen_code", 0),
								CancelAmount = unpacker.GetInt("withdraw_amount"),
								ReportResult = unpacker.GetStr("report_result", ""),
								OpStation = unpacker.GetStr("op_station", ""),
								OpOperator = unpacker.GetStr("operator_no", ""),
								IpAddress = unpacker.GetStr("ip_address", ""),
								MacAddress = unpacker.GetStr("mac_address", ""),
								ISIN = unpacker.GetStr("fund_account", "")
							};
							// The cursor is read directly from the row here, because
							// HKHisEntrustQryResponse has no PositionStr property set from it.
							positionStr = unpacker.GetStr("position_str", "");
							reply.Result.Add(entrust);
							unpacker.Next();
							count++;
						}
					},
					ExceptionHandler = (ex) =>
					{
						reply.SetError(ex.Message);
					}
				}.Call();

				if (string.IsNullOrEmpty(positionStr))
					break;
			}

			return reply;
		}

        // from PTradeApi.LogoutEnableBuy.cs
        /// <summary>
        /// 1.3.1 账户可申购、买入基金查询 - 异步表示接口。
        /// <para><list type="bullet">
        /// <item>•	在投资账户的资金可用余额中，扣除赎回基金或者证 券卖出得到的金额，即 T0 可用资金后，可用于购买的金额。</item>
        /// </list></para>
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<FundAccountQryResponse>> FundAccountQryAsync(FundAccountQryRequest request)
        {
            var reply = new Reply<FundAccountQryResponse>();
            var count = request.QueryRequestNum;
            var positionStr = "";
            // Pages until a page comes back shorter than QueryRequestNum or an error is set. If
            // QueryRequestNum is 0 or less, count (0) still satisfies the test, so the loop keeps
            // going until an error stops it.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                                count = 0;

                var ufx = new UfxFunction(SysNodeId);
                ufx.FunctionNo = 362639;
                ufx.PackerHandler = packer =>
                {
                    #region 区分字段类型

                    // 浮点类型
                    packer.AddField(@"user_token", T2PackerFieldType.D);
                    packer.AddField(@"fund_account", T2PackerFieldType.D);
                    packer.AddField(@"stock_account", T2PackerFieldType.D);
                    packer.AddField(@"asset_prop", T2PackerFieldType.C);
                    packer.AddField(@"stock_code", T2PackerFieldType.D);
                    packer.AddField(@"query_request_num", T2PackerFieldType.I);
                    packer.AddField(@"last_query_pos_str", T2PackerFieldType.D);
                    packer.AddField(@"query_flag", T2PackerFieldType.D);
                    packer.AddField(@"query_direction", T2PackerFieldType.S);
                    // 字符串类型
                    packer.AddField(@"password", T2PackerFieldType.D);
                    packer.AddField(@"op_branch_no", T2PackerFieldType.D);
                    packer.AddField(@"op_station", T2PackerFieldType.D);
                    packer.AddField(@"branch_no", T2PackerFieldType.D);
                    packer.AddField(@"ofund_code", T2PackerFieldType.D);
                    packer.AddField(@"otrans_type", T2PackerFieldType.D);
                    packer.AddField(@"oentrust_prop", T2PackerFieldType.D);
                    #endregion

                    // 参数赋值
                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.UserToken);
                    // When no fund or stock account is given, the first active one is used;
                    // First() throws if there are none.
                    packer.AddValue(string.IsNullOrEmpty(request.FundAccount) ? GetFundAccountsActive().First() : request.FundAccount);
                    packer.AddValue(string.IsNullOrEmpty(request.StockAccount) ? GetStockAccountsActive().First() : request.StockAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.LastQueryPosStr);
                    packer.AddValue(request.QueryFlag);
                    packer.AddValue(request.QueryDirection);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.OpBranchNo);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OfundCode);
                    packer.AddValue(request.OtransType);
                    packer.AddValue(request.OentrustProp);
                };
                ufx.UnPackerHandler = unpacker =>
                {
                    // count is capped at QueryRequestNum, so with a page size of 50, a full page
                    // of 50 rows asks for another page and a page of 12 rows ends the loop.
                    count = unpacker.RowCount < request.QueryRequestNum ? (int)unpacker.RowCount : request.QueryRequestNum;

                    var response = reply.Response;
                    // An empty page leaves count at 0, which ends the loop, and leaves the
                    // response as it was after the previous page.
                    if (unpacker.RowCount <= 0)
                        return;

                    // Response赋值
                    response.FundAccount = unpacker.GetStr(@"fund_account", request.FundAccount);
                    response.StockAccount = unpacker.GetStr(@"stock_account", request.StockAccount);
                    response.ExchangeType = unpacker.GetStr(@"exchange_type", request.ExchangeType);
                    response.StockCode = unpacker.GetStr(@"stock_code", request.StockCode);
                    response.StockName = unpacker.GetStr(@"stock_name", request.StockName);
                    response.StockType = unpacker.GetStr(@"stock_type", request.StockType);
                    response.OfundCode = unpacker.GetStr(@"ofund_code", request.OfundCode);
                    response.Balance = unpacker.GetDouble(@"balance", request.Balance);
                    response.SumBalance = unpacker.GetDouble(@"sum_balance", request.SumBalance);
                    response.BusinessBalance = unpacker.GetDouble(@"business_balance", request.BusinessBalance);
                    response.ClasstypeCnt = unpacker.GetInt(@"classtype_cnt", request.ClasstypeCnt);
                    response.MarketCode = unpacker.GetStr(@"market_code", request.MarketCode);
                    response.RealrateFlag = unpacker.GetStr(@"realrate_flag", request.RealrateFlag);
                    response.PtradePromptType = unpacker.GetInt(@"ptrade_prompt_type", request.PtradePromptType);
                    // The last row's position_str becomes the cursor for the next page; when the
                    // unpacker is at Eof the cursor is empty.
                    positionStr = (unpacker.IsEOF ? "" : unpacker.GetStr(@"position_str")).Trim();
                    reply.Response = response;
                };
                ufx.ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                };
                await ufx.Call();
                // The cursor is written back into the request so that the next pass through the
                // packer sends it as last_query_pos_str. This changes the caller's request object.
                request.LastQueryPosStr = positionStr;
            }
            return reply;
        }

        // from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Signs an account agreement and awaits the answer. The return code comes from result
		/// column 0 through int.Parse, so a non-numeric value throws inside the result delegate.
		/// </summary>
		public async Task<Reply<ExtAssetAgreementSignResponse>> SignExtAssetAgreement(ExtAssetAgreementSignRequest request)
		{
			return (await new PSyncCaller<ExtAssetAgreementSignResponse>(this.SysNodeId, 361207, delegate(IT2Packer p)
			{
				p.AddStr(request.MoneyAccount);
				p.AddChar(request.BankId);
				p.AddStr(request.BankAccount);
				p.AddChar(request.Flag);
			}, delegate(IT2ResultSet r)
			{
				ExtAssetAgreementSignResponse extAssetAgreementSignResponse = new ExtAssetAgreementSignResponse();
				extAssetAgreementSignResponse.Reserve = r.GetStr("reserved", "");
				extAssetAgreementSignResponse.BankId = r.GetChar("bank_id", '0');
				extAssetAgreementSignResponse.BankAccount = r.GetStr("bank_account", "");
				extAssetAgreementSignResponse.BankName = r.GetStr("bank_name", "");
				extAssetAgreementSignResponse.ReturnCode = int.Parse(r.Result(0, ""));
				extAssetAgreementSignResponse.ErrorInfo = r.Result(1, "");
				return extAssetAgreementSignResponse;
			}).Async().ConfigureAwait(false)).UfxReply<ExtAssetAgreementSignResponse>();
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Sends an order without waiting for the answer and returns the request id from CallAsync.
		/// An explicit stock account in the request wins; only a null or empty one is looked up by
		/// exchange type.
		/// </summary>
		public int EntrustAsync(EntrustRequest request, int requestId)
		{
			string stockAccount;
			if (string.IsNullOrEmpty(request.StockAccount))
			{
				stockAccount = this.GetStockAccount(request.ExchangeType);
			}
			else
			{
				stockAccount = request.StockAccount;
			}
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362200,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.AssetProp);
					p.AddChar(request.AlgothrimKind);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Sends with an account always looked up by exchange type; the request carries no account
		/// of its own here.
		/// </summary>
		public int SecuprtEntrustAsync(SecuprtEntrustRequest request, int requestId)
		{
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			requestId = new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362209,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddStr(stockAccount);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddChar(request.AssetProp);
				},
			}.CallAsync(requestId, null);
			return requestId;
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Cancels an order. EntrustNo on the caller's request object is rewritten in place by
		/// GetFirstSegment before packing, so the caller sees the changed value afterwards and a
		/// second call runs it through again.
		/// </summary>
		public int WithdrawAsync(WithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362201,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustNo);
					p.AddStr(stockAccount);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		public int MarginEntrustAsync(MarginEntrustRequest request, int requestId)
		{
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362300,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddStr(request.PositionStr);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.AssetProp);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Margin cancel; mutates request.EntrustNo in place as WithdrawAsync does. The field order
		/// differs from the plain cancel, and the server reads fields by position, so the Add calls
		/// must keep this order.
		/// </summary>
		public int MarginWithdrawAsync(MarginWithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362301,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustNo);
					p.AddStr(stockAccount);
					p.AddChar(request.EntrustBS);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		public int MarginAssureCommitAsync(MarginAssureCommitRequest request, int requestId)
		{
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362302,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.EntrustNo);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		public int HKEntrustAsync(EntrustRequest request, int requestId)
		{
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362211,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.AssetProp);
					p.AddChar(request.AlgothrimKind);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Hong Kong cancel; same in-place change of EntrustNo as the other cancels.
		/// </summary>
		public int HKWithdrawAsync(WithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362212,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustNo);
					p.AddStr(stockAccount);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Third-board cancel; same in-place change of EntrustNo.
		/// </summary>
		public int ThirdBoardWithdrawAsync(WithdrawRequest request, int requestId)
		{
			request.EntrustNo = this.GetFirstSegment(request.EntrustNo);
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362214,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddInt(request.EntrustNo);
					p.AddStr(stockAccount);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// The request's stock account is used when set; otherwise the account is looked up by
		/// exchange type.
		/// </summary>
		public int ThirdBoardEntrustAsync(EntrustRequest request, int requestId)
		{
			string stockAccount = request.StockAccount;
			if (string.IsNullOrEmpty(request.StockAccount))
			{
				stockAccount = this.GetStockAccount(request.ExchangeType);
			}
			requestId = new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362213,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddChar(request.EntrustBS);
					p.AddChar(request.EntrustType);
					p.AddInt(request.EntrustAmount);
					p.AddDouble(request.EntrustPrice);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.AssetProp);
					p.AddChar(request.AlgothrimKind);
				},
			}.CallAsync(requestId, null);
			return requestId;
		}

		// from PTradeApi.UfxAsync.cs
		public int QueryCapitalAsync(CapitalQryRequest request, int requestId)
		{
			requestId = new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362803,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.ReqNum);
					p.AddInt(request.PositionStr);
					p.AddStr(request.MoneyType);
					p.AddStr(request.SubSystemNo);
					p.AddChar(request.OrgaFlag);
				},
			}.CallAsync(requestId, null);
			return requestId;
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Fire-and-forget ETF creation. The reply built in the handlers is local and never
		/// returned, so callers only get the request id.
		/// </summary>
		public int ETFApplyAsync(ETFApplyRequest request, int requestId)
		{
			Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362202,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					// The amount is packed as a char, unlike the int used by the order calls.
					p.AddChar(request.EntrustAmount);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
				},
				UnPackerHandler = delegate(IT2UnPacker p)
				{
					if (!p.IsEmpty)
					{
						// The system node is read from column 0 of the first row before the named
						// fields.
						reply.SystemNode = (int)p.GetShort(0);
						reply.RequestId = requestId;
						reply.Function = 362202;
						EntrustResponse value = new EntrustResponse
						{
							EntrustDate = p.GetInt(EncStrings.FromLabel("LzRrIShc"), 0),
							EntrustTime = p.GetInt(EncStrings.FromLabel("LzRrITLQ"), 0),
							BatchNo = p.GetInt(EncStrings.FromLabel("LzRqzy3R"), 0),
							BranchNo = p.GetInt(EncStrings.FromLabel("LzRqiSD8"), 0),
							FundAccount = p.GetStr(EncStrings.FromLabel("LzRqzzHx")),
							EntrustStatus = p.GetChar(EncStrings.FromLabel("LzRrIxyI"), '0'),
							ExchangeType = p.GetStr(EncStrings.FromLabel("LzRrfZbc")),
							StockCode = p.GetStr(EncStrings.FromLabel("LzRVslBB")),
							StockName = p.GetStr(EncStrings.FromLabel("LzVErClM"), ""),
							EntrustNo = p.GetInt(EncStrings.FromLabel("LzRqb8jQ"), 0),
							HashValue = p.GetStr(EncStrings.FromLabel("LzRyqH5d"))
						};
						reply.Response = value;
					}
				},
				ExceptionHandler = delegate(Exception ex)
				{
					ATrace.Error(ex.ToString(), Array.Empty<object>());
					reply.Exception = ex;
					reply.Result = false;
				}
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Fire-and-forget ETF redemption. It shares the unpack layout of ETFApplyAsync but adds
		/// OverType at the end of the packet.
		/// </summary>
		public int ETFRedeemAsync(ETFRedeemRequest request, int requestId)
		{
			Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
			string stockAccount = this.GetStockAccount(request.ExchangeType);
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362203,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddChar(request.EntrustAmount);
					p.AddStr(request.ExchangeType);
					p.AddStr(request.StockCode);
					p.AddStr(request.SeatNo);
					p.AddStr(stockAccount);
					p.AddChar(request.OverType);
				},
				UnPackerHandler = delegate(IT2UnPacker p)
				{
					if (!p.IsEmpty)
					{
						reply.SystemNode = (int)p.GetShort(0);
						reply.RequestId = requestId;
						reply.Function = 362203;
						EntrustResponse value = new EntrustResponse
						{
							EntrustDate = p.GetInt(EncStrings.FromLabel("LzRrIShc"), 0),
							EntrustTime = p.GetInt(EncStrings.FromLabel("LzRrITLQ"), 0),
							BatchNo = p.GetInt(EncStrings.FromLabel("LzRqzy3R"), 0),
							BranchNo = p.GetInt(EncStrings.FromLabel("LzRqiSD8"), 0),
							FundAccount = p.GetStr(EncStrings.FromLabel("LzRqzzHx")),
							EntrustStatus = p.GetChar(EncStrings.FromLabel("LzRrIxyI"), '0'),
							ExchangeType = p.GetStr(EncStrings.FromLabel("LzRrfZbc")),
							StockCode = p.GetStr(EncStrings.FromLabel("LzRVslBB")),
							StockName = p.GetStr(EncStrings.FromLabel("LzVErClM"), ""),
							EntrustNo = p.GetInt(EncStrings.FromLabel("LzRqb8jQ"), 0),
							HashValue = p.GetStr(EncStrings.FromLabel("LzRyqH5d"))
						};
						reply.Response = value;
					}
				},
				ExceptionHandler = delegate(Exception ex)
				{
					ATrace.Error(ex.ToString(), Array.Empty<object>());
					reply.Exception = ex;
					reply.Result = false;
				}
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		public int QueryEntrustAsync(EntrustQryRequest request, int requestId)
		{
			return new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362800,
				PackerHandler = delegate(IT2Packer p)
				{
					p.AddInt(request.BatchNo);
					p.AddInt(request.EntrustNo);
					p.AddChar(request.EntrustProp);
					p.AddStr(request.ExchangeType);
					p.AddInt(request.ReqNum);
					p.AddInt(request.PositionStr);
					p.AddInt(request.FundAccount);
					p.AddStr(request.StockCode);
					p.AddChar(request.EntrustBS);
					p.AddChar(request.Flag);
				},
			}.CallAsync(requestId, null);
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Only the locate number, query flag and position are read back; position_str lets the
		/// next call resume paging.
		/// </summary>
		public async Task<Reply<DealQryResponse>> QueryETFComponentCodeDeal(DealQryRequest request)
		{
			return (await new PSyncCaller<DealQryResponse>(this.SysNodeId, 362802, delegate(IT2Packer p)
			{
				p.AddInt(request.StartDate);
				p.AddInt(request.EndDate);
				p.AddStr(request.ExchangeType);
				p.AddStr(request.AccountCode);
				p.AddStr(request.WithdrawCode);
				p.AddRaw(request.ScdpData);
				p.AddChar(request.QueryMode);
				p.AddInt(request.LocateEntrustNo);
				p.AddInt(request.RequestNum);
				p.AddInt(request.PositionStr);
				p.AddStr(request.BranchNo);
				p.AddInt(request.FundAccount);
				p.AddStr(request.StockCode);
				p.AddChar(request.AssetProp);
			}, delegate(IT2ResultSet r)
			{
				int locateEntrustNo = r.GetInt("action_in", 0);
				char queryFlag = r.GetChar("query_flag", '0');
				int positionStr = r.GetInt("position_str", 0);
				DealQryResponse dealQryResponse = new DealQryResponse();
				dealQryResponse.LocateEntrustNo = locateEntrustNo;
				dealQryResponse.QueryFlag = queryFlag;
				dealQryResponse.PositionStr = positionStr;
				return dealQryResponse;
			}).Async().ConfigureAwait(false)).UfxReply<DealQryResponse>();
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// Rows with a null Response are skipped, so an empty result yields an empty list rather
		/// than null. Check runs on the reply after it is built.
		/// </summary>
		public async Task<Reply<PreSecuprtEntrustQryResponse>> QueryPreSecuprtEntrust(PreSecuprtEntrustQryRequest request)
		{
			return ((await new PSyncCaller<PreSecuprtEntrustQryResponse>(this.SysNodeId, 362600, delegate(IT2Packer p)
			{
				p.AddInt(request.LocateEntrustNo);
				p.AddInt(request.RequestNum);
				p.AddInt(request.PositionStr);
				p.AddStr(request.BranchNo);
				p.AddInt(request.FundAccount);
				p.AddStr(request.ExchangeType);
				p.AddStr(request.StockCode);
				p.AddChar(request.AssetProp);
			}, delegate(IT2ResultSet r)
			{
				PreSecuprtEntrustQryResponse preSecuprtEntrustQryResponse = new PreSecuprtEntrustQryResponse();
				foreach (Reply<PreSecuprtEntrust> current in r.Reply<PreSecuprtEntrust>())
				{
					if (current.Response != null)
					{
						preSecuprtEntrustQryResponse.Append(current.Response);
					}
				}
				return preSecuprtEntrustQryResponse;
			}).Async().ConfigureAwait(false)).UfxReply<PreSecuprtEntrustQryResponse>()).Check<PreSecuprtEntrustQryResponse>();
		}

		// from PTradeApi.UfxAsync.cs
		/// <summary>
		/// The returned position is copied into Position so the caller can ask for the next page;
		/// rows with a null Response are dropped.
		/// </summary>
		public async Task<Reply<AmAssetQryResponse>> QueryAmAsset(AmAssetQryRequest request)
		{
			return (await new PSyncCaller<AmAssetQryResponse>(this.SysNodeId, 362807, delegate(IT2Packer p)
			{
				p.AddInt(request.ReqNum);
				p.AddInt(request.PositionStr);
				p.AddInt(0);
				p.AddChar(request.QueryMode);
			}, delegate(IT2ResultSet r)
			{
				int positionStr = r.GetInt("position_str", 0);
				AmAssetQryResponse amAssetQryResponse = new AmAssetQryResponse();
				foreach (Reply<AmAsset> current in r.Reply<AmAsset>())
				{
					if (current.Response != null)
					{
						amAssetQryResponse.Append(current.Response);
					}
				}
				amAssetQryResponse.Position = positionStr;
				return amAssetQryResponse;
			}).Async().ConfigureAwait(false)).UfxReply<AmAssetQryResponse>();
		}

		// from PTradeApi.MultiStrategySet.cs
		public async Task<Reply<MultiStrategyDataQryResponse>> GetMultiStrategyDataAsync(MultiStrategyDataQryRequest request)
		{
			UfxFunction ufxFunction = new UfxFunction(SysNodeId)
			{
				FunctionNo = (int)functionMap[QueryEvent.MultiStrategyDataQry],
				ESBHandler = delegate(IT2ESBMessage esbmsg)
				{
					StringBuilder stringBuilder = new StringBuilder();
					using (JsonWriter jsonWriter = new JsonTextWriter(new StringWriter(stringBuilder)))
					{
						jsonWriter.WriteStartObject();
						jsonWriter.WritePropertyName("1032");
						jsonWriter.WriteValue(request.FundAccount);
						jsonWriter.WritePropertyName("2732");
						jsonWriter.WriteValue(request.AssetProp);
						jsonWriter.WritePropertyName("44110");
						jsonWriter.WriteValue(request.MultiStrategyDataType);
						jsonWriter.WriteEndObject();
					}
					esbmsg.MsgBody = Encoding.UTF8.GetBytes(stringBuilder.ToString());
					esbmsg.GetItem(23).SetString("file_name", 0);
					esbmsg.GetItem(23).SetString("chunk", 1);
					esbmsg.GetItem(23).SetString("clob_length", 2);
				},
				PackerHandler = delegate(IT2Packer packer)
				{
					if (UfxCallback.IsXCMode)
					{
						HeaderPacker.Invoke(packer);
						packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
						packer.AddField("44110", T2PackerFieldType.C, 16000000, 4);
						RequestPacker.Invoke(packer, request);
						packer.AddValue(request.FundAccount);
						packer.AddValue(request.AssetProp);
						packer.AddValue(request.MultiStrategyDataType);
					}
					else
					{
						HeaderPacker.Invoke(packer);
						packer.AddField("142", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("1032", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("8712", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("8686", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("8418", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("8440", T2PackerFieldType.S, 16000000, 4);
						packer.AddField("2732", T2PackerFieldType.C, 16000000, 4);
						packer.AddField("44110", T2PackerFieldType.C, 16000000, 4);
						RequestPacker.Invoke(packer, request);
						packer.AddValue(request.UserToken);
						packer.AddValue(request.FundAccount);
						packer.AddValue(request.ClientInfo);
						packer.AddValue(request.ClientGuid);
						packer.AddValue(request.ClientIP);
						packer.AddValue(request.ClientMAC);
						packer.AddValue(request.AssetProp);
						packer.AddValue(request.MultiStrategyDataType);
					}
				},
				UnPackerHandler = delegate
				{
				}
			};
			Reply<MultiStrategyDataQryResponse> reply = new Reply<MultiStrategyDataQryResponse>();
			ufxFunction.ExceptionHandler = delegate(Exception ex)
			{
				if (ex is UfxException val)
				{
					reply.SetError(val.ExceptionCode, val.Message);
				}
				else
				{
					reply.SetError(ex.Message);
				}
			};
			await ufxFunction.Call();
			return reply;
		}

        // from PTradeApi.RefExtChallenge.cs
        /// <summary>
        /// Returns the permissions held by a client, one entry per row, with the number taken from
        /// rightcode and the title from righttitle.
        /// </summary>
        public async Task<Reply<ClientRightQryResponse>> co_ClientRightQry(ClientRightQryRequest request)
        {
            var reply = new Reply<ClientRightQryResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = TradeConst.FUN_CLIENT_RIGHT_QRY,
                PackerHandler = (packer) =>
                {
                    // As with the other header-based calls, header declarations and header values
                    // both go first so that positions stay aligned.
                    HeaderPacker.Invoke(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);

                    RequestPacker.Invoke(packer, request);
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
                    // Rows are added in the order the back office sends them; no rows gives an
                    // empty list without an error.
                    while (!unpacker.IsEOF)
                    {
                        reply.Result.Add(new ClientRightQryResponse 
                        {
                            RightCode = unpacker.GetInt("rightcode"),
                            RightTitle = unpacker.GetStr("righttitle"),
                        });
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the message is kept, so a gateway error code is lost here, unlike the
                    // challenge call.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        // from PTradeApi.StrategySchemeDetail.cs
        /// <summary>
        /// 策略方案浮动收益查询
        /// </summary>
        public async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> DayTradeStrategyFloatIncomeQryAsync(
            DayTradeStrategyFloatIncomeQryRequest request)
        {
            Reply<DayTradeStrategyFloatIncomeQryResponse> reply = new Reply<DayTradeStrategyFloatIncomeQryResponse>();
            // The count is overwritten before first use. The do-while below does not depend on
            // this initial value.
            int count = request.QueryRequestNum;

            string positionStr = "";
            // This do-while always sends at least one request, whatever QueryRequestNum holds,
            // unlike the detail query, which checks the count before the first call.
            do
            {

                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362527,
                    PackerHandler = packer =>
                    {
                        //业务参数（必须）
                        AddParam(packer, request);

                        // These business fields follow the fields added by AddParam, and each
                        // needs a matching value in the same position below.
                        packer.AddField("fund_account", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("cust_company", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("strategy_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("scheme_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("begin_date", T2PackerFieldType.Int, 16000000, 4);
                        //业务参数（所有）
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
                        packer.AddValue(request.SchemeNo);
                        packer.AddValue(request.PositionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.BeginDate);


                    },
                    UnPackerHandler = unpacker =>
                    {
                        //列表数据
                        while (!unpacker.IsEOF)
                        {
                            DayTradeStrategyFloatIncomeQryResponse response =
                                new DayTradeStrategyFloatIncomeQryResponse
                                {
                                    FundAccount = unpacker.GetStr("fund_account"),
                                    ExchangeType = unpacker.GetStr("exchange_type"),
                                    StockCode = unpacker.GetStr("stock_code"),
                                    StockBalance = unpacker.GetDouble("stock_balance"),
                                    InitDate = unpacker.GetInt("init_date"),
                                    CurrentDate = unpacker.GetInt("current_date"),
                                    StockAmount = unpacker.GetInt("stock_amount"),
                                    EnableAmount = unpacker.GetInt("enable_amount"),
                                    PositionStr = unpacker.GetStr("position_str"),
                                    DynamicIncomeBalance = unpacker.GetDouble("dynamic_income_balance"),
                                    SchemeNo = unpacker.GetStr("scheme_no"),
                                    CostBalance = unpacker.GetDouble("cost_balance"),


                                };
                            // The cursor tracks the last row's position string and decides,
                            // together with the row count, whether another page is requested.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            // The rows in this page are counted so the loop condition can stop on
                            // an empty page.
                            count++;
                        }

                    },
                    ExceptionHandler = ex => { reply.SetError(ex.Message); }
                }.Call();


            } while (!string.IsNullOrEmpty(positionStr)&&!reply.HasError&& count >= 1);//如果还有返回的数据则继续拉取


            // The reply holds float income rows from every page fetched, along with any recorded
            // error.
            return reply;
        }

        // from PTradeApi_ExtFunc.cs
        /// <summary>
        /// Sends an algorithmic-trading opening-settings update to the counter and returns a reply
        /// that carries only success or an error, because the unpack handler reads nothing back.
        /// </summary>
        private async Task<Reply<AlgoUpdateOpenSetResponse>> AlgoUpdateOpenSetAsync(AlgoUpdateOpenSetRequest request)
        {
            Reply<AlgoUpdateOpenSetResponse> reply = new Reply<AlgoUpdateOpenSetResponse>();
            var fun = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 5180928,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Fields are declared here and values are added further down; both lists must
                    // stay in the same order, since each AddValue fills the next declared field.
                    packer.AddField(SSFields.UFX_OP_STATION, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_FUND_ACCOUNT, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_ASSET_PROP, T2PackerFieldType.CHAR, 16000000, 4);
                    // The settings list goes over as one RAW field that SerializeAlgoOpenSets
                    // produces, not as one field per setting.
                    packer.AddField(SSFields.UFX_ALGO_OPEN_SET, T2PackerFieldType.RAW, 16000000, 4);
                    packer.AddField(SSFields.UFX_PASSWORD, T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpStation);  //穿透式操作站点 必须
                    packer.AddValue(request.FundAccount);  //资金账号 必须
                    packer.AddValue(request.AssetProp);  //产品属性（输入具体值，0：就是自然人证券户 1：专户 ，2：产品户） 必须
                    packer.AddValue(SerializeAlgoOpenSets(request.AlgoOpenSets));
                    packer.AddValue(request.Password);  //密码  必须
                },
                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // A UfxException keeps the counter's own error code in the reply; any other
                    // exception is reported by its message alone.
                    if (ex is UfxException ufxEx)
                    {
                        reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            };
            await fun.Call();
            return reply;
        }

        // from PTradeApi.PurchaseQuota.cs
        /// <summary>
        /// 台式机有效数量查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtWithdrawResponse>> SecuprtWithdrawAsync(
            SecuprtWithdrawRequest request)
        {
            Reply<SecuprtWithdrawResponse> reply = new Reply<SecuprtWithdrawResponse>();
            // The stock account is resolved from the fund account before the request is packed,
            // and is sent as the first field. It is computed once, outside the packer, so it is
            // not repeated if the packer runs again.
            string stockAccount = FindFieldValue(request.FundAccount, 
                tz => tz.FundAccount, tz => tz.StockAccount);
            await new UfxFunction(SysNodeId)
            {
                #region 封包

                FunctionNo = 36283,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // stock_account is declared first, so stockAccount is the first value added
                    // after RequestPacker.
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    // identity_type and contact_info sit between password and client_guid. Their
                    // values below keep that same position.
                    packer.AddField("identity_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("contact_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);

                    RequestPacker(packer, request);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.IdentityType);
                    packer.AddValue(request.ContactInfo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);
                },

                #endregion  

                #region 解包

                UnPackerHandler = unpacker =>
                {
                    while (unpacker.IsEOF == false)
                    {
                        // As above, each iteration appends to the single reply.Result list.
                        List<SecuprtWithdrawResponse> result = reply.Result;
                        SecuprtWithdrawResponse item = new SecuprtWithdrawResponse
                        {
                            StockAccount = unpacker.GetStr("stock_account"),
                            StockCode = unpacker.GetStr("stock_code"),
                            EnableAmount = unpacker.GetInt("enable_amount"),
                        };
                        result.Add(item);
                        unpacker.Next();
                    }
                },

                #endregion

                #region 异常处理

                ExceptionHandler = ex =>
                {
                    // Only the message is recorded. No re-login detection is made for this query.
                    reply.SetError(ex.Message);
                }

                #endregion
            }.Call();
            // The reply is returned with whatever rows were read, plus any error set by the
            // handler.
            return reply;
        }

        // from PTradeApi.StrategySchemeEntrust.cs
        /// <summary> 日内交易策略方案明细信息见面（ 实时查询 ） </summary>
        public async Task<Reply<StrategySchemeDetailQryResponse>> StrategySchemeDetailQry(StrategySchemeDetailQryRequest request)
        {
            var reply = new Reply<StrategySchemeDetailQryResponse>();

            // count is never read in the shown code.
            var count = 0;
            // positionStr is the paging cursor. It starts empty so the first page is read from the
            // beginning, and packerHandler reads it each time it runs, so later pages send the
            // position returned by the previous page.
            var positionStr = string.Empty;

            Action<TORREBEX.Communication.IT2Packer> packerHandler = packer => {
                HeaderPacker.Invoke(packer);
                packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("strategy_no", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("scheme_no", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("request_type", T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker.Invoke(packer, request);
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
                    packer.AddValue(request.StrategyNo);
                    packer.AddValue(request.SchemeNo);
                    // The captured positionStr is sent, not a value from the request, so each
                    // repeated call moves on to the next page.
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                    // request_type is declared as STRING but given the integer 1.
                    packer.AddValue(1);// 交易中台目前默认用1
            };
            // PackageReconstructionCall runs packerHandler, unpacks the result, and then asks the
            // last callback whether to request another page. The unpack callback overwrites one
            // Response object each time, so after paging ends the reply keeps the values of the
            // last record unpacked.
            await PackageReconstructionCall(SysNodeId, packerHandler, (unpacker, unpackCount) => {
                var response = reply.Response;
                response.UnpackCount = unpackCount;
                response.PositionStr = unpacker.GetStr("position_str");
                response.UnFinishCount = unpacker.GetInt("un_finish_count");
                response.RecordCount = unpacker.GetInt("total_count");
                response.SchemeCode = unpacker.GetStr("scheme_code");
                // exchange_type is trimmed here but not in the strategy scheme result above, so
                // the two responses may differ in trailing spaces for the same code.
                response.ExchangeType = unpacker.GetStr("exchange_type").Trim();
                response.FrozenStockCount = unpacker.GetInt("frozen_stock_count");
                response.FrozenStockAmount = unpacker.GetDouble("frozen_stock_amount");
                response.CanDipponT0Count = unpacker.GetInt("can_dippon_t0_count");
                response.BSStockCount = unpacker.GetInt("bs_stock_count");
                response.OneTradeRate = unpacker.GetDouble("one_trade_rate");
                response.SchemeDurationDate = unpacker.GetDouble("scheme_duration_date");
                response.SpreadPoint = unpacker.GetDouble("spread_point");
                response.SchemeDetailNo = unpacker.GetStr("scheme_detail_no");
                response.SchemeDetailStatus = unpacker.GetChar("scheme_detail_status");
            }, ex => {
                reply.SetError(ex.Message);
            }, () => {
                // The cursor is taken from the page just read before deciding, so the next request
                // carries it. Returning false when it is null or empty ends paging; an error that
                // leaves PositionStr empty also stops the loop.
                positionStr = reply.Response.PositionStr;
                if(string.IsNullOrEmpty(reply.Response.PositionStr))
                {
                    return false;
                }
                return true;
            });

            return reply;
        }


        // from PTradeApi.IncomeEnableBuyEntrust.cs: another version's name of the max-buy query (this version's is
        // QueryEnableBuy, PTradeApi.LogoutEnableBuy)
        public async Task<Reply<EnableBuyQryResponse>> EnableBuyQryAsync(EnableBuyQryRequest request)
        {
            // An explicit account on the request takes priority. Only a null or empty one falls
            // back to the account looked up from the exchange type.
            string stockAccount = string.Empty;
            if (!string.IsNullOrEmpty(request.StockAccount))
            {
                stockAccount = request.StockAccount;
            }
            else
            {
                stockAccount = GetStockAccount(request.ExchangeType);
            }
            var reply = new Reply<EnableBuyQryResponse>();
            var ufx = new UfxFunction(SysNodeId);
            ufx.FunctionNo = 362806;
            ufx.PackerHandler = packer =>
            {
                HeaderPacker(packer);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4210), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(488), T2PackerFieldType.DOUBLE, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(25294), T2PackerFieldType.CHAR, 16000000, 4);
                // Field declarations above and AddValue calls below are matched by position: 21
                // declarations, 21 values. Adding, removing or reordering one side without the
                // other shifts every later value into the wrong field or type.
                RequestPacker(packer, request);

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);// 交易市场
                packer.AddValue(stockAccount); // 股东帐户
                packer.AddValue(request.StockCode); // 证券代码
                packer.AddValue(request.EntrustPrice); // 委托价格
                packer.AddValue(request.EntrustBs); // 买卖标志
                packer.AddValue(request.EntrustProp); // 委托属性
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);    // 终端信息
                packer.AddValue(request.ClientIP);        // IP地址
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
                packer.AddValue(request.ReductionType);
            };
            ufx.UnPackerHandler = unpacker =>
            {
                // reply is captured by the handlers, so it is already filled when Call completes
                // and the method returns it.
                var res = reply.Response;
                res.EnableBuyAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(25326));
                // Only the sell amount has a default of 0. The other two fields are read without a
                // fallback, so a reply missing them follows GetInt's behaviour with no default.
                res.EnableSellAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(25364), 0);
                res.EnableAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(6768));

            };
            // A failed call is turned into an error on the reply, and the method still returns
            // normally.
            ufx.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            await ufx.Call();
            return reply;
        }

    }
}
