/*
 * Queries share entrusts through two UFX functions, 362949 for current entrusts and 362950 for
 * historical ones, and collects the rows of every page into one Reply. Both methods page the same
 * way. Each call packs the request fields plus a position string. The unpack handler maps rows
 * into response objects, counts them and keeps the last row's position string, and the loop calls
 * again while a full page came back. The position string and row counter are locals captured by
 * the handler lambdas, so each call updates what the next loop test and the next request read.
 * Call failures are recorded through SetError, and the loop checks HasError before each further
 * page.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using TORREBEX.Communication;
using System.Threading.Tasks;


namespace Bribebex.TradeApi
{
	/// <summary>
	/// 封闭基金交易接口
	/// </summary>
	public partial class OTCApi : IOTCApi, ITradeApi
	{
		#region 份额委托查询
		/// <summary>
		///  份额委托查询
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<SecumEntrustQryResponse>> QuerySecumEntrust(SecumEntrustQryRequest request)
		{
			var reply = new Reply<SecumEntrustQryResponse>();

			// Starting the counter at the page size makes the loop run at least once.
			// With a QueryRequestNum of zero or less, any page with rows meets the test and an
			// empty page ends the loop.
			int iQueryRequestNum = Math.Max(1, request.QueryRequestNum);

			// Empty on the first request; each later request carries the last row's position
			// string from the page before.
			string positionStr = "";

			while (!reply.HasError && iQueryRequestNum >= Math.Max(1, request.QueryRequestNum))
			{
				// Reset before each call so the counter holds only this page's rows: with a page
				// size of 50, a page of 50 rows keeps the loop going and a page of 12 ends it.
				iQueryRequestNum = 0;

				// The loop relies on the handlers below having updated positionStr and
				// iQueryRequestNum by the time this awaited call completes.
				await new UfxFunction(this.SysNodeId)
				{
					FunctionNo = 362949,

					PackerHandler = packer =>
					{
						// The AddValue calls below must follow exactly this field order, 17 fields
						// to 17 values, so adding a field means adding its value at the same
						// position.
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
						packer.AddField("initdate", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("enddate", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("query_request_num", T2PackerFieldType.String, 16000000, 4);

						packer.AddValue(request.OpEntrustWay);
						packer.AddValue(request.OpStation);
						packer.AddValue(request.BranchNo);
						packer.AddValue(request.ClientId);
						packer.AddValue(request.FundAccount);
						packer.AddValue("");//password无需输入
						packer.AddValue(request.UserToken);
						packer.AddValue(request.ClientGuid);
						packer.AddValue(request.ClientInfo);
						packer.AddValue(request.ClientIP);
						packer.AddValue(request.ClientMAC);
						packer.AddValue(request.AccountCode);
						packer.AddValue(request.AssetNo);
						// request.BeginDate fills the field named initdate here, while the history
						// query sends it as begindate.
						packer.AddValue(request.BeginDate);
						packer.AddValue(request.EndDate);
						packer.AddValue(positionStr);
						// The unclamped request value is sent as the page size, while the loop
						// test uses at least 1.
						packer.AddValue(request.QueryRequestNum);
					},
					UnPackerHandler = unpacker =>
					{
						// Rows from every page are appended to this same collection, so after the
						// loop reply.Result holds all pages in arrival order.
						var list = reply.Result;

						while (!unpacker.IsEOF)
						{
							var item = new SecumEntrustQryResponse()
							{
								ProdtaNo = unpacker.GetStr("prodta_no"),        //TA编号
								SecumAccount = unpacker.GetStr("secum_account"),      //份额账户
								AllotNo = unpacker.GetStr("allotno"),            //配号
								ProdCode = unpacker.GetStr("prod_code"),          //产品代码
								ProdName = unpacker.GetStr("prod_name"),          //产品名字
								BusinessFlag = unpacker.GetInt("business_flag"),       //业务类型
								InitDate = unpacker.GetInt("initdate"),          //初始日期
								EntrustTime = unpacker.GetInt("entrust_time"),      //委托时间
								EntrustBalance = unpacker.GetDouble("entrust_balance"),  //委托金额
								EntrustAmount = unpacker.GetInt("entrust_amount"),   //委托数量
								EntrustPrice = unpacker.GetDouble("entrust_price"),    //委托价格
								EntrustNo = unpacker.GetInt("entrust_no"),         //委托号
								SwitchProdCode = unpacker.GetStr("switch_prod_code"),  //转换对应产品代码
								TransAccount = unpacker.GetStr("trans_account"),     //交易账户
								BusinessName = unpacker.GetStr("business_name"),     //业务名称
								PositionStr = unpacker.GetStr("position_str"),      //定位串
								EntrustName = unpacker.GetStr("entrust_name"),      //委托名称
								SwitchProdName = unpacker.GetStr("switch_prod_name"),  //转换对应产品名称
								ProdEntrustsrcType = unpacker.GetChar("prod_entrustsrc_type"), //场内/场外
								RelationNo = unpacker.GetStr("relation_no", "")
							};

							// SwitchBusinessFlag is derived by ResolveLabel from the business flag
							// and the source type char read just above.
							item.SwitchBusinessFlag = ResolveLabel(item.BusinessFlag, item.ProdEntrustsrcType);

							// "O".Contains on a one-character string is true only for 'O', so
							// Remark is read only for flag 44024 with type 'O'. A remark "场外基金申购"
							// becomes "场外定投申购", and "场内基金" is removed; other rows get no Remark
							// assigned here.
							if (item.BusinessFlag == 44024 && "O".Contains(item.ProdEntrustsrcType.ToString()))
							{
								item.Remark = unpacker.GetStr("remark")
								   .Replace("场内基金", "").Replace("场外基金", "场外定投");
							}

							// Overwritten for each row, so after the page only the last row's
							// string remains and becomes the cursor for the next request.
							positionStr = item.PositionStr;

							list.Add(item);

							// Must follow reading the row's fields; without it IsEOF never changes
							// and the inner loop would not end.
							unpacker.Next();

							// Counted per row so the while test can tell a full page from a short
							// one.
							++iQueryRequestNum;
						}
					},


					ExceptionHandler = ex =>
						{
							// The outer while test checks HasError before any further page; rows
							// already added to reply.Result are not removed here.
							reply.SetError(ex.Message);
						},
				}.Call();
			}

			// Holds the rows of all pages fetched, plus any error message set by a failed call.
			return reply;
		}
		#endregion

		#region 份额历史委托查询
		/// <summary>
		///  份额历史委托查询
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public async Task<Reply<SecumHisEntrustQryResponse>> QuerySecumHisEntrust(SecumHisEntrustQryRequest request)
		{
			var reply = new Reply<SecumHisEntrustQryResponse>();

			// Same paging rule as QuerySecumEntrust: starting at the page size forces at least one
			// call, and paging continues only while a page fills it.
			int iQueryRequestNum = Math.Max(1, request.QueryRequestNum);

			string positionStr = "";

			while (!reply.HasError && iQueryRequestNum >= Math.Max(1, request.QueryRequestNum))
			{
				iQueryRequestNum = 0;

				await new UfxFunction(this.SysNodeId)
				{
					FunctionNo = 362950,

					PackerHandler = packer =>
					{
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
						// Here the dates and query_request_num are declared LongInt, where the
						// current-entrust query declares them as String.
						packer.AddField("begindate", T2PackerFieldType.LongInt, 16000000, 4);
						packer.AddField("enddate", T2PackerFieldType.LongInt, 16000000, 4);
						packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
						packer.AddField("query_request_num", T2PackerFieldType.LongInt, 16000000, 4);

						packer.AddValue(request.OpEntrustWay);
						packer.AddValue(request.OpStation);
						packer.AddValue(request.BranchNo);
						packer.AddValue(request.ClientId);
						packer.AddValue(request.FundAccount);
						// Unlike the current-entrust query, which sends an empty password, this
						// one passes request.Password.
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
						packer.AddValue(positionStr);
						packer.AddValue(request.QueryRequestNum);
					},

					UnPackerHandler = unpacker =>
					{
						var list = reply.Result;
						while (!unpacker.IsEOF)
						{
							// Mapped like the current query, but with entrust_date in place of
							// initdate and entrust_time, RelationNo read without a second
							// argument, and no remark handling.
							var item = new SecumHisEntrustQryResponse()
							{
								ProdtaNo = unpacker.GetStr("prodta_no"),        //TA编号
								SecumAccount = unpacker.GetStr("secum_account"),   //份额账户
								TransAccount = unpacker.GetStr("trans_account"),   //交易账户
								AllotNo = unpacker.GetStr("allotno"),         //配号
								ProdCode = unpacker.GetStr("prod_code"),       //产品代码
								ProdName = unpacker.GetStr("prod_name"),       //产品名字
								BusinessFlag = unpacker.GetInt("business_flag"),    //业务类型
								EntrustDate = unpacker.GetInt("entrust_date"),     //委托日期
								EntrustBalance = unpacker.GetDouble("entrust_balance"),//委托金额
								EntrustAmount = unpacker.GetInt("entrust_amount"), //委托数量
								EntrustPrice = unpacker.GetDouble("entrust_price"), //委托价格	
								SwitchProdCode = unpacker.GetStr("switch_prod_code"),//转为产品代码	
								PositionStr = unpacker.GetStr("position_str"),   //定位串	
								EntrustNo = unpacker.GetInt("entrust_no"),      //委托号	
								BusinessName = unpacker.GetStr("business_name"),   //业务名称	
								EntrustName = unpacker.GetStr("entrust_name"),   //委托名称
								ProdEntrustsrcType = unpacker.GetChar("prod_entrustsrc_type"), //场内/场外
								RelationNo= unpacker.GetStr("relation_no")
							};

							item.SwitchBusinessFlag = ResolveLabel(item.BusinessFlag, item.ProdEntrustsrcType);

							// The last row's position string becomes the cursor for the next page
							// request.
							positionStr = item.PositionStr;

							list.Add(item);

							unpacker.Next();

							++iQueryRequestNum;
						}
					},

					ExceptionHandler = ex =>
					{
						// As in the current query, the recorded error ends paging at the next
						// while test.
						reply.SetError(ex.Message);
					},

				}.Call();
			}

			// Holds every page's rows gathered so far, plus any error set by a failed call.
			return reply;
		}
		#endregion

		#region 份额历史成交查询	
		#endregion
	}
}
