/*
 * Wraps three RefLend back-end functions: reading an enable amount, listing compacts page by page,
 * and sending an extension request. Each method builds a UfxFunction for SysNodeId with its own
 * FunctionNo, and gives it three handlers. The packer handler declares fields and then supplies
 * values, the unpacker handler copies returned rows into a Reply, and the exception handler stores
 * the exception message as the reply's error. Every method resolves the stock account from the
 * request's ExchangeType before the call. A reply is returned even after a failure, so callers
 * must check HasError.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		/// <summary>
		/// Makes one call to function 362982 and returns a reply whose EnableAmount comes from the
		/// result rows.
		/// </summary>
		public async Task<Reply<RefLendAmountResponse>> QueryRefLendAmount(RefLendAmountQryRequest request)
		{
			var reply = (new Reply<RefLendAmountResponse>());
			// Resolved once, before the call is built, so the packer closure only reads an
			// existing local.
			var stockAccount = GetStockAccount(request.ExchangeType);
			await new UfxFunction(SysNodeId)
			{
				FunctionNo = 362982,
				PackerHandler = packer =>
				{
					// All fields are declared first and the values follow in the same order,
					// because the packer pairs them by position. Moving or adding a field means
					// moving or adding its AddValue at the matching place.
					packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);// 委托方式
					packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);// 站点地址
					packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);// 分支机构
					packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);// 客户代码
					packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);// 用户令牌
					packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);// 资产属性
					packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);// 资金账户
					packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);// password
					packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.STRING, 16000000, 4);// 股东代码
					packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);// 市场代码
					packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.STRING, 16000000, 4);// 证券代码
					packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);// 客户指纹
					packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);// 客户端来源URL
					packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);// 客户端IP
					packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);// 客户端MAC
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.AssetProp);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					// The account resolved from ExchangeType fills the slot declared for field
					// 4210.
					packer.AddValue(stockAccount);
					packer.AddValue(request.ExchangeType);
					packer.AddValue(request.StockCode);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
				},
				UnPackerHandler = unpacker =>
				{
					// Each row overwrites EnableAmount, so with several rows the last one wins.
					// With no rows the value is never set by this handler.
					while (!unpacker.IsEOF)
					{
						reply.Response.EnableAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(6768));
						unpacker.Next();
					}
				},
				ExceptionHandler = ex =>
				{
					// A failed call does not throw out of this method; it only marks the reply as
					// an error, and the reply is still returned below.
					reply.SetError(ex.Message);
				}
			}.Call();

			return reply;
		}
		
		/// <summary>
		/// Calls function 362981 repeatedly, feeding each page's last position string into the next
		/// request, and gathers every row of every page into one reply.
		/// </summary>
		public async Task<Reply<RefLendCompactQryResponse>> QueryRefLendCompact(RefLendCompactQryRequest request)
		{
		    // Starts as '1', and the row read falls back to '1' when the flag field is absent, so
		    // a missing flag never ends paging by itself.
		    var pageFlag = '1';
		    var reply = (new Reply<RefLendCompactQryResponse>());
		    // This initial value is replaced at the start of each round; only the per-page row
		    // count matters to the loop test.
		    var count = request.QueryRequestNum;
		    var stockAccount = GetStockAccount(request.ExchangeType);
		    // An empty position string requests the first page. Afterwards it holds the
		    // PositionStr of the last row received.
		    var positionStr = "";
		    do
		    {
		        // Reset per round so the loop test sees only the rows of the latest page, not the
		        // running total.
		        count = 0;
		        await new UfxFunction(SysNodeId)
		        {
		            FunctionNo = 362981,
		            PackerHandler = packer =>
		            {
		                packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);// 委托方式
		                packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);// 站点地址
		                packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);// 分支机构
		                packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);// 客户代码
		                packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);// 资金账户
		                packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);// password
		                packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);// 用户令牌
		                packer.AddField(FieldNameTable.FieldNames.Get(3536), T2PackerFieldType.STRING, 16000000, 4);// 定位串
		                packer.AddField(FieldNameTable.FieldNames.Get(6116), T2PackerFieldType.INT, 16000000, 4);// 查询记录数
		                packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);// 客户指纹
		                packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);// 客户端来源URL
		                packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);// 客户端IP
		                packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);// 客户端MAC
		                packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.STRING, 16000000, 4);// 股东代码
		                packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);// 市场代码

		                packer.AddValue(request.OpEntrustWay);
		                packer.AddValue(request.OpStation);
		                packer.AddValue(request.BranchNo);
		                packer.AddValue(request.ClientId);
		                packer.AddValue(request.FundAccount);
		                packer.AddValue(request.Password);
		                packer.AddValue(request.UserToken);
		                // Read when the packer runs at each Call, so every page request carries
		                // the position left by the previous page.
		                packer.AddValue(positionStr);
		                // The requested page size is sent unchanged on every round and is also the
		                // threshold for fetching another page.
		                packer.AddValue(request.QueryRequestNum);
		                packer.AddValue(request.ClientGuid);
		                packer.AddValue(request.ClientInfo);
		                packer.AddValue(request.ClientIP);
		                packer.AddValue(request.ClientMAC);
		                packer.AddValue(stockAccount);
		                packer.AddValue(request.ExchangeType);
		            },
		            UnPackerHandler = unpacker =>
		            {
		                while (!unpacker.IsEOF)
		                {
		                    // Read for every row; the value from the page's last row is the one
		                    // the loop condition checks.
		                    pageFlag = unpacker.GetChar(FieldNameTable.FieldNames.Get(17582), '1');
		                    var item = new RefLendCompactQryResponse
		                    {
		                        ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.Get(1002)),
		                        FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(1032), request.FundAccount),
		                        StockAccount = unpacker.GetStr(FieldNameTable.FieldNames.Get(4210)),
		                        StockCode = unpacker.GetStr(FieldNameTable.FieldNames.Get(1712)),
		                        StockName = unpacker.GetStr(FieldNameTable.FieldNames.Get(1736)),
		                        PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.Get(3536)),
		                        StockType = unpacker.GetStr(FieldNameTable.FieldNames.Get(1760)),
		                        RefTerm = unpacker.GetInt(FieldNameTable.FieldNames.Get(51804)),
		                        RefType = unpacker.GetChar(FieldNameTable.FieldNames.Get(52214)),
		                        CompactAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(22960)),
		                        CompactBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(10658)),
		                        CreateDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(2532)),
		                        RefcompactStatus = unpacker.GetChar(FieldNameTable.FieldNames.Get(52304)),
		                        ReturnAmount = unpacker.GetInt(FieldNameTable.FieldNames.Get(10854)),
		                        ReturnBalance = unpacker.GetDouble(FieldNameTable.FieldNames.Get(52342)),
		                        Remark = unpacker.GetStr(FieldNameTable.FieldNames.Get(3612)),
		                        AgreementId = unpacker.GetStr(FieldNameTable.FieldNames.Get(14300)),
		                        CbpconferId = unpacker.GetStr(FieldNameTable.FieldNames.Get(11486)),
		                        CompactId = unpacker.GetStr(FieldNameTable.FieldNames.Get(10052)),
		                        CsfcCompactId = unpacker.GetStr(FieldNameTable.FieldNames.Get(52434)),
		                        EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(346)),
		                        OppcsfcCompactId = unpacker.GetStr(FieldNameTable.FieldNames.Get(52468)),
		                        OrigCompactId = unpacker.GetStr(FieldNameTable.FieldNames.Get(52508)),
		                        PostponeStatus = unpacker.GetChar(FieldNameTable.FieldNames.Get(52542)),
		                        PreendStatus = unpacker.GetChar(FieldNameTable.FieldNames.Get(52576)),
		                        PreInterest = unpacker.GetDouble(FieldNameTable.FieldNames.Get(10692)),
		                        ValidDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(8832)),
		                        RefbaseRate = unpacker.GetDouble(FieldNameTable.FieldNames.Get(51852)),
		                        OpenDate = unpacker.GetInt(FieldNameTable.FieldNames.Get(13256)),
		                    };
		                    // Advances the paging cursor, so the next request resumes after this
		                    // row.
		                    positionStr = item.PositionStr;
		                    // Result is never cleared between rounds, so it accumulates rows
		                    // across all pages.
		                    reply.Result.Add(item);
		                    unpacker.Next();
		                    count++;
		                }
		            },
		            ExceptionHandler = ex =>
		            {
		                reply.SetError(ex.Message);
		            }
		        }.Call();
		    } while ((string.IsNullOrEmpty(positionStr)==false && pageFlag == '1' && count>=Math.Max(1, request.QueryRequestNum)) && reply.HasError == false);
		    return reply;
		}

		/// <summary>
		/// Sends one extension request through function 362984 and returns the entrust number from
		/// the answer.
		/// </summary>
		public async Task<Reply<RefExtConfirmResponse>> ExtendRefLendCompact(RefExtConfirmRequest request)
		{
            var reply = new Reply<RefExtConfirmResponse>();
            var stockAccount = GetStockAccount(request.ExchangeType);
			await new UfxFunction(SysNodeId)
			{
				FunctionNo = 362984,
				PackerHandler = packer =>
				{
					// As in the other calls, values below are added in exactly this field order,
					// because pairing is positional.
					packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);// 委托方式
					packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);// 站点地址
					packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);// 分支机构
					packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);// 客户代码
					packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);// 资金账户
					packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);// password
					packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);// 用户令牌
					packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);// 客户指纹
					packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);// 客户端来源URL
					packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);// 客户端IP
					packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);// 客户端MAC
					packer.AddField(FieldNameTable.FieldNames.Get(52468), T2PackerFieldType.STRING, 16000000, 4);// 对方证金合约编号
					packer.AddField(FieldNameTable.FieldNames.Get(10052), T2PackerFieldType.STRING, 16000000, 4);// 合同编号
					packer.AddField(FieldNameTable.FieldNames.Get(11486), T2PackerFieldType.STRING, 16000000, 4);// 约定编号
					packer.AddField(FieldNameTable.FieldNames.Get(51852), T2PackerFieldType.STRING, 16000000, 4);// 融券基准利率
					packer.AddField(FieldNameTable.FieldNames.Get(51804), T2PackerFieldType.STRING, 16000000, 4);// 融券期限
					packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);// 市场代码
					packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.STRING, 16000000, 4);// 股东代码
					packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.STRING, 16000000, 4);// 委托数量
					packer.AddField(FieldNameTable.FieldNames.Get(13256), T2PackerFieldType.STRING, 16000000, 4);// 开仓日期

					// The value sequence mirrors the field list one to one, ending with the stock
					// account, entrust amount and open date.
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
					packer.AddValue(request.OppcsfcCompactId);
					packer.AddValue(request.CompactId);
					packer.AddValue(request.CbpconferId);
					packer.AddValue(request.RefbaseRate);
					packer.AddValue(request.RefTerm);
					packer.AddValue(request.ExchangeType);
					packer.AddValue(stockAccount);
					packer.AddValue(request.EntrustAmount);
					packer.AddValue(request.OpenDate);
				},
				UnPackerHandler = unpacker =>
				{
					// Reads EntrustNo only when no error has been recorded yet. There is no loop
					// or Next, so only the current (first) row is read.
					if (!reply.HasError)
					{
						reply.Response.EntrustNo = unpacker.GetStr(FieldNameTable.FieldNames.Get(346));
					}
				},
				ExceptionHandler = ex =>
				{
					reply.SetError(ex.Message);
				}
			}.Call();
            // Returned whether the call succeeded or failed; on failure only the error set by the
            // exception handler is meaningful.
            return reply;
		}
	}
}
