// Left out (see README): second copies of OptionApi members, moved here from their pieces. The
// copies from OptionApi.cs are sent through a TpBiz/TpMesKnowNames/PopMessage transport and read
// request fields that no file holds; those from OptionApi.Login/.EntrustWithdraw/.CombFlowHold are another version of the
// combination, capital-flow, contract and order queries, whose request and response fields no
// file holds. Each member stands, under its interface name, as a UfxFunction twin in another piece.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionApi
    {
        // ---- from OptionApi.cs ----
        public async Task<Reply<LoginResponse>> Login(LoginRequest request)
        {
            // The packer is disposed when the using block ends, after the call has been awaited
            // and the reply built.
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                // In every request, each AddField must be followed by its value or values in the
                // same order, between BeginPack and EndPack. UnpackBuf is read only after EndPack.
                packer.BeginPack();
                packer.AddField(KnownNames.Password);
                // The password is run through EncryptPsw before packing, so it never goes on the
                // wire as typed.
                packer.AddStr(PopMessage.Instance.EncryptPsw(request.Password));
                packer.AddField(KnownNames.InputContent);
                // Any request field left null is filled from Consts.chu, so the server always
                // receives every field.
                packer.AddChar(request.InputContent ?? Consts.chu.InputContent);
                packer.AddField(KnownNames.UniqueNo);
                // The loopback address stands in for the unique number instead of a real client
                // address. Entrust and covered transfer send loopback in the same way.
                packer.AddStr(IPAddress.Loopback.ToString());
                packer.AddField(KnownNames.HardwareInfo);
                packer.AddStr(request.HardwareInfo);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.Login, TpMesTypes.Headers[TpMesKnowNames.Login], packer.UnpackBuf());

                // Reply.New gets the parsed status, the message name, a parser for the body, and
                // the raw bytes.
                return Reply<LoginResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.Login
                    , PopMessage.Instance.OnLoginReturn
                    , data);
            }
        }

        public async Task<Reply<OptionQryOptionCodeResponse>> QueryOptionCode(OptionQryOptionCodeRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.OpType);
                packer.AddChar(request.OpType ?? Consts.chu.OpType);
                packer.AddField(KnownNames.OptionCode);
                packer.AddStr(request.OptionCode);
                packer.AddField(KnownNames.OptionMarket);
                // The option market is always sent as this fixed value, and any market on the
                // request is ignored.
                packer.AddStr("Bj");
                // Both ends of the range follow this one field: start first, then end, and the
                // order matters. DueDateBeg below works the same way.
                packer.AddField(KnownNames.ExpirationDate);
                packer.AddInt(request.ExpirationDateBeg ?? Consts.chu.ExpirationDateBeg);
                packer.AddInt(request.ExpirationDateEnd ?? Consts.chu.ExpirationDateEnd);
                packer.AddField(KnownNames.ExerciseBegDate);
                // The exercise start date range is always sent as 0 to 99999999, which covers
                // every eight-digit date.
                packer.AddInt(0);
                packer.AddInt(99999999);
                packer.AddField(KnownNames.DueDateBeg);
                packer.AddInt(request.DueDateBeg ?? Consts.chu.DueDateBeg);
                packer.AddInt(request.DueDateEnd ?? Consts.chu.DueDateEnd);
                packer.AddField(KnownNames.Underlying);
                packer.AddStr(request.Underlying);
                packer.AddField(KnownNames.Position);
                packer.AddStr(request.Position);
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount);
                packer.AddField(KnownNames.CoveredFlag);
                packer.AddChar(request.CoveredFlag ?? Consts.chu.CoveredFlag);
                packer.AddField(KnownNames.RequestNum);
                packer.AddInt(request.RequestNum ?? Consts.chu.RequestNum);
                packer.AddField(KnownNames.PositionStr);
                packer.AddStr(request.PositionStr);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryOptionCode, TpMesTypes.Headers[TpMesKnowNames.OptionQryOptionCode], packer.UnpackBuf());

                return Reply<OptionQryOptionCodeResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryOptionCode
                    , PopMessage.Instance.OnQryOptionCodeReturn
                    , data);
            }
        }

        /// <summary>
        /// 进行期权委托
        /// </summary>
        public async Task<Reply<OptionEntrustResponse>> Entrust(OptionEntrustRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.FundAccount);
                // Fund account and exchange type always come from the first stock account in
                // StockAccountInfos, not from the request, so that list must be set and non-empty
                // before Entrust is called, or indexing [0] throws.
                packer.AddStr(stockAccountList[0].FundAccount);
                packer.AddField(KnownNames.ExchangeType);
                packer.AddStr(stockAccountList[0].ExchangeType);
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount);
                packer.AddField(KnownNames.OptionCode);
                packer.AddStr(request.OptionCode);
                packer.AddField(KnownNames.EntrustBs);
                packer.AddChar(request.EntrustBs);
                packer.AddField(KnownNames.EntrustoC);
                packer.AddChar(request.EntrustOC);
                packer.AddField(KnownNames.CoveredFlag);
                packer.AddChar(request.CoveredFlag ?? Consts.chu.CoveredFlag);
                packer.AddField(KnownNames.EntrustType);
                packer.AddChar(request.EntrustType ?? Consts.chu.EntrustType);
                packer.AddField(KnownNames.EntrustAmount);
                packer.AddInt(request.EntrustAmount);
                packer.AddField(KnownNames.EntrustPrice);
                packer.AddDouble(request.EntrustPrice);
                packer.AddField(KnownNames.AllotNo);
                packer.AddStr(request.AllotNo);
                packer.AddField(KnownNames.CheckCoincide);
                packer.AddChar(request.CheckCoincide ?? Consts.chu.CheckCoincide);
                packer.AddField(KnownNames.IpAddress);
                packer.AddStr(IPAddress.Loopback.ToString());
                packer.AddField(KnownNames.FundCode);
                packer.AddStr(request.FundCode);
                packer.AddField(KnownNames.StrategyType);
                packer.AddInt(request.StrategyType ?? Consts.chu.StrategyType);
                packer.AddField(KnownNames.StrategyNo);
                packer.AddInt(request.StrategyNo ?? Consts.chu.StrategyNo);
                packer.EndPack();

                // Order entry is the only call here that goes through CallHooked; every other
                // request uses CallNoTs.
                byte[] data = await TpBiz.CallHooked(TpMesKnowNames.OptionEntrust, TpMesTypes.Headers[TpMesKnowNames.OptionEntrust], packer.UnpackBuf());

                return Reply<OptionEntrustResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionEntrust
                    , PopMessage.Instance.OnEntrustReturn
                    , data);
            }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        public async Task<Reply<OptionWithdrawResponse>> Withdraw(OptionWithdrawRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.BatchNo);
                packer.AddInt(request.BatchNo);
                packer.AddField(KnownNames.EntrustNo);
                packer.AddStr(request.EntrustNo);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionWithdraw, TpMesTypes.Headers[TpMesKnowNames.OptionWithdraw], packer.UnpackBuf());

                return Reply<OptionWithdrawResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionWithdraw
                    , PopMessage.Instance.OnWithdrawReturn
                    , data);
            }
        }

        /// <summary>
        /// 查询委托
        /// </summary>
        public async Task<Reply<OptionQryEntrustResponse>> QueryEntrust(OptionQryEntrustRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.BatchNo);
                packer.AddInt(request.BatchNo);
                packer.AddField(KnownNames.EntrustNo);
                packer.AddStr(request.EntrustNo);
                packer.AddField(KnownNames.ExchangeType);
                packer.AddStr(request.ExchangeType ?? Consts.chu.ExchangeType);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount);
                packer.AddField(KnownNames.EntrustBs);
                packer.AddChar(request.EntrustBs ?? Consts.chu.EntrustBS);
                packer.AddField(KnownNames.EntrustType);
                packer.AddChar(request.EntrustType ?? Consts.chu.EntrustType);
                packer.AddField(KnownNames.EntrustStatus);
                packer.AddChar(request.EntrustStatus ?? Consts.chu.EntrustStatus);
                packer.AddField(KnownNames.ReportSource);
                packer.AddChar(request.ReportSource ?? Consts.chu.ReportSource);
                packer.AddField(KnownNames.OptionMarket);
                packer.AddStr(request.OptionMarket ?? Consts.chu.OptionMarket);
                packer.AddField(KnownNames.OptionCode);
                packer.AddStr(request.OptionCode ?? Consts.chu.OptionCode);
                packer.AddField(KnownNames.ExpirationDate);
                packer.AddInt(request.ExpirationDate ?? Consts.chu.ExpirationDate);
                packer.AddField(KnownNames.CoveredFlag);
                packer.AddChar(request.CoveredFlag ?? Consts.chu.CoveredFlag);
                packer.AddField(KnownNames.RequestNum);
                packer.AddInt(request.RequestNum ?? Consts.chu.RequestNum);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryEntrust, TpMesTypes.Headers[TpMesKnowNames.OptionQryEntrust], packer.UnpackBuf());

                // The query reply is parsed with the same OnEntrustReturn handler that entrust
                // replies use.
                return Reply<OptionQryEntrustResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryEntrust
                    , PopMessage.Instance.OnEntrustReturn
                    , data);
            }
        }

        /// <summary>
        /// 查询成交，可能是历史成交
        /// </summary>
        public async Task<Reply<OptionQryDealResponse>> QueryDeal(OptionQryDealRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.RealType);
                packer.AddChar(request.RealType ?? Consts.chu.RealType);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.ExchangeType);
                packer.AddStr(request.ExchangeType ?? Consts.chu.ExchangeType);
                packer.AddField(KnownNames.EntrustBs);
                packer.AddChar(request.EntrustBs ?? Consts.chu.EntrustBS);
                packer.AddField(KnownNames.OptionCode);
                packer.AddStr(request.OptionCode ?? Consts.chu.OptionCode);
                packer.AddField(KnownNames.BeginReportTime);
                packer.AddInt(request.BeginReportTime ?? Consts.chu.BeginReportTime);
                packer.AddField(KnownNames.EndReportTime);
                packer.AddInt(request.EndReportTime ?? Consts.chu.EndReportTime);
                packer.AddField(KnownNames.RealStatus);
                packer.AddChar(request.RealStatus ?? Consts.chu.RealStatus);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryDeal, TpMesTypes.Headers[TpMesKnowNames.OptionQryDeal], packer.UnpackBuf());

                return Reply<OptionQryDealResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryDeal
                    , PopMessage.Instance.OnDealReturn
                    , data);
            }
        }

        /// <summary>
        /// 查询资金信息
        /// </summary>
        public async Task<Reply<OptionQryAssetResponse>> QueryAsset(OptionQryAssetRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.MoneyType);
                packer.AddChar(request.MoneyType ?? Consts.chu.MoneyType);
                packer.AddField(KnownNames.HisTransDate);
                packer.AddInt(request.HisTransDate ?? Consts.chu.HisTransDate);
                packer.AddField(KnownNames.IsHis);
                packer.AddChar(request.IsHis ?? Consts.chu.IsHis);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryAsset, TpMesTypes.Headers[TpMesKnowNames.OptionQryAsset], packer.UnpackBuf());

                return Reply<OptionQryAssetResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryAsset
                    , PopMessage.Instance.OnAssetReturn
                    , data);
            }
        }

        /// <summary>
        /// 查询持仓
        /// </summary>
        public async Task<Reply<OptionQryPositionResponse>> QueryPosition(OptionQryPositionRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount ?? Consts.chu.StockAccount);
                packer.AddField(KnownNames.ExchangeType);
                packer.AddStr(request.ExchangeType ?? Consts.chu.ExchangeType);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.OptionCode);
                packer.AddStr(request.OptionCode ?? Consts.chu.OptionCode);
                packer.AddField(KnownNames.CoveredFlag);
                packer.AddChar(request.CoveredFlag ?? Consts.chu.CoveredFlag);
                packer.AddField(KnownNames.CanClosed);
                packer.AddChar(request.CanClosed ?? Consts.chu.CanClosed);
                packer.AddField(KnownNames.HisTransDate);
                packer.AddInt(request.HisTransDate ?? Consts.chu.HisTransDate);
                packer.AddField(KnownNames.ExpirationDate);
                packer.AddInt(request.ExpirationDate ?? Consts.chu.ExpirationDate);
                packer.AddField(KnownNames.IsHis);
                packer.AddChar(request.IsHis ?? Consts.chu.IsHis);
                packer.AddField(KnownNames.RequestNum);
                packer.AddInt(request.RequestNum ?? Consts.chu.RequestNum);
                packer.AddField(KnownNames.PositionStr);
                packer.AddStr(request.PositionStr);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryPosition, TpMesTypes.Headers[TpMesKnowNames.OptionQryPosition], packer.UnpackBuf());

                return Reply<OptionQryPositionResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryPosition
                    , PopMessage.Instance.OnPositionReturn
                    , data);
            }
        }

        /// <summary>
        /// 查询限仓
        /// </summary>
        public async Task<Reply<OptionQryEnAmountResponse>> QueryEnAmount(OptionQryEnAmountRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount ?? Consts.chu.StockAccount);
                packer.AddField(KnownNames.ExchangeType);
                packer.AddStr(request.ExchangeType ?? Consts.chu.ExchangeType);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.OptionCode);
                packer.AddStr(request.OptionCode ?? Consts.chu.OptionCode);
                packer.AddField(KnownNames.RequestNum);
                packer.AddInt(request.RequestNum ?? Consts.chu.RequestNum);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryEnAmount, TpMesTypes.Headers[TpMesKnowNames.OptionQryEnAmount], packer.UnpackBuf());

                return Reply<OptionQryEnAmountResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryEnAmount
                    , PopMessage.Instance.OnEnAmountReturn
                    , data);
            }
        }

        /// <summary>
        /// 备兑
        /// </summary>
        public async Task<Reply<OptionQryCoveredResponse>> QueryCovered(OptionQryCoveredRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount ?? Consts.chu.StockAccount);
                packer.AddField(KnownNames.ExchangeType);
                packer.AddStr(request.ExchangeType ?? Consts.chu.ExchangeType);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.OptionCode);
                packer.AddStr(request.OptionCode ?? Consts.chu.OptionCode);
                packer.AddField(KnownNames.RequestNum);
                packer.AddInt(request.RequestNum ?? Consts.chu.RequestNum);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryCovered, TpMesTypes.Headers[TpMesKnowNames.OptionQryCovered], packer.UnpackBuf());

                return Reply<OptionQryCoveredResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryCovered
                    , PopMessage.Instance.OnQryCoveredReturn
                    , data);
            }
        }

        /// <summary>
        /// 备兑划转
        /// </summary>
        public async Task<Reply<OptionCoveredTransResponse>> OptionCoveredTrans(OptionCoveredTransRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.StockOptcode);
                packer.AddStr(request.StockOptcode);
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount ?? Consts.chu.StockAccount);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.CoveredDirection);
                // The nullable CoveredDirection is sent as the first character of its ToString()
                // text. When the request leaves it null, Consts.chu.CoveredDirection.Value is
                // used, which throws if that default is null too.
                packer.AddChar(request.CoveredDirection?.ToString()[0] ?? Consts.chu.CoveredDirection.Value.ToString()[0]);
                packer.AddField(KnownNames.EntrustAmount);
                packer.AddInt(request.EntrustAmount);
                packer.AddField(KnownNames.EntrustPrice);
                packer.AddDouble(request.EntrustPrice);
                packer.AddField(KnownNames.IpAddress);
                packer.AddStr(IPAddress.Loopback.ToString());
                packer.AddField(KnownNames.MarketNo);
                packer.AddStr(request.MarketNo ?? Consts.chu.MarketNo);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionCoveredTrans, TpMesTypes.Headers[TpMesKnowNames.OptionCoveredTrans], packer.UnpackBuf());

                return Reply<OptionCoveredTransResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionCoveredTrans
                    , PopMessage.Instance.OnCoveredTransReturn
                    , data);
            }
        }

        /// <summary>
        /// 查询证券账户，可能不止一个
        /// </summary>
        public async Task<Reply<StockAccountQryResponse>> QueryStockAccount(StockAccountQryRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount ?? Consts.chu.StockAccount);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryStockAccount, TpMesTypes.Headers[TpMesKnowNames.OptionQryStockAccount], packer.UnpackBuf());

                // Only the stock-account query passes true as the second argument to
                // ParseMessageAndPop, since this reply can hold more than one account.
                return Reply<StockAccountQryResponse>.New(PopMessage.Instance.ParseMessageAndPop(data, true)
                    , TpMesKnowNames.OptionQryStockAccount
                    , PopMessage.Instance.OnQryStockAccountReturn
                    , data);
            }
        }

        public async Task<Reply<AccountQryResponse>> QueryAccount(AccountQryRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.CustomerNo);
                packer.AddStr(request.CustomerNo ?? Consts.chu.CustomerNo);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryAccount, TpMesTypes.Headers[TpMesKnowNames.OptionQryAccount], packer.UnpackBuf());

                return Reply<AccountQryResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryAccount
                    , PopMessage.Instance.OnQryAccountReturn
                    , data);
            }
        }

        /// <summary>
        /// 银行信息查询
        /// </summary>
        public async Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.BankNo);
                packer.AddStr(request.BankNo ?? Consts.chu.BankNo);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.MoneyType);
                packer.AddChar(request.MoneyType ?? Consts.chu.MoneyType);
                packer.AddField(KnownNames.BankStatus);
                packer.AddChar(request.BankStatus ?? Consts.chu.BankStatus);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionBankInfoQuery, TpMesTypes.Headers[TpMesKnowNames.OptionBankInfoQuery], packer.UnpackBuf());

                return Reply<BankInfoQryResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionBankInfoQuery
                    , PopMessage.Instance.OnBankInfoQryReturn
                    , data);
            }
        }

        /// <summary>
        /// 流水查询
        /// </summary>
        public async Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.SerialNo);
                packer.AddStr(request.SerialNo ?? Consts.chu.SerialNo);
                packer.AddField(KnownNames.BankNo);
                packer.AddStr(request.BankNo ?? Consts.chu.BankNo);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount ?? Consts.chu.StockAccount);
                packer.AddField(KnownNames.SerialType);
                packer.AddChar(request.SerialType ?? Consts.chu.SerialType);
                packer.AddField(KnownNames.MoneyType);
                packer.AddChar(request.MoneyType ?? Consts.chu.MoneyType);
                packer.AddField(KnownNames.SourceType);
                packer.AddChar(request.SourceType ?? Consts.chu.SourceType);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionSerialNoQuery, TpMesTypes.Headers[TpMesKnowNames.OptionSerialNoQuery], packer.UnpackBuf());

                return Reply<SerialNoQryResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionSerialNoQuery
                    , PopMessage.Instance.OnSerialNoQueryReturn
                    , data);
            }
        }

        /// <summary>
        /// 银证转账查询
        /// </summary>
        public async Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.InitDate);
                packer.AddInt(request.InitDate ?? Consts.chu.InitDate);
                packer.AddField(KnownNames.BankNo);
                packer.AddStr(request.BankNo ?? Consts.chu.BankNo);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount ?? Consts.chu.StockAccount);
                packer.AddField(KnownNames.TransferType);
                packer.AddChar(request.TransferType ?? Consts.chu.TransferType);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionBankTransferQuery, TpMesTypes.Headers[TpMesKnowNames.OptionBankTransferQuery], packer.UnpackBuf());

                return Reply<BankTransferQryResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionBankTransferQuery
                    , PopMessage.Instance.OnBankTransferQueryReturn
                    , data);
            }
        }

        /// <summary>
        /// 银证转证券
        /// </summary>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.BankNo);
                packer.AddStr(request.BankNo ?? Consts.chu.BankNo);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.MoneyType);
                packer.AddChar(request.MoneyType ?? Consts.chu.MoneyType);
                packer.AddField(KnownNames.BankPwd);
                // Bank and fund passwords are packed as given, without the EncryptPsw step used
                // for login and password change.
                packer.AddStr(request.BankPwd);
                packer.AddField(KnownNames.FundPwd);
                packer.AddStr(request.FundPwd);
                packer.AddField(KnownNames.OccurBalance);
                packer.AddDouble(request.OccurBalance);
                packer.AddField(KnownNames.TransferDirection);
                packer.AddChar(request.TransferDirection ?? Consts.chu.TransferDirection);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionBankSecuTransfer, TpMesTypes.Headers[TpMesKnowNames.OptionBankSecuTransfer], packer.UnpackBuf());

                return Reply<BankSecuTransferResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionBankSecuTransfer
                    , PopMessage.Instance.OnBankSecuTransferReturn
                    , data);
            }
        }

        /// <summary>
        /// 密码修改
        /// </summary>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.PasswordType);
                packer.AddChar(request.PasswordType ?? Consts.chu.PasswordType);
                packer.AddField(KnownNames.MoneyType);
                packer.AddChar(request.MoneyType ?? Consts.chu.MoneyType);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.IsHis);
                packer.AddChar(request.IsHis ?? Consts.chu.IsHis);
                packer.AddField(KnownNames.OldPassword);
                // The old and new passwords are both encrypted, but their length fields are sent
                // as the request gives them, or from defaults.
                packer.AddStr(PopMessage.Instance.EncryptPsw(request.OldPassword));
                packer.AddField(KnownNames.OldPasswordLength);
                packer.AddInt(request.OldPasswordLength ?? Consts.chu.OldPasswordLength);
                packer.AddField(KnownNames.NewPassword);
                packer.AddStr(PopMessage.Instance.EncryptPsw(request.NewPassword));
                packer.AddField(KnownNames.NewPasswordLength);
                packer.AddInt(request.NewPasswordLength ?? Consts.chu.NewPasswordLength);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionModifyPwd, TpMesTypes.Headers[TpMesKnowNames.OptionModifyPwd], packer.UnpackBuf());

                return Reply<ModifyPwdResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionModifyPwd
                    , PopMessage.Instance.OnModifyPwdReturn
                    , data);
            }
        }

        /// <summary>
        /// 行权指派查询
        /// </summary>
        public async Task<Reply<OptionQryAssignResponse>> QueryOpitonAssign(OptionQryAssignRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.BegExpirationDate);
                packer.AddInt(request.BegExpirationDate ?? Consts.chu.BegExpirationDate);
                packer.AddField(KnownNames.EndExpirationDate);
                packer.AddInt(request.EndExpirationDate ?? Consts.chu.EndExpirationDate);
                packer.AddField(KnownNames.OptionCode);
                packer.AddStr(request.OptionCode ?? Consts.chu.OptionCode);
                packer.AddField(KnownNames.StockAccount);
                packer.AddStr(request.StockAccount ?? Consts.chu.StockAccount);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.IsHis);
                packer.AddChar(request.IsHis ?? Consts.chu.IsHis);
                packer.AddField(KnownNames.RequestNum);
                packer.AddInt(request.RequestNum ?? Consts.chu.RequestNum);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryOpitonAssign, TpMesTypes.Headers[TpMesKnowNames.OptionQryOpitonAssign], packer.UnpackBuf());

                return Reply<OptionQryAssignResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryOpitonAssign
                    , PopMessage.Instance.OnQryOpitonAssignReturn
                    , data);
            }
        }

        /// <summary>
        /// 资金流水查询
        /// </summary>
        public async Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlow(CapitalFlowQryRequest request)
        {
            using (IT2Packer packer = dataHandler.GetT2Packer())
            {
                packer.BeginPack();
                packer.AddField(KnownNames.BegInDate);
                packer.AddInt(request.BegInDate ?? Consts.chu.BegInDate);
                packer.AddField(KnownNames.EndInDate);
                packer.AddInt(request.EndInDate ?? Consts.chu.EndInDate);
                packer.AddField(KnownNames.FundAccount);
                packer.AddStr(request.FundAccount ?? Consts.chu.FundAccount);
                packer.AddField(KnownNames.CashOpType);
                packer.AddChar(request.CashOpType ?? Consts.chu.CashOpType);
                packer.AddField(KnownNames.RequestNum);
                packer.AddInt(request.RequestNum ?? Consts.chu.RequestNum);
                packer.AddField(KnownNames.PositionStr);
                packer.AddStr(request.PositionStr);
                packer.EndPack();

                byte[] data = await TpBiz.CallNoTs(TpMesKnowNames.OptionQryCapitalFlow, TpMesTypes.Headers[TpMesKnowNames.OptionQryCapitalFlow],packer.UnpackBuf());

                return Reply<CapitalFlowQryResponse>.New(PopMessage.Instance.ParseMessageAndPop(data)
                    , TpMesKnowNames.OptionQryCapitalFlow
                    , PopMessage.Instance.OnCapitalFlowReturn
                    , data);
            }
        }

        // ---- from OptionApi.Login.cs ----
        /// <summary>
        /// 期权资金查询
        /// </summary>
        /// <param name="request"></param>
        public async Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlowUF20(CapitalFlowQryRequest request)
        {
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = CapitalFlowQryRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    // Each AddValue below must line up by position with these AddField calls.
                    // There are eight of each, and the types must match: BranchNo is packed as INT
                    // and OpEntrustWay as CHAR.
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("cust_code", T2PackerFieldType.STRING);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddField("money_type", T2PackerFieldType.STRING);
                    packer.AddField("cust_access", T2PackerFieldType.STRING);
                    packer.AddField("currency", T2PackerFieldType.STRING);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.CustCode);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.CustAccess);
                    packer.AddValue(request.Currency);
                    packer.AddValue(request.OpEntrustWay);
                }
            };
            // The response is captured once and filled by the unpacker below. Every row writes the
            // same object, so when several rows come back only the last row's values remain.
            var reply = new Reply<CapitalFlowQryResponse>();
            var response = reply.Response;
            // The unpacker is assigned after construction but before Call, which is early enough
            // for it to be used for this call.
            func.UnPackerHandler = (result) =>
            {
                // An empty dataset skips the loop and leaves every field at its default.
                while (!result.IsEOF)
                {
                    response.CustCode = result.GetStr("cust_code");
                    response.UseableBalance = result.GetDouble("useable_balance");
                    response.AssureBalance = result.GetDouble("assure_balance");
                    response.NoUseBalance = result.GetDouble("no_use_balance");
                    response.GetBalance = result.GetDouble("get_balance");
                    response.UseableOptAmt = result.GetDouble("useable_opt_amt");
                    response.CrdtBail = result.GetDouble("crdt_bail");
                    response.CanUseBail = result.GetDouble("can_use_bail");
                    response.CapAvl = result.GetDouble("cap_avl");
                    response.StgLmt = result.GetDouble("stg_lmt");
                    response.GapAvl = result.GetDouble("gap_avl");
                    response.CurrentBalance = result.GetDouble("current_balance");
                    response.LastBalance = result.GetDouble("last_balance");
                    response.RealBuyBalance = result.GetDouble("real_buy_balance");
                    response.RealSaleBalance = result.GetDouble("real_sale_balance");
                    // CurrentOptAssets is filled from "current_bail", and CurrentOptTotal from
                    // "current_balance", the same source as CurrentBalance above.
                    response.CurrentOptAssets = result.GetDouble("current_bail");
                    response.CurrentOptTotal = result.GetDouble("current_balance");
                    response.LastOptTotal = result.GetDouble("last_opt_total");

                    response.UsableUfund = result.GetDouble("useable_ufund");
                    response.CanGetUfund = result.GetDouble("can_get_ufund");
                    response.UufundAvl = result.GetDouble("uufund_avl");
                    response.AssetBalance = result.GetDouble("asset_balance");
                    response.CreditBalance = result.GetDouble("credit_balance");
                    response.FetchNum = result.GetDouble("fetch_num");
                    response.Abswithdraw = result.GetDouble("abswithdraw");
                    response.Xzjz = result.GetDouble("xzjz");
                    response.LiqAssure = result.GetDouble("liq_assure");
                    result.Next();
                }
            };
            await func.Call();

            return reply;
        }

        /// <summary>
        /// 3.9.1 期权组合委托下单码生成
        /// </summary>
        public async Task<Reply<OptionCombEntrustCodeEnterResponse>> OptionCombEntrustCodeEnter(OptionCombEntrustCodeEnterRequest request)
        {
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionCombEntrustCodeEnterRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    // Eleven fields and eleven values, paired by position. OpEntrustWay goes into
                    // "entrust_way" here, not "op_entrust_way" as in Login.
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("option_code", T2PackerFieldType.STRING);
                    packer.AddField("comb_open_quant", T2PackerFieldType.INT);
                    packer.AddField("comb_num", T2PackerFieldType.INT);
                    packer.AddField("comb_check_margin", T2PackerFieldType.INT);
                    packer.AddField("request_num", T2PackerFieldType.INT);
                    packer.AddField("reserve1", T2PackerFieldType.STRING);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.CombOpenQuant);
                    packer.AddValue(request.CombNum);
                    packer.AddValue(request.CombCheckMargin);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.Reserve1);
                }
            };
            var reply = new Reply<OptionCombEntrustCodeEnterResponse>();
            var response = reply.Response;
            // Each row overwrites the same response, so only the last row's comb code and balances
            // are returned.
            func.UnPackerHandler = (result) =>
            {
                while (!result.IsEOF)
                {
                    response.CombCode = result.GetStr("comb_code");
                    response.AssetUnit = result.GetDouble("asset_unit");
                    response.FundBalance = result.GetDouble("fund_balance");
                    response.CurrentBalance = result.GetDouble("current_balance");
                    response.PosiIln = result.GetDouble("posi_iln");
                    result.Next();
                }
            };
            await func.Call();

            return reply;
        }

        /// <summary>
        /// 3.9.2 期权组合委托下单
        /// </summary>
        public async Task<Reply<OptionCombEntrustResponse>> OptionCombEntrust(OptionCombEntrustRequest request)
        {
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionCombEntrustRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    // Fifteen fields matched by position to fifteen values below.
                    // combi_operate_type and batch_comb_type are single CHAR fields, so their
                    // request values must be one character.
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("combi_operate_type", T2PackerFieldType.CHAR);
                    packer.AddField("comb_code", T2PackerFieldType.STRING);
                    packer.AddField("comb_num", T2PackerFieldType.INT);
                    packer.AddField("comb_check_margin", T2PackerFieldType.INT);
                    packer.AddField("batch_comb_type", T2PackerFieldType.CHAR);
                    packer.AddField("order_amount", T2PackerFieldType.INT);
                    packer.AddField("batch_no", T2PackerFieldType.STRING);
                    packer.AddField("combi_entrust_ref", T2PackerFieldType.STRING);
                    packer.AddField("reserve1", T2PackerFieldType.STRING);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.CombiOperateType);
                    packer.AddValue(request.CombCode);
                    packer.AddValue(request.CombNum);
                    packer.AddValue(request.CombCheckMargin);
                    packer.AddValue(request.BatchCombType);
                    packer.AddValue(request.OrderAmount);
                    packer.AddValue(request.BatchNo);
                    packer.AddValue(request.CombiEntrustRef);
                    packer.AddValue(request.Reserve1);
                }
            };
            var reply = new Reply<OptionCombEntrustResponse>();
            var response = reply.Response;
            // Each row overwrites the one response object. A reply carrying several rows keeps
            // only the last one, including its leg 1 and leg 2 details.
            func.UnPackerHandler = (result) =>
            {
                while (!result.IsEOF)
                {
                    response.CombCode = result.GetStr("comb_code");
                    response.CombiEntrustRef = result.GetStr("combi_entrust_ref");
                    response.BatchCombType = result.GetChar("batch_comb_type");
                    response.ExeEntrustNo = result.GetInt("exe_entrust_no");
                    response.OpenEntrustNo1 = result.GetInt("open_entrust_no1");
                    response.OpenEntrustNo2 = result.GetInt("open_entrust_no2");
                    response.OptionCode1 = result.GetStr("option_code1");
                    response.OptionCode2 = result.GetStr("option_code2");
                    response.Direction1 = result.GetChar("direction1");
                    response.Direction2 = result.GetChar("direction2");
                    response.Assist1 = result.GetChar("assist1");
                    response.Assist2 = result.GetChar("assist2");
                    response.EntrustAmount1 = result.GetInt("entrust_amount1");
                    response.EntrustAmount2 = result.GetInt("entrust_amount2");
                    response.EntrustPrice1 = result.GetDouble("entrust_price1");
                    response.EntrustPrice2 = result.GetDouble("entrust_price2");
                    response.EntrustStatus1 = result.GetChar("entrust_status1");
                    response.EntrustStatus2 = result.GetChar("entrust_status2");
                    response.ExchangeType1 = result.GetStr("exchange_type1");
                    response.ExchangeType2 = result.GetStr("exchange_type2");
                    response.FundAccount1 = result.GetStr("fund_account1");
                    response.FundAccount2 = result.GetStr("fund_account2");
                    response.ClientId1 = result.GetStr("client_id1");
                    response.ClientId2 = result.GetStr("client_id2");
                    response.BranchNo1 = result.GetInt("branch_no1");
                    response.BranchNo2 = result.GetInt("branch_no2");
                    response.ExecListNo = result.GetInt("exec_list_no");
                    response.ExecEntrustNo = result.GetInt("exec_entrust_no");
                    response.EntrustProp = result.GetChar("entrust_prop");
                    response.RequestNum = result.GetInt("request_num");
                    result.Next();
                }
            };
            await func.Call();

            return reply;
        }

        /// <summary>
        /// 3.9.3 期权组合委托流水查询
        /// </summary>
        public async Task<Reply<OptionQryCombEntrustFlowResponse>> QueryOpitonCombEntrustFlow(OptionQryCombEntrustFlowRequest request)
        {
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionQryCombEntrustFlowRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    // Paging inputs: start_comb_code, request_num and position_str select where
                    // the query resumes and how many rows come back.
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("exe_entrust_no", T2PackerFieldType.INT);
                    packer.AddField("start_comb_code", T2PackerFieldType.STRING);
                    packer.AddField("request_num", T2PackerFieldType.INT);
                    packer.AddField("position_str", T2PackerFieldType.STRING);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ExeEntrustNo);
                    packer.AddValue(request.StartCombCode);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.FundAccount);
                }
            };
            var reply = new Reply<OptionQryCombEntrustFlowResponse>();
            var response = reply.Response;
            // Rows overwrite one another on the same response, so IsLast and Position describe the
            // final row read. These are the values needed to request the next page.
            func.UnPackerHandler = (result) =>
            {
                while (!result.IsEOF)
                {
                    response.IsLast = result.GetStr("is_last");
                    response.Position = result.GetStr("position");
                    response.CombCode = result.GetStr("comb_code");
                    response.CombiEntrustRef = result.GetStr("combi_entrust_ref");
                    response.BatchCombType = result.GetChar("batch_comb_type");
                    response.ExeEntrustNo = result.GetInt("exe_entrust_no");
                    response.OpenEntrustNo1 = result.GetInt("open_entrust_no1");
                    response.OpenEntrustNo2 = result.GetInt("open_entrust_no2");
                    response.OptionCode1 = result.GetStr("option_code1");
                    response.OptionCode2 = result.GetStr("option_code2");
                    response.Direction1 = result.GetChar("direction1");
                    response.Direction2 = result.GetChar("direction2");
                    response.Assist1 = result.GetChar("assist1");
                    response.Assist2 = result.GetChar("assist2");
                    response.EntrustAmount1 = result.GetInt("entrust_amount1");
                    response.EntrustAmount2 = result.GetInt("entrust_amount2");
                    response.EntrustPrice1 = result.GetDouble("entrust_price1");
                    response.EntrustPrice2 = result.GetDouble("entrust_price2");
                    response.EntrustStatus1 = result.GetChar("entrust_status1");
                    response.EntrustStatus2 = result.GetChar("entrust_status2");
                    response.ExchangeType1 = result.GetStr("exchange_type1");
                    response.ExchangeType2 = result.GetStr("exchange_type2");
                    response.FundAccount1 = result.GetStr("fund_account1");
                    response.FundAccount2 = result.GetStr("fund_account2");
                    response.ClientId1 = result.GetStr("client_id1");
                    response.ClientId2 = result.GetStr("client_id2");
                    response.BranchNo1 = result.GetInt("branch_no1");
                    response.BranchNo2 = result.GetInt("branch_no2");
                    response.ExecListNo = result.GetInt("exec_list_no");
                    response.ExecEntrustNo = result.GetInt("exec_entrust_no");
                    response.EntrustProp = result.GetChar("entrust_prop");
                    response.RequestNum = result.GetInt("request_num");
                    result.Next();
                }
            };
            await func.Call();

            return reply;
        }

        /// <summary>
        /// 3.9.4 期权组合持仓查询
        /// </summary>
        public async Task<Reply<OptionQryCombHoldResponse>> QueryOpitonCombHold(OptionQryCombHoldRequest request)
        {
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionQryCombHoldRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    // The packer pairs values with fields strictly by position. The values below
                    // repeat in the same sequence as the fields, so the count stays at fourteen on
                    // both sides.
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    packer.AddField("comb_code", T2PackerFieldType.STRING);
                    packer.AddField("request_num", T2PackerFieldType.INT);
                    packer.AddField("position_str", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    packer.AddField("comb_code", T2PackerFieldType.STRING);
                    packer.AddField("request_num", T2PackerFieldType.INT);
                    packer.AddField("position_str", T2PackerFieldType.STRING);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR);
                    // Fourteen values, one for each declared field in the same order. Changing one
                    // list without the other shifts every later value into the wrong field.
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.CombCode);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.CombCode);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.OpEntrustWay);
                }
            };
            var reply = new Reply<OptionQryCombHoldResponse>();
            var response = reply.Response;
            // Only the last row survives, and IsLast and Position come from that row.
            func.UnPackerHandler = (result) =>
            {
                while (!result.IsEOF)
                {
                    response.IsLast = result.GetStr("is_last");
                    response.Position = result.GetStr("position");
                    response.CombCode = result.GetStr("comb_code");
                    response.SecurityName = result.GetStr("security_name");
                    response.PosiStatus = result.GetChar("posi_status");
                    response.RequestNum = result.GetInt("request_num");
                    result.Next();
                }
            };
            await func.Call();

            return reply;
        }

        /// <summary>
        /// 3.9.5 期权组合行权委托
        /// </summary>
        public async Task<Reply<OptionCombExerciseResponse>> OptionCombExercise(OptionCombExerciseRequest request)
        {
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionCombExerciseRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    // Ten fields paired with ten values. The amount is declared as "entrustAmount"
                    // and takes request.Entrustamount at the same position.
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("comb_code", T2PackerFieldType.STRING);
                    packer.AddField("entrustAmount", T2PackerFieldType.INT);
                    packer.AddField("batch_no", T2PackerFieldType.STRING);
                    packer.AddField("reserve1", T2PackerFieldType.STRING);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.CombCode);
                    packer.AddValue(request.Entrustamount);
                    packer.AddValue(request.BatchNo);
                    packer.AddValue(request.Reserve1);
                }
            };
            var reply = new Reply<OptionCombExerciseResponse>();
            var response = reply.Response;
            // The reply row supplies ExeEntrustNo, which the exercise flow query accepts as
            // exe_entrust_no.
            func.UnPackerHandler = (result) =>
            {
                while (!result.IsEOF)
                {
                    response.ExeEntrustNo = result.GetInt("exe_entrust_no");
                    response.BranchNo = result.GetInt("branch_no");
                    response.PositionStr = result.GetStr("position_str");
                    result.Next();
                }
            };
            await func.Call();

            return reply;
        }

        /// <summary>
        /// 3.9.6 期权组合行权
        /// </summary>
        public async Task<Reply<OptionCombExerciseCodeEnterResponse>> OptionCombExerciseCodeEnter(OptionCombExerciseCodeEnterRequest request)
        {
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionCombExerciseCodeEnterRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    // Eleven fields and eleven values in matching order. request_num and
                    // position_str act as paging inputs for this call.
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("comb_code", T2PackerFieldType.STRING);
                    packer.AddField("entrust_amount", T2PackerFieldType.INT);
                    packer.AddField("request_num", T2PackerFieldType.INT);
                    packer.AddField("position_str", T2PackerFieldType.STRING);
                    packer.AddField("reserve1", T2PackerFieldType.STRING);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.CombCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.Reserve1);
                }
            };
            var reply = new Reply<OptionCombExerciseCodeEnterResponse>();
            var response = reply.Response;
            // Each row overwrites the response. PositionStr therefore ends as the last row's
            // value, ready for a follow-up request.
            func.UnPackerHandler = (result) =>
            {
                while (!result.IsEOF)
                {
                    response.CurCombCode = result.GetStr("cur_comb_code");
                    response.OpenEntrustNo1 = result.GetInt("open_entrust_no1");
                    response.OpenEntrustNo2 = result.GetInt("open_entrust_no2");
                    response.OptionCode1 = result.GetStr("option_code1");
                    response.OptionCode2 = result.GetStr("option_code2");
                    response.EntrustAmount1 = result.GetInt("entrust_amount1");
                    response.EntrustAmount2 = result.GetInt("entrust_amount2");
                    response.EntrustPrice1 = result.GetDouble("entrust_price1");
                    response.EntrustPrice2 = result.GetDouble("entrust_price2");
                    response.EntrustStatus1 = result.GetChar("entrust_status1");
                    response.EntrustStatus2 = result.GetChar("entrust_status2");
                    response.ExchangeType1 = result.GetStr("exchange_type1");
                    response.ExchangeType2 = result.GetStr("exchange_type2");
                    response.FundAccount1 = result.GetStr("fund_account1");
                    response.FundAccount2 = result.GetStr("fund_account2");
                    response.ClientId1 = result.GetStr("client_id1");
                    response.ClientId2 = result.GetStr("client_id2");
                    response.BranchNo1 = result.GetInt("branch_no1");
                    response.BranchNo2 = result.GetInt("branch_no2");
                    response.EntrustProp = result.GetChar("entrust_prop");
                    response.Assist1 = result.GetChar("assist1");
                    response.Assist2 = result.GetChar("assist2");
                    response.PositionStr = result.GetStr("position_str");
                    result.Next();
                }
            };
            await func.Call();

            return reply;
        }

        /// <summary>
        /// 3.9.7 期权组合行权委托流水查询
        /// </summary>
        public async Task<Reply<OptionQryCombExerciseFlowResponse>> QueryOpitonCombExerciseFlow(OptionQryCombExerciseFlowRequest request)
        {
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionQryCombExerciseFlowRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    // Same field layout and order as the comb entrust flow query. The two packers
                    // can be compared line by line.
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("exe_entrust_no", T2PackerFieldType.INT);
                    packer.AddField("start_comb_code", T2PackerFieldType.STRING);
                    packer.AddField("request_num", T2PackerFieldType.INT);
                    packer.AddField("position_str", T2PackerFieldType.STRING);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ExeEntrustNo);
                    packer.AddValue(request.StartCombCode);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.FundAccount);
                }
            };
            var reply = new Reply<OptionQryCombExerciseFlowResponse>();
            var response = reply.Response;
            // Rows overwrite the same response, so IsLast and PositionStr come from the final row.
            // EntrustDate and EntrustTime are read as plain integers, with no conversion to
            // DateTime.
            func.UnPackerHandler = (result) =>
            {
                while (!result.IsEOF)
                {
                    response.IsLast = result.GetStr("is_last");
                    response.PositionStr = result.GetStr("position_str");
                    response.CombCode = result.GetStr("comb_code");
                    response.EntrustDate = result.GetInt("entrust_date");
                    response.EntrustTime = result.GetInt("entrust_time");
                    response.EntrustAmount = result.GetInt("entrust_amount");
                    response.EntrustStatus = result.GetChar("entrust_status");
                    response.ClientId = result.GetStr("client_id");
                    response.BranchNo = result.GetInt("branch_no");
                    response.EntrustProp = result.GetChar("entrust_prop");
                    result.Next();
                }
            };
            await func.Call();

            return reply;
        }

        // ---- from OptionApi.EntrustWithdraw.cs ----
        /// <summary>
        /// 合约信息查询
        /// </summary>
        public async Task<Reply<OptionQryOptionCodeResponse>> QryOptionCodeResponseAsync(OptionQryOptionCodeRequest request)
        {
            // Rows from every page are appended to this one reply, so the caller gets the whole
            // result set, not just a single page.
            var reply = new Reply<OptionQryOptionCodeResponse>();

            //每页条数
            var count = request.QueryRequestNum;

            //定位串
            var positionStr = "";

            // Counting starts at the page size so the first request always goes out. Another page
            // is fetched only while the last page came back full. With a page size of 50 and pages
            // of 50, 50 and 12 rows, three calls are made. With exactly 100 rows, a third call
            // returns 0 rows and ends the loop. An error from any call also ends paging, but rows
            // already added stay in the list.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // This is reset before each call because the unpacker adds to it. Otherwise it
                // would hold a running total, and the loop would never see a short page.
                count = 0;

                // The packer reads positionStr when this call is built. It therefore carries the
                // position string that the previous page's unpacker stored, or the empty string on
                // the first page.
                var dicTask = new UfxFunction(dataHandler, SysNodeId)
                {
                    FunctionNo = 338000,
                    PackerHandler = packer =>
                    {
                        // Values are added in the same order as the fields declared below and are
                        // matched by position. A field added, removed or reordered here needs the
                        // same change in the AddValue block.
                        packer.AddField("cust_code", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("query_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("option_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("option_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("underlying_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The password type is always sent as '2' and does not come from the
                        // request.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.QueryType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.UnderlyingType);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {

                        // This stores the gateway's position string for the next loop pass. It
                        // must be read before the rows are walked, because Next() moves the
                        // unpacker off the current record.
                        positionStr = unpacker.GetStr("position_str");
                        // qty is the number of rows in this page, and it drives both the loop exit
                        // and the row walk below.
                        var got = unpacker.GetInt("qty");
                        count += got;
                        // The loop is driven by qty rather than by an end-of-data test. Each pass
                        // reads the current record and then advances with Next().
                        for (var i = 1; i <= got; i++)
                        {
                            // msg_code is read as an int only when its string form is not null. A
                            // missing code becomes 0.
                            reply.Response.List.Add(new OptionQryOptionCodeResponse()
                            {
                                OptionCode = unpacker.GetStr("option_code"),
                                ContractId = unpacker.GetStr("contract_id"),
                                ContractName = unpacker.GetStr("contract_name"),
                                ContractUnit = unpacker.GetInt("contract_unit"),
                                StockCode = unpacker.GetStr("stock_code"),
                                StockName = unpacker.GetStr("stock_name"),
                                OpenPrice = unpacker.GetDouble("open_prie"),
                                MaturityDate = unpacker.GetInt("maturity_date"),
                                CallOrPut = unpacker.GetChar("call_put"),
                                EuroOrUs = unpacker.GetChar("euro_us"),
                                CoverStatus = unpacker.GetChar("cover_status"),
                                OpenDate = unpacker.GetInt("open_date"),
                                InitDate = unpacker.GetInt("init_date"),
                                OptionClassId = unpacker.GetStr("option_class_id"),
                                OptionClassName = unpacker.GetStr("option_class_name"),
                                MsgCode = unpacker.GetStr("msg_code") == null ? 0 : unpacker.GetInt("msg_code"),
                                MsgText = unpacker.GetStr("msg_text")
                            });

                            unpacker.Next();
                        }
                    },
                    ExceptionHandler = ex => { reply.SetError(ex.Message); }
                }.Call();

                // Pages are fetched one after another. The next request needs the position string
                // from this one, so the calls cannot overlap.
                await dicTask;
            }

            return reply;
        }
        /// <summary>
        /// 期权委托查询
        /// </summary>
        public async Task<Reply<OptionQryEntrustResponse>> QryEntrustResponseAsync(OptionQryEntrustRequest request)
        {
            // Paging works the same way as in the contract query. All pages go into one list, and
            // the loop stops on a short page or an error.
            var reply = new Reply<OptionQryEntrustResponse>();

            //每页条数
            var count = request.QueryRequestNum;

            //定位串
            var positionStr = "";

            // With a page size of 20 and 45 matching orders, pages of 20, 20 and 5 are fetched.
            // The page of 5 ends the loop.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // This is reset per call so that only this page's qty decides whether the loop
                // goes on.
                count = 0;

                var dicTask = new UfxFunction(dataHandler, SysNodeId)
                {
                    FunctionNo = 338014,
                    PackerHandler = packer =>
                    {
                        // Values follow field order by position. The entrust_no field is declared
                        // as Int, so the value passed for it must fit that type.
                        packer.AddField("cust_code", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("option_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("sort_direction", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("query_mode", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("entrust_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("query_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.SortDirection);
                        packer.AddValue(request.QueryKind);
                        packer.AddValue(request.EntrustNo);
                        packer.AddValue(request.QueryType);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {

                        // The position string must be taken before Next() moves past the current
                        // record. It is then sent as the cursor on the next call.
                        positionStr = unpacker.GetStr("position_str");
                        var got = unpacker.GetInt("qty");
                        count += got;
                        for (var i = 1; i <= got; i++)
                        {
                            // Each entrust number is keyed with the exchange type from the
                            // request, not with the exchange_type field of the row. This keeps the
                            // keys equal to the ones EntrustAsync records locally.
                            reply.Response.List.Add(new OptionQryEntrustResponse()
                            {
                                InitDate = unpacker.GetInt("init_date"),//委托日期
                                BatchNo = unpacker.GetInt("batch_no"),//批号
                                ExchangeType = unpacker.GetChar("exchange_type"),//交易市场
                                EntrustNo = FormatKey(unpacker.GetStr("entrust_no"), request.ExchangeType),//委托号
                                FundAccount = unpacker.GetStr("fund_account"),//资金账号
                                OptionCode = unpacker.GetStr("option_code"),//合约代码
                                EntrustBS = unpacker.GetChar("entrust_bs"),//委托方向
                                EntrustOC = unpacker.GetChar("entrust_oc"),//开平标志
                                CoveredFlag = unpacker.GetChar("covered_flag"),//备兑标志
                                EntrustAmount = unpacker.GetInt("entrust_amount"),//委托数量
                                EntrustPrice = unpacker.GetDouble("entrust_price"),//委托价格
                                EntrustStatus = unpacker.GetChar("entrust_status"),//委托状态
                                EntrustType = unpacker.GetChar("entrust_type"),//委托类型
                                EntrustTime = unpacker.GetInt("entrust_time"),//委托时间
                                EntrustProp = unpacker.GetChar("entrust_prop")//委托属性
                            });

                            unpacker.Next();
                        }
                    },
                    ExceptionHandler = ex => { reply.SetError(ex.Message); }
                }.Call();

                // Each page is awaited before the loop test, because that test reads count as the
                // unpacker set it.
                await dicTask;
            }

            return reply;
        }
        // ---- from OptionApi.CombFlowHold.cs ----
        /// <summary>
        /// Sends one combination exercise request. There is no paging, so one call is made.
        /// </summary>
        public async Task<Reply<OptionCombExerciseResponse>> OptionCombExercise(OptionCombExerciseRequest request)
        {
            var reply = new Reply<OptionCombExerciseResponse>();
            var stockAccount = FindStockAccount(request.ExchangeType);

            // Unlike the queries, this call is awaited only once.
            await new UfxFunction(this.dataHandler, this.SysNodeId)
            {
                FunctionNo = 338062,
                PackerHandler = packer =>
                {
                    // Fields and values are paired by position, so the two lists must stay in the
                    // same order and have the same length.
                    packer.AddField("branch_no", DataType.String, 16000000, 4);
                    packer.AddField("oee", DataType.String, 16000000, 4);
                    packer.AddField("op_station", DataType.String, 16000000, 4);
                    packer.AddField("branch_no", DataType.String, 16000000, 4);
                    packer.AddField("client_id", DataType.String, 16000000, 4);
                    packer.AddField("fund_account", DataType.String, 16000000, 4);
                    packer.AddField("password", DataType.String, 16000000, 4);
                    packer.AddField("money_type", DataType.Char, 16000000, 4);
                    packer.AddField("user_token", DataType.String, 16000000, 4);
                    packer.AddField("asset_prop", DataType.String, 16000000, 4);
                    packer.AddField("exchange_type", DataType.String, 16000000, 4);
                    packer.AddField("stock_account", DataType.String, 16000000, 4);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // Same fixed money_type literal as the query calls.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                },
                UnPackerHandler = unpacker =>
                {
                    // The response carries no fields. Result is set only when the unpacker runs,
                    // so on an error it keeps whatever Reply holds by default.
                    reply.Result = new OptionCombExerciseResponse
                    {
                    };

                },
                ExceptionHandler = ex =>
                {
                    // The error message is the only failure signal the caller receives.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
    }
}
