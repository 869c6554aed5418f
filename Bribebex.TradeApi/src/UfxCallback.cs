/*
 * Routes replies and errors from a T2 trading counter to static events. HandleReply takes the
 * reply bytes and a request number, removes the matching request bytes from Requests, unpacks
 * both, and dispatches on the function number. The chosen handler builds an EntrustResponse,
 * WithdrawResponse, SchemeOrderResponse or EntrustQryResponse and raises the matching event.
 * Order, cancel and scheme replies first go through CheckRiskReply, which applies the XC or normal
 * counter rules according to IsXCMode. A rejected reply goes to HandleErrorResponse instead, and
 * an accepted reply carrying a warning flag also raises OnRiskWarnResponse. All state is static,
 * so the mode flags, events and request table are shared process-wide.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace Bribebex.TradeApi
{
    public class UfxCallback
    {
        /// <summary>
        /// Holds each sent request's bytes by request number until its reply or error arrives.
        /// HandleReply and HandleErrorResponse both remove the entry. HandleReply unpacks the
        /// removed bytes to recover order fields that the reply does not carry. The concurrent
        /// dictionary lets adds and removes happen from different threads.
        /// </summary>
        public static ConcurrentDictionary<int, byte[]> Requests = new ConcurrentDictionary<int, byte[]>();
        /// <summary>
        /// 出错回调
        /// </summary>
        public static event OnErrorResponse OnErrorResponse;
        /// <summary>
        /// 合约委托回调
        /// </summary>
        public static event OnEntrustResponse OnEntrustResponse;
        /// <summary>
        /// 合约撤单回调
        /// </summary>
        public static event OnWithdrawResponse OnWithdrawResponse;
        /// <summary>
        /// 全局风险提示回调
        /// </summary>
        public static event OnRiskWarnResponse OnRiskWarnResponse;
        /// <summary>
        /// 查询委托结果回调
        /// </summary>
        public static event OnEntrustReply OnEntrustReply;
        /// <summary>
        /// 方案委托回调
        /// </summary>
        public static event OnSchemeEntrustResponse OnSchemeEntrustResponse;
        /// <summary>
        /// 委托查询
        /// </summary>
        public static event OnEntrustQryResponse OnEntrustQyrResponse;

        /// <summary>
        /// Chooses the counter's field names and risk rules in CheckRiskReply, GetEntrustNo and
        /// GetWithdrawNo. Being static, it governs every reply handled here, so it has to be set
        /// before replies come in.
        /// </summary>
        public static bool IsXCMode { get; set; }

        public static bool IsCloudUnityMode { get; set; }

        public static MSApiModel MSApiModel { get; set; }

        #region 回调触发

        /// <summary>
        /// 底层出错回调
        /// </summary>
        /// <param name="errId"></param>
        /// <param name="errMsg"></param>
        /// <param name="functionNo"></param>
        /// <param name="requestNum"></param>
        internal static void HandleErrorResponse(int errId, string errMsg, int functionNo, int requestNum)
        {
            // Subscribers see the error before the request entry is dropped. The removal does
            // nothing when HandleReply already took the entry, as it has when a rejected order,
            // cancel or scheme reply calls back here.
            OnErrorResponse?.Invoke(errId, errMsg, functionNo, requestNum);
            byte[] tempBytes;
            Requests.TryRemove(requestNum, out tempBytes);
        }
        /// <summary>
        /// 底层响应回调
        /// </summary>
        /// <param name="reply"></param>
        /// <param name="functionNo"></param>
        /// <param name="requestNum"></param>
        internal static void HandleReply(byte[] reply, int functionNo, int requestNum, Func<string, string, string> entrustKey = null)
        {
            byte[] request;
            // Removing first means the entry goes for any function number, including ones the
            // switch ignores; when no entry exists, request stays null.
            Requests.TryRemove(requestNum, out request);

            // requestUnpacker is built from the stored request bytes, which are missing when the request
            // number was never recorded or was already removed; it is null-checked before release
            // below, while replyUnpacker is always released.
            IT2UnPacker requestUnpacker = PTradeT2UnpackerTool.GetT2UnPacker(request);
            IT2UnPacker replyUnpacker = PTradeT2UnpackerTool.GetT2UnPacker(reply);

            // A function number not listed here raises no event; its reply is only unpacked and
            // then released.
            switch (functionNo)
            {
                case 338011:
                case 362200:
                case 362202:
                case 362203:
                case 362211:
                case 362213:
                case 362300:
                case 362302:
                case 362303:
                case 362400:
                case 362450:
                // This constant label must differ from every literal above, or the switch does not
                // compile.
                case OptionCoveredCoverTransferRequest.FunctionNo:
                    ProcessEntrustReply(requestUnpacker, replyUnpacker, functionNo, requestNum, entrustKey);
                    break;
                case 362201:
                case 362212:
                case 362214:
                case 362301:
                case 363018:
                    ProcessWithdrawReply(requestUnpacker, replyUnpacker, functionNo, requestNum);
                    break;
                case 5180999:
                    ProcessSchemeEntrustReply(requestUnpacker, replyUnpacker, functionNo, requestNum);
                    break;
                // Order query replies skip the risk check and use only the reply's fields.
                case 362800:
                    ProcessEntrustQryReply(requestUnpacker, replyUnpacker, functionNo, requestNum, entrustKey);
                    break;
            }

            // Release happens after the handler returns, and the handlers raise their events
            // synchronously, so all fields are copied out of the unpackers before they are freed.
            if (requestUnpacker != null)
            {
                PTradeT2UnpackerTool.ReleaseT2UnPacker(requestUnpacker);
            }
            PTradeT2UnpackerTool.ReleaseT2UnPacker(replyUnpacker);
        }

        /// <summary>
        /// 处理委托响应
        /// </summary>
        /// <param name="response"></param>
        internal static void HandleEntrustResponse(EntrustResponse response, int functionNo)
        {
            // Raised with request number 0, so subscribers cannot match this response to an entry
            // in Requests.
            OnEntrustResponse?.Invoke(response, functionNo, 0);
        }

        internal static void HandleEntrustReply(object reply, bool isSuccess = true)
        {
            // The reply is passed untyped, and isSuccess is true unless the caller says otherwise.
            OnEntrustReply?.Invoke(reply, isSuccess);
        }

        /// <summary>
        /// 处理风控提示
        /// </summary>
        /// <param name="warning"></param>
        internal static void HandleRiskWarnResponse(string warning, int functionNo)
        {
            // Request number 0 here as well. Both risk checks call this when a reply passes with
            // its warning flag set.
            OnRiskWarnResponse?.Invoke(warning, functionNo, 0);
        }

        private static void ProcessEntrustReply(IT2UnPacker unpacker, IT2UnPacker reply, int functionNo, int requestNum, Func<string, string, string> entrustKey)
        {
            // A rejected order raises OnErrorResponse only, never OnEntrustResponse. The error
            // number is the counter's, or 0 when the reply holds none.
            if (!CheckRiskReply(reply, functionNo, out var warning))
            {
                HandleErrorResponse(reply.GetInt(CommConstants.T2_Error_No, 0), warning, functionNo, requestNum);
                return;
            }
            var response = new EntrustResponse();
            response.BatchNo = reply.GetInt(CommConstants.T2_BatchNo, 0);
            response.InitDate = reply.GetInt(CommConstants.T2_InitDate, 0);
            // The default argument is evaluated even when the reply has the field. It formats the
            // local time with StringConstants.TimeFormat and int.Parse needs that text to be
            // digits only.
            response.EntrustTime = reply.GetInt(CommConstants.T2_EntrustTime, int.Parse(DateTime.Now.ToString(StringConstants.TimeFormat)));
            // The counter's own number, chosen by mode in GetEntrustNo. It is empty when the reply
            // carries none.
            response.EntrustNo = GetEntrustNo(reply);
            if (unpacker != null)
            {
                // Which request fields exist depends on the function number; 362450 reads its
                // price from T2_EntrustPriceOut. The other functions' requests name the order's
                // fields plainly (UFTApi's, the margin orders', whose stock code is T2_StockCode)
                // or through the hidden field-name table (PTradeApi's cash orders), so those are
                // read under either name.
                if (functionNo == 362400 || functionNo == 338011)
                {
                    // This branch reads names only, with no numbered fallback. A missing exchange
                    // type becomes an empty string.
                    response.ExchangeType = unpacker.GetStr(CommConstants.T2_ExchangeType, "");
                    response.StockCode = unpacker.GetStr(CommConstants.T2_StockCode);
                    response.EntrustAmount = unpacker.GetInt(CommConstants.T2_EntrustAmount);
                    response.FundAccount = unpacker.GetStr(CommConstants.T2_FundAccount);
                    // With no price in the request, the response price is 1.0.
                    response.EntrustPrice = unpacker.GetDouble(CommConstants.T2_EntrustPrice, 1.0);
                    response.EntrustBS = unpacker.GetChar(CommConstants.T2_EntrustBS);
                    response.EntrustOC = unpacker.GetChar(CommConstants.T2_EntrustOC);
                    response.CoveredFlag = unpacker.GetChar(CommConstants.T2_CoveredFlag);
                    response.EntrustProp = unpacker.GetStr(CommConstants.T2_EntrustProp);
                    response.AccountCode = unpacker.GetStr(CommConstants.T2_AccountCode, "");
                    response.AssetNo = unpacker.GetStr(CommConstants.T2_AssetNo, "");
                    response.QuoteNo = unpacker.GetStr(CommConstants.T2_QuoteNo);
                    response.CreateTime = unpacker.GetInt(CommConstants.T2_CreateTime, 0);
                }
                else if (functionNo == 362450)
                {
                    response.ExchangeType = unpacker.GetStr(CommConstants.T2_ExchangeType, "");
                    response.StockCode = unpacker.GetStr(CommConstants.T2_StockCode);
                    response.EntrustBS = unpacker.GetChar(CommConstants.T2_EntrustBS);
                    response.EntrustAmount = unpacker.GetInt(CommConstants.T2_EntrustAmount);
                    response.AccountCode = unpacker.GetStr(CommConstants.T2_AccountCode, "");
                    response.AssetNo = unpacker.GetStr(CommConstants.T2_AssetNo, "");
                    response.EntrustPrice = unpacker.GetDouble(CommConstants.T2_EntrustPriceOut, 1.0);
                    response.EntrustOC = unpacker.GetChar(CommConstants.T2_EntrustOC);
                    response.EntrustProp = unpacker.GetStr(CommConstants.T2_EntrustProp);
                    // Only this branch sets HedgeType, and it reads neither QuoteNo nor
                    // CreateTime.
                    response.HedgeType = unpacker.GetChar(CommConstants.T2_HedgeType);
                    response.FundAccount = unpacker.GetStr(CommConstants.T2_FundAccount);
                }
                else
                {
                    // Each inner read is the default of the outer read, so the named field wins
                    // when present and the numbered one fills in otherwise. C# evaluates the inner
                    // read every time, present or not. StockCode tries three sources in turn:
                    // T2_Future_StockCode, then T2_StockCode, then field 1712.
                    response.ExchangeType = unpacker.GetStr(CommConstants.T2_ExchangeType, unpacker.GetStr(1002));
                    response.StockCode = unpacker.GetStr(CommConstants.T2_Future_StockCode, unpacker.GetStr(CommConstants.T2_StockCode, unpacker.GetStr(1712)));
                    response.EntrustBS = unpacker.GetChar(CommConstants.T2_EntrustBS, unpacker.GetChar(394));
                    response.EntrustAmount = unpacker.GetInt(CommConstants.T2_EntrustAmount, unpacker.GetInt(456));
                    // When neither price field exists the price falls to 1.0, as in the first
                    // branch.
                    response.EntrustPrice = unpacker.GetDouble(CommConstants.T2_EntrustPrice, unpacker.GetDouble(488, 1.0));
                    // When the request lacks them, EntrustType defaults to '0' and CashGroupProp
                    // (below) to '1'.
                    response.EntrustType = unpacker.GetChar(CommConstants.T2_EntrustType, '0');
                    response.EntrustProp = unpacker.GetStr(CommConstants.T2_EntrustProp, unpacker.GetStr(1328));
                    response.FundAccount = unpacker.GetStr(CommConstants.T2_FundAccount, unpacker.GetStr(1032));
                    response.QuoteNo = unpacker.GetStr(CommConstants.T2_QuoteNo, "");
                    response.CreateTime = unpacker.GetInt(CommConstants.T2_CreateTime, 0);
                    response.CashGroupProp = unpacker.GetChar(CommConstants.T2_CashGroupProp, '1');

                    response.AccountCode = unpacker.GetStr(CommConstants.T2_AccountCode, "");
                    response.AssetNo = unpacker.GetStr(CommConstants.T2_AssetNo, "");
                    response.MaxPriceLevels = unpacker.GetInt(CommConstants.T2_MaxPriceLevels, 0);
                    // Taken from the reply rather than the request, and set in this branch only.
                    response.EntrustNoPrefix = reply.GetStr(CommConstants.T2_EntrustNoPrefix, "");
                }

                if (functionNo == 362302)//撤单回报
                {
                    // 362302 has already passed through the branch above, where FundAccount could
                    // fall back to field 1032. This second read replaces that value and gives an
                    // empty string when T2_FundAccount is absent.
                    response.FundAccount = unpacker.GetStr(CommConstants.T2_FundAccount, "");//由于响应报文不带有该值，所以从请求报文带过来
                }
            }
            // The order is keyed as the order queries of the API that sent it key it (entrustKey;
            // by the counter's number alone when it gives none), so the reply's row and the
            // query's row of one order are one. A reply with no number keeps an empty one: the
            // order was not taken.
            if (entrustKey != null && !string.IsNullOrEmpty(response.EntrustNo))
            {
                // entrustKey receives the counter number first and the exchange type second. The
                // exchange type is whatever the response holds, which is left unset when the
                // request bytes were missing.
                response.EntrustNo = entrustKey(response.EntrustNo, response.ExchangeType);
            }
            // Raised with the real request number, so a subscriber can tie the response to the
            // order it sent.
            OnEntrustResponse?.Invoke(response, functionNo, requestNum);
        }
        private static void ProcessSchemeEntrustReply(IT2UnPacker unpacker, IT2UnPacker reply, int functionNo, int requestNum)
        {
            if (!CheckRiskReply(reply, functionNo, out var warning))
            {
                HandleErrorResponse(reply.GetInt(CommConstants.T2_Error_No, 0), warning, functionNo, requestNum);
                return;
            }
            var response = new SchemeOrderResponse();
            // The scheme code is read as a 64-bit value, with 0 when absent.
            response.SchemeCode = reply.GetInt64(CommConstants.T2_SchemeCode, 0L);
            response.CreateDate = reply.GetInt(CommConstants.T2_CreateDate);
            response.CreateTime = reply.GetInt(CommConstants.T2_CreateTime);
            // The instrument codes arrive as a nested packed dataset inside one raw field. It gets
            // its own unpacker, is walked row by row until IsEOF, and is released before the event
            // fires. The list keeps the row order, and an empty dataset gives an empty list.
            var raw = reply.GetRaw(CommConstants.T2_StockCodeXML);
            var stockCodeList = new List<string>();
            var unpacker2 = PTradeT2UnpackerTool.GetT2UnPacker(raw);
            while (!unpacker2.IsEOF)
            {
                var stockCode = unpacker2.GetStr(CommConstants.T2_BatchStockCode);
                stockCodeList.Add(stockCode);
                unpacker2.Next();
            }
            PTradeT2UnpackerTool.ReleaseT2UnPacker(unpacker2);
            response.SchemeInsCodes = stockCodeList;
            OnSchemeEntrustResponse?.Invoke(response, functionNo, requestNum);
        }
        private static void ProcessEntrustQryReply(IT2UnPacker unpacker, IT2UnPacker reply, int functionNo, int requestNum, Func<string, string, string> entrustKey)
        {
            // With no risk check here, every query reply raises OnEntrustQyrResponse. Missing
            // fields take the defaults shown, such as status '0' and zero amounts.
            var response = new EntrustQryResponse();
            response.ExchangeType = reply.GetStr(CommConstants.T2_ExchangeType, "");
            response.StockCode = reply.GetStr(CommConstants.T2_Future_StockCode);
            response.EntrustProp = reply.GetStr(CommConstants.T2_EntrustProp);
            response.FundAccount = reply.GetStr(CommConstants.T2_FundAccount);
            response.EntrustStatus = reply.GetChar(CommConstants.T2_EntrustStatus, '0');
            response.BusinessPrice = reply.GetDouble(CommConstants.T2_BusinessPrice, 0);
            response.BusinessAmount = reply.GetInt(CommConstants.T2_BusinessAmount, 0);
            response.BusinessBalance = reply.GetInt(CommConstants.T2_BusinessBalance, 0);
            response.WithdrawAmount = reply.GetInt(CommConstants.T2_WithdrawAmount, 0);
            // Keyed as the order query of the API that asked keys its rows (entrustKey).
            response.EntrustNo = reply.GetStr(CommConstants.T2_EntrustNo, "");
            if (entrustKey != null)
            {
                // Unlike ProcessEntrustReply, this calls the key function even when the entrust
                // number is empty.
                response.EntrustNo = entrustKey(response.EntrustNo, response.ExchangeType);
            }

            OnEntrustQyrResponse?.Invoke(response, functionNo, requestNum);
        }
        private static void ProcessWithdrawReply(IT2UnPacker unpacker, IT2UnPacker reply, int functionNo, int requestNum)
        {
            if (!CheckRiskReply(reply, functionNo, out var warning))
            {
                HandleErrorResponse(reply.GetInt(CommConstants.T2_Error_No, 0), warning, functionNo, requestNum);
                return;
            }

            // A reply that holds no entrust number leaves the number empty: the cancel was not
            // taken.
            var response = new WithdrawResponse();
            response.EntrustNo = GetEntrustNo(reply);

            // For this function the number from GetEntrustNo is replaced by the value read from
            // T2_Archives_EntrustNo.
            if (functionNo == 363018)//普通账户撤单
            {
                response.EntrustNo = reply.GetStr(CommConstants.T2_Archives_EntrustNo, CommConstants.T2_ArchivesNo);
            }
            OnWithdrawResponse?.Invoke(response, functionNo, requestNum);
        }

        /// <summary>
        /// 检查普通柜台风险响应
        /// </summary>
        /// <param name="unpacker"></param>
        /// <param name="functionNo"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private static bool CheckNormalRiskReply(IT2UnPacker unpacker, int functionNo, out string errorMessage)
        {
            // errorMessage stays empty on every path that returns true.
            errorMessage = string.Empty;
            var hasErrorNo = unpacker.GetInt(CommConstants.T2_Error_No, 0);
            // Read as a character flag. '2' adds risk detail to an error and '1' marks an accepted
            // reply that carries warnings. Any other value, including the '0' default, adds
            // nothing.
            var reserved = unpacker.GetChar(CommConstants.T2_Reserved, '0');
            // A nonzero error number rejects the reply whatever the flag says.
            if (hasErrorNo != 0)
            {
                var buf = new StringBuilder();
                // Trim('\n') strips newlines only at the two ends, and AppendLine adds one back,
                // so each part of the message sits on its own line.
                var des = unpacker.GetStr(CommConstants.T2_Error_Info).Trim('\n');
                buf.AppendLine(des);
                if (reserved == '2')
                {
                    var unpacker2 = PTradeT2UnpackerTool.GetT2UnPacker(unpacker.GetRaw(CommConstants.T2_RiskerWarn));
                    while (!unpacker2.IsEOF)
                    {
                        // Only level '2' rows go into the error text; level '1' rows are used only
                        // in the warning case below.
                        if (unpacker2.GetChar(CommConstants.T2_RiskeLevel) == '2')
                        {
                            var warn = unpacker2.GetStr(CommConstants.T2_EntrustContent);
                            buf.AppendLine($"{warn}");
                        }
                        unpacker2.Next();
                    }
                    PTradeT2UnpackerTool.ReleaseT2UnPacker(unpacker2);
                }
                errorMessage = buf.ToString();
                return false;
            }

            // Example: error number 0, flag '1' and two warning rows at levels '1' and '2' give a
            // warning made of the header line with the entrust number plus the first row's text,
            // and the reply still passes.
            if (reserved == '1')
            {
                var unpacker2 = PTradeT2UnpackerTool.GetT2UnPacker(unpacker.GetRaw(CommConstants.T2_RiskerWarn));
                var buf = new StringBuilder();
                // CheckRiskReply sends replies here only when IsXCMode is false, so this reads
                // T2_PrefixEntrustNo first and then T2_EntrustNo.
                var entrustNo = GetEntrustNo(unpacker);
                buf.AppendLine($"委托未经风控测试,套餐流水号【{entrustNo}】");
                while (!unpacker2.IsEOF)
                {
                    if (unpacker2.GetChar(CommConstants.T2_RiskeLevel) == '1')
                    {
                        var warn = unpacker2.GetStr(CommConstants.T2_EntrustContent);
                        buf.AppendLine($"{warn}");
                    }
                    unpacker2.Next();
                }
                PTradeT2UnpackerTool.ReleaseT2UnPacker(unpacker2);
                // The warning fires before the caller builds its response, so subscribers get
                // OnRiskWarnResponse ahead of the matching order, cancel or scheme event.
                HandleRiskWarnResponse(buf.ToString(), functionNo);
                return true;
            }
            return true;
        }

        /// <summary>
        /// 检查XC柜台风险响应
        /// </summary>
        /// <param name="unpacker"></param>
        /// <param name="functionNo"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private static bool CheckXCRiskReply(IT2UnPacker unpacker, int functionNo, out string errorMessage)
        {
            errorMessage = string.Empty;
            // The XC counter signals through this integer flag alone. T2_Error_No is not read
            // here, so a reply with an error number but flag 0 passes.
            var reserved = unpacker.GetInt(CommConstants.T2_RiskeFlag, 0);
            if (reserved == 2)
            {
                var buf = new StringBuilder();
                var des = unpacker.GetStr(CommConstants.T2_Error_Info).Trim('\n');
                buf.AppendLine(des);
                var value = unpacker.GetRaw(CommConstants.T2_RiskerWarn);
                // These nested unpackers come from UcfContext.T2 and are returned to it, not to
                // PTradeT2UnpackerTool.
                var unpacker2 = UcfContext.T2.GetT2UnPacker(value);
                // Every row is appended with no level filter, unlike the normal counter check.
                while (!unpacker2.IsEOF)
                {
                    var warn = unpacker2.GetStr(CommConstants.T2_EntrustContent);
                    buf.AppendLine($"{warn}");
                    unpacker2.Next();
                }
                errorMessage = buf.ToString();
                UcfContext.T2.ReleaseT2UnPacker(unpacker2);
                return false;
            }

            if (reserved == 1)
            {
                var buf = new StringBuilder();
                // This uses the same field order as GetEntrustNo in XC mode: T2_FutureEntrustNo,
                // then T2_EntrustNo.
                var entrustNo = unpacker.GetStr(CommConstants.T2_FutureEntrustNo, "");
                if (string.IsNullOrEmpty(entrustNo))
                {
                    entrustNo = unpacker.GetStr(CommConstants.T2_EntrustNo, "");
                }
                buf.AppendLine($"委托未经风控测试,套餐流水号【{entrustNo}】");

                var value = unpacker.GetRaw(CommConstants.T2_RiskerWarn);
                var unpacker2 = UcfContext.T2.GetT2UnPacker(value);
                while (!unpacker2.IsEOF)
                {
                    var warn = unpacker2.GetStr(CommConstants.T2_EntrustContent);
                    buf.AppendLine($"{warn}");
                    unpacker2.Next();
                }
                UcfContext.T2.ReleaseT2UnPacker(unpacker2);
                HandleRiskWarnResponse(buf.ToString(), functionNo);
                return true;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 检查风险是否响应
        /// </summary>
        /// <param name="unpacker"></param>
        /// <param name="functionNo"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool CheckRiskReply(IT2UnPacker unpacker, int functionNo, out string errorMessage)
        {
            // IsXCMode is read on each call, so changing it switches the rules from the next reply
            // on.
            if (IsXCMode)
            {
                return CheckXCRiskReply(unpacker, functionNo, out errorMessage);
            }
            else
            {
                return CheckNormalRiskReply(unpacker, functionNo, out errorMessage);
            }
        }

        /// <summary>
        /// 获取委托流水号
        /// </summary>
        /// <param name="unpacker"></param>
        /// <returns></returns>
        public static string GetEntrustNo(IT2UnPacker unpacker)
        {
            string result;
            if (IsXCMode)
            {
                // Example: in normal mode, a reply with an empty T2_PrefixEntrustNo and
                // T2_EntrustNo "5001" returns "5001". With neither field present the result is an
                // empty string.
                result = unpacker.GetStr(CommConstants.T2_FutureEntrustNo, "");
            }
            else
            {
                result = unpacker.GetStr(CommConstants.T2_PrefixEntrustNo, "");
            }

            if (string.IsNullOrEmpty(result))
            {
                result = unpacker.GetStr(CommConstants.T2_EntrustNo, "");
            }
            return result;
        }

        /// <summary>
        /// Cancel-number counterpart of GetEntrustNo. The mode picks T2_ZT_EntrustNo or
        /// T2_PrefixWithdrawNo, and T2_WithdrawNo is read when that result is empty.
        /// </summary>
        public static string GetWithdrawNo(IT2UnPacker unpacker)
        {
            string result;
            if (IsXCMode)
            {
                result = unpacker.GetStr(CommConstants.T2_ZT_EntrustNo, "");
            }
            else
            {
                result = unpacker.GetStr(CommConstants.T2_PrefixWithdrawNo, "");
            }
            if (string.IsNullOrEmpty(result))
            {
                result = unpacker.GetStr(CommConstants.T2_WithdrawNo, "");//CloudUnity有部分合约没有编号前缀
            }
            return result;
        }
    }
}
