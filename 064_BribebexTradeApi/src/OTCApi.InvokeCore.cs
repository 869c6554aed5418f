using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OTCApi
    {
        /// <summary>
        /// The back-office functions that OTCApi reaches through InvokeCore; each value is the
        /// function number that its region title names.
        /// </summary>
        private enum Method
        {
            COSP04001809S_RQU_KHZHXXCX = 14001,
            COZH18019501S_RQU_GMWPKSP = 14102,
        }

        /// <summary>
        /// Sends the request's properties as fields named after them (snake case) to the function
        /// of the method, and reads each reply row into a response by the same names: the first
        /// row is the Response, every row is in Result.
        /// </summary>
        private async Task<Reply<TResponse>> InvokeCore<TResponse>(Method method, Request request) where TResponse : IResponse, new()
        {
            var reply = new Reply<TResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = (int)method,
                PackerHandler = packer =>
                {
                    var values = request.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && FieldType(p.PropertyType) != null)
                        .Select(p => new { Property = p, Value = p.GetValue(request) })
                        .Where(v => v.Value != null)
                        .ToList();
                    foreach (var v in values) packer.AddField(v.Property.Name.TranslateCode(), FieldType(v.Property.PropertyType).Value, 16000000, 4);
                    foreach (var v in values) packer.AddValue(v.Value);
                },
                UnPackerHandler = unpacker =>
                {
                    var properties = typeof(TResponse).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0 && FieldType(p.PropertyType) != null)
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
                        if (reply.Result.Count == 0) reply.Response = row;
                        reply.Result.Add(row);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call().ConfigureAwait(false);
            return reply;
        }

        private static T2PackerFieldType? FieldType(Type type)
        {
            if (type == typeof(string)) return T2PackerFieldType.String;
            if (type == typeof(char)) return T2PackerFieldType.Char;
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) return T2PackerFieldType.Double;
            if (type.IsEnum || type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(bool)) return T2PackerFieldType.Int;
            return null;
        }
    }
}
