using System;
using System.Collections.Generic;
using System.Net;

using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;

using Bribebex.Core;
using System.Threading.Tasks;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权交易API
    /// </summary>
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Source of every packer and unpacker this class uses; the parameterless constructor takes
        /// the shared UcfContext.T2, the other one takes whatever handler the caller passes in.
        /// </summary>
        IT2DataHandler dataHandler;
        /// <summary>
        /// 客户证券账户信息
        /// </summary>
        List<StockAccountQryResponse> stockAccountList;

        /// <summary>
        /// 客户名称
        /// </summary>
        string clientDisplayName;
        /// <summary>
        /// 系统证券资金账户主键
        /// </summary>
        int sysNodeNumber;

        public OptionApi()
        {
            dataHandler = UcfContext.T2;
        }

        public OptionApi(IT2DataHandler t2)
        {
            dataHandler = t2;
        }

        #region ITradeApi 成员

        public ApiType ApiType { get { return ApiType.Option; } }

        /// <summary>
        /// Set from outside, usually from the stock-account query. Entrust reads its first entry.
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos
        {
            get
            {
                return stockAccountList;
            }

            set
            {
                stockAccountList = value;
            }
        }

        public string ClientName
        {
            get
            {
                return clientDisplayName;
            }

            set
            {
                clientDisplayName = value;
            }
        }

        public int SysNodeId
        {
            get
            {
                return sysNodeNumber;
            }

            set
            {
                sysNodeNumber = value;
            }
        }
        public MC2Subscriber GetSubscriber(string name)
        {
            // The subscriber is created with 30000, 256 and 512 passed to the handler; what each
            // number controls is up to GetSubscriber.
            return dataHandler.GetSubscriber(name, 30000, 256, 512);
        }


        #endregion

        #region IOptionApi 成员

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

        public Task<Reply<LogoutResponse>> Logout(LogoutRequest request)
        {
            // Logout is not offered by this API and always throws.
            throw new NotSupportedException();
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
        /// 发委托回报
        /// </summary>
        public OptionQryEntrustResponse OnEntrustReturn(byte[] data)
        {
            OptionQryEntrustResponse result = null;
            IT2UnPacker unpacker = dataHandler.GetT2UnPacker(data);
            // An empty message gives no record, and the caller gets null.
            if (!unpacker.IsEmpty)
            {
                result = new OptionQryEntrustResponse
                {
                    BatchNo = unpacker.GetInt(KnownNames.BatchNo),
                    EntrustNo = unpacker.GetStr(KnownNames.EntrustNo),
                    ExchangeType = unpacker.GetStr(KnownNames.ExchangeType),
                    FundAccount = unpacker.GetStr(KnownNames.FundAccount),
                    OptionCode = unpacker.GetStr(KnownNames.OptionCode),
                    EntrustBS = unpacker.GetChar(KnownNames.EntrustBs),
                    EntrustOC = unpacker.GetChar(KnownNames.EntrustoC),
                    CoveredFlag = unpacker.GetChar(KnownNames.CoveredFlag, '0'),
                    EntrustAmount = unpacker.GetInt(KnownNames.EntrustAmount),
                    EntrustPrice = unpacker.GetDouble(KnownNames.EntrustPrice),
                    EntrustStatus = unpacker.GetChar(KnownNames.EntrustStatus),
                    EntrustType = unpacker.GetChar(KnownNames.EntrustType, '0'),
                    BusinessAmount = unpacker.GetInt(KnownNames.BusinessAmount, 0),
                    BusinessBalance = unpacker.GetDouble(KnownNames.BusinessBalance, 0),
                    BusinessPrice = unpacker.GetDouble(KnownNames.BusinessPrice, 0),
                };
                // The entrust number is rewritten by FormatKey together with the exchange type, so
                // records from different exchanges get distinct keys.
                result.EntrustNo = FormatKey(result.EntrustNo, result.ExchangeType);
                // ReportTime is read only when the column exists, because the message may not
                // carry it.
                if (unpacker.FindColIndex(KnownNames.ReportTime) >= 0)
                {
                    result.ReportTime = unpacker.GetInt(KnownNames.ReportTime, 0);
                }
                // A missing or zero report time falls back to the local clock as an HHmmss
                // integer; for example 09:31:05 becomes 93105. The leading zero is dropped, so
                // morning times have five digits.
                if (result.ReportTime == 0)
                {
                    result.ReportTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                }
                // EntrustProp is read only when the column exists, and it defaults to an empty
                // string.
                if (unpacker.FindColIndex(KnownNames.EntrustProp) >= 0)
                {
                    result.EntrustProp = unpacker.GetStr(KnownNames.EntrustProp, "");
                }
            }
            // The unpacker is released on the normal path whether or not it held data. If a getter
            // throws first, the release is skipped.
            dataHandler.ReleaseT2UnPacker(unpacker);
            // Returns null when the message is empty.
            return result;
        }

        /// <summary>
        /// 发成交回报
        /// </summary>
        public OptionQryDealResponse OnDealReturn(byte[] data)
        {
            OptionQryDealResponse result = null;
            IT2UnPacker unpacker = dataHandler.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                // Unlike order records, most deal fields are read without defaults; only InitDate
                // falls back to 0.
                result = new OptionQryDealResponse
                {
                    InitDate = unpacker.GetInt(KnownNames.InitDate, 0),
                    FundAccount = unpacker.GetStr(KnownNames.FundAccount),
                    RealType = unpacker.GetChar(KnownNames.RealType),
                    RealStatus = unpacker.GetChar(KnownNames.RealStatus),
                    ExchangeType = unpacker.GetStr(KnownNames.ExchangeType),
                    OptionCode = unpacker.GetStr(KnownNames.OptionCode),
                    EntrustBS = unpacker.GetChar(KnownNames.EntrustBs),
                    EntrustOC = unpacker.GetChar(KnownNames.EntrustoC),
                    CoveredFlag = unpacker.GetChar(KnownNames.CoveredFlag),
                    EntrustStatus = unpacker.GetChar(KnownNames.EntrustStatus),
                    ReportNo = unpacker.GetInt(KnownNames.ReportNo),
                    BatchNo = unpacker.GetInt(KnownNames.BatchNo),
                    EntrustNo = unpacker.GetStr(KnownNames.EntrustNo),
                    BusinessId = unpacker.GetStr(KnownNames.BusinessId),
                    BusinessAmount = unpacker.GetInt(KnownNames.BusinessAmount),
                    BusinessPrice = unpacker.GetDouble(KnownNames.BusinessPrice),
                    EntrustAmount = unpacker.GetInt(KnownNames.EntrustAmount),
                    EntrustPrice = unpacker.GetDouble(KnownNames.EntrustPrice),
                    EntrustProp = unpacker.GetStr(KnownNames.EntrustProp),
                    BusinessTime = unpacker.GetInt(KnownNames.BusinessTime)
                };
                // The deal's entrust number uses the same FormatKey rule as order records, so
                // deals can be matched to their orders.
                result.EntrustNo = FormatKey(result.EntrustNo, result.ExchangeType);
                if (unpacker.FindColIndex(KnownNames.ReportTime) >= 0)
                {
                    result.ReportTime = unpacker.GetInt(KnownNames.ReportTime, 0);
                }
                // Same clock fallback as for order records: a zero or absent report time becomes
                // the current local time in HHmmss form.
                if (result.ReportTime == 0)
                {
                    result.ReportTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                }
            }
            // Released on the normal path only. An empty message returns null.
            dataHandler.ReleaseT2UnPacker(unpacker);
            return result;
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

        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            // Challenge is not offered by this API and always throws.
            throw new NotSupportedException();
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

        #endregion
    }
}
