using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// Sends an algorithmic-trading opening-settings update to the counter and returns a reply
        /// that carries only success or an error, because the unpack handler reads nothing back.
        /// </summary>
        private async Task<Reply<AlgoUpdateOpenSetResponse>> AlgoUpdateOpenSetAsync(AlgoUpdateOpenSetRequest request)
        {
            Reply<AlgoUpdateOpenSetResponse> reply = new Reply<AlgoUpdateOpenSetResponse>();
            var fun = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 5180928,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // Fields are declared here and values are added further down; both lists must
                    // stay in the same order, since each AddValue fills the next declared field.
                    packer.AddField(SSFields.UFX_OP_STATION, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_FUND_ACCOUNT, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_ASSET_PROP, T2PackerFieldType.CHAR, 16000000, 4);
                    // The settings list goes over as one RAW field that SerializeAlgoOpenSets
                    // produces, not as one field per setting.
                    packer.AddField(SSFields.UFX_ALGO_OPEN_SET, T2PackerFieldType.RAW, 16000000, 4);
                    packer.AddField(SSFields.UFX_PASSWORD, T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpStation);  //穿透式操作站点 必须
                    packer.AddValue(request.FundAccount);  //资金账号 必须
                    packer.AddValue(request.AssetProp);  //产品属性（输入具体值，0：就是自然人证券户 1：专户 ，2：产品户） 必须
                    packer.AddValue(SerializeAlgoOpenSets(request.AlgoOpenSets));
                    packer.AddValue(request.Password);  //密码  必须
                },
                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // A UfxException keeps the counter's own error code in the reply; any other
                    // exception is reported by its message alone.
                    if (ex is UfxException ufxEx)
                    {
                        reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                }
            };
            await fun.Call();
            return reply;
        }
    }
}
