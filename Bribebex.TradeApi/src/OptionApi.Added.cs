using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// The option fund transfer: sent as OptionPTradeApi.CapitalTransfer sends it (function 362818, its
        /// fields), through this API's UfxFunction.
        /// </summary>
        public async Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request)
        {
            var reply = new Reply<CapitalTransferResponse>();
            var func = new UfxFunction(dataHandler, SysNodeId);
            func.FunctionNo = 362818;
            // Seventeen fields, seventeen values, in matching order.
            func.PackerHandler = (packer) =>
            {
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("money_type", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("occur_balance", T2PackerFieldType.Double, 16000000, 4);
                packer.AddField("trans_direction", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.MoneyType);
                packer.AddValue(request.OccurBalance);
                packer.AddValue(request.TransDirection);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.PtEntrustSrc);
            };
            func.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);
            };

            await func.Call();
            return reply;
        }
    }
}
