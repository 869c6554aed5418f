/*
 * Sends three margin-trading requests over UFX: a buying-power query, an order entry and an order
 * withdrawal. Each method resolves the stock account for the request's exchange and creates an
 * empty Reply. It then runs a UfxFunction on SysNodeId whose packer declares the field layout,
 * calls RequestPacker and appends values in the same order. Its unpacker copies reply fields into
 * Reply.Response, and its exception handler turns any failure into a Reply error message. Only
 * order entry does more with the reply: it checks the risk result and then registers the new order
 * through UfxCallback.HandleEntrustReply.
 */
using Bribebex.WPF.Core;
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 约定式交易接口实现
	/// </summary>
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		#region 对外实现的接口

		/// <summary>
		/// 可用资金查询（买力）
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<EnableBuyQryResponse>> EnableBuyQry(SecuMaxBuyQryRequest request)
		{
			// The account is looked up once, outside the packer, and is written into the request
			// right after ExchangeType, matching the field at that position.
			var stockAccount = GetStockAccount(request.ExchangeType);

			// The reply is created before the call so the unpacker and exception handler lambdas
			// can write into it; callers learn about failure from its error, not from an
			// exception.
			var reply = new Reply<EnableBuyQryResponse>();
			// Function 362824 is sent to the node in SysNodeId; the reply is returned only after
			// the awaited call completes.
			await new UfxFunction(SysNodeId)
			{
				FunctionNo = 362824,
				// 362824 可用资金查询（买力）
				PackerHandler = e =>
				{
					// The header goes first, ahead of the body field layout declared below.
					HeaderPacker(e);
					// The 22 fields declared here pair by position with the 22 AddValue calls
					// below, so inserting, removing or reordering a field needs the same change
					// among the values.
					e.AddField(FieldNameTable.FieldNames.GetName(5508), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(5540), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1690), T2PackerFieldType.INT, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(3628), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1032), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(94), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(142), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1002), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(4210), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1712), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(488), T2PackerFieldType.DOUBLE, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1328), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(394), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1176), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(2732), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8686), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8712), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8418), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8440), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(4346), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(612), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(4240), T2PackerFieldType.STRING, 16000000, 4);
					// RequestPacker sits between the field declarations and the values, the same
					// place it takes in the other two methods.
					RequestPacker(e, request);
					e.AddValue(request.OpEntrustWay);
					e.AddValue(request.OpStation);
					e.AddValue(request.BranchNo);
					e.AddValue(request.ClientId);
					e.AddValue(request.FundAccount);
					e.AddValue(request.Password);
					e.AddValue(request.UserToken);
					e.AddValue(request.ExchangeType);
					// The resolved stock account goes here, not a request property, so it lines up
					// with the field declared after the exchange type.
					e.AddValue(stockAccount);
					e.AddValue(request.StockCode);
					// The entrust price is the tenth value and pairs with the field declared as
					// DOUBLE; the amount fields that follow are all STRING or CHAR.
					e.AddValue(request.EntrustPrice);
					e.AddValue(request.EntrustProp); //委托属性
					e.AddValue(request.EntrustBs);
					e.AddValue(request.EntrustType);
					e.AddValue(request.AssetProp);
					e.AddValue(request.ClientGuid);
					e.AddValue(request.ClientInfo);
					e.AddValue(request.ClientIP);
					e.AddValue(request.ClientMAC);
					e.AddValue(request.CashGroupProp);
					e.AddValue(request.AccountCode);
					e.AddValue(request.AssetNo);
				},
				UnPackerHandler = u =>
				{
					// The reply object's own Response instance is filled in place.
					var e = reply.Response;
					// Each read passes 0 as its second argument, so a result missing a field still
					// gives a complete response, with 0 in that slot.
					e.EnableAmount = u.GetInt("ky_je", 0); //可用金额
					e.EnableBuyAmount = u.GetInt("max_qty", 0); //最大买入数量
					e.EnableSellAmount = u.GetInt("max_sell_qty", 0); //最大卖出数量
				},
				ExceptionHandler = ex => { reply.SetError(ex.Message); }
			}.Call();
			return reply;
		}

		

		/// <summary>
		/// 融资买入、卖出证券委托
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<EntrustResponse>> MarginEntrust(MarginEntrustRequest request)
		{
		    // The stock account is resolved from the exchange type, as in the other two methods,
		    // and packed after ExchangeType.
		    var stockAccount = GetStockAccount(request.ExchangeType);

			var reply = new Reply<EntrustResponse>();
			await new UfxFunction(SysNodeId)
			{
				FunctionNo = 362300,
				// 362300 融资买入、卖出证券委托
				PackerHandler = e =>
				{
					// This request declares 31 fields and appends 31 values, paired strictly by
					// position.
					HeaderPacker(e);
					e.AddField(FieldNameTable.FieldNames.GetName(5508), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(5540), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1690), T2PackerFieldType.INT, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(3628), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1032), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(94), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(142), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1002), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(4210), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1712), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(456), T2PackerFieldType.INT, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(488), T2PackerFieldType.DOUBLE, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(394), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1328), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(982), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1176), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(2732), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(25404), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(10052), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8686), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8712), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8418), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8440), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(4346), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(32590), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(32622), T2PackerFieldType.INT, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8936), T2PackerFieldType.INT, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(612), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(4240), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(25442), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(25468), T2PackerFieldType.STRING, 16000000, 4);
					// The values below include order-specific data such as amount, batch number,
					// contract identifiers, meeting sequence and risk-sign number, in the declared
					// field order.
					RequestPacker(e, request);

					e.AddValue(request.OpEntrustWay); //委托方式
					e.AddValue(request.OpStation); //工作站
					e.AddValue(request.BranchNo); //营业部代码
					e.AddValue(request.ClientId); //客户代码
					e.AddValue(request.FundAccount); //资金账号
					e.AddValue(request.Password);
					e.AddValue(request.UserToken); //用户token
					e.AddValue(request.ExchangeType);
					// The stock account goes after the exchange type, as it does in the
					// buying-power query.
					e.AddValue(stockAccount);
					e.AddValue(request.StockCode);
					// The amount comes before the price here, matching the INT field declared
					// before the DOUBLE one.
					e.AddValue(request.EntrustAmount);
					e.AddValue(request.EntrustPrice);
					e.AddValue(request.EntrustBs);
					e.AddValue(request.EntrustProp); //委托属性
					e.AddValue(request.BatchNo); //委托批号
					e.AddValue(request.EntrustType);
					e.AddValue(request.AssetProp);
					e.AddValue(request.RegisteSureFlag); //预约确认标志
					e.AddValue(request.CompactId);
					e.AddValue(request.ClientGuid);
					e.AddValue(request.ClientInfo);
					e.AddValue(request.ClientIP);
					e.AddValue(request.ClientMAC);
					e.AddValue(request.CashGroupProp);
					e.AddValue(request.CompactIdStr);
					e.AddValue(request.CompactDate);
					e.AddValue(request.PtEntrustSrc);
					e.AddValue(request.AccountCode);
					e.AddValue(request.AssetNo);
					e.AddValue(request.MeetingSeq);
					e.AddValue(request.RiskSignNo);
				},
				UnPackerHandler = u =>
				{
					// The risk result is checked first; when it fails, the reply gets the risk
					// message and nothing is filled in or registered locally.
					if (!UfxCallback.CheckRiskReply(u, 362300, out var riskMsg))
					{
						reply.SetError(riskMsg);
						return;
					}
					var e = reply.Response;
					// The order number is taken from the reply through ExtractEntrustNo, then
					// rewritten below using the exchange type.
					e.EntrustNo = ExtractEntrustNo(u);
					e.InitDate = u.GetInt("init_date", 0); //初始日期
					// When entrust_time is missing, the current local time is used instead; at
					// 09:35:07 the string "093507" parses to 93507.
					e.EntrustTime = u.GetInt("entrust_time", int.Parse(DateTime.Now.ToString("HHmmss"))); //委托时间

					// The order number handed back to the caller is the formatted one, not the raw
					// value read from the reply.
					e.EntrustNo = FormatMessage(e.EntrustNo, request.ExchangeType);
					// This record describes the new order using the reply's number, date and time
					// plus the request's own values, starting with status '0'.
					var mes = new MarginEntrustQryResponse
					{
						EntrustNo = e.EntrustNo,
						BatchNo = request.BatchNo,
						InitDate = e.InitDate,
						EntrustTime = e.EntrustTime,
						EntrustStatus = '0',
						ExchangeType = request.ExchangeType,
						StockCode = request.StockCode,
						EntrustBS = request.EntrustBs,
						EntrustAmount = request.EntrustAmount,
						EntrustPrice = request.EntrustPrice,
						EntrustType = request.EntrustType,
						EntrustProp = request.EntrustProp,
						FundAccount = request.FundAccount,
						CashGroupProp = request.CashGroupProp,
						AccountCode = request.AccountCode,
						QuoteNo = request.QuoteNo,
					};
					// The response and the registered record carry the same formatted order
					// number.
					e.EntrustNo = mes.EntrustNo;
					// The record is passed to HandleEntrustReply with true, and this runs only
					// after the risk check has passed.
					UfxCallback.HandleEntrustReply(mes, true);//添加辅助表
				},
				ExceptionHandler = ex => { reply.SetError(ex.Message); }
			}.Call();
			// When the risk check fails, the reply comes back with its error set and the Response
			// left as created.
			return reply;
		}

		

		/// <summary>
		/// 融资融券委托撤单
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<WithdrawResponse>> MarginWithdraw(MarginWithdrawRequest request)
		{
			// The stock account is resolved the same way, but here it is packed right after
			// FundAccount because this function declares its fields in a different order.
			var stockAccount = GetStockAccount(request.ExchangeType);
			// Only the first segment of the order number is sent, and the caller's request object
			// is changed in place, so the caller sees the trimmed number afterwards.
			request.EntrustNo = GetFirstSegment(request.EntrustNo);

			var reply = new Reply<WithdrawResponse>();
			// Function 362311 takes the order number and side and reads nothing back from the
			// reply.
			await new UfxFunction(SysNodeId)
			{
				FunctionNo = 362311,
				// 362311 融资融券委托撤单
				PackerHandler = e =>
				{
					// This request declares 21 fields and appends 21 values, paired by position.
					HeaderPacker(e);
					e.AddField(FieldNameTable.FieldNames.GetName(5508), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(5540), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1690), T2PackerFieldType.INT, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(3628), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1032), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(4210), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(94), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(142), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(346), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(2732), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1176), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(394), T2PackerFieldType.CHAR, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1002), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(1328), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8686), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8712), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8418), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8440), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(8936), T2PackerFieldType.INT, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(612), T2PackerFieldType.STRING, 16000000, 4);
					e.AddField(FieldNameTable.FieldNames.GetName(4240), T2PackerFieldType.STRING, 16000000, 4);
					RequestPacker(e, request);

					e.AddValue(request.OpEntrustWay); //委托方式
					e.AddValue(request.OpStation); //工作站
					e.AddValue(request.BranchNo); //营业部代码
					e.AddValue(request.ClientId); //客户代码
					e.AddValue(request.FundAccount); //资金账号
					// The stock account is the sixth value here, before the password, pairing with
					// the sixth declared field.
					e.AddValue(stockAccount);
					e.AddValue(request.Password);
					e.AddValue(request.UserToken); //用户token
					// The trimmed order number set earlier in this method is packed here.
					e.AddValue(request.EntrustNo);
					e.AddValue(request.AssetProp);
					e.AddValue(request.EntrustType);
					// The side is read from EntrustBS on this request type, while the entry
					// request uses EntrustBs.
					e.AddValue(request.EntrustBS);
					e.AddValue(request.ExchangeType);
					e.AddValue(request.EntrustProp); //委托属性
					e.AddValue(request.ClientGuid);
					e.AddValue(request.ClientInfo);
					e.AddValue(request.ClientIP);
					e.AddValue(request.ClientMAC);
					e.AddValue(request.PtEntrustSrc);
					e.AddValue(request.AccountCode);
					// Unlike the other two methods, there is no cash-group or contract field; the
					// value list ends with the account code and asset number.
					e.AddValue(request.AssetNo);

				},
				UnPackerHandler = u =>
				{
				},
				ExceptionHandler = ex => { reply.SetError(ex.Message); }
			}.Call();
			// The reply is returned with an error only when the exception handler ran; because the
			// unpacker reads nothing, a withdrawal that goes through leaves the Response as
			// created.
			return reply;
		}


		#endregion

		
	}
}
