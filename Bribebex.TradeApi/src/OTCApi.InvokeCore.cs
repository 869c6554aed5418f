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
                        .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && T2FieldCodes.FieldType(p.PropertyType) != null)
                        .Select(p => new { Property = p, Value = p.GetValue(request) })
                        .Where(v => v.Value != null)
                        .ToList();
                    foreach (var v in values) packer.AddField(v.Property.Name.TranslateCode(), T2FieldCodes.FieldType(v.Property.PropertyType).Value, 16000000, 4);
                    foreach (var v in values) packer.AddValue(v.Value);
                },
                UnPackerHandler = reply.ReadRows,
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call().ConfigureAwait(false);
            return reply;
        }
    }
}
