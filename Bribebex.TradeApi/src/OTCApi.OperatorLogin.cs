/*
 * Sends three operator-level OTC requests through UfxFunction calls against the SysNodeId node: an
 * operator login, a query of the stations bound to an operator, and a replacement of that station
 * list. Each method creates a Reply, configures a UfxFunction with a function number and three
 * handlers, awaits Call, then returns the Reply. The PackerHandler declares columns with AddField
 * and then fills one row with AddValue in the same order. The UnPackerHandler copies returned
 * fields into the Reply, and the ExceptionHandler stores the exception message on it with
 * SetError. Station identifiers are sent with ':' separators and shown to callers with '-'.
 */
using System;
using TORREBEX.Communication;
using System.Threading.Tasks;
using LabelNames = Bribebex.TradeApi.OTCApiLabelNames;


namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        /// <summary>
        /// Login sends fifteen fields, the fourteen common identity fields plus OpPassword, and
        /// reads back one set of operator details into reply.Response.
        /// </summary>
        public async Task<Reply<OTCOperatorLoginResponse>> OTCOperatorLogin(OTCOperatorLoginRequest request)
        {
            // The reply is created before the call so the handler lambdas can capture it; the
            // unpacker and the exception handler both write into this same instance.
            var reply = new Reply<OTCOperatorLoginResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_LOGIN,
                PackerHandler = (packer) =>
                {
                    // Each AddField declares one column, and the AddValue calls below fill them
                    // purely by position with no label. A field added here without a matching
                    // AddValue at the same position shifts every later value into the wrong
                    // column. BranchNo is the only INT column and OpEntrustWay the only CHAR.
                    packer.AddField(LabelNames.OpEntrustWay, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(LabelNames.OpStation, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.BranchNo, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(LabelNames.ClientId, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.FundAccount, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.Password, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.UserToken, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientGuid, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientInfo, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientIP, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientMAC, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.AccountCode, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.AssetNo, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.OperatorNo, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.OpPassword, T2PackerFieldType.STR, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpPassword);
                },
                UnPackerHandler = (unpacker) =>
                { 
                    // Only a single record is read: four fields are copied onto reply.Response,
                    // and no call to Next is made, so any further rows are not visited.
                    var response = reply.Response;
                    response.FundAccount = unpacker.GetStr(LabelNames.FundAccount);
                    response.Password = unpacker.GetStr(LabelNames.Password);
                    response.OperatorKind = unpacker.GetChar(LabelNames.OperatorKind);
                    response.OperatorName = unpacker.GetStr(LabelNames.OperatorName);
                },
                ExceptionHandler = (ex) => reply.SetError(ex.Message)
            }.Call();

            // Returned after Call has been awaited; if the ExceptionHandler ran, the reply carries
            // the exception message through SetError.
            return reply;
        }

        /// <summary>
        /// The station query sends the same fourteen common fields as login, without OpPassword,
        /// and collects every returned row into reply.Result.
        /// </summary>
        public async Task<Reply<OTCOperatorStationQryResponse>> QueryOTCOperatorStation(OTCOperatorStationQryRequest request)
        {
            var reply = new Reply<OTCOperatorStationQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_STATION_QRY,
                PackerHandler = (packer) =>
                {
                    packer.AddField(LabelNames.OpEntrustWay, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(LabelNames.OpStation, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.BranchNo, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(LabelNames.ClientId, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.FundAccount, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.Password, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.UserToken, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientGuid, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientInfo, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientIP, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientMAC, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.AccountCode, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.AssetNo, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.OperatorNo, T2PackerFieldType.STR, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are appended to reply.Result rather than reply.Response because this
                    // query can yield many rows; with zero rows the loop body never runs and
                    // Result stays as the Reply created it.
                    var response = reply.Result;
                    // Next must be called at the end of each pass, since it is what moves the
                    // cursor toward IsEOF; without it the loop would read the same row forever.
                    while (!unpacker.IsEOF)
                    {
                        // AuthBindStation is converted from ':' to '-' on read, so a value such as
                        // "AA:BB:CC" reaches the caller as "AA-BB-CC". The ?. lets a null field
                        // stay null instead of throwing.
                        var temp = new OTCOperatorStationQryResponse
                        {
                            NickName = unpacker.GetStr(LabelNames.NickName),
                            AuthBindStation = unpacker.GetStr(LabelNames.AuthBindStation)?.Replace(':', '-'),
                            PtAuthBindIpAddress = unpacker.GetStr(LabelNames.PtAuthBindIpAddress),
                            BindDate = unpacker.GetInt(LabelNames.BindDate),
                            PositionStr = unpacker.GetStr(LabelNames.PositionStr),
                        };
                        response.Add(temp);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) => reply.SetError(ex.Message)
            }.Call();

            return reply;
        }

        /// <summary>
        /// Setting stations first packs the caller's list into a separate nested buffer, then sends
        /// that buffer as one CLOB column alongside the fourteen common fields.
        /// </summary>
        public async Task<Reply<OTCOperatorStationSetResponse>> SetOTCOperatorStation(OTCOperatorStationSetRequest request)
        {
            var reply = new Reply<OTCOperatorStationSetResponse>();

            // clobPacker is built and finished outside the PackerHandler, so its buffer is
            // complete before the outer request is assembled. StationInfos must be non-null: a
            // foreach over null throws here, before any UfxFunction exists, so that exception
            // never reaches SetError.
            T2Packer clobPacker = new T2Packer();
            clobPacker.BeginPack();
            // The nested packet has three columns in this order, and the three AddValue calls per
            // item must match it, giving one row per station entry. An empty list produces the
            // column header with no rows.
            clobPacker.AddField(LabelNames.NickName, T2PackerFieldType.STR, 16000000, 4);
            clobPacker.AddField(LabelNames.PtAuthBindIpAddress, T2PackerFieldType.STR, 16000000, 4);
            clobPacker.AddField(LabelNames.AuthBindStation, T2PackerFieldType.STR, 16000000, 4);

            foreach (var item in request.StationInfos)
            {
                clobPacker.AddValue(item.NickName);
                clobPacker.AddValue(item.PtAuthBindIpAddress);
                // This reverses the query's conversion, turning caller-facing '-' separators back
                // into ':'. For example, "AA-BB" is sent as "AA:BB", and null stays null.
                clobPacker.AddValue(item.AuthBindStation?.Replace('-', ':'));
            }
            clobPacker.EndPack();


            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_STATION_SET,
                PackerHandler = (packer) =>
                {
                    packer.AddField(LabelNames.OpEntrustWay, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(LabelNames.OpStation, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.BranchNo, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(LabelNames.ClientId, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.FundAccount, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.Password, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.UserToken, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientGuid, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientInfo, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientIP, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.ClientMAC, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.AccountCode, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.AssetNo, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(LabelNames.OperatorNo, T2PackerFieldType.STR, 16000000, 4);
                    // StationInfo is declared as CLOB and is filled by the last AddValue with the
                    // nested packer's buffer, keeping it the fifteenth column.
                    packer.AddField(LabelNames.StationInfo, T2PackerFieldType.CLOB, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(clobPacker.PackerBuffer);
                },
                UnPackerHandler = (unpacker) =>
                {
                    var response = reply.Response;
                },
                ExceptionHandler = (ex) => reply.SetError(ex.Message)
            }.Call();

            // The UnPackerHandler copies no fields, so of the three handlers only the
            // ExceptionHandler writes to this reply.
            return reply;
        }
    }
}
