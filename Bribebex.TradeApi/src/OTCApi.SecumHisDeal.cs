/*
 * Sends three queries to a remote service through UfxFunction and turns the replies into Reply
 * objects. Each method makes a UfxFunction for SysNodeId with a function number and three
 * callbacks: PackerHandler declares the request fields and then adds their values, UnPackerHandler
 * reads the response rows into the reply, and ExceptionHandler records the exception message
 * through SetError. The method awaits Call and then returns the reply, so callers check HasError
 * rather than catching exceptions. The history query repeats the call page by page and passes the
 * last row's position string forward as a cursor.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
		/// <summary>
		/// 查询历史成交信息
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<SecumHisDealInfoQryResponse>> QuerySecumHisDealInfo(SecumHisDealInfoQryRequest request)
		{
			var reply = new Reply<SecumHisDealInfoQryResponse>();

			// Page-size threshold, floored at 1 so a zero or negative QueryRequestNum still counts
			// as one row per page. It starts at the threshold so the loop runs at least once.
			int count = Math.Max(1, request.QueryRequestNum);
			// Paging cursor shared by both lambdas of every page. The unpacker overwrites it and
			// the next page's packer reads it.
			var positionStr = "";
			// Keeps paging while no error has been set and the last page came back full. With
			// QueryRequestNum = 50, a page of 50 rows loops again from the last row's position,
			// and a page of 12 ends the loop. With QueryRequestNum = 0 the threshold is 1, so
			// paging goes on until a page returns no rows.
			while (reply.HasError == false && count >= Math.Max(1, request.QueryRequestNum))
			{
				// Reset before each call so count holds only the rows of the page about to be
				// read.
				count = 0;

				// A new UfxFunction is built for each page. Its packer reads positionStr when it
				// runs, so it picks up the cursor left by the previous page.
				await new UfxFunction(this.SysNodeId)
				{
					FunctionNo = 362951,
					PackerHandler = (packer) =>
					{
						// Fields here are declared by name with two extra numeric arguments,
						// unlike the TradeApiField ids used by the other two queries.
						packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
						packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("op_branch_no", T2PackerFieldType.LongInt, 16000000, 4);
						packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("begindate", T2PackerFieldType.LongInt, 16000000, 4);
						packer.AddField("enddate", T2PackerFieldType.LongInt, 16000000, 4);
						packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("query_request_num", T2PackerFieldType.LongInt, 16000000, 4);
						// Values are added in the same order as the fields declared above. Keep
						// both lists aligned when adding or removing a field.
						packer.AddValue(request.OpEntrustWay);
						packer.AddValue(request.OpStation);
						packer.AddValue(request.BranchNo);
						packer.AddValue(request.ClientId);
						packer.AddValue(request.FundAccount);
						packer.AddValue(request.Password);
						packer.AddValue(request.UserToken);
						packer.AddValue(request.ClientGuid);
						packer.AddValue(request.ClientInfo);
						packer.AddValue(request.ClientIP);
						packer.AddValue(request.ClientMAC);
						packer.AddValue(request.AccountCode);
						packer.AddValue(request.AssetNo);
						packer.AddValue(request.BeginDate);
						packer.AddValue(request.EndDate);
						// The position string of the previous page's last row; empty on the first
						// call.
						packer.AddValue(positionStr);
						// The raw request value is sent here, not the floored count threshold.
						packer.AddValue(request.QueryRequestNum);
					},
					UnPackerHandler = (unpacker) =>
					{
						// The same reply is used on every page, so rows from all pages collect in
						// one Result.
						var result = reply.Result;

						while (unpacker.IsEOF == false)
						{
							var data = new SecumHisDealInfoQryResponse()
							{
								InitDate = unpacker.GetInt((int)TradeApiField.INIT_DATE),
								AllotNo = unpacker.GetStr((int)TradeApiField.ALLOT_NO),
								BusinessFlag = unpacker.GetInt((int)TradeApiField.BUSINESS_FLAG),
								BusinessName = unpacker.GetStr((int)TradeApiField.BUSINESS_NAME),
								EntrustBalance = unpacker.GetDouble((int)TradeApiField.ENTRUST_BALANCE),
								EntrustAmount = unpacker.GetInt((int)TradeApiField.ENTRUST_AMOUNT),
								EntrustDate = unpacker.GetInt((int)TradeApiField.ENTRUST_DATE),
								BusinessBalance = unpacker.GetDouble((int)TradeApiField.BUSINESS_BALANCE),
								BusinessAmount = unpacker.GetInt((int)TradeApiField.BUSINESS_AMOUNT),
								BusinessPrice = unpacker.GetDouble((int)TradeApiField.BUSINESS_PRICE),
								SwitchProdCode = unpacker.GetStr((int)TradeApiField.SWITCH_PROD_CODE),
								SecumAccount = unpacker.GetStr((int)TradeApiField.SECUM_ACCOUNT),
								TransAccount = unpacker.GetStr((int)TradeApiField.TRANS_ACCOUNT),
								ProdtaNo = unpacker.GetStr((int)TradeApiField.PRODTA_NO),
								ProdCode = unpacker.GetStr((int)TradeApiField.PROD_CODE),
								ProdName = unpacker.GetStr((int)TradeApiField.PROD_NAME),
								FareSx = unpacker.GetDouble((int)TradeApiField.FARE_SX),
								TaFare = unpacker.GetDouble((int)TradeApiField.TA_FARE),
								Fare1 = unpacker.GetDouble((int)TradeApiField.FARE1),
								PositionStr = unpacker.GetStr((int)TradeApiField.POSITION_STR),
								SwitchBalance = unpacker.GetDouble((int)TradeApiField.SWITCH_BALANCE),
								SwitchNav = unpacker.GetDouble((int)TradeApiField.SWITCH_NAV),
								ProdEntrustsrcType = unpacker.GetChar((int)TradeApiField.PROD_ENTRUSTSRC_TYPE, '\0'),
								RelationNo = unpacker.GetStr((int)TradeApiField.RELATION_NO, ""),
							};

							// Computed from two values already read from the row, so it has to
							// follow the initializer.
							data.SwitchBusinessFlag = ResolveLabel(data.BusinessFlag, data.ProdEntrustsrcType);

							// Overwritten for every row, so after the page it holds the last row's
							// position, the cursor for the next call.
							positionStr = data.PositionStr;

							result.Add(data);

							unpacker.Next();
							// Counts only rows added on this page. The while condition above
							// compares this count with the threshold.
							count++;
						}
					},
					ExceptionHandler = (ex) =>
					{
						// Setting the error also ends the paging loop through its HasError check.
						reply.SetError(ex.Message);
					},
				}.Call();
			}

			return reply;
		}

		/// <summary>
		/// 获取产品适当性信息
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<ExtProdEligInfoGetResponse>> GetExtProdEligInfo(ExtProdEligInfoGetRequest request)
		{
			// Single-result query: the response object is filled in place rather than added to a
			// list.
			var reply = new Reply<ExtProdEligInfoGetResponse>();

			await new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362952,
				PackerHandler = (packer) =>
				{
					// Fields use TradeApiField ids. BRANCH_NO is declared as Int here, while the
					// history query declares it as LongInt.
					packer.AddField((int)TradeApiField.OP_ENTRUST_WAY, T2PackerFieldType.Char);
					packer.AddField((int)TradeApiField.OP_STATION, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.BRANCH_NO, T2PackerFieldType.Int);
					packer.AddField((int)TradeApiField.CLIENT_ID, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.FUND_ACCOUNT, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.PASSWORD, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.USER_TOKEN, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.CLIENT_GUID, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.CLIENT_INFO, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.CLIENT_IP, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.CLIENT_MAC, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.ACCOUNT_CODE, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.ASSET_NO, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.PRODTA_NO, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.PROD_CODE, T2PackerFieldType.String);

					// Values follow the same order as the fields declared above, one for one.
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
					packer.AddValue(request.ProdtaNo);
					packer.AddValue(request.ProdCode);
				},
				UnPackerHandler = (unpacker) =>
				{
					// Reads one row's fields into reply.Response. There is no EOF loop, so only
					// the current row is read.
					var data = reply.Response;

					data.CorpRiskLevel = unpacker.GetInt((int)TradeApiField.CORP_RISK_LEVEL);
					data.ProdriskLevel = unpacker.GetInt((int)TradeApiField.PRODRISK_LEVEL);
					data.RiskMatchStr = unpacker.GetStr((int)TradeApiField.RISK_MATCH_STR);
					data.ProfFlag = unpacker.GetChar((int)TradeApiField.PROF_FLAG);
					data.ProfBeginDate = unpacker.GetInt((int)TradeApiField.PROF_BEGIN_DATE);
					data.ProfEndDate = unpacker.GetInt((int)TradeApiField.PROF_END_DATE);
					data.AssetBalance = unpacker.GetDouble((int)TradeApiField.ASSET_BALANCE);
					data.SpsurveyFlag = unpacker.GetChar((int)TradeApiField.SPSURVEY_FLAG);
					data.NominalHoldFlag = unpacker.GetChar((int)TradeApiField.NOMINAL_HOLD_FLAG);
					data.ProdriskFlag = unpacker.GetChar((int)TradeApiField.PRODRISK_FLAG);
					data.EnableFlag = unpacker.GetChar((int)TradeApiField.ENABLE_FLAG);
					data.ForceRiskMatchflag = unpacker.GetChar((int)TradeApiField.FORCE_RISK_MATCHFLAG);
					data.TariskLevel = unpacker.GetStr((int)TradeApiField.TARISK_LEVEL);
					data.BankRiskLevel = unpacker.GetInt((int)TradeApiField.BANK_RISK_LEVEL);
				},
				ExceptionHandler = (ex) =>
				{
					// The message goes into the reply and is not rethrown, so the awaited call
					// still returns normally.
					reply.SetError(ex.Message);
				},
			}.Call();

			// Returned whether or not an error was set. Callers must check HasError before
			// trusting Response.
			return reply;
		}

		/// <summary>
		/// 超级转换关系查询
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<ExtProdSuperTransRelaQryResponse>> QueryExtProdSuperTransRela(ExtProdSuperTransRelaQryRequest request)
		{
			// Unlike the history query, this makes a single call with no paging, so every row must
			// come back in one response.
			var reply = new Reply<ExtProdSuperTransRelaQryResponse>();

			await new UfxFunction(this.SysNodeId)
			{
				FunctionNo = 362953,
				PackerHandler = (packer) =>
				{
					packer.AddField((int)TradeApiField.OP_ENTRUST_WAY, T2PackerFieldType.Char);
					packer.AddField((int)TradeApiField.OP_STATION, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.BRANCH_NO, T2PackerFieldType.Int);
					packer.AddField((int)TradeApiField.CLIENT_ID, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.FUND_ACCOUNT, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.PASSWORD, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.USER_TOKEN, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.CLIENT_GUID, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.CLIENT_INFO, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.CLIENT_IP, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.CLIENT_MAC, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.ACCOUNT_CODE, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.ASSET_NO, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.PRODTA_NO, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.PROD_CODE, T2PackerFieldType.String);
					// The three switch fields extend the product fields of the eligibility query
					// with the target product and the switch mode.
					packer.AddField((int)TradeApiField.SWITCH_PRODTA_NO, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.SWITCH_PROD_CODE, T2PackerFieldType.String);
					packer.AddField((int)TradeApiField.SUPER_SWITCH_MODE, T2PackerFieldType.Char);

					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
					packer.AddValue(request.ProdtaNo);
					packer.AddValue(request.ProdCode);
					packer.AddValue(request.SwitchProdtaNo);
					packer.AddValue(request.SwitchProdCode);
					packer.AddValue(request.SuperSwitchMode);
				},
				UnPackerHandler = (unpacker) =>
				{
					// Each returned row becomes one entry in Result, in the order the unpacker
					// yields them.
					var result = reply.Result;

					// An empty response leaves Result with no entries, and the reply carries no
					// error.
					while (unpacker.IsEOF == false)
					{
						var data = new ExtProdSuperTransRelaQryResponse()
						{
							ProdtaNo = unpacker.GetStr((int)TradeApiField.PRODTA_NO, ""),
							ProdCode = unpacker.GetStr((int)TradeApiField.PROD_CODE, ""),
							SwitchProdtaNo = unpacker.GetStr((int)TradeApiField.SWITCH_PRODTA_NO, ""),
							SwitchProdCode = unpacker.GetStr((int)TradeApiField.SWITCH_PROD_CODE, ""),
							SuperSwitchMode = unpacker.GetChar((int)TradeApiField.SUPER_SWITCH_MODE, '\0'),
							ConvertStatus = unpacker.GetChar((int)TradeApiField.CONVERT_STATUS, '\0'),
						};

						result.Add(data);

						// Moves to the next row. Without this call IsEOF would never become true
						// and the loop would not end.
						unpacker.Next();
					}
				},
				ExceptionHandler = (ex) =>
				{
					reply.SetError(ex.Message);
				},
			}.Call();

			// Returned after Call completes, with Result filled or with the error text from
			// ExceptionHandler.
			return reply;
		}

    }
}
