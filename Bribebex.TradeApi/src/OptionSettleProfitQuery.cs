using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The option settled profit query (023 TradeQueryPNLViewModel): one page of the settled option positions between
    /// two dates. No file shows its function number or field names: the function number is an opaque
    /// token (no counter function of the tree has it) and the fields go under the members' own names.
    /// </summary>
    public class OptionSettleProfitQueryRequest : Request
    {
        public const int FunctionNo = 990023;

        public OptionSettleProfitQueryRequest(IUser user) : base(user)
        {
        }

        public int BeginDate { get; set; }
        public int EndDate { get; set; }
        public TPageParam TPageParam { get; set; }
    }

    /// <summary>The page asked for: page number from 1 and rows per page.</summary>
    public class TPageParam
    {
        public int PageNo { get; set; }
        public int PageSize { get; set; }
    }

    /// <summary>One page of rows (data), their total (Summary) and the number of rows (Count: no file shows a total-count field, so the rows read).</summary>
    public class OptionSettleProfitQueryResponse : Response
    {
        public List<OptionSettleProfitInfo> data { get; set; } = new List<OptionSettleProfitInfo>();
        public OptionSettleProfitInfo Summary { get; set; } = new OptionSettleProfitInfo();
        public int Count { get; set; }
    }

    public class OptionSettleProfitInfo
    {
        public string OptionCode { get; set; }
        public string OptionName { get; set; }
        public double SettlePrice { get; set; }
        public int ExpireDate { get; set; }
        public double CommentPrice { get; set; }
        public double TotalPnlValue { get; set; }
        public string ExchangeType { get; set; }
        public string EntrustNo { get; set; }
        public double OpenAvgPrice { get; set; }
        public double PositionQty { get; set; }
        public char EntrustBs { get; set; }
        public double FinalPosition { get; set; }
        public string MoneyCurrency { get; set; }
    }

    /// <summary>Packs the query and reads its rows, for both option APIs.</summary>
    internal static class OptionSettleProfitQuery
    {
        internal static void Pack(IT2Packer packer, OptionSettleProfitQueryRequest request)
        {
            packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
            packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
            packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
            packer.AddField("BeginDate", T2PackerFieldType.Int, 16000000, 4);
            packer.AddField("EndDate", T2PackerFieldType.Int, 16000000, 4);
            packer.AddField("PageNo", T2PackerFieldType.Int, 16000000, 4);
            packer.AddField("PageSize", T2PackerFieldType.Int, 16000000, 4);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            packer.AddValue(request.BeginDate);
            packer.AddValue(request.EndDate);
            packer.AddValue(request.TPageParam?.PageNo ?? 1);
            packer.AddValue(request.TPageParam?.PageSize ?? 0);
        }

        /// <summary>Each row becomes one entry of the page; the summary adds up the page's amounts and values.</summary>
        internal static void Read(IT2UnPacker unpacker, Reply<OptionSettleProfitQueryResponse> reply)
        {
            var response = reply.Response;
            while (!unpacker.IsEOF)
            {
                var row = new OptionSettleProfitInfo
                {
                    OptionCode = unpacker.GetStr("OptionCode", ""),
                    OptionName = unpacker.GetStr("OptionName", ""),
                    SettlePrice = unpacker.GetDouble("SettlePrice"),
                    ExpireDate = unpacker.GetInt("ExpireDate", 0),
                    CommentPrice = unpacker.GetDouble("CommentPrice"),
                    TotalPnlValue = unpacker.GetDouble("TotalPnlValue"),
                    ExchangeType = unpacker.GetStr("ExchangeType", ""),
                    EntrustNo = unpacker.GetStr("EntrustNo", ""),
                    OpenAvgPrice = unpacker.GetDouble("OpenAvgPrice"),
                    PositionQty = unpacker.GetDouble("PositionQty"),
                    EntrustBs = unpacker.GetChar("EntrustBs"),
                    FinalPosition = unpacker.GetDouble("FinalPosition"),
                    MoneyCurrency = unpacker.GetStr("MoneyCurrency", ""),
                };
                response.data.Add(row);
                response.Summary.PositionQty += row.PositionQty;
                response.Summary.CommentPrice += row.CommentPrice;
                response.Summary.TotalPnlValue += row.TotalPnlValue;
                response.Summary.FinalPosition += row.FinalPosition;
                response.Summary.OpenAvgPrice += row.OpenAvgPrice;
                unpacker.Next();
            }
            response.Count = response.data.Count;
        }
    }

    public partial interface IOptionApi
    {
        /// <summary>期权结算盈亏查询</summary>
        Task<Reply<OptionSettleProfitQueryResponse>> OptionSettleProfitQuery(OptionSettleProfitQueryRequest request);
    }

    public partial class OptionApi
    {
        public async Task<Reply<OptionSettleProfitQueryResponse>> OptionSettleProfitQuery(OptionSettleProfitQueryRequest request)
        {
            var reply = new Reply<OptionSettleProfitQueryResponse>();
            var func = new UfxFunction(dataHandler, SysNodeId);
            func.FunctionNo = OptionSettleProfitQueryRequest.FunctionNo;
            func.PackerHandler = packer => TradeApi.OptionSettleProfitQuery.Pack(packer, request);
            func.UnPackerHandler = unpacker => TradeApi.OptionSettleProfitQuery.Read(unpacker, reply);
            func.ExceptionHandler = ex => reply.SetError(ex.Message);
            await func.Call();
            return reply;
        }
    }

    public partial class OptionPTradeApi
    {
        public async Task<Reply<OptionSettleProfitQueryResponse>> OptionSettleProfitQuery(OptionSettleProfitQueryRequest request)
        {
            var reply = new Reply<OptionSettleProfitQueryResponse>();
            await new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = OptionSettleProfitQueryRequest.FunctionNo,
                PackerHandler = packer => TradeApi.OptionSettleProfitQuery.Pack(packer, request),
                UnPackerHandler = unpacker => TradeApi.OptionSettleProfitQuery.Read(unpacker, reply),
                ExceptionHandler = ex => reply.SetError(ex.Message),
            }.Call();
            return reply;
        }
    }
}
