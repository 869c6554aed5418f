/*
 * Sends an option order withdrawal as UFX function 362011 and turns the answer into a Reply. The
 * packer callback declares eighteen request fields and fills them from the request. The unpacker
 * callback copies the returned values into the reply's Response. The exception callback records
 * the error on the same reply, so callers check the reply rather than catch exceptions.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <content>
    /// 该部份包含期权接口
    /// </content>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {

        /// <summary>
        /// The three callbacks capture the local reply, so everything they write is visible to the
        /// caller once Call has finished.
        /// </summary>
        public async Task<Reply<OptionWithdrawResponse>> OptionWithdraw(OptionWithdrawRequest request)
        {
            Reply<OptionWithdrawResponse> reply = new Reply<OptionWithdrawResponse>();

            // The function is bound to this instance's T2 data handler and system node id, so the
            // request goes through the connection this API already holds.
            UfxFunction function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362011,
                PackerHandler = (packer) =>
                {
                    this.packSender(packer);
                    // Each field is declared with the same width and scale arguments; only the
                    // name and the INT, CHAR or VARCHAR type differ.
                    packer.AddField("yybdm", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("wtfs", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("ip", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("czryh", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("thzfdm", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("fundid", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("category", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("opsource", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("bz", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("htxh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("jylb", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientid", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientinfo", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientip", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientmac", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("cpzh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zcdyh", T2PackerFieldType.VARCHAR, 16000000, 4);

                    this.packRequestSender(packer, request);

                    // Values are paired with the declared fields by position, eighteen for
                    // eighteen, so adding, removing or reordering one side without the other
                    // shifts every later value into the wrong field.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    // BranchNo appears a second time here because the fourth field, czryh, takes
                    // the same value as the first.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // This fixed character fills the eighth field, category, which the request
                    // object does not supply.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    var res = reply.Response;
                    // A missing wtrq field yields 0 and a missing wthth field yields an empty
                    // string, so absent values never leave these properties null.
                    res.InitDate = unpacker.GetInt("wtrq", 0);
                    res.EntrustNo = this.ReadErrorMessage(unpacker);
                    res.EntrustNoOld = unpacker.GetStr("wthth", "");
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the exception message is kept, so the caller receives a Reply carrying
                    // the error text instead of a thrown exception.
                    reply.SetError(ex.Message);
                }
            };

            await function.Call();

            return reply;
        }

    }
}
