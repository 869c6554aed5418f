using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class UFTApi
    {
        /// <summary>
        /// 融资融券指标查询：PTradeApi 的同名函数号，经 UFT 的登录与身份字段送出
        /// </summary>
        public async Task<Reply<MarginIndicatorResponse>> QueryMarginIndicator(MarginIndicatorRequest request)
        {
            var reply = new Reply<MarginIndicatorResponse>();
            await new UfxFunction()
            {
                FunctionNo = MarginIndicatorRequest.FunctionNo,
                PackerHandler = packer =>
                {
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("1708", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1854", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1090", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1152", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2309", T2PackerFieldType.String, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                },
                UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        reply.Result.Add(new MarginIndicatorResponse());
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }
    }
}
