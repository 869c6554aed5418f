using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Field widths of the batch entrust (362426) and the deal states that the position query
    /// leaves out.
    /// </summary>
    internal static class Consts
    {
        public const uint CLIENT_ID_LENGTH = 18;
        public const uint PASSWORD_MAX_LENGTH = 64;
        public const uint MSERVER_IP_LENGTH = 32;
        public const uint ENTRUST_WAY_LENGTH = 1;

        public const char REAL_TYPE_TRADE_SUCCESS = '1';
        public const char REAL_TYPE_WAIT_DONE = '2';
        public const char REAL_TYPE_SENDING = '3';
    }

    /// <summary>
    /// Names of the service slots of tag 23 in the JSON calls, spelled from the constant names.
    /// </summary>
    internal static class Globals
    {
        internal static class MSESBDefines
        {
            public const string UFX_SERVICE_UFX_SERVICE_CODE = "service_code";
            public const string UFX_SERVICE_UFX_SERVICE_VERSION = "service_version";
            public const string UFX_SERVICE_UFX_FUNCTION_NO = "function_no";
        }
    }

    /// <summary>
    /// Names of the user slots of tag 23 in the JSON calls, spelled from the constant names.
    /// </summary>
    internal static class TradeMessage
    {
        public const string client_id = "client_id";
        public const string branch_no = "branch_no";
        public const string op_entrust_way = "op_entrust_way";
    }

    /// <summary>
    /// How the history scheme query reads the authorised balance and end date out of the scheme
    /// parameters ("VariationBalance<>1000;", "VariationMoney":1000, "VariationEndDate":"20240101").
    /// </summary>
    internal static class TradeApiDefinition
    {
        public const string LessThanGreater = "<>";
        public const string VariationBalance = @"(?<=VariationBalance)<>[-\d.]+;";
        public const string VariationMoneyPrefix = "\"VariationMoney\":";
        public const string VariationMoneySuffix = ",";
        public const string VariationMoney = @"""VariationMoney"":[-\d.]+,?";
        public const string VariationEndDatePrefix = "\"VariationEndDate\":";
        public const string VariationEndDate = @"""VariationEndDate"":""?\d+""?";

        internal static class Function
        {
            public const int QueryHisSchemeDetailInfo = 5180999;
        }
    }

    /// <summary>
    /// 算法场景
    /// </summary>
    internal static class Command
    {
        public const string S_LevelOne = "1";
    }

    internal enum TradeApiStrategyInsStatus
    {
        Running = '0',
        Completed = '1',
        Terminated = '2',
    }

    /// <summary>
    /// The algorithm instruction states as the responses show them.
    /// </summary>
    internal static class TradeApiStrategyInsStatusHelper
    {
        public static string GetStatus(TradeApiStrategyInsStatus status) => ((char)status).ToString();

        /// <summary>An instruction is over once it is completed or terminated.</summary>
        public static bool IsTerminal(string status) => status == GetStatus(TradeApiStrategyInsStatus.Completed) || status == GetStatus(TradeApiStrategyInsStatus.Terminated);
    }

    /// <summary>
    /// 证券信息查询（最大可买的账户自动查询）
    /// </summary>
    internal class ExtstkInfoQryRequest : Request
    {
        public ExtstkInfoQryRequest() : base(null)
        {
        }

        public string ExchangeType { get; set; }
        public string StockCode { get; set; }
        public char CashGroupProp { get; set; }
    }

    internal class ExtstkInfoQryResponse : IResponse
    {
        public string StockAccount { get; set; }
        public char CannotEntrustFlag { get; set; }
    }

    /// <summary>
    /// Sends a function whose fields are the keys of a dictionary and whose values are its
    /// values, and hands the reply to the caller's reader, or its error to the error handler.
    /// </summary>
    internal class T2SDKHelper
    {
        private static readonly T2SDKHelper instance = new T2SDKHelper();

        public static T2SDKHelper Instance() => instance;

        public Task SendBizMessage(int functionNo, IDictionary<string, object> parameters, Action<IT2UnPacker> reader, Action<Exception> error)
        {
            return new UfxFunction
            {
                FunctionNo = functionNo,
                PackerHandler = packer =>
                {
                    foreach (var item in parameters)
                    {
                        var type = item.Value is char ? T2PackerFieldType.Char
                            : item.Value is int || item.Value is long ? T2PackerFieldType.Int
                            : item.Value is double || item.Value is decimal ? T2PackerFieldType.Double : T2PackerFieldType.String;
                        packer.AddField(item.Key, type, 16000000, 4);
                    }
                    foreach (var item in parameters)
                    {
                        packer.AddValue(item.Value);
                    }
                },
                UnPackerHandler = reader,
                ExceptionHandler = error
            }.Call();
        }
    }

    public partial class PTradeApi
    {
        /// <summary>The extension text mark of a strategy that opens positions.</summary>
        private const string OpenSetConst = "OpenSet";

        private const string StrZero = "0";

        private static class AlgoParamConst
        {
            public const string OtherPriceCode = "OtherPriceCode";
        }

        /// <summary>
        /// Function numbers that the deployment may set.
        /// </summary>
        private static class Config
        {
            public static int BondTradeBtjrealtimeQueryiId { get; set; } = 362966;
        }
    }
}
