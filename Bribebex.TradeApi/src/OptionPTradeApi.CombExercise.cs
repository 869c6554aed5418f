/*
 * Sends three combined-exercise requests for options over the UFX channel: a combined exercise, a
 * declaration of a two-leg option code pair, and a paged query of the combined exercise flow. Each
 * method resolves an account from the request's exchange type, then builds a UfxFunction with a
 * function number and three callbacks. A packer callback declares fields and then writes their
 * values. An unpacker callback copies the reply fields onto a shared Reply object, and an
 * exception callback records the error message there. After Call is awaited, the method returns
 * that same Reply, so failures reach the caller through it. Only the flow query loops, repeating
 * the call with a carried position string until a page comes back short or an error is set.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;


namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {

		// 组合行权
        public async Task<Reply<OptionCombExerciseResponse>> OptionCombExercise(OptionCombExerciseRequest request)
        {
            // The reply is created before the call so the unpacker and exception callbacks below
            // can write into it through the closure; it is returned whether or not an error was
            // recorded.
            var reply = new Reply<OptionCombExerciseResponse>();
            // The account is resolved once, outside the packer callback, and written later as the
            // stock account value in place of any request field.
            var stockAccount = this.GetMalorneVexAccount(request.ExchangeType);
            // Function 362404 is used for the combined exercise; the initializer wires all three
            // callbacks before Call is awaited.
            await new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362404,
                PackerHandler = packer => {
                    // packSender runs before any field is declared, and packRequestSender runs
                    // after the last declaration and before the first value; the other two methods
                    // keep the same placement.
                    this.packSender(packer);
                    // Fifteen fields are declared here, and the fifteen AddValue calls below write
                    // values in the same order, so adding, removing or moving a field needs the
                    // matching change in the value list.
                    packer.AddField(ChannelParams.S_OP_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(ChannelParams.S_OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(ChannelParams.S_OP_STATION, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.N_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(ChannelParams.S_CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.S_FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.S_PASSWORD, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.C_PASSWORD_TYPE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(ChannelParams.S_USER_TOKEN, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.C_ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(ChannelParams.S_STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);

                    packer.AddField(ChannelParams.S_EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.S_FIRST_OPTION_CODE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.S_SECOND_OPTION_CODE, T2PackerFieldType.String, 16000000, 4);
                    // The entrust amount is the only field this request declares beyond those of
                    // the code-declaration request further down.
                    packer.AddField(ChannelParams.N_ENTRUST_AMOUNT, T2PackerFieldType.Int, 16000000, 4);
                    this.packRequestSender(packer, request);
                    
                    // The same request.BranchNo fills both the operator branch field and the
                    // branch number field declared above.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);//站点信息
                    packer.AddValue(request.BranchNo);//法人代码
                    packer.AddValue(request.ClientId);//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//资金密码
                    // The password type is a fixed character rather than a request value, here and
                    // in both other methods.
                    packer.AddValue('2');//交易密码类型
                    packer.AddValue(request.UserToken);//票据token

                    packer.AddValue(request.AssetProp);//投资属性

                    // This is the value resolved from the exchange type before the call, not a
                    // field of the request.
                    packer.AddValue(stockAccount);//股东代码
                    packer.AddValue(request.ExchangeType);//交易所代码
                    packer.AddValue(request.FirstOptionCode);//合约代码1
                    packer.AddValue(request.SecondOptionCode);//合约代码2
                    packer.AddValue(request.EntrustAmount);//委托数量
                   
                },
                UnPackerHandler = unpacker => {
                    // Unlike the batch number and entrust time below, the init date is read with
                    // no fallback value.
                    reply.Response.InitDate = unpacker.GetInt(ChannelParams.N_DATE);
                    reply.Response.EntrustNo = this.ReadErrorMessage(unpacker);
                    reply.Response.BatchNo = unpacker.GetInt(ChannelParams.N_BATCH_NO, 0);
                    reply.Response.EntrustTime = unpacker.GetInt(ChannelParams.N_ENTRUST_TIME, 0);
                },
                ExceptionHandler = ex => {
                    // Only the exception's message is kept; the method still returns the reply
                    // normally.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

		// 组合行权代码申报
        public async Task<Reply<OptionCombExerciseCodeEnterResponse>> OptionCombExerciseCodeEnter(OptionCombExerciseCodeEnterRequest request)
        {
            var reply = new Reply<OptionCombExerciseCodeEnterResponse>();
            var stockAccount = this.GetMalorneVexAccount(request.ExchangeType);//股东代码
            // Function 362878 carries the same identity fields as the exercise request but no
            // entrust amount, and its reply is read as one row describing both legs.
            await new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362878,
                PackerHandler = packer => {
                    this.packSender(packer);
                    // Fourteen fields are declared here and pair by position with the fourteen
                    // values below.
                    packer.AddField(ChannelParams.S_OP_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(ChannelParams.S_OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(ChannelParams.S_OP_STATION, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.N_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(ChannelParams.S_CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.S_FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.S_PASSWORD, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.C_PASSWORD_TYPE, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(ChannelParams.S_USER_TOKEN, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.C_ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField(ChannelParams.S_STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);

                    packer.AddField(ChannelParams.S_EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.S_FIRST_OPTION_CODE, T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(ChannelParams.S_SECOND_OPTION_CODE, T2PackerFieldType.String, 16000000, 4);
                    this.packRequestSender(packer, request);
                    
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);//站点信息
                    packer.AddValue(request.BranchNo);//法人代码
                    packer.AddValue(request.ClientId);//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//资金密码
                    packer.AddValue('2');//交易密码类型
                    packer.AddValue(request.UserToken);//票据token

                    packer.AddValue(request.AssetProp);//投资属性

                    // As in the exercise request, the looked-up account fills the stock account
                    // slot.
                    packer.AddValue(stockAccount);//股东代码
                    packer.AddValue(request.ExchangeType);//交易所代码
                    packer.AddValue(request.FirstOptionCode);//合约代码1
                    packer.AddValue(request.SecondOptionCode);//合约代码2
                   
                },
                UnPackerHandler = unpacker => {
                    // Every field of this row is read without a fallback value, unlike most reads
                    // in the other two unpackers.
                    reply.Response.FirstOptionCode = unpacker.GetStr(ChannelParams.S_FIRST_OPTION_CODE);
                    reply.Response.FirstOptionType = unpacker.GetChar(ChannelParams.S_FIRST_OPTION_TYPE);
                    reply.Response.FirstExercisePrice = unpacker.GetDouble(ChannelParams.N_FIRST_EXERCISE_PRICE);
                    reply.Response.SecondOptionCode = unpacker.GetStr(ChannelParams.S_SECOND_OPTION_CODE);
                    reply.Response.SecondOptionType = unpacker.GetChar(ChannelParams.S_SECOND_OPTION_TYPE);
                    reply.Response.SecondExercisePrice = unpacker.GetDouble(ChannelParams.N_SECOND_EXERCISE_PRICE);
                    // The enable amount is read as an int, while both exercise prices and the
                    // exercise income are read as doubles.
                    reply.Response.EnableAmount = unpacker.GetInt(ChannelParams.N_ENABLE_AMOUNT);
                    reply.Response.ExerciseIncome = unpacker.GetDouble(ChannelParams.N_EXERCISE_INCOME);
                },
                ExceptionHandler = ex => {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

		// 组合行权流水查询
        public async Task<Reply<OptionQryCombExerciseFlowResponse>> OptionQryCombExerciseFlow(OptionQryCombExerciseFlowRequest request)
        {
            // Rows from every page are added to this one reply.
            var reply = new Reply<OptionQryCombExerciseFlowResponse>();
            // Resolved once and reused unchanged for every page request.
            var stockAccount = this.GetMalorneVexAccount(request.ExchangeType);
            // count starts at the page threshold so the loop body runs at least once; Math.Max
            // keeps that threshold at 1 or more, so with a QueryRequestNum of 0 or below, any page
            // with at least one row leads to another call.
            var count = Math.Max(1, request.QueryRequestNum);
            // positionStr is shared with both callbacks: the first request sends the caller's
            // position, and each row read overwrites it.
            var positionStr = request.PositionStr;
            // Paging continues while no error is set and the last page reached the threshold. With
            // QueryRequestNum 50, a page of 50 rows sets count to 50 and loops again, while a page
            // of 12 sets it to 12 and stops. If the last page holds exactly 50 rows, one more call
            // is made, and the loop ends only when a page holds fewer.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // 每次查询前，初始化查询数量
                count = 0;
                // A new UfxFunction is built for each page; its packer reads positionStr when it
                // runs, so it sends the value left by the previous page.
                await new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362876,
                    PackerHandler = packer => {
                        this.packSender(packer);
                        // Seventeen fields are declared here and pair by position with the
                        // seventeen values below.
                        packer.AddField(ChannelParams.S_OP_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(ChannelParams.S_OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(ChannelParams.S_OP_STATION, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.N_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(ChannelParams.S_CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_PASSWORD, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.C_PASSWORD_TYPE, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(ChannelParams.S_USER_TOKEN, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.C_ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(ChannelParams.S_STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);

                        packer.AddField(ChannelParams.S_EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_OPTION_COMBCODE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_FIRST_OPTION_CODE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_SECOND_OPTION_CODE, T2PackerFieldType.String, 16000000, 4);
                        // Unlike the position query, this request declares a position string
                        // field. Its value is the position string carried from the last page.
                        packer.AddField(ChannelParams.S_POSITION_STR, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.N_QUERY_REQUEST_NUM, T2PackerFieldType.Int, 16000000, 4);
                        this.packRequestSender(packer, request);

                        packer.AddValue(request.BranchNo);           //[柜台内部使用]公司代码
                        packer.AddValue(request.OpEntrustWay);       //委托方式
                        packer.AddValue(request.OpStation);          //站点信息
                        packer.AddValue(request.BranchNo);           //法人代码
                        packer.AddValue(request.ClientId);           //客户号
                        packer.AddValue(request.FundAccount);        //资金账号
                        packer.AddValue(request.Password);           //密码
                        packer.AddValue('2');                        //交易密码类型
                        packer.AddValue(request.UserToken);          //客户身份
                        packer.AddValue(request.AssetProp);          //资产属性
                        packer.AddValue(stockAccount);               //股东代码
                        packer.AddValue(request.ExchangeType);       //交易所代码
                        packer.AddValue(request.OptionCombCode);     //组合合约代码
                        packer.AddValue(request.FirstOptionCode);    //前权利合约代码
                        packer.AddValue(request.SecondOptionCode);   //后权利合约代码
                        // The first pass sends request.PositionStr; later passes send the
                        // position string of the last row read.
                        packer.AddValue(positionStr);                //起始索引
                        // The raw QueryRequestNum is sent, not the Math.Max value that the loop
                        // uses as its threshold.
                        packer.AddValue(request.QueryRequestNum);    //查询行数
                    },
                    UnPackerHandler = unpacker => {
                        // Reads every row left in this page; a page with no rows leaves count at
                        // 0, which ends the outer loop.
                        while (!unpacker.IsEOF)
                        {
                            // A fresh object is created for each row; rows gathered from earlier
                            // pages stay in reply.Result even if a later page fails.
                            var option = new OptionQryCombExerciseFlowResponse();
                            option.ExchangeType = unpacker.GetStr(ChannelParams.S_EXCHANGE_TYPE);
                            option.OptCombId = unpacker.GetStr(ChannelParams.S_OPTION_COMBID);
                            option.CombCode = unpacker.GetStr(ChannelParams.S_OPTION_COMBCODE);
                            option.CombName = unpacker.GetStr(ChannelParams.S_OPTION_COMBNAME);
                            option.FirstOptionCode = unpacker.GetStr(ChannelParams.S_FIRST_OPTION_CODE);
                            option.FirstOptionName = unpacker.GetStr(ChannelParams.S_FIRST_OPTION_NAME);
                            // Leg types here come from the hold-type fields, not the option type
                            // fields that the code-declaration reply reads.
                            option.FirstOptionType = unpacker.GetChar(ChannelParams.S_FIRST_OPTHOLD_TYPE);
                            option.FirstExercisePrice = unpacker.GetDouble(ChannelParams.N_FIRST_EXERCISE_PRICE, 0);
                            option.SecondOptionCode = unpacker.GetStr(ChannelParams.S_SECOND_OPTION_CODE);
                            option.SecondOptionName = unpacker.GetStr(ChannelParams.S_SECOND_OPTION_NAME);
                            option.SecondOptionType = unpacker.GetChar(ChannelParams.S_SECOND_OPTHOLD_TYPE);
                            option.SecondExercisePrice = unpacker.GetDouble(ChannelParams.N_SECOND_EXERCISE_PRICE, 0);
                            option.DateStr = this.ReadErrorMessage(unpacker);
                            option.TimeStr = this.ReadErrorMessage(unpacker);
                            option.EntrustNo = this.ReadErrorMessage(unpacker);
                            option.BusinessAmount = unpacker.GetInt(ChannelParams.N_BUSINESS_AMOUNT, 0);
                            option.ExerciseIncome = unpacker.GetDouble(ChannelParams.N_EXERCISE_INCOME, 0);
                            // A missing status or compare type falls back to the character '0'.
                            option.EntrustStatus = unpacker.GetChar(ChannelParams.S_ENTRUST_STATUS, '0');
                            option.EntrustPrompt = unpacker.GetStr(ChannelParams.S_ENTRUST_PROMPT, "");
                            // Overwritten on every row, so after a page it holds the last row's
                            // value, which the next page request starts from.
                            positionStr = unpacker.GetStr(ChannelParams.S_POSITION_STR, "");
                            option.CombBailBalance = unpacker.GetDouble(ChannelParams.N_COMB_BAIL_BALANCE, 0);
                            option.CompareType = unpacker.GetChar(ChannelParams.C_COMPARETYPE, '0');
                            reply.Result.Add(option);
                            // 每循环一次就移动1行
                            // 每循环一次就+1
                            unpacker.Next(); count++;
                        }
                    },
                    ExceptionHandler = ex => {
                        // Recording the error is how paging stops on failure, through the HasError
                        // check in the loop condition.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // The reply holds the rows of every page read, plus the error message if one was
            // recorded.
            return reply;
        }
    }
}
