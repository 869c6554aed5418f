/*
 * Queries a trading account's delivery records, night-market entrusts and fund flow through the
 * UfxFunction call wrapper, turning each response row into a typed item in a Reply result list.
 * Every query builds its request in PackerHandler by declaring fields after HeaderPacker and then
 * adding values in the same order. It reads rows in UnPackerHandler until IsEOF and records
 * failures in ExceptionHandler through SetError. The delivery and fund flow queries page through
 * results: the position string from the last row of one page is sent with the next request. Paging
 * stops on an error, a MORE flag other than '1', an empty page or an empty position string; those
 * two queries also skip the call when ReloginRequired is set and pass error messages to
 * DetectReloginRequired, while the night entrust query makes one unpaged call.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;
using System.Security.Cryptography;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
	{

		/// <summary>
		///     当日交割单
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<DeliveryOrderQryResponse>> QueryDeliveryOrder(DeliveryOrderQryRequest request)
		{
			// Rows from every page are appended to this one reply, so its Result holds the rows of
			// all pages in the order they were received.
			var reply = new Reply<DeliveryOrderQryResponse>();
			// When ReloginRequired is set, no request is sent and the reply carries only the error set
			// by ReplyWithError.
			if (ReloginRequired)
			{
				ReplyWithError(reply);
				return reply;
			}
			// count is seeded with the requested page size only so the first pass of the while
			// loop can run; a QueryRequestNum below 1 means no request is sent at all and an empty
			// reply comes back. Inside the loop count is reset and then counts the rows of the
			// current page.
			var count = request.QueryRequestNum;
			// pageFlag starts at '1' so the first page is requested; afterwards it holds the MORE
			// value of the last row read.
			var pageFlag = '1';
			// Sent empty with the first request; afterwards it carries the PositionStr of the
			// previous page's last row so the next request resumes from that position.
			string positionStr = "";		//位置串        
			// Example: with QueryRequestNum 50, a first page of 50 rows whose last MORE is '1'
			// leaves count 50 and a non-empty positionStr, so a second request goes out; if that
			// returns 20 rows with MORE '0', pageFlag becomes '0' and the loop ends with 70 rows
			// in the reply.
			while (!reply.HasError && pageFlag == '1' && count >= 1)
			{
                // Reset before each call so that count reflects only the rows of the page just
                // received.
                count = 0;
                // The loop condition and the positionStr check below read values set inside these
                // handlers, so they depend on the handlers having run by the time the awaited Call
                // completes.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362900,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        // These fields are filled positionally by the AddValue calls below, so
                        // both lists must keep the same order, from OP_ENTRUST_WAY first to
                        // POSITION_STR last; moving or adding a field means changing both
                        // together.
                        packer.AddField(T2SRVDEF.OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(T2SRVDEF.OP_STATION, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.USER_TOKEN, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(T2SRVDEF.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.PASSWORD, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.QUERY_REQUEST_NUM, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_GUID, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_INFO, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_IP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_MAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.POSITION_STR, T2PackerFieldType.String, 16000000, 4);

                        // RequestPacker runs between the field list and the values; the AddValue
                        // calls that follow map one-to-one onto the fields declared above.
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The requested page size is sent unchanged with every page.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // The current position string, not anything in request, is what moves the
                        // query forward from page to page.
                        packer.AddValue(positionStr);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // MORE is read from each row, so the last row of a page decides
                            // whether another page is requested; a missing MORE field reads as
                            // '1', leaving the decision to the count and position string checks.
                            pageFlag = unpacker.GetChar(T2SRVDEF.MORE, '1');
                            // Each getter is given a fallback as its second argument, so a column
                            // missing from the response yields 0, '0', 0d or an empty string.
                            var item = new DeliveryOrderQryResponse
                            {
                                InitDate = unpacker.GetInt(T2SRVDEF.INIT_DATE, 0),//发生日期
                                EntrustDate = unpacker.GetInt(T2SRVDEF.ENTRUST_DATE, 0),//委托日期
                                BusinessName = unpacker.GetStr(T2SRVDEF.BUSINESS_NAME, ""),//业务名称
                                BusinessType = unpacker.GetChar(T2SRVDEF.BUSINESS_TYPE, '0'),//业务类别
                                StockCode = unpacker.GetStr(T2SRVDEF.STOCK_CODE, ""),//股票代码
                                StockName = unpacker.GetStr(T2SRVDEF.STOCK_NAME, ""),//股票名称
                                EntrustBS = unpacker.GetChar(T2SRVDEF.ENTRUST_BS, '0'),//委托方向
                                BusinessPrice = unpacker.GetDouble(T2SRVDEF.BUSINESS_PRICE, 0d),//成交价格
                                OccurAmount = unpacker.GetInt(T2SRVDEF.OCCUR_AMOUNT, 0),//发生数量
                                PostAmount = unpacker.GetInt(T2SRVDEF.POST_AMOUNT, 0),//后资金数量
                                PostBalance = unpacker.GetDouble(T2SRVDEF.POST_BALANCE, 0d),//后资金余额
                                EntrustNo = unpacker.GetStr(T2SRVDEF.ENTRUST_NO, ""),//委托号
                                BusinessNo = unpacker.GetInt(T2SRVDEF.BUSINESS_NO, 0),//成交序号
                                ReportTime = unpacker.GetInt(T2SRVDEF.REPORT_TIME, 0),//申报时间
                                BusinessTime = unpacker.GetInt(T2SRVDEF.BUSINESS_TIME, 0),//成交时间
                                Fare0 = unpacker.GetDouble(T2SRVDEF.FARE0, 0d),//收费金额
                                Fare1 = unpacker.GetDouble(T2SRVDEF.FARE1, 0d),//印花税
                                Fare2 = unpacker.GetDouble(T2SRVDEF.FARE2, 0d),//过户费
                                Fare3 = unpacker.GetDouble(T2SRVDEF.FARE3, 0d),//交易费
                                FareX = unpacker.GetDouble(T2SRVDEF.FAREX, 0d),//其他费用1
                                Remark = unpacker.GetStr(T2SRVDEF.REMARK, ""),//备注
                                BusinessBalance = unpacker.GetDouble(T2SRVDEF.BUSINESS_BALANCE, 0d),//成交金额
                                OccurBalance = unpacker.GetDouble(T2SRVDEF.OCCUR_BALANCE, 0d),//发生金额
                                PositionStr = unpacker.GetStr(T2SRVDEF.POSITION_STR, ""),//定位串
                                ExchangeType = unpacker.GetStr(T2SRVDEF.EXCHANGE_TYPE, ""),//交易市场
                                BusinessId = unpacker.GetStr(T2SRVDEF.BUSINESS_ID, ""),//成交编号
                                BusinessAmount = unpacker.GetInt(T2SRVDEF.BUSINESS_AMOUNT, 0),//成交数量
                                ExchangeFare = unpacker.GetDouble(T2SRVDEF.EXCHANGE_FARE, 0d),//交易所清算费
                                DateBack = unpacker.GetInt(T2SRVDEF.DATE_BACK, 0),//备回日期
                                EntrustTime = unpacker.GetInt(T2SRVDEF.ENTRUST_TIME, 0),//申报时间
                                BusinessFlag = unpacker.GetStr(T2SRVDEF.BUSINESS_FLAG, ""),//成交标志
                                BusinessCount = unpacker.GetInt(T2SRVDEF.BUSINESS_COUNT, 0),//合并成交笔数
                                ClearBalance = unpacker.GetDouble(T2SRVDEF.CLEAR_BALANCE, 0d),//清算发生金额
                                StandardFare0 = unpacker.GetDouble(T2SRVDEF.STANDARD_FARE0, 0d),//标准费用
                                EntrustAmount = unpacker.GetInt(T2SRVDEF.ENTRUST_AMOUNT, 0),//委托数量
                                EntrustPrice = unpacker.GetDouble(T2SRVDEF.ENTRUST_PRICE, 0d),//委托价格
                                ExchangeFare0 = unpacker.GetDouble(T2SRVDEF.EXCHANGE_FARE0, 0d),//交易所交易费
                                ExchangeFare1 = unpacker.GetDouble(T2SRVDEF.EXCHANGE_FARE1, 0d),//交易所附加费
                                ExchangeFare2 = unpacker.GetDouble(T2SRVDEF.EXCHANGE_FARE2, 0d),//交易所风险基金
                                ExchangeFare3 = unpacker.GetDouble(T2SRVDEF.EXCHANGE_FARE3, 0d),//交易所证管费
                                ExchangeFare4 = unpacker.GetDouble(T2SRVDEF.EXCHANGE_FARE4, 0d),//交易所监管费
                                EntrustProp = unpacker.GetStr(T2SRVDEF.ENTRUST_PROP, ""),//委托属性
                                ExchangeFare6 = unpacker.GetDouble(T2SRVDEF.EXCHANGE_FARE6, 0d),//交易所经手费
                                ClearFare0 = unpacker.GetDouble(T2SRVDEF.CLEAR_FARE0, 0d),//结算系统印花税
                                InterestBalance = unpacker.GetDouble(T2SRVDEF.INTEREST_BALANCE, 0d),//发生利息
                                StockAccount = unpacker.GetStr(T2SRVDEF.STOCK_ACCOUNT, ""),//股东代码
                                MoneyType = unpacker.GetStr(T2SRVDEF.MONEY_TYPE, ""),//币种
                                OtherFare = unpacker.GetDouble(T2SRVDEF.OTHER_FARE, 0d),//其他费用2
                                ClearAmount = unpacker.GetInt(T2SRVDEF.CLEAR_AMOUNT, 0),//清算发生
                                Commision = unpacker.GetInt(T2SRVDEF.COMMISION, 0),//返佣
                            };
                            // Overwritten on every row so that, once the page is read, positionStr
                            // holds the last row's value for the next request.
                            positionStr = item.PositionStr;
                            // EntrustNo is rewritten by FormatMessage using the row's ExchangeType
                            // after the whole item is read, so the raw value from the response is
                            // not kept on the item.
                            item.EntrustNo = FormatMessage(item.EntrustNo, item.ExchangeType);
                            reply.Result.Add(item);
                            unpacker.Next();
                            // Counts rows of this page; a page with zero rows leaves count at 0
                            // and ends the loop.
                            count++;
                        }

                    },
                    ExceptionHandler = (ex) =>
                    {
                        // An error ends paging because the loop condition checks HasError; rows
                        // added from earlier pages stay in Result, and the message also goes to
                        // DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // If the last row of the page had an empty position string there is nothing to
                // continue from, so the loop stops even when MORE was '1'. After an empty page
                // positionStr keeps the previous page's value, and the loop ends through count
                // instead.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }

        /// <summary>
        /// 夜市委托单查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<NightEntrustQryResponse>> QueryNightEntrust(NightEntrustQyrRequest request)
        {
            // Unlike the paged queries, this makes a single call and returns whatever rows that
            // call yields.
            var reply = new Reply<NightEntrustQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362616,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // Field order here differs from the delivery query: USER_TOKEN follows
                    // PASSWORD and QUERY_FLAG takes the place of the paging fields, and the
                    // AddValue list below follows this same order.
                    packer.AddField(T2SRVDEF.OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(T2SRVDEF.OP_STATION, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(T2SRVDEF.CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(T2SRVDEF.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.PASSWORD, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.USER_TOKEN, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.QUERY_FLAG, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.CLIENT_GUID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.CLIENT_INFO, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.CLIENT_IP, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2SRVDEF.CLIENT_MAC, T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);

                    // Values are added in the order the fields were declared, including UserToken
                    // after Password and QueryFlag after it.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.QueryFlag);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are appended straight to reply.Result through this reference.
                    var list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // These getters are called without a fallback argument, so what a missing
                        // column yields depends on the unpacker's own defaults.
                        var item = new NightEntrustQryResponse()
                        {
                            FundAccount = unpacker.GetStr(T2SRVDEF.FUND_ACCOUNT),
                            StockCode = unpacker.GetStr(T2SRVDEF.STOCK_CODE),
                            ExchangeType = unpacker.GetStr(T2SRVDEF.EXCHANGE_TYPE),
                            EntrustBS = unpacker.GetChar(T2SRVDEF.ENTRUST_BS),
                            EntrustAmount = unpacker.GetInt(T2SRVDEF.ENTRUST_AMOUNT),
                            EntrustPrice = unpacker.GetDouble(T2SRVDEF.ENTRUST_PRICE),
                            EntrustProp = unpacker.GetStr(T2SRVDEF.ENTRUST_PROP),
                            PositionStr = unpacker.GetStr(T2SRVDEF.POSITION_STR),
                            Mark = unpacker.GetStr(T2SRVDEF.MARK),
                            EntrustStatus = unpacker.GetStr(T2SRVDEF.ENTRUST_STATUS)
                        };
                        // EntrustNo is taken through ExtractEntrustNo while the unpacker is still
                        // on the current row, before Next moves on.
                        item.EntrustNo = ExtractEntrustNo(unpacker);
                        list.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the error message is recorded through SetError; rows read before the
                    // failure remain in Result.
                    reply.SetError(ex.Message);
                },

            }.Call();
            return reply;
        }
        

        /// <summary>
        /// 资金流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlowUF20(CapitalFlowQryRequest request)
        {
            // As in the delivery query, rows of every page collect in this one reply.
            var reply = new Reply<CapitalFlowQryResponse>();
            // When ReloginRequired is set, no request is sent and the reply carries only the error set
            // by ReplyWithError.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // This initial count is never tested: the do-while sends the first request
            // unconditionally and resets count to 0 before it, so even a QueryRequestNum below 1
            // leads to one call.
            var count = request.QueryRequestNum;
            var pageFlag = '1';
            string positionStr = "";		//位置串        
            // Paging continues only while there is no error, the last row's MORE is '1', the page
            // had at least one row and positionStr is non-empty. Example: pages of 30 and then 0
            // rows stop after the second call because count is 0; if the first page's last row
            // already had MORE other than '1', only one call is made.
            do
            {
                // count counts only the rows of the page about to be requested.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362902,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        // The AddValue calls below fill these fields in the same order; the list
                        // matches the delivery query's, with POSITION_STR last to carry the paging
                        // position.
                        packer.AddField(T2SRVDEF.OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(T2SRVDEF.OP_STATION, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.USER_TOKEN, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(T2SRVDEF.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.PASSWORD, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.QUERY_REQUEST_NUM, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_GUID, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_INFO, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_IP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.CLIENT_MAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2SRVDEF.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // positionStr is the value read from the previous page's last row, and
                        // empty on the first call.
                        packer.AddValue(positionStr);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Read without a fallback, so a row lacking MORE leaves pageFlag to
                            // the unpacker's default; the last row's value decides whether another
                            // page is fetched.
                            pageFlag = unpacker.GetChar(T2SRVDEF.MORE);
                            reply.Result.Add(new CapitalFlowQryResponse()
                            {
                                InitDate = unpacker.GetInt(T2SRVDEF.INIT_DATE),
                                SerialNo = unpacker.GetStr(T2SRVDEF.SERIAL_NO),
                                BusinessName = unpacker.GetStr(T2SRVDEF.BUSINESS_NAME),
                                Occurdate = unpacker.GetInt(T2SRVDEF.OCCUR_DATE),
                                OccurBalance = unpacker.GetDouble(T2SRVDEF.OCCUR_BALANCE),
                                OccurTime = unpacker.GetInt(T2SRVDEF.OCCUR_TIME),
                                BusinessBalance = unpacker.GetDouble(T2SRVDEF.BUSINESS_BALANCE),
                                PostBalance = unpacker.GetDouble(T2SRVDEF.POST_BALANCE),
                                PostEnableBalance = unpacker.GetDouble(T2SRVDEF.POST_ENABLE_BALANCE),
                                PostFrozeBalance = unpacker.GetDouble(T2SRVDEF.POST_FROZE_BALANCE),
                                BusinessFlag = unpacker.GetStr(T2SRVDEF.BUSINESS_FLAG),
                                MoneyType = unpacker.GetStr(T2SRVDEF.MONEY_TYPE),
                                BranchNo = unpacker.GetInt(T2SRVDEF.BRANCH_NO),
                                OpStation = unpacker.GetStr(T2SRVDEF.OP_STATION),
                                OpBranchNo = unpacker.GetInt(T2SRVDEF.OP_BRANCH_NO),
                                OpEntrustWay = unpacker.GetChar(T2SRVDEF.OP_ENTRUST_WAY),
                                OperatorNo = unpacker.GetStr(T2SRVDEF.OPERATOR_NO),
                                FundAccount = unpacker.GetStr(T2SRVDEF.FUND_ACCOUNT),
                                FareType = unpacker.GetChar(T2SRVDEF.FARE_TYPE),
                                FareCode = unpacker.GetInt(T2SRVDEF.FARE_CODE),
                                OtherSerialNo = unpacker.GetInt(T2SRVDEF.OTHER_SERIAL_NO),
                                PositionStr = unpacker.GetStr(T2SRVDEF.POSITION_STR),
                                Remark = unpacker.GetStr(T2SRVDEF.REMARK),
                                MarginRate = unpacker.GetDouble(T2SRVDEF.MARGIN_RATE)
                            });
                            // POSITION_STR is read again from the same row so positionStr ends the
                            // page holding the last row's value; after an empty page it keeps the
                            // earlier value, but count 0 ends the loop anyway.
                            positionStr = unpacker.GetStr(T2SRVDEF.POSITION_STR);
                            unpacker.Next();
                            count++;
                        }

                    },
                    ExceptionHandler = (ex) =>
                    {
                        // An error stops the do-while; rows from earlier pages remain in Result,
                        // and the message is also handed to DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
            } while (!reply.HasError && (pageFlag == '1' && count >= 1 && positionStr.Length > 0));
            return reply;
        }
    }
}
