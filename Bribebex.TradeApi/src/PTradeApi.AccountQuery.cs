/*
 * Runs four account queries against the trade back end through UfxFunction, each bound to a fixed
 * function number and to the SysNodeId node. Every method creates one Reply, attaches handlers
 * that write into it, awaits function.Call() and returns that same Reply. Requests go out one of
 * two ways: as a UTF-8 JSON body on an ESB message when UfxCallback.MSApiModel is T3, or through a
 * T2 packer that runs HeaderPacker, declares the business fields, runs RequestPacker and then adds
 * the values in the same order. QueryStockAccount and QueryFundAccount set only the packer path.
 * Replies are read row by row until the unpacker reports end of data, and an exception becomes the
 * reply's error message, while QueryFundAccount repeats the call to page through its rows.
 */
#pragma warning disable 0164

using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

using TORREBEX.Communication;

using Bribebex.Core;
using Bribebex.Debug;

using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {                                
        /// <summary>
        /// Sends function 362603 and collects one AcquireMenuResponse per returned row. The mode
        /// check below runs once, while the handlers are set up, and assigns only the handler that
        /// fits the current MSApiModel, so the other one stays unset on this function object.
        /// </summary>
        public async Task<Reply<AcquireMenuResponse>> QueryAcquireMenu(AcquireMenuRequest request)
        {
            // Created before the handlers so the row and error lambdas can close over it. The same
            // object is returned after the call, holding whatever those lambdas added.
            Reply<AcquireMenuResponse> reply = new Reply<AcquireMenuResponse>();

            UfxFunction function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362603
            };

            // T3 mode sends a JSON body on an ESB message. Every other mode falls to the T2 packer
            // branch.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                // The lambda captures request and builds the body only when the function invokes
                // it, so it reads the request's values at that moment.
                function.ESBHandler = esbmsg =>
                {
                    StringBuilder builder = new StringBuilder();
                    // The JsonTextWriter writes into builder through a StringWriter. The text is
                    // read from builder only after WriteEndObject has closed the object and the
                    // using block has disposed the writer.
                    using (JsonWriter jw = new JsonTextWriter(new StringWriter(builder)))
                    {
                        jw.WriteStartObject();
                        // The body carries only five request fields, keyed partly by literal codes
                        // and partly by TSecuFieldName constants. The password, token and client
                        // details that the packer path adds are not part of it.
                        jw.WritePropertyName("100");
                        jw.WriteValue(request.FundAccount);
                        jw.WritePropertyName(TSecuFieldName.ASSET_PROP);
                        jw.WriteValue(request.AssetProp);
                        jw.WritePropertyName(TSecuFieldName.TERMINAL_TYPE);
                        jw.WriteValue(request.TerminalType);
                        jw.WritePropertyName("1002");
                        jw.WriteValue(request.ExchangeType);
                        jw.WritePropertyName(TSecuFieldName.BEGIN_EXCH_DATE);
                        jw.WriteValue(request.BeginExchDate);
                        jw.WriteEndObject();
                    }
                    // The JSON text is encoded to UTF-8 bytes to become the message body. After
                    // that, item 23 receives three strings at positions 0, 1 and 2, the same
                    // triple the exchange date query sets.
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(builder.ToString());
                    esbmsg.GetItem(23).SetString("24108", 0);
                    esbmsg.GetItem(23).SetString("24122", 1);
                    esbmsg.GetItem(23).SetString("24144", 2);
                };
            }
            else
            {
                function.PackerHandler = packer =>
                {
                    // Inside the handler the calls run in this order: HeaderPacker, the business
                    // AddField calls, RequestPacker, then the AddValue calls. Fifteen business
                    // fields are declared and fifteen values follow them, so adding or removing a
                    // field needs a matching change to the value list.
                    HeaderPacker(packer);
                    //业务参数
                    packer.AddField(TSecuFieldName.CLIENT_ID, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TSecuFieldName.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.TERMINAL_TYPE, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TSecuFieldName.FUND_ACCOUNT, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("100", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("110", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.TERMINAL_TYPE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.EXCHANGE_TYPE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.BEGIN_EXCH_DATE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.CONTENT_TYPE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.SYSTEM_ID, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.FORCEWARN, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.ERRORWARN, T2PackerFieldType.Char, 16000000, 4);

                    // The request header goes in after the field declarations and before the
                    // business values, as HeaderPacker declared it first.
                    RequestPacker(packer, request);
                    //业务数据
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.TerminalType);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.BeginExchDate);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                };
            }

            // Each row of the result set becomes one AcquireMenuResponse, and Next moves on to the
            // following row. When IsEOF is already true at the start, the loop adds nothing and
            // Result stays without rows, with no error set.
            function.UnPackerHandler = unpacker =>
            {                    
                while (!unpacker.IsEOF)
                {
                    // The menu fields under the names the SDK adapter's menu query reads them.
                    reply.Result.Add(new AcquireMenuResponse
                    {
                        MenuId = unpacker.GetStr("menu_id", ""),
                        MenuName = unpacker.GetStr("menu_name", ""),
                        MenuSite = unpacker.GetStr("menu_site", ""),
                        CustomFlag = unpacker.GetChar("rownum", '0'),
                        CompanyName = unpacker.GetStr(TSecuFieldName.COMPANY_NAME, ""),
                    });
                    unpacker.Next();
                }
            };
            // Only the exception's message is kept. Any rows added before the failure stay in
            // Result, because nothing here clears them.
            function.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };

            // The method returns only after the awaited call completes. The reply it returns is
            // the object the handlers above wrote into.
            await function.Call();

            return reply;
        }

        /// <summary>
        /// Follows the same flow as the menu query, using function 362604 and reading exchange
        /// type, finance type and init date for each row. Its T3 body keys the exchange type by
        /// TSecuFieldName.EXCHANGE_TYPE instead of a literal code. Several packer fields are
        /// declared as String here where the menu query declares Char.
        /// </summary>
        public async Task<Reply<ExchangeDateQryResponse>> QueryExchangeDate(ExchangeDateQryRequest request)
        {
            Reply<ExchangeDateQryResponse> reply = new Reply<ExchangeDateQryResponse>();

            UfxFunction function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362604
            };

            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                // The body has the same five-field shape and the same item 23 strings as the menu
                // query, so a change to one may need mirroring in the other.
                function.ESBHandler = esbmsg =>
                {
                    StringBuilder builder = new StringBuilder();
                    using (JsonWriter jw = new JsonTextWriter(new StringWriter(builder)))
                    {
                        jw.WriteStartObject();
                        jw.WritePropertyName("100");
                        jw.WriteValue(request.FundAccount);
                        jw.WritePropertyName(TSecuFieldName.ASSET_PROP);
                        jw.WriteValue(request.AssetProp);
                        jw.WritePropertyName(TSecuFieldName.TERMINAL_TYPE);
                        jw.WriteValue(request.TerminalType);
                        jw.WritePropertyName(TSecuFieldName.EXCHANGE_TYPE);
                        jw.WriteValue(request.ExchangeType);
                        jw.WritePropertyName(TSecuFieldName.BEGIN_EXCH_DATE);
                        jw.WriteValue(request.BeginExchDate);
                        jw.WriteEndObject();
                    }
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(builder.ToString());
                    esbmsg.GetItem(23).SetString("24108", 0);
                    esbmsg.GetItem(23).SetString("24122", 1);
                    esbmsg.GetItem(23).SetString("24144", 2);
                };
            }
            else
            {
                function.PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    //业务参数
                    packer.AddField(TSecuFieldName.CLIENT_ID, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.ASSET_PROP, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.TERMINAL_TYPE, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TSecuFieldName.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("100", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("110", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.TERMINAL_TYPE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.BEGIN_EXCH_DATE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.CONTENT_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.SYSTEM_ID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.FORCEWARN, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.ERRORWARN, T2PackerFieldType.String, 16000000, 4);

                    RequestPacker(packer, request);
                    //业务数据
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.TerminalType);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.BeginExchDate);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                };
            }

            function.UnPackerHandler = unpacker =>
            {                    
                while (!unpacker.IsEOF)
                {
                    // InitDate is read with GetInt and no second argument. The two text-typed
                    // reads pass '\0' and an empty string as their second argument.
                    reply.Result.Add(new ExchangeDateQryResponse
                    {
                        FinanceType = unpacker.GetChar(TSecuFieldName.FINANCE_TYPE, '\0'),
                        ExchangeType = unpacker.GetStr(TSecuFieldName.EXCHANGE_TYPE, ""),
                        InitDate = unpacker.GetInt(TSecuFieldName.INIT_DATE),
                    });
                    unpacker.Next();
                }
            };
            function.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };

            await function.Call();

            return reply;
        }

        /// <summary>
        /// Uses function 362817 with no MSApiModel check. The packer handler is set in the object
        /// initializer in every mode, and no ESB handler is ever assigned. The declared names and
        /// the added values line up one to one, thirteen each, from op_entrust_way through
        /// client_mac.
        /// </summary>
        public async Task<Reply<StockAccountQryResponse>> QueryStockAccount(StockAccountQryRequest request)
        {
            Reply<StockAccountQryResponse> reply = new Reply<StockAccountQryResponse>();

            UfxFunction function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362817,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    //业务参数
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TSecuFieldName.CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // RequestPacker sits between the declarations and the values, the same place
                    // it holds in the other queries.
                    RequestPacker(packer, request);
                    //业务数据
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {                    
                    while (!unpacker.IsEOF)
                    {
                        // ExchangeType and StockAccount are read with no second argument to
                        // GetStr. The other text fields pass an empty string, and the flag fields
                        // pass '\0'.
                        reply.Result.Add(new StockAccountQryResponse
                        {
                            ExchangeType = unpacker.GetStr(TSecuFieldName.EXCHANGE_TYPE),
                            StockAccount = unpacker.GetStr(TSecuFieldName.STOCK_ACCOUNT),
                            SeatNo = unpacker.GetStr(TSecuFieldName.SEAT_NO, ""),
                            HolderStatus = unpacker.GetChar(TSecuFieldName.HOLDER_STATUS, '\0'),
                            MainFlag = unpacker.GetChar(TSecuFieldName.MAIN_FLAG, '\0'),
                            HolderName = unpacker.GetStr(TSecuFieldName.HOLDER_NAME, ""),
                            IdNo = unpacker.GetStr(TSecuFieldName.ID_NO, ""),
                        });
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            };

            await function.Call();

            return reply;
        }

        /// <summary>
        /// Uses function 362701 and reads the result page by page. The packer sends positionStr and
        /// QueryRequestNum, and the unpacker writes each row's PositionStr back into positionStr,
        /// so every Call on the same function object continues from the last row read. The
        /// assignment to QueryRequestNum below changes the caller's request object too, and all
        /// pages accumulate in one reply.
        /// </summary>
        public async Task<Reply<FundAccountQryResponse>> QueryFundAccount(FundAccountQryRequest request)
        {			            
            Reply<FundAccountQryResponse> reply = new Reply<FundAccountQryResponse>();

            // Null for the first request. After each page it holds the position string of the last
            // row read.
            string positionStr = null;
            // This fixes the page size at 21 no matter what the caller passed. The loop below
            // compares the row count of each page with this value.
            request.QueryRequestNum = 20 + 1;

            // Running total of rows across all pages. The loop compares how much it grows on each
            // call with QueryRequestNum.
            int count = 0;

            UfxFunction function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362701,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    //业务参数
                    packer.AddField(TSecuFieldName.CLIENT_ID, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(TSecuFieldName.ASSET_PROP, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.TERMINAL_TYPE, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TSecuFieldName.FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("100", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("110", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.QUERY_REQUEST_NUM, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(TSecuFieldName.CONTENT_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.SYSTEM_ID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.FORCEWARN, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(TSecuFieldName.ERRORWARN, T2PackerFieldType.String, 16000000, 4);

                    RequestPacker(packer, request);
                    //业务数据
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The lambda reads positionStr when it runs, not when it was created, so each
                    // time the packer handler executes it sends the latest value set by the
                    // unpacker.
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {                    
                    while (!unpacker.IsEOF)
                    {
                        FundAccountQryResponse response = new FundAccountQryResponse
                        {
                            Account = unpacker.GetStr("100"),
                            FundCompanyCode = unpacker.GetStr(TSecuFieldName.FUND_COMPANY_CODE),
                            HolderName = unpacker.GetStr(TSecuFieldName.HOLDER_NAME),
                            StockAccount = unpacker.GetStr(TSecuFieldName.STOCK_ACCOUNT),
                            CompanyName = unpacker.GetStr(TSecuFieldName.COMPANY_NAME),
                            PositionStr = unpacker.GetStr(TSecuFieldName.POSITION_STR)
                        };

                        // Overwritten for every row, so only the last row of a page decides where
                        // the next request continues. A page with no rows leaves the previous
                        // value in place.
                        positionStr = response.PositionStr;
                        reply.Result.Add(response);
                        unpacker.Next();
                        // count is never reset between calls, so it matches the number of rows
                        // this method has added to reply.Result.
                        count++;
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            };

            // Pages are requested while each call returns a full page of QueryRequestNum rows
            // (21 with the value set above). A page with fewer rows is the last one, so a first
            // page of 5 rows ends the loop after one call.
            while (true)
            {
                // The snapshot taken before each call lets the difference give that page's rows
                // alone. For example, a first call returning 21 rows takes count from 0 to 21, and
                // since 21 is not below 21 another call follows. A second call returning 3 rows
                // takes count to 24, 3 is below 21, the loop exits, and the reply holds 24 rows.
                int previousCount = count;
                await function.Call();
                // A call that returns fewer rows than a full page ends the loop, which stops an
                // empty or exhausted result from being requested forever. A call that throws adds
                // no rows, so an error ends the loop too, with the error message already stored
                // in the reply.
                if (count - previousCount < request.QueryRequestNum)
                {
                    // Leaving the loop here returns every row gathered across the pages. An error
                    // on a later page comes back together with the rows from the earlier pages.
                    break;
                }
            }

            return reply;
        }
    }
}
