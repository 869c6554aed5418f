using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using TORREBEX.Communication;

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
        /// Reads the unpacker's rows, from its current one to the end, into Result (the first also as
        /// Response): each property of a field's type from the column its name spells (EntrustNo from
        /// entrust_no).
        /// </summary>
        internal void ReadRows(IT2UnPacker unpacker)
        {
            var properties = typeof(TResponse).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0 && T2FieldCodes.FieldType(p.PropertyType) != null)
                .Select(p => new { Property = p, Name = p.Name.TranslateCode() }).ToList();
            while (!unpacker.IsEOF)
            {
                var row = new TResponse();
                foreach (var column in properties.Where(c => unpacker.FindColIndex(c.Name) >= 0))
                {
                    var p = column.Property;
                    var name = column.Name;
                    var type = p.PropertyType.IsEnum ? typeof(int) : p.PropertyType;
                    object value = type == typeof(string) ? unpacker.GetStr(name)
                        : type == typeof(char) ? unpacker.GetChar(name)
                        : type == typeof(double) || type == typeof(float) || type == typeof(decimal) ? (object)unpacker.GetDouble(name)
                        : unpacker.GetInt64(name);
                    p.SetValue(row, p.PropertyType.IsEnum ? Enum.ToObject(p.PropertyType, value) : Convert.ChangeType(value, type));
                }
                if (this.Result.Count == 0) this.Response = row;
                this.Result.Add(row);
                unpacker.Next();
            }
        }

        /// <summary>
        /// A reply that carries the error of an awaited call, if it has one, else the rows of its first result set.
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
                result.ResponseData.GetResultSet(0).ReadInto(reply);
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
