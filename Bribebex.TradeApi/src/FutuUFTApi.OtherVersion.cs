// Left out of the build: members of FutuUFTApi from another version (moved out of their pieces).
// Each stands in fuller form in another piece: the T2DataPacket forms of the main piece as the
// UfxFunction forms of pieces 7 and 8, QryEntrust as piece 4's, QryHisDeal as piece 5's.
using System;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class FutuUFTApi
    {
        // from FutuUFTApi.BalanceContract.cs
        /// <summary>
        /// 委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<FutuQryEntrustResponse>> QryEntrust(FutuQryEntrustRequest request)
        {
            var reply = new Reply<FutuQryEntrustResponse>();
            // Ensures the first page is requested before any row has been counted.
            var count = request.QueryRequestNum;
            // The resume position starts empty and is carried between pages through this captured
            // variable.
            var positionStr = "";
            // Same paging rule as the other queries: continue only after a full page and while no
            // error is recorded.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // Reset so that the test after the call sees this page alone.
                count = 0;
                await new UfxFunction(this.DataHandler)
                {
                    FunctionNo = 338300,
                    PackerHandler = packer =>
                    {
                        packer.AddField(Resources.UfxField.OpEntrustWay, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.OpStation, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.BranchNo, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_INT), 16000000, 4);
                        packer.AddField(Resources.UfxField.ClientId, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.FundAccount, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.Password, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.UserToken, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.AssetProp, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.ExchangeType, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.VContractCode, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.EntrustNo, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        // Declared as a string field, while the value added for it below is
                        // request.QueryRequestNum.
                        packer.AddField(Resources.UfxField.QueryRequestNum, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        packer.AddField(Resources.UfxField.PositionStr, (T2PackerFieldType.T2_PACKER_FIELD_TYPE_STRING), 16000000, 4);
                        //value
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.ContractCode);
                        packer.AddValue(request.EntrustNo);
                        packer.AddValue(request.QueryRequestNum);
                        // Resumes from the position taken from the previous page's last row.
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var item = new FutuQryEntrustResponse();
                            item.HSFlag = true;
                            item.MoneyType = unpacker.GetStr(Resources.UfxField.VMoneyType);
                            item.BusinessType = unpacker.GetStr(Resources.UfxField.BusinessType);
                            item.ExchangeType = unpacker.GetStr(Resources.UfxField.ExchangeType);
                            item.ClientId = unpacker.GetStr(Resources.UfxField.ClientId);
                            item.ContractCode = unpacker.GetStr(Resources.UfxField.VContractCode);
                            item.ContractType = unpacker.GetStr(Resources.UfxField.ContractType);
                            item.EntrustNo = unpacker.GetStr(Resources.UfxField.EntrustNo);
                            item.HedgeType = unpacker.GetChar(Resources.UfxField.HedgeType);
                            item.EntrustBalance = unpacker.GetInt(Resources.UfxField.EntrustBalance);
                            item.EntrustStatus = unpacker.GetChar(Resources.UfxField.EntrustStatus);
                            item.EntrustTime = unpacker.GetInt(Resources.UfxField.EntrustTime);
                            item.PriceType = unpacker.GetChar(Resources.UfxField.PriceType);
                            item.VolumeOriginal = unpacker.GetInt(Resources.UfxField.VolumeOriginal);
                            item.WithdrawalCount = unpacker.GetInt(Resources.UfxField.WithdrawalCount);
                            item.DealedCount = unpacker.GetInt(Resources.UfxField.DealedCount);
                            item.EntrustSource = unpacker.GetInt(Resources.UfxField.EntrustSource);
                            item.EntrustPrice = unpacker.GetDouble(Resources.UfxField.EntrustPrice);
                            item.BusinessPrice = unpacker.GetDouble(Resources.UfxField.BusinessPrice);
                            item.Remark = unpacker.GetStr(Resources.UfxField.Remark);
                            item.EntrustSourceString = unpacker.GetStr(Resources.UfxField.EntrustSourceString);
                            item.EntrustBS = unpacker.GetChar(Resources.UfxField.EntrustBS);
                            item.FuturesDirection = unpacker.GetChar(Resources.UfxField.FuturesDirection);
                            item.Currency = unpacker.GetStr(Resources.UfxField.Currency);
                            item.InvestorCode = unpacker.GetStr(Resources.UfxField.InvestorCode);
                            item.InvestorCodeName = unpacker.GetStr(Resources.UfxField.InvestorCodeName);
                            item.OpenCloseFlag = unpacker.GetChar(Resources.UfxField.OpenCloseFlag);
                            item.OpStation = unpacker.GetStr(Resources.UfxField.OpStation);
                            item.OpEntrustWay = unpacker.GetStr(Resources.UfxField.OpEntrustWay);
                            // The position is read before ClientIdType, but only the value from
                            // the last row survives to the next request.
                            positionStr = unpacker.GetStr(Resources.UfxField.PositionStr);
                            item.ClientIdType = unpacker.GetInt(Resources.UfxField.ClientIdType);
                            reply.Result.Add(item);
                            // All fields of a row are read before moving on, because the getters
                            // read from the current row.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Ends the paging loop and leaves earlier pages in the result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // Callers should check the error state, since the result may hold only part of the
            // orders.
            return reply;
        }

        // from FutuUFTApi.EntrustQry.cs
        /// <summary>
        /// 获取历史成交.
        /// </summary>
        /// <param name="request">查询条件.</param>
        /// <returns>响应结果.</returns>
        public async Task<Reply<FutuQryHisDealResponse>> QryHisDeal(FutuQryHisDealRequest request)
        {
            var reply = new Reply<FutuQryHisDealResponse>();
            // Same paging rule as the other queries: keep requesting while each page is full and
            // no error is set.
            var count = request.QueryRequestNum;
            // Cursor for historical fills, starting empty for the first page.
            var positionStr = "";
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                count = 0;
                await new UfxFunction(this.T2)
                {
                    FunctionNo = 339853,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("begin_date", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("end_date", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var list = reply.Result;
                            var item = new FutuQryHisDealResponse();
                            item.InitDate = unpacker.GetInt("init_date");
                            item.FundAccount = unpacker.GetStr("fund_account");
                            item.ClientName = unpacker.GetStr("client_name");
                            item.FuturesAccount = unpacker.GetStr("futures_account");
                            item.FutuCode = unpacker.GetStr("futu_code");
                            item.MoneyType = unpacker.GetStr("money_type");
                            item.ReportTime = unpacker.GetInt("report_time");
                            item.AmountPerHand = unpacker.GetInt("amount_per_hand");
                            item.ExchangeType = unpacker.GetStr("exchange_type");
                            item.EntrustNo = unpacker.GetStr("entrust_no");
                            item.BusinessNo = unpacker.GetStr("business_no");
                            item.OrigEntrustNo = unpacker.GetStr("orig_entrust_no");
                            item.HedgeType = unpacker.GetChar("hedge_type");
                            item.EntrustBS = unpacker.GetChar("entrust_bs");
                            item.FuturesDirection = unpacker.GetChar("futures_direction");
                            item.BusinessPrice = unpacker.GetDouble("business_price");
                            item.BusinessStatus = unpacker.GetChar("business_status");
                            item.BusinessAmount = unpacker.GetInt("business_amount");
                            item.BusinessBalance = unpacker.GetDouble("business_balance");
                            item.EntrustAmount = unpacker.GetInt("entrust_amount");
                            item.BusinessTime = unpacker.GetInt("business_time");
                            item.TradeFees = unpacker.GetDouble("trade_fees");
                            item.StampTax = unpacker.GetDouble("stamp_tax");
                            item.PerformType = unpacker.GetStr("perform_type");
                            item.MydateFlag = unpacker.GetInt("mydate_flag");
                            item.EntrustProp = unpacker.GetStr("entrust_prop");
                            // The last row's position_str continues the fill query on the next
                            // page.
                            positionStr = unpacker.GetStr("position_str");

                            list.Add(item);
                            unpacker.Next();

                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Any exception stops paging, and the fills collected so far remain in the
                        // reply.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            return reply;
        }

        // from FutuUFTApi.cs
        /// <summary>
        /// 银期转换
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            // The transfer reply uses the same `as` cast. A null result leaves the transfer
            // outcome unknown, so check it before retrying, to avoid sending a second transfer.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 18, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new BankSecuTransferResponse().UnPack(futureply.GetData()) as Reply<BankSecuTransferResponse>;
        }

        // from FutuUFTApi.cs
        /// <summary>
        /// 资金密码与登录密码修改
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            // The request object carries the password fields as given, and this method does no
            // validation or checking before sending.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 19, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new ModifyPwdResponse().UnPack(futureply.GetData()) as Reply<ModifyPwdResponse>;
        }

        // from FutuUFTApi.cs
        /// <summary>
        /// 登录日志写入
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuLoginLogInsertResponse>> FutuLoginLogInsert(FutuLoginLogInsertRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 22, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuLoginLogInsertResponse().UnPack(futureply.GetData()) as Reply<FutuLoginLogInsertResponse>;
        }

        // from FutuUFTApi.cs
        /// <summary>
        /// 获取登录SessionId
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuGetSessionResponse>> GetSession(FutuGetSessionRequest request)
        {
            // The session id comes back inside the typed reply and is not kept by this class.
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 23, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuGetSessionResponse().UnPack(futureply.GetData()) as Reply<FutuGetSessionResponse>;
        }

        // from FutuUFTApi.cs
        /// <summary>
        /// 获取客户端认证
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuClientAuthResponse>> ClientAuth(FutuClientAuthRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 24, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuClientAuthResponse().UnPack(futureply.GetData()) as Reply<FutuClientAuthResponse>;
        }

        // from FutuUFTApi.cs
        /// <summary>
        /// 提交系统信息
        /// </summary>
        /// <param name="request">请求</param>
        public async Task<Reply<FutuSubmitSystemInfoResponse>> SubmitSystemInfo(FutuSubmitSystemInfoRequest request)
        {
            var futuequest = new T2DataPacket(00000000, 000000000, 2000, 25, 2000, 1, 1);
            futuequest.SetData(request.Pack());
            var futureply = await DataHandler.CallAsync(futuequest);
            return new FutuSubmitSystemInfoResponse().UnPack(futureply.GetData()) as Reply<FutuSubmitSystemInfoResponse>;
        }
    }
}
