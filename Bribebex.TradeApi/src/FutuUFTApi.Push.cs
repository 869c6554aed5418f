using System;
using System.Collections.Concurrent;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Newtonsoft.Json;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class FutuUFTApi : IFutuApi, ITradeApi
    {
        #region 交易接口 委托及申报
        /// <summary>
        /// Handles every business message from the server: issue type 33101 carries order and fill
        /// pushes, and function 620000 is a heartbeat. Anything else is ignored.
        /// </summary>
        private void OnReceivedBizMessage(object sender, IT2ESBMessage message)
        {
            // The issue type is read from item 53 before any other check, so heartbeats must also
            // carry that item for this call to succeed.
            int issueType = message.GetItem(53).GetInt(0);
            if (issueType == 33101)
            {
                DebugHelper.SendT2Message(message, issueType);
                IT2DataHandler dataHandler = sender as IT2DataHandler;
                // A push without a body has nothing to unpack; the transport error codes are
                // logged instead, and the method returns before any unpacker is taken.
                if (message.MsgBody == null)
                {
                    UcfContext.LogException(new T2CommunicationException(message.FunctionID, message.ReturnCode, message.ErrorNo, message.ErrorInfo), null);
                    return;
                }
                // The unpacker is released at the end of the 33101 branch, even when an exception
                // is thrown while parsing a push.
                IT2UnPacker unpacker = dataHandler.GetT2UnPacker(message.MsgBody);
                try
                {
                    // A nonzero return code means the body holds an error number and text instead
                    // of push content, so the result is logged and no subscriber is called.
                    if (message.ReturnCode != 0)
                    {
                        int errorNo = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(838));
                        string errorInfo = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(858));
                        UcfContext.LogException(new UfxException(errorNo, errorInfo), null);
                    }
                    else
                    {
                        int flagIndex = ((IT2ResultSet)unpacker).FindColIndex(FieldNameTable.FieldNames.yqHGJ2SXdjj(882));
                        // A push without the flag column is dropped silently.
                        if (flagIndex >= 0)
                        {
                            string content = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(890));
                            // Only 'B' is routed to the fill parser; every other flag value,
                            // including unexpected ones, is treated as an order-status push.
                            if (((IT2ResultSet)unpacker).GetCharByIndex(flagIndex) != 'B')
                            {
                                ParseEntrustPush(content);
                            }
                            else
                            {
                                ParseDealPush(content);
                            }
                        }
                    }
                }
                finally
                {
                    dataHandler.ReleaseT2UnPacker(unpacker);
                }
                return;
            }
            if (message.FunctionID == 620000)
            {
                // The heartbeat time is taken from the local clock, not from the message.
                HeartbeatTime = DateTime.Now;
                LogTool.LogInfo(FieldNameTable.FieldNames.yqHGJ2SXdjj(898), null);
            }
        }

        private void ParseEntrustPush(string content)
        {
            // Fields are split on the 0x01 separator and read by fixed position, so every index
            // below depends on the server's field order; a push with fewer than 31 fields throws
            // IndexOutOfRangeException here.
            string[] fields = content.Split(new char[] { '\u0001' });
            FutuQryEntrustResponse response = new FutuQryEntrustResponse();
            response.HSFlag = true;
            response.ExchangeType = fields[2];
            response.ContractCode = fields[3];
            response.EntrustNo = fields[0];
            // Taking [0] of a field throws if that field arrived empty, so single-character codes
            // must never be blank in a push.
            response.HedgeType = fields[6][0];
            response.EntrustBS = fields[4][0];
            response.FuturesDirection = fields[5][0];
            // Quantities are parsed as double and then truncated toward zero, so a text value such
            // as "3.0" gives 3 and "2.9" gives 2; double.Parse uses the current culture's decimal
            // separator.
            response.EntrustAmount = (int)double.Parse(fields[12]);
            response.EntrustPrice = double.Parse(fields[15]);
            response.EntrustStatus = fields[16][0];
            response.BusinessAmount = (int)double.Parse(fields[13]);
            response.EntrustTime = fields[23];
            response.OrderRef = fields[29];
            response.CancleInfo = fields[30];
            EntrustReturn?.Invoke(response);
        }

        /// <summary>
        /// Fill pushes use a different field layout from order pushes: the contract code is at 4
        /// instead of 3, and the trade id sits at 3.
        /// </summary>
        private void ParseDealPush(string content)
        {
            string[] fields = content.Split(new char[] { '\u0001' });
            FutuQryDealResponse response = new FutuQryDealResponse();
            response.HSFlag = true;
            response.ExchangeType = fields[2];
            response.ContractCode = fields[4];
            response.BusinessId = fields[3];
            response.HedgeType = fields[9][0];
            response.EntrustBS = fields[5][0];
            response.FuturesDirection = fields[6][0];
            response.BusinessPrice = double.Parse(fields[7]);
            response.BusinessAmount = (int)double.Parse(fields[8]);
            response.EntrustNo = fields[0];
            // The fill time is parsed as an integer, so a value with separators such as colons
            // throws FormatException.
            response.BusinessTime = int.Parse(fields[26]);
            response.EntrustStatus = fields[19][0];
            dealReturnHandler?.Invoke(response);
        }
        #endregion 交易接口 委托及申报

        /// <summary>
        /// Holds one settlement-confirmation call; the packer writes field definitions first and
        /// then values.
        /// </summary>
        private sealed class SettlementConfirmContext
        {
            public FutuSettlementConfirmRequest request;
            public Reply<FutuSettlementConfirmResponse> reply;

            /// <summary>
            /// The AddValue calls must follow the same order and count as the AddField calls,
            /// because values are matched to columns by position.
            /// </summary>
            internal void PackSettlementConfirm(IT2Packer packer)
            {
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
            }

            internal void OnSettlementConfirmError(Exception ex)
            {
                reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Holds one order-placement call; Owner is needed so the accepted order can be raised to
        /// the same order-status subscribers as pushed updates.
        /// </summary>
        private sealed class EntrustContext
        {
            public FutuEntrustRequest request;
            public Reply<FutuEntrustResponse> reply;
            public FutuUFTApi Owner;
            /// <summary>The request id of a request-numbered order (EntrustAsync), else 0.</summary>
            public int RequestId;

            /// <summary>
            /// Eighteen columns are declared and eighteen values are added in the same order;
            /// inserting a field means changing both lists at the same position.
            /// </summary>
            internal void PackEntrust(IT2Packer packer)
            {
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(292), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5564), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(324), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(418), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(370), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(456), T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4306), T2PackerFieldType.Double, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2790), T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.FuturesAccount);
                packer.AddValue(request.ContractCode);
                packer.AddValue(request.EntrustBS);
                packer.AddValue(request.FuturesDirection);
                packer.AddValue(request.HedgeType);
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.EntrustPrice);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.OrderRef);
            }

            /// <summary>
            /// Only the entrust number, time and status come from the reply; every other field of
            /// the order-status object is copied from the original request.
            /// </summary>
            internal void UnpackEntrust(IT2UnPacker unpacker)
            {
                FutuEntrustResponse response = reply.Response;
                response.EntrustNo = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(346));
                response.EntrustTime = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(584));
                // A synthetic order-status update is raised straight away, so subscribers see the
                // new order before any server push for it arrives.
                FutuQryEntrustResponse entrust = new FutuQryEntrustResponse();
                entrust.HSFlag = true;
                entrust.ExchangeType = request.ExchangeType;
                entrust.ContractCode = request.ContractCode;
                entrust.EntrustNo = response.EntrustNo;
                entrust.HedgeType = request.HedgeType;
                entrust.EntrustBS = request.EntrustBS;
                entrust.FuturesDirection = request.FuturesDirection;
                entrust.EntrustAmount = request.EntrustAmount;
                entrust.EntrustPrice = request.EntrustPrice;
                entrust.EntrustStatus = ((IT2ResultSet)unpacker).GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(518));
                entrust.EntrustTime = response.EntrustTime;
                entrust.OrderRef = request.OrderRef;
                entrust.FundAccount = request.FundAccount;
                entrust.RequestId = RequestId;
                // Uses the owner's order-status event, the same one the push path fires, so
                // handlers get both kinds of update through one subscription.
                Owner.EntrustReturn?.Invoke(entrust);
            }

            internal void OnEntrustError(Exception ex)
            {
                reply.SetError(ex.Message);
            }
        }

        /// <summary>
        /// Holds one login call, and its reply later supplies the branch, client id and user token
        /// used by the settlement and order requests.
        /// </summary>
        private sealed class LoginContext
        {
            public FutuLoginRequest request;
            public Reply<FutuLoginResponse> reply;

            /// <summary>
            /// Three of the nine values are constants from the field-name table, not request data;
            /// positions must still line up with the declared columns.
            /// </summary>
            internal void PackLogin(IT2Packer packer)
            {
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8010), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8068), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8098), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8132), T2PackerFieldType.String, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8160), T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(FieldNameTable.FieldNames.yqHGJ2SXdjj(8196));
                packer.AddValue(FieldNameTable.FieldNames.yqHGJ2SXdjj(3990));
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(FieldNameTable.FieldNames.yqHGJ2SXdjj(1784));
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.UserProductInfo);
            }

            /// <summary>
            /// Fills the login response in place from the reply row; the operator station is echoed
            /// from the request because it is not read from the reply.
            /// </summary>
            internal void UnpackLogin(IT2UnPacker unpacker)
            {
                FutuLoginResponse response = reply.Response;
                response.BranchNo = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690));
                response.InitDate = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(1356));
                response.ClientId = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628));
                response.ClientName = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3732));
                response.FundAccount = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032));
                response.UserToken = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(142));
                response.AssetProp = ((IT2ResultSet)unpacker).GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732));
                response.OpStation = request.OpStation;
                response.TabConfirmFlag = ((IT2ResultSet)unpacker).GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(8202));
                response.LastDate = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(8236));
                // The error number and text are read with defaults of 0 and an empty string, so a
                // reply without those columns still counts as success.
                response.ErrorNo = ((IT2ResultSet)unpacker).GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(838), 0);
                response.ErrorInfo = ((IT2ResultSet)unpacker).GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(858), "");
            }

            internal void OnLoginError(Exception ex)
            {
                reply.SetError(ex.Message);
            }
        }

        private sealed partial class BalanceQueryClosure
        {
            public FutuQryBalanceRequest request;
            public Reply<FutuQryBalanceResponse> reply;
        }
    }
}
