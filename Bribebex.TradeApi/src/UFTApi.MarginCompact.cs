/*
 * Builds two margin-credit query calls on the partial UFTApi class, each as a UfxFunction carrying
 * a function number, a packer callback, an unpacker callback and an exception callback. The packer
 * declares the request's field ids and types first, then adds one value per field in the same
 * order, taken from the request object. After the awaited Call, the unpacker copies response
 * fields by id into the Reply. The first query fills one Response object, while the second appends
 * one item per returned row to Result. In both, an exception's message is recorded on the Reply
 * instead of being thrown.
 */
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Sends the request under FUNC_CRDT_ENTRANS_AMOUNT_GET and reads back two integer amounts
        /// from fields "6768" and "38410".
        /// </summary>
        public async Task<Reply<MarginEntransAmountQryResponse>> MarginEntransAmountQry(MarginEntransAmountQryRequest request)
        {
            // The Reply is created before the UfxFunction so that the unpacker and exception
            // lambdas can capture it and write into it.
            var reply = new Reply<MarginEntransAmountQryResponse>();

            // All three handlers are given as object-initializer properties, so nothing is sent
            // until Call is awaited below.
            var task = new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_CRDT_ENTRANS_AMOUNT_GET,
                PackerHandler = packer =>
                {
                    // Declares twelve fields that match the twelve AddValue calls below one-to-one
                    // by position. Every field uses the same two trailing size arguments. Only
                    // "1690" is Int and only "394" is Char.
                    packer.AddField("155101", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("155103", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
                    // The Char field in twelfth-to-last order lines up with EntrustBs, the
                    // eleventh value added.
                    packer.AddField("394", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1328", T2PackerFieldType.String, 16000000, 4);

                    // Values are bound to the declared fields by position, so the first value
                    // fills "155101" and the twelfth fills "1328". Inserting or reordering on one
                    // list alone would shift every later value into the wrong field.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);                
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                },

                UnPackerHandler = unpacker =>
                {
                    // Writes into the Response object held by the Reply. Only the current unpacker
                    // row is read, with no loop over further rows.
                    var response = reply.Response;

                    // Both amounts are read with GetInt, so the response carries whole-number
                    // quantities.
                    response.EnableAmount = unpacker.GetInt("6768");
                    response.EnableReturnAmount = unpacker.GetInt("38410");
                },

                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            };

            // When the call fails, the exception handler stores ex.Message on the Reply. The Reply
            // is still returned below, so callers check it for an error rather than catching an
            // exception.
            await task.Call();

            return reply;
        }

        /// <summary>
        /// Sends the request under FUNC_CRDT_COMPACT_GET and builds a list with one
        /// MarginCompactQryResponse per returned row.
        /// </summary>
        public async Task<Reply<MarginCompactQryResponse>> MarginCompactQry(MarginCompactQryRequest request)
        {
            var reply = new Reply<MarginCompactQryResponse>();

            var task = new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_CRDT_COMPACT_GET,
                PackerHandler = packer =>
                {
                    // This field list differs from the previous method's. It omits "142" and
                    // replaces "394" and "1328" with "38454", "3536" and "6116", so its value
                    // order differs as well.
                    packer.AddField("155101", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("155103", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
                    // The Char field "38454" pairs with CompactType, which is the tenth value.
                    // That same id is read back as CompactType in each row.
                    packer.AddField("38454", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("6116", T2PackerFieldType.Int, 16000000, 4);

                    // There are twelve values for the twelve fields. RequestNum, the last one,
                    // fills the Int field "6116".
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount); 
                    packer.AddValue(request.StockCode);    
                    packer.AddValue(request.CompactType);    
                    packer.AddValue(request.PositionStr);    
                    packer.AddValue(request.RequestNum);
                },

                UnPackerHandler = unpacker =>
                {
                    // Rows are collected into the Reply's Result collection instead of Response.
                    var result = reply.Result;

                    // The loop stops as soon as IsEOF is true. An empty result set adds nothing,
                    // so Result is left as it was before the call.
                    while (!unpacker.IsEOF)
                    {
                        // Each row becomes a new object built from the unpacker's current row.
                        // Dates and counts are read as ints, money and rate fields as doubles, and
                        // status codes as chars. The CashgroupNo read is the only one given a
                        // second argument.
                        var response = new MarginCompactQryResponse
                        {
                            OpenDate = unpacker.GetInt("13256"),
                            CompactId = unpacker.GetStr("10052"),
                            FundAccount = unpacker.GetStr("1032"),
                            MoneyType = unpacker.GetStr("3650"),
                            ExchangeType = unpacker.GetStr("1002"),
                            StockAccount = unpacker.GetStr("4210"),
                            StockCode = unpacker.GetStr("1712"),
                            CrdtRatio = unpacker.GetDouble("38482"),
                            EntrustNo = unpacker.GetStr("346"),
                            EntrustPrice = unpacker.GetDouble("488"),                           
                            EntrustAmount = unpacker.GetInt("456"),
                            BusinessAmount = unpacker.GetInt("550"),
                            BusinessBalance = unpacker.GetDouble("1204"),
                            BusinessFare = unpacker.GetDouble("6700"),
                            CompactType = unpacker.GetChar("38454"),
                            CompactStatus = unpacker.GetChar("38506"),       
                            BeginCompactAmount = unpacker.GetInt("38538"),
                            BeginCompactBalance = unpacker.GetDouble("38582"),
                            BeginCompactFare = unpacker.GetDouble("38628"),
                            RealCompactBalance = unpacker.GetDouble("38668"),
                            RealCompactAmount = unpacker.GetInt("38712"),                                                       
                            RealCompactFare = unpacker.GetDouble("38754"),
                            RealCompactInterest = unpacker.GetDouble("38792"),
                            RepaidInterest = unpacker.GetDouble("38838"),
                            RepaidAmount = unpacker.GetInt("38872"),
                            RepaidBalance = unpacker.GetDouble("38902"),
                            CompactInterest = unpacker.GetDouble("10818"),                       
                            UsedBailBalance = unpacker.GetDouble("15864"),
                            YearRate = unpacker.GetDouble("38934"),
                            RetEndDate = unpacker.GetInt("38956"),
                            DateClear = unpacker.GetInt("29948"),                            
                            CashgroupNo = unpacker.GetStr("38984", ""),
                            CompactSource = unpacker.GetChar("39012"),
                            FinIncome = unpacker.GetDouble("35970"),
                            SloIncome = unpacker.GetDouble("36296"),
                            PostponeEndDate = unpacker.GetInt("39044"),                             
                            PositionStr = unpacker.GetStr("3536"),
                            StockName = unpacker.GetStr("1736"),
                            TotalDebit = unpacker.GetDouble("35484"),
                            CompactPostponeTimes = unpacker.GetInt("39082"),
                            CompactPostponeStatus = unpacker.GetChar("39130"),
                            FineIntegral = unpacker.GetDouble("39180")                                                  
                        };

                        // PositionStr is read from field "3536", the same id sent in the request,
                        // so each stored row carries the value the request takes.
                        result.Add(response);

                        // Advances to the next row. Leaving this out would re-read the same row
                        // and loop without end.
                        unpacker.Next();
                    }
                },

                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            };

            // Failures follow the same path as in the first method. The message is stored on the
            // Reply, and any rows added before the exception remain in Result.
            await task.Call();

            // The Reply is returned whether or not SetError was called.
            return reply;
        }
    }
}
