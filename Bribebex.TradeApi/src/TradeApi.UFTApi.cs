/*
 * Packs one withdraw message into a T2 packer: WithdrawContext3 declares fourteen fields, then
 * writes one value per field from its request. Fields and values are matched by position, so the
 * AddValue calls must follow the same order as the AddField calls.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
namespace Bribebex.TradeApi {
    public partial class UFTApi:ISecuApi,ITradeApi
    {
        private sealed partial class WithdrawContext3 {
            /// <summary>
            /// BranchNo and EntrustNo are the only fields declared INT; the other twelve are
            /// STRING.
            /// </summary>
            internal void Pack(IT2Packer packer) {
                packer.AddField(TradeField.OpEntrustWay, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.OpStation, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.BranchNo, T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(TradeField.ClientID, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.FundAccount, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.Password, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.Token, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.EntrustNo, T2PackerFieldType.INT, 16000000, 4);
                packer.AddField(TradeField.EntrustProp, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.ExchangeType, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.ClientGUID, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.ClientInfo, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.ClientIP, T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField(TradeField.ClientMAC, T2PackerFieldType.STRING, 16000000, 4);
                // Values fill the declared fields in order, so adding or moving a field without
                // moving its value shifts every later value by one field. For example, EntrustProp
                // would land in the INT EntrustNo field.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                // UserToken fills the Token field, because only position links a value to its
                // field, not its name.
                packer.AddValue(request.UserToken);
                packer.AddValue(request.EntrustNo);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            }
        }
    }
}
