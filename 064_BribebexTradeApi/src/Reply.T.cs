using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 请求回应
    /// </summary>
    public class Reply<TResponse> : Reply where TResponse : IResponse, new()
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public Reply() : base()
        {
            // Both members start non-null, so callers can read Response or iterate Result without
            // a null check unless a setter later assigns null.
            this.Response = new TResponse();
            this.Result = new List<TResponse>();
        }

        /// <summary>
        /// Starts with the given response object, which the handlers of the call then fill.
        /// </summary>
        public Reply(TResponse response) : this()
        {
            this.Response = response;
        }

        /// <summary>
        /// A reply that carries the error of an awaited call, if it has one.
        /// </summary>
        public static Reply<TResponse> New(UfxResult result)
        {
            var reply = new Reply<TResponse>();
            if (result.ErrorCode != S_OK)
            {
                reply.SetError(result.ErrorCode, result.ErrorMessage);
            }
            else if (result.ResponseData != null && result.ResponseData.ResultSets.Count > 0)
            {
                // Each row of the first result set is read into a response, each property from the
                // column of its name as the counter spells it (EntrustNo from entrust_no).
                var rows = result.ResponseData.GetResultSet(0);
                var properties = typeof(TResponse).GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0).ToList();
                while (rows.MoveNext())
                {
                    var row = new TResponse();
                    foreach (var property in properties)
                    {
                        var value = rows.Get(Regex.Replace(property.Name, "(?<=[a-z0-9])(?=[A-Z])", "_").ToLowerInvariant(), property.PropertyType);
                        if (value != null) property.SetValue(row, value);
                    }
                    reply.Result.Add(row);
                }
                reply.Response = reply.Result.FirstOrDefault() ?? reply.Response;
            }
            return reply;
        }

        /// <summary>
        /// An awaited call's result read as a reply (Reply&lt;T&gt;.New), as the option API's queries return it.
        /// </summary>
        public static implicit operator Reply<TResponse>(UfxResult result) => New(result);

        /// <summary>
        /// 应答
        /// </summary>
        public TResponse Response { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public List<TResponse> Result { get; set; }
    }
}
