/*
 * Wraps three UFX option combination-exercise operations as async calls: submitting a combined
 * exercise, checking a pair of option codes for the exercise, and paging through combined-exercise
 * flow records. Each method looks up the stock account for the request's exchange type and builds
 * a UfxFunction with the option function number. It passes in a packer lambda that declares the
 * request columns and then fills the values in the same order, an unpacker lambda that copies
 * reply fields into a Reply, and an exception lambda that records the message on that Reply.
 * Failures are reported through the returned Reply rather than thrown. The flow query repeats the
 * call, carrying a position string from one page to the next.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using TORREBEX.Log;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权相关功能接口
    /// </summary>
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// 组合行权
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OptionCombExerciseResponse>> OptionCombExercise(OptionCombExerciseRequest request)
        {
            // The Reply is created first so the unpacker and exception lambdas below can write
            // into it through their closures; the same object is returned at the end.
            var reply = new Reply<OptionCombExerciseResponse>();

            // The stock account is not taken from the request; it is looked up from the exchange
            // type and packed alongside it.
            string stockAccount = this.FindStockAccount(request.ExchangeType);

            //构造UFX功能调用，并且调用标准UFX功能
            await new UfxFunction(this.dataHandler, this.SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_COMB_EXERCISE_ENTRUST,
                PackerHandler = (packer) =>
                {
                    // Columns are declared here and values are appended below by position, so the
                    // n-th AddValue fills the n-th AddField. Inserting or reordering one without
                    // the other shifts every later value into the wrong column. FID_BRANCH_NO is
                    // declared twice, and request.BranchNo is appended twice to match.
                    packer.AddField(T2Constants.FID_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(T2Constants.FID_OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(T2Constants.FID_OP_STATION, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(T2Constants.FID_CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_PASSWORD, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_PASSWORD_TYPE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(T2Constants.FID_AUTHORITY_LONG, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(T2Constants.FID_STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_OPTION_FIRST_CODE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_OPTION_SECOND_CODE, T2PackerFieldType.String, 16000000, 4);
                    // EntrustAmount is the only column that differs from the request in
                    // OptionCombExerciseCodeEnter.
                    packer.AddField(T2Constants.FID_ENTRUST_AMOUNT, T2PackerFieldType.Int, 16000000, 4);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // A fixed password type character is sent instead of a value from the request;
                    // all three methods use the same literal.
                    packer.AddValue('2');
                    // The user token fills the FID_AUTHORITY_LONG column declared in the same
                    // position.
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FirstOptionCode);
                    packer.AddValue(request.SecondOptionCode);
                    packer.AddValue(request.EntrustAmount);
                },

                UnPackerHandler = (unpacker) =>
                {
                    // Only the current row of the reply is read and the unpacker is never
                    // advanced. A single result (init date, entrust number, batch number, entrust
                    // time) is written into the Response object the Reply already holds.
                    OptionCombExerciseResponse t = reply.Response;
                    t.InitDate = unpacker.GetInt(T2Constants.FID_INIT_DATE);
                    t.EntrustNo = unpacker.GetStr(T2Constants.FID_ENTRUST_NO);
                    t.BatchNo = unpacker.GetInt(T2Constants.FID_BATCH_NO);
                    t.EntrustTime = unpacker.GetInt(T2Constants.FID_ENTRUST_TIME);
                },

                ExceptionHandler = (ex) =>
                {
                    // The exception's message is recorded on the Reply, and the method still
                    // returns normally.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Callers should check the Reply for an error before using Response, because after a
            // failure the unpacker may not have filled its fields.
            return reply;
        }

        /// <summary>
        /// 查询组合行权可用合约
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OptionCombExerciseCodeEnterResponse>> OptionCombExerciseCodeEnter(OptionCombExerciseCodeEnterRequest request)
        {
            var reply = new Reply<OptionCombExerciseCodeEnterResponse>();

            // As in OptionCombExercise, the stock account comes from the exchange type and is
            // packed after the asset property.
            string stockAccount = this.FindStockAccount(request.ExchangeType);

            //构造UFX功能调用，并且调用标准UFX功能
            await new UfxFunction(this.dataHandler, this.SysNodeId)
            {
                FunctionNo = OptionFunctionKey.FUNC_COMB_EXERCISE_CODE_ENTER,
                PackerHandler = (packer) =>
                {
                    packer.AddField(T2Constants.FID_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(T2Constants.FID_OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(T2Constants.FID_OP_STATION, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(T2Constants.FID_CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_PASSWORD, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_PASSWORD_TYPE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(T2Constants.FID_AUTHORITY_LONG, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(T2Constants.FID_STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(T2Constants.FID_OPTION_FIRST_CODE, T2PackerFieldType.String, 16000000, 4);
                    // This request uses the exercise request's layout minus the amount column; the
                    // two option codes name the pair being checked.
                    packer.AddField(T2Constants.FID_OPTION_SECOND_CODE, T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FirstOptionCode);
                    packer.AddValue(request.SecondOptionCode);
                },

                UnPackerHandler = (unpacker) =>
                {
                    // Reads one row: each leg's code, type character and exercise price (taken
                    // from the ASKPRICE columns), plus the enable amount and the estimated income.
                    OptionCombExerciseCodeEnterResponse t = reply.Response;
                    t.FirstOptionCode = unpacker.GetStr(T2Constants.FID_OPTION_FIRST_CODE);
                    t.FirstOptionType = unpacker.GetChar(T2Constants.FID_OPTION_FIRST_CPLX);
                    t.FirstExercisePrice = unpacker.GetDouble(T2Constants.FID_OPTION_FIRST_ASKPRICE);
                    t.SecondOptionCode = unpacker.GetStr(T2Constants.FID_OPTION_SECOND_CODE);
                    t.SecondOptionType = unpacker.GetChar(T2Constants.FID_OPTION_SECOND_CPLX);
                    t.SecondExercisePrice = unpacker.GetDouble(T2Constants.FID_OPTION_SECOND_ASKPRICE);
                    t.EnableAmount = unpacker.GetInt(T2Constants.FID_ENABLE_AMOUNT);
                    t.ExerciseIncome = unpacker.GetDouble(T2Constants.FID_OPTION_ESTIMATE_INCOME);
                },

                ExceptionHandler = (ex) =>
                {
                    // On failure the Reply carries the message and Response keeps whatever the
                    // unpacker set, if anything.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        /// <summary> 查询组合行权流水【根据需求自行调用该接口多次】
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<OptionQryCombExerciseFlowResponse>> QueryOpitonCombExerciseFlow(OptionQryCombExerciseFlowRequest request)
        {
            // Each flow row becomes a separate item in reply.Result, which collects rows across
            // all pages.
            var reply = new Reply<OptionQryCombExerciseFlowResponse>();

            string stockAccount = this.FindStockAccount(request.ExchangeType);
            // Seeding count with QueryRequestNum makes count >= QueryRequestNum true on entry, so
            // the first page is requested unless the Reply already reports an error.
            int count = request.QueryRequestNum;
            // positionStr is the paging cursor. It is empty for the first page; after that it
            // holds the position string of the last row read, which is packed into the next
            // request.
            string positionStr = "";

            // Another page is requested only while no error is recorded and the previous page
            // returned at least QueryRequestNum rows. Example with QueryRequestNum 50: page one
            // returns 50 rows, so count becomes 50 and the loop repeats with the last row's
            // position string. Page two returns 12 rows; 12 is below 50, so the loop ends with 62
            // rows in Result.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // count is reset before each call because the unpacker lambda increments it once
                // per row through the closure.
                count = 0;

                //构造UFX功能调用，并且调用标准UFX功能
                await new UfxFunction(this.dataHandler, this.SysNodeId)
                {
                    FunctionNo = OptionFunctionKey.FUNC_COMB_EXERCISE_ORDER_QRY,
                    PackerHandler = (packer) =>
                    {
                        packer.AddField(T2Constants.FID_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(T2Constants.FID_OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(T2Constants.FID_OP_STATION, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2Constants.FID_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(T2Constants.FID_CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2Constants.FID_FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2Constants.FID_PASSWORD, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2Constants.FID_PASSWORD_TYPE, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(T2Constants.FID_AUTHORITY_LONG, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2Constants.FID_ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                        // Here the exchange type column comes before the stock account, unlike the
                        // other two requests, and the values below follow the same order.
                        packer.AddField(T2Constants.FID_EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2Constants.FID_STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2Constants.FID_POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(T2Constants.FID_REQUEST_NUM, T2PackerFieldType.Int, 16000000, 4);

                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(stockAccount);
                        packer.AddValue(positionStr);
                        // QueryRequestNum is sent in the FID_REQUEST_NUM column and is also the
                        // threshold the loop compares count against.
                        packer.AddValue(request.QueryRequestNum);
                    },

                    UnPackerHandler = (unpacker) =>
                    {
                        // Unlike the other two methods, this unpacker walks every row until IsEOF
                        // and creates a new response object for each row.
                        while (!unpacker.IsEOF)
                        {
                            OptionQryCombExerciseFlowResponse t = new OptionQryCombExerciseFlowResponse();
                            t.InitDate = unpacker.GetInt(T2Constants.FID_INIT_DATE);
                            t.EntrustNo = unpacker.GetStr(T2Constants.FID_ENTRUST_NO);
                            t.EntrustTime = unpacker.GetInt(T2Constants.FID_ENTRUST_TIME);
                            t.EntrustStatus = unpacker.GetChar(T2Constants.FID_ENTRUST_STATUS);
                            t.EntrustProp = unpacker.GetStr(T2Constants.FID_ENTRUST_PROP);
                            t.FirstOptionCode = unpacker.GetStr(T2Constants.FID_OPTION_FIRST_CODE);
                            t.FirstOptionName = unpacker.GetStr(T2Constants.FID_OPTION_FIRST_NAME);
                            t.FirstOptionType = unpacker.GetChar(T2Constants.FID_OPTION_FIRST_CPLX);
                            t.FirstOptAmount = unpacker.GetInt(T2Constants.FID_OPTION_FIRST_OPT_AMOUNT);
                            t.SecondOptionCode = unpacker.GetStr(T2Constants.FID_OPTION_SECOND_CODE);
                            t.SecondOptionName = unpacker.GetStr(T2Constants.FID_OPTION_SECOND_NAME);
                            t.SecondOptionType = unpacker.GetChar(T2Constants.FID_OPTION_SECOND_CPLX);
                            t.SecondOptAmount = unpacker.GetInt(T2Constants.FID_OPTION_SECOND_OPT_AMOUNT);
                            t.EntrustAmount = unpacker.GetInt(T2Constants.FID_ENTRUST_AMOUNT);
                            t.BusinessAmount = unpacker.GetInt(T2Constants.FID_BUSINESS_AMOUNT);
                            t.ExchangeType = unpacker.GetStr(T2Constants.FID_EXCHANGE_TYPE);
                            t.CancelInfo = unpacker.GetStr(T2Constants.FID_CANCEL_INFO);
                            // positionStr is overwritten on every row, so once the page is read it
                            // holds the last row's value for the next request.
                            positionStr = unpacker.GetStr(T2Constants.FID_POSITION_STR);
                            reply.Result.Add(t);
                            unpacker.Next();
                            // count covers only the rows of this page and drives the outer loop's
                            // full-page test.
                            count++;
                        }
                    },

                    ExceptionHandler = (ex) =>
                    {
                        // The error is recorded on the Reply, and the while condition tests
                        // reply.HasError before any further page.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                // An empty page ends paging even when QueryRequestNum is zero or negative. In
                // those cases count >= QueryRequestNum would still hold with count at 0, so
                // without this break the loop would repeat the same request.
                if (count == 0) break;
            }

            // Result holds the rows of every page read, including any read before an error was
            // recorded.
            return reply;
        }

    }
}
