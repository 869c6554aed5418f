using System.Threading.Tasks;
using Bribebex.WPF.Core;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券指标查询请求（033 QueryMarginIndicatorViewModel）：只带基类所送的登录与身份字段
    /// </summary>
    public class MarginIndicatorRequest : Request
    {
        /// <summary>
        /// No file gives its function number: this is an opaque number made from the name
        /// "FUNC_MARGIN_INDICATOR_QRY" (its 31-bit FNV-1a hash), which the T2 stand-in answers as asked.
        /// </summary>
        public const int FunctionNo = 413272369;

        public MarginIndicatorRequest(IUser user) : base(user)
        {
        }
    }

    /// <summary>
    /// 融资融券指标（每行一条；画面未读取其字段）
    /// </summary>
    public class MarginIndicatorResponse : BindableBase, IResponse
    {
    }

    public partial interface ISecuApi
    {
        /// <summary>
        /// 融资融券指标查询
        /// </summary>
        Task<Reply<MarginIndicatorResponse>> QueryMarginIndicator(MarginIndicatorRequest request);
    }

    public partial class PTradeApi
    {
        /// <summary>
        /// 融资融券指标查询
        /// </summary>
        public async Task<Reply<MarginIndicatorResponse>> QueryMarginIndicator(MarginIndicatorRequest request)
        {
            var reply = new Reply<MarginIndicatorResponse>();

            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = MarginIndicatorRequest.FunctionNo,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);

                    packer.AddField("sys_id", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("clistr", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("station_addr", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("zyfl", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                },
                UnPackerHandler = (unpacker) =>
                {
                    while (!unpacker.IsEOF)
                    {
                        reply.Result.Add(new MarginIndicatorResponse());
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                    DetectReloginRequired(ex.Message);
                }
            }.Call();

            return reply;
        }
    }
}
