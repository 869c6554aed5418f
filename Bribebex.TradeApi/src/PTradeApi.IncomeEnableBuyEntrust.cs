using System;
using System.Threading.Tasks;

using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
	public partial class PTradeApi
	{
		#region CentAdapter

		public async Task<Reply<IncomeEnableBuyResponse>> IncomeEnableBuyAsync(IncomeEnableBuyRequest request)
		{
			// Unlike the order, the account here always comes from the exchange type.
			string stockAccount = GetStockAccount(request.ExchangeType);
			var reply = new Reply<IncomeEnableBuyResponse>();
			var ufx = new UfxFunction(SysNodeId);
			ufx.FunctionNo = 362885;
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
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.STRING, 16000000, 4);


				// 19 fields pair with 19 values. This request has no buy/sell flag and no
				// reduction field, so it must not copy the value list from the buy/sell query.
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
				packer.AddValue(request.EntrustProp); // 委托属性
				packer.AddValue(request.ClientGuid);
				packer.AddValue(request.ClientInfo);    // 终端信息
				packer.AddValue(request.ClientIP);		// IP地址
				packer.AddValue(request.ClientMAC);
				packer.AddValue(request.AccountCode);
				packer.AddValue(request.AssetNo);
			};
			ufx.UnPackerHandler = unpacker =>
			{
				reply.Response.EnableBuyAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(25326));
			};
			ufx.ExceptionHandler = ex =>
			{
				reply.SetError(ex.Message);
			};
			await ufx.Call();
			return reply;
		}

		#region EntrustStock

		/// <summary>
		/// Sends an order to the counter and, once it passes the risk check, records it locally so
		/// it can be tracked before any query returns it. Errors come back in the reply rather than
		/// as exceptions.
		/// </summary>
		public async Task<Reply<EntrustResponse>> Entrust(EntrustRequest request)
		{
			// The request's account if non-empty, otherwise the one looked up from the exchange
			// type.
			string stockAccount = string.Empty;
			if (!string.IsNullOrEmpty(request.StockAccount))
			{
				stockAccount = request.StockAccount;
			}
			else
			{
				stockAccount = GetStockAccount(request.ExchangeType);
			}

			var reply = new Reply<EntrustResponse>();
			var ufx = new UfxFunction(SysNodeId);
			ufx.FunctionNo = 362200;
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
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(456), T2PackerFieldType.INT, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(488), T2PackerFieldType.DOUBLE, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.CHAR, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(982), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(25404), T2PackerFieldType.CHAR, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8936), T2PackerFieldType.INT, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(14300), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(25442), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(25468), T2PackerFieldType.STRING, 16000000, 4);
				packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(25496), T2PackerFieldType.CHAR, 16000000, 4);

				
				// 28 declared fields pair with the 28 values below in the same order. For example,
				// the INT field declared twelfth takes EntrustAmount, the twelfth value.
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
				packer.AddValue(request.EntrustAmount); // 委托数量
				packer.AddValue(request.EntrustPrice); // 委托价格
				packer.AddValue(request.EntrustBs); // 买卖标志
				packer.AddValue(request.EntrustProp); // 委托属性
				packer.AddValue(request.BatchNo); //批次号
				packer.AddValue(request.ClientGuid);
				packer.AddValue(request.ClientInfo);    // 终端信息
				packer.AddValue(request.ClientIP);		// IP地址
				packer.AddValue(request.ClientMAC);
				packer.AddValue(request.AccountCode);
				packer.AddValue(request.AssetNo);
				packer.AddValue(request.RegisteSureFlag);
				packer.AddValue(request.PtEntrustSrc);
				packer.AddValue(request.AgreementId);
				packer.AddValue(request.MeetingSeq);
				packer.AddValue(request.RiskSignNo);
				packer.AddValue(request.VoteType);
            };
			
			ufx.UnPackerHandler = unpackre => 
			{

				string tips;
				// A rejected risk check stops here, so the response stays unfilled and no local
				// pending record is made for an order the counter did not take.
				if (!UfxCallback.CheckRiskReply(unpackre, 362200, out tips))
				{

					reply.SetError(tips);
					return;
				}
				var res = reply.Response;
				res.EntrustNo = ExtractEntrustNo(unpackre);
				res.InitDate = unpackre.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1356), 0);
				// If the reply lacks a time, the local clock formatted and parsed as an int is
				// used instead. The format is a hidden string of the field table; its token does
				// not parse, so int.Parse throws here on every reply (README: the awaited plain order).
				res.EntrustTime = unpackre.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(584), int.Parse(DateTime.Now.ToString(FieldNameTable.FieldNames.yqHGJ2SXdjj(1306))));
				res.EntrustNoPrefix = unpackre.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(4414), "");
				
				// The raw number from ExtractEntrustNo is replaced by its formatted form before it
				// is copied into the pending record. The caller and the local record therefore
				// carry the same formatted number.
				res.EntrustNo = FormatMessage(res.EntrustNo, request.ExchangeType);

				// The record starts with the whole ordered amount still outstanding and IsUpdate
				// false. Later updates are expected to overwrite these values.
				var entrust = new EntrustQryResponse
				{
					InitDate = res.InitDate,
					EntrustNo = res.EntrustNo,
					ExchangeType = request.ExchangeType,
					StockCode = request.StockCode,
					FundAccount = request.FundAccount,
					BatchNo = request.BatchNo,
					EntrustBS = request.EntrustBs,
					EntrustAmount = request.EntrustAmount,
					EntrustingAmount = request.EntrustAmount,
					EntrustPrice = request.EntrustPrice,
					EntrustStatus = '0',
					EntrustType = '0',
					EntrustTime = res.EntrustTime,
					EntrustProp = request.EntrustProp,
					QuoteNo = request.QuoteNo,
					IsUpdate = false,
					AccountCode = request.AccountCode,
					EntrustNoPrefix = res.EntrustNoPrefix
				};
				// A null account code is stored as empty, so the local record never holds null
				// here.
				if (string.IsNullOrEmpty(entrust.AccountCode))
				{
					entrust.AccountCode = string.Empty;
				}
				// The true argument is passed for every accepted order, and this call runs inside
				// the unpack handler, before Call completes.
				UfxCallback.HandleEntrustReply(entrust, true);
			};
			
			ufx.ExceptionHandler = ex =>
			{
				reply.SetError(ex.Message);
			};
			await ufx.Call();
			return reply;
		}

		#endregion EntrustStock
		#endregion
	}
}
