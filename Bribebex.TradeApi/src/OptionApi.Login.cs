/*
 * Wraps four option-trading calls to a UFX back end. Each one builds a UfxFunction on the shared
 * dataHandler and SysNodeId, sets a function number, and supplies a packer callback that declares
 * field names and types and then appends values in the same order. Login and QueryOptionCode await
 * Call() and fill a Reply from an unpacker callback, and Login also routes exceptions into that
 * reply. EntrustAsync and WithdrawAsync instead return the result of CallAsync for the caller's
 * requestId and read no answer here. Both look up a stock account in StockAccountInfos by exchange
 * type, and WithdrawAsync first cuts the entrust number back to the part before '&'.
 */
using TORREBEX.Communication;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权交易接口
    /// </summary>
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        #region [ 公共方法 ]

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<LoginResponse>> Login(LoginRequest request)
        {
            // The reply is created before the function so the unpacker and exception callbacks can
            // close over it and write into it; the same object is returned after Call completes.
            var reply = new Reply<LoginResponse>();
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_CLIENT_LOGIN,

                PackerHandler = (packer) =>
                {
                    // Eight fields are declared here and eight values are appended below, matched
                    // by position. The AddValue order must track the AddField order exactly, so
                    // adding or removing a field means changing both lists together.
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("unreadable_8010", T2PackerFieldType.STRING);
                    packer.AddField("unreadable_8068", T2PackerFieldType.STRING);
                    packer.AddField("unreadable_8098", T2PackerFieldType.STRING);
                    packer.AddField("unreadable_94", T2PackerFieldType.STRING);
                    packer.AddField("unreadable_8132", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    // Positions one, two, five and six carry the request's entrust way, station,
                    // fund account and password; the other four positions are fixed string
                    // literals sent unchanged on every login.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue("unreadable_8196");
                    packer.AddValue("unreadable_3990");
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue("unreadable_1784");
                    packer.AddValue("unreadable_15310");
                },

                UnPackerHandler = (unpacker) =>
                {
                    // The ClientRights, ErrorNo and ErrorInfo reads pass a second argument, "" or
                    // 0, which the other reads here do not.
                    var response = reply.Response;
                    response.BranchNo = unpacker.GetInt("unreadable_1690");
                    response.InitDate = unpacker.GetInt("unreadable_1356");
                    response.ClientId = unpacker.GetStr("unreadable_3628");
                    response.ClientName = unpacker.GetStr("unreadable_3732");
                    response.FundAccount = unpacker.GetStr("fund_account");
                    response.UserToken = unpacker.GetStr("user_token");
                    response.AssetProp = unpacker.GetChar("asset_prop");
                    response.ClientRights = unpacker.GetStr("unreadable_15316", "");
                    // Station and entrust way are not read from the answer but copied from the
                    // request, so the response reports the values the login was sent with.
                    response.OpStation = request.OpStation;
                    response.OpEntrustWay = request.OpEntrustWay;
                    response.ErrorNo = unpacker.GetInt("unreadable_838", 0);
                    response.ErrorInfo = unpacker.GetStr("unreadable_858", "");
                },

                ExceptionHandler = (ex) =>
                {
                    // Errors raised by the call are stored on the reply through SetError with the
                    // exception message, and the reply is still returned rather than the exception
                    // being rethrown.
                    reply.SetError(ex.Message);
                }
            };
            await func.Call();
            return reply;
        }

        /// <summary>
        /// 3.14.3普通期权合约查询
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<OptionQryOptionCodeResponse>> QueryOptionCode(OptionQryOptionCodeRequest request)
        {
            // positionStr starts empty and is the value packed into position_str. The unpacker
            // overwrites it on every row, so after the call it holds the last row's position_str.
            var positionStr = string.Empty;
            var count = 0;
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_OPT_OPTCODE_QRY,

                PackerHandler = (packer) =>
                {
                    // Thirteen fields and thirteen values are matched by position. Filter values
                    // such as stock code, option code, option type and exercise month come
                    // straight from the request, and query_request_num carries the request's
                    // QueryRequestNum.
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    packer.AddField("stock_code", T2PackerFieldType.STRING);
                    packer.AddField("option_code", T2PackerFieldType.STRING);
                    packer.AddField("option_type", T2PackerFieldType.CHAR);
                    packer.AddField("exercise_month", T2PackerFieldType.INT);
                    packer.AddField("position_str", T2PackerFieldType.STRING);
                    packer.AddField("query_request_num", T2PackerFieldType.INT);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.OptionType);
                    packer.AddValue(request.ExerciseMonth);
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FundAccount);
                }
            };
            // The reply and the remaining callbacks are assigned after construction.
            // UnPackerHandler still closes over reply and positionStr, and it is set before Call
            // runs below.
            var reply = new Reply<OptionQryOptionCodeResponse>();
            func.UnPackerHandler = (unpacker) =>
            {
                // Each row of the answer becomes one OptionQryOptionCodeResponse appended to
                // reply.Result, so three rows give three entries in the order returned. Next()
                // advances the cursor; without it IsEOF would never turn true and the loop would
                // not end.
                while (!unpacker.IsEOF)
                {
                    var response = new OptionQryOptionCodeResponse();
                    response.ExchangeType = unpacker.GetStr("exchange_type");
                    response.OptionCode = unpacker.GetStr("option_code");
                    response.ContractCode = unpacker.GetStr("contract_code");
                    response.OptionName = unpacker.GetStr("option_name");
                    response.OptionType = unpacker.GetChar("option_type");
                    response.StockType = unpacker.GetStr("stock_type");
                    response.StockCode = unpacker.GetStr("stock_code");
                    response.MoneyType = unpacker.GetStr("money_type");
                    response.AmountPerHand = unpacker.GetInt("amount_per_hand");
                    response.OptionMode = unpacker.GetChar("option_mode");
                    response.ExercisePrice = unpacker.GetDouble("exercise_price");
                    response.PriceStep = unpacker.GetDouble("price_step");
                    response.BeginDate = unpacker.GetInt("begin_date");
                    response.EndDate = unpacker.GetInt("end_date");
                    response.ExeBeginDate = unpacker.GetInt("exe_begin_date");
                    response.ExeEndDate = unpacker.GetInt("exe_end_date");
                    positionStr = unpacker.GetStr("position_str");
                    reply.Result.Add(response);
                    unpacker.Next();
                    count++;
                }
            };
            func.ExceptionHandler = (ex) =>
            {

            };
            await func.Call();
            return reply;
        }

        /// <summary>
        /// 3.14.4期权下单
        /// </summary>
        /// <param name="request"></param>
        /// <param name="requestId"></param>
        public int EntrustAsync(OptionEntrustRequest request, int requestId)
        {
            // The stock account is resolved once, before the packer is built, and captured by the
            // closure. An exchange type with no matching account yields an empty string, which is
            // still packed.
            var stockAccount = FindStockAccount(request.ExchangeType);
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_OPT_ENTRUST,

                PackerHandler = (packer) =>
                {
                    // Twenty fields and twenty values are matched by position. The entrust_way
                    // field is filled from request.OpEntrustWay, and stock_account takes the
                    // looked-up account rather than a field of the request.
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddField("client_id", T2PackerFieldType.STRING);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("stock_account", T2PackerFieldType.STRING);
                    packer.AddField("closetype", T2PackerFieldType.INT);
                    packer.AddField("batch_no", T2PackerFieldType.INT);
                    packer.AddField("option_code", T2PackerFieldType.STRING);
                    packer.AddField("direction", T2PackerFieldType.STRING);
                    packer.AddField("entrust_amount", T2PackerFieldType.INT);
                    packer.AddField("opt_price_type", T2PackerFieldType.STRING);
                    packer.AddField("entrust_price", T2PackerFieldType.DBNUMERIC);
                    packer.AddField("open_tips", T2PackerFieldType.STRING);
                    packer.AddField("batch_flag", T2PackerFieldType.CHAR);
                    packer.AddField("stock_holder_id", T2PackerFieldType.STRING);
                    packer.AddField("reserve1", T2PackerFieldType.STRING);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.Closetype);
                    packer.AddValue(request.BatchNo);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.Direction);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.OptPriceType);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.OpenTips);
                    packer.AddValue(request.BatchFlag);
                    packer.AddValue(request.StockHolderId);
                    packer.AddValue(request.Reserve1);
                }
            };

            // The call is not awaited. Whatever CallAsync returns for this requestId is passed
            // straight back, and no answer for the order is read in this method.
            return func.CallAsync(requestId);
        }

        /// <summary>
        /// 3.14.5期权撤单
        /// </summary>
        /// <param name="request"></param>
        /// <param name="requestId"></param>
        public int WithdrawAsync(OptionWithdrawRequest request, int requestId)
        {
            // The request object is changed in place, so after this call the caller's
            // request.EntrustNo holds the stripped value; "123&abc" becomes "123".
            request.EntrustNo = StripEntrustSuffix(request.EntrustNo);
            var stockAccount = FindStockAccount(request.ExchangeType);
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_OPT_WITHDRAW,

                PackerHandler = (packer) =>
                {
                    // Ten fields and ten values are matched by position, and entrust_no is packed
                    // from the stripped EntrustNo.
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("stock_account", T2PackerFieldType.STRING);
                    packer.AddField("entrust_no", T2PackerFieldType.INT);
                    packer.AddField("reserve1", T2PackerFieldType.STRING);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.Reserve1);
                }
            };

            // As in EntrustAsync, the return value of CallAsync is handed back unchanged and
            // nothing is awaited.
            return func.CallAsync(requestId);
        }

        #endregion

        #region [ 私有方法 ]

        /// <summary>
        /// Builds the composite key "{entrustNo}&amp;{exchangeType}", so FormatKey("123", "abc") gives "123&amp;abc".
        /// StripEntrustSuffix undoes this by keeping only the part before the first '&amp;'.
        /// </summary>
        private string FormatKey(string entrustNo, string exchangeType)
        {
            return string.Format("{0}&{1}", entrustNo, exchangeType);
        }

        //UF20版本，该字段已经变化，前台需要进行截取
        private string StripEntrustSuffix(string entrustNo)
        {
            // Splitting on '&' and keeping index 0 keeps the text before the first '&'. "123&abc"
            // gives "123", "123&abc&x" also gives "123", and a value with no '&' comes back whole.
            var t = entrustNo.Split(new[] { '&' });
            return t[0];
        }

        /// <summary>
        /// Picks the stock account for an exchange type from StockAccountInfos, returning an empty
        /// string when the list is null or empty or when no entry matches.
        /// </summary>
        private string FindStockAccount(string ExchangeType)
        {
            if (StockAccountInfos == null || StockAccountInfos.Count == 0)
            {
                return string.Empty;
            }

            // data is a deferred LINQ query, so each Count(), Any() and First() below re-runs the
            // filter over StockAccountInfos.
            var data = StockAccountInfos.Where(x => x.ExchangeType == ExchangeType);
            if (data == null || data.Count() == 0)
            {
                return string.Empty;
            }

            // With more than one match, the first account whose first character is not '9' wins:
            // for matches "9001" and "A123" the result is "A123". If every match starts with '9',
            // or there is only one match, the first match is returned.
            if (data.Count() > 1)
            {
                if (data.Any(x => x.StockAccount.Substring(0, 1) != "9"))
                {
                    return data.First(x => x.StockAccount.Substring(0, 1) != "9").StockAccount;
                }
            }
            return data.First().StockAccount;
        }
        #endregion
    }
}
