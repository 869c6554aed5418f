/*
 * Adapts a native futures trading API to an awaitable request/reply interface. Login creates the
 * native handle, registers the wrapper's callbacks, connects, optionally authenticates and logs
 * in, and every later request uses that handle. Each request method registers a pending request
 * with the TradeApiClient wrapper and attaches a Reply. It then sends the native call on a
 * thread-pool task, waits until the wrapper signals the request or the timeout passes, removes the
 * request and returns whatever the Reply holds. Pushed order and trade notifications are re-raised
 * as this class's events, and order references come from one counter guarded by a lock.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using TORREBEX.Communication;
using TORREBEX.Log;
using Bribebex.Core;
using Bribebex.TradeApi.CTP;
using TradeBridge;
using TradeApi.Responses;
using Ctp.Native;
using Trading.Records.Transfer;
using Trading.Records.Login;
using Bribebex.Models.AccountCredentials;
using Bribebex.Models.BankAccountRecord;
using Bribebex.Models.CharFlagRecord;
using Bribebex.Models.AccountSummary;
using Bribebex.Models.TradeRecord;
using Bribebex.Models.ClientRecord;
using App.Records.CodePair;
using Bribebex.Models.Broker;

namespace Bribebex.TradeApi
{
    public partial class CTPApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// Held only around the order-reference increment and the ReqOrderInsert call in Entrust.
        /// Concurrent orders therefore get distinct references and are sent to the native API in
        /// the order their references were issued.
        /// </summary>
        private readonly object _lockObj = new object();

        /// <summary>
        /// Native trader handle. It stays IntPtr.Zero until Login creates it, and every request
        /// method passes it to the native API without checking, so Login has to run first. Relogin
        /// reuses it rather than creating a new one.
        /// </summary>
        IntPtr _pFtApi = IntPtr.Zero;

        /// <summary>
        /// 交易组件
        /// </summary>
        TradeApiClient _wrapper;

        /// <summary>
        /// 维护报单引用
        /// </summary>
        int _orderRef = 0;

        List<StockAccountQryResponse> _stockAccountInfos;
        /// <summary>
        /// 货币账户列表
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos
        {
            get { return _stockAccountInfos; }
            set { _stockAccountInfos = value; }
        }

        string _clientName;
        public string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; }
        }

        int _sysNodeId;
        public int SysNodeId
        {
            get { return _sysNodeId; }
            set { _sysNodeId = value; }
        }

        /// <summary>
        /// 获取MC2订阅者
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MC2Subscriber GetSubscriber(string name) 
        {
            // Subscriber lookup is not available through this adapter; the call always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Milliseconds each request task waits for its response. The constructor sets it (default
        /// 10000) and Timeout can change it; QueryContractCode ignores it and uses its own 30000.
        /// </summary>
        int _timeout;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        public ApiType ApiType => ApiType.CTP;

        public CTPApi(int timeout = 10000)
        {
            _timeout = timeout;
            // The wrapper exists before any native handle does; its Callbacks object is handed to
            // the native API only later, in Login.
            _wrapper = new TradeApiClient();
            _wrapper.Disconnected += OnConnected;
            _wrapper.Connected += OnDisconnected;
            // Pushed order and trade returns from the wrapper are passed on unchanged to
            // subscribers of EntrustReturn and DealReturn.
            _wrapper.EntrustReturn += OnEntrustReturn;
            _wrapper.DealReturn += OnDealReturn;
        }

        /// <summary>
        /// Runs four steps in a fixed order on one shared Reply: native setup, connect, optional
        /// client authentication, then user login. Each waiting step runs on a thread-pool task so
        /// the caller's thread is not blocked. The method returns as soon as the Reply carries an
        /// error, so a later step never runs after a failed one.
        /// </summary>
        public async Task<Reply<FutuLoginResponse>> Login(FutuLoginRequest request)
        {
            Reply<FutuLoginResponse> reply = new Reply<FutuLoginResponse>();
            try
            {
                // The log directory comes from the fund account; for example, account 8001 gives
                // .\Log\8001.
                _pFtApi = CtpNativeApi.CreateTraderApi(GetLogDirectory(request.FundAccount)); // 创建UserApi
                // Callbacks, both topic subscriptions and the front address are all set before
                // Init below, which starts the connection with them.
                CtpNativeApi.RegisterTraderCallback(_pFtApi, _wrapper.Callbacks);
                CtpNativeApi.SubscribePrivateTopic(_pFtApi, TopicRequests.TopicRequest.THOST_TERT_QUICK);
                CtpNativeApi.SubscribePublicTopic(_pFtApi, TopicRequests.TopicRequest.THOST_TERT_QUICK);
                CtpNativeApi.RegisterFront(_pFtApi, request.TraderFront);
            }
            catch (Exception ex)
            {
                // An exception from any of these setup calls becomes the reply's error instead of
                // propagating, and every later step is skipped.
                reply.SetError(ex.Message);
                return reply;
            }
            // Connect is tracked under a fixed name rather than a numeric request id. It is
            // removed by that same name once the wait ends.
            var connectEvent = _wrapper.CreateDetachedRequest("Connect");
            connectEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                // Init runs inside the task, so the blocking wait after it does not hold the
                // caller's thread. Exceptions from Init are outside the try above and surface from
                // the awaited task.
                CtpNativeApi.Init(_pFtApi);
                // The WaitOne result is not checked; only an error the wrapper has already placed
                // on the reply stops the login.
                connectEvent.WaitOne(_timeout);
                _wrapper.RemoveRequest("Connect");
            });

            if (reply.HasError)
            {
                // Whatever error text the connect step stored is replaced with this generic
                // connection-failure message.
                reply.SetError("交易组件Connected失败");
                return reply;
            }

            if (request.EnableClientAuth)
            {
                // Authentication uses a numeric request id from NewRequest, unlike the named
                // Connect request, and reports into the same reply object.
                var authEvent = _wrapper.NewRequest();
                authEvent.SetResponse(reply);
                await Task.Run(() =>
                {
                    BankAccountRecord2 authField = new BankAccountRecord2();
                    authField.BankCode = request.BrokerId;
                    authField.BankAccount = request.FundAccount;
                    authField.CurrencyId = request.UserProductInfo;
                    authField.BankName = request.AuthCode;
                    authField.BankBranch = request.UserProductInfo;
                    // MarshalHelper.StructureToPtr turns the managed record into a native pointer,
                    // and the request id ties the asynchronous response back to authEvent.
                    CtpNativeApi.ReqAuthenticate(_pFtApi, MarshalHelper.StructureToPtr(authField), authEvent.GetRequestId());
                    authEvent.WaitOne(_timeout);
                    // Removal happens after the wait whatever its outcome.
                    _wrapper.RemoveRequest(authEvent.GetRequestId());
                });

                if (reply.HasError)
                {
                    return reply;
                }
            }

            // Login is the final step; once this wait ends, reply.Response is read below for
            // MaxOrderRef.
            var loginEvent = _wrapper.NewRequest();
            loginEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                TransferRecord loginField = new TransferRecord();
                loginField.AccountId = request.BrokerId;
                loginField.BankId = request.FundAccount;
                loginField.BankName = request.Password;
                CtpNativeApi.ReqUserLogin(_pFtApi, MarshalHelper.StructureToPtr(loginField), loginEvent.GetRequestId());
                loginEvent.WaitOne(_timeout);
                _wrapper.RemoveRequest(loginEvent.GetRequestId());
            });

            // MaxOrderRef from the login response seeds the order counter, and Entrust
            // pre-increments it: a MaxOrderRef of "12" makes the next order reference "13". An
            // empty value leaves the counter unchanged. A non-numeric value makes int.Parse throw
            // FormatException out of Login instead of setting a reply error.
            if(!reply.HasError && !string.IsNullOrEmpty(reply.Response.MaxOrderRef))
            {
                _orderRef = int.Parse(reply.Response.MaxOrderRef);
            }
            return reply;
        }

        /// <summary>
        /// Repeats only the login step on the handle Login created, with no native setup, connect
        /// or authentication, so it relies on an earlier Login. Like Login, it reseeds the order
        /// counter from the returned MaxOrderRef.
        /// </summary>
        public async Task<Reply<FutuLoginResponse>> Relogin(FutuLoginRequest request)
        {
            Reply<FutuLoginResponse> reply = new Reply<FutuLoginResponse>();

            var loginEvent = _wrapper.NewRequest();
            loginEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                TransferRecord loginField = new TransferRecord();
                loginField.AccountId = request.BrokerId;
                loginField.BankId = request.FundAccount;
                loginField.BankName = request.Password;
                CtpNativeApi.ReqUserLogin(_pFtApi, MarshalHelper.StructureToPtr(loginField), loginEvent.GetRequestId());
                loginEvent.WaitOne(_timeout);
                _wrapper.RemoveRequest(loginEvent.GetRequestId());
            });

            if (!reply.HasError && !string.IsNullOrEmpty(reply.Response.MaxOrderRef))
            {
                _orderRef = int.Parse(reply.Response.MaxOrderRef);
            }
            return reply;
        }

        public async Task<Reply<FutuQrySettlementConfirmResponse>> QuerySettlementConfirm(FutuQrySettlementConfirmRequest request)
        {
            Reply<FutuQrySettlementConfirmResponse> reply = new Reply<FutuQrySettlementConfirmResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                LoginRecord qryField = new LoginRecord();
                qryField.LoginUserId = request.BrokerId;
                qryField.LoginPassword = request.FundAccount;

                int iResult = CtpNativeApi.ReqQrySettlementInfoConfirm(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                // A return of 0 means the native call accepted the request, and the task waits up
                // to _timeout for the wrapper to fill the reply. Any other return is written to
                // the reply with its code and the text from GetErrorMessage. The WaitOne result is
                // ignored, so after a timeout the reply is returned as it stands.
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                // Runs in both branches, so neither a failed send nor a timeout leaves the request
                // registered with the wrapper.
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        /// <summary>
        /// Same send, wait and remove flow as QuerySettlementConfirm, filtered only by broker and
        /// fund account.
        /// </summary>
        public async Task<Reply<FutuQrySettlementResponse>> QuerySettlement(FutuQrySettlementRequest request)
        {
            Reply<FutuQrySettlementResponse> reply = new Reply<FutuQrySettlementResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                PositionRecord settlementInfoField = new PositionRecord();
                settlementInfoField.BrokerId = request.BrokerId;
                settlementInfoField.InvestorId = request.FundAccount;

                int iResult = CtpNativeApi.ReqQrySettlementInfo(_pFtApi, MarshalHelper.StructureToPtr(settlementInfoField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        /// <summary>
        /// Uses NewRequest, like Login and Entrust, where the plain queries use SendRequest;
        /// otherwise the send, wait and remove flow matches the queries.
        /// </summary>
        public async Task<Reply<FutuSettlementConfirmResponse>> ConfirmSettlement(FutuSettlementConfirmRequest request)
        {
            Reply<FutuSettlementConfirmResponse> reply = new Reply<FutuSettlementConfirmResponse>();
            var qryEvent = _wrapper.NewRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                global::ContractRecord settlementInfoConfirmField = new global::ContractRecord();
                settlementInfoConfirmField.BrokerId = request.BrokerId;
                settlementInfoConfirmField.InvestorId = request.FundAccount;

                int iResult = CtpNativeApi.ReqSettlementInfoConfirm(_pFtApi, MarshalHelper.StructureToPtr(settlementInfoConfirmField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<FutuEntrustResponse>> Entrust(FutuEntrustRequest request)
        {
            Reply<FutuEntrustResponse> reply = new Reply<FutuEntrustResponse>();

            var re = _wrapper.NewRequest();
            // The request's FrontId and SessionId are stored on the pending request before
            // sending, alongside the order reference set inside the lock below.
            re.SetResultCode(request.FrontId);
            re.SetSequence(request.SessionId);
            re.SetResponse(reply);

            await Task.Run(() =>
            {
                InputOrderField inputOrderField = new InputOrderField();
                inputOrderField.BrokerID = request.BrokerId;
                inputOrderField.ExchangeID = request.ExchangeType;
                inputOrderField.InvestorID = request.FundAccount;
                inputOrderField.InstrumentID = request.ContractCode;
                inputOrderField.OrderRef = request.OrderRef;
                inputOrderField.UserID = request.FundAccount;
                // Price type, time, volume, contingent and force-close conditions are fixed
                // literals for every order. Only broker, exchange, account, contract, direction,
                // offset and hedge flags, price and volume come from the request.
                inputOrderField.OrderPriceType = '2';
                inputOrderField.Direction = request.EntrustBS;
                // FuturesDirection and HedgeType are turned into the combined offset and hedge
                // strings with ToString.
                inputOrderField.CombOffsetFlag = request.FuturesDirection.ToString();
                inputOrderField.CombHedgeFlag = request.HedgeType.ToString();
                inputOrderField.LimitPrice = request.EntrustPrice;
                inputOrderField.VolumeTotalOriginal = request.EntrustAmount;
                inputOrderField.TimeCondition = '3';
                inputOrderField.VolumeCondition = '1';
                inputOrderField.ContingentCondition = '1';
                inputOrderField.ForceCloseReason = '0';
                inputOrderField.BusinessUnit = string.Empty;

                int iResult;
                // Incrementing the counter and sending under one lock keeps two concurrent Entrust
                // calls from taking the same reference or sending out of reference order.
                lock (_lockObj)
                {
                    // The OrderRef copied from the request above is overwritten here by the next
                    // counter value, which also becomes the request label. For example, counter 13
                    // becomes 14, and both the order and the label carry "14".
                    re.SetLabel(inputOrderField.OrderRef = (++_orderRef).ToString());
                    iResult = CtpNativeApi.ReqOrderInsert(_pFtApi, MarshalHelper.StructureToPtr(inputOrderField), re.GetRequestId());
                }
               
                if (iResult == 0)
                {
                    // Unlike the plain queries, a timed-out wait is turned into an explicit
                    // timeout error on the reply.
                    if (!re.WaitOne(_timeout))
                    {
                        re.GetResponse().SetError("报单响应超时");
                    }
                }
                else
                {
                    re.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(re.GetRequestId());
            });

            return reply;
        }

        /// <summary>
        /// Identifies the order to cancel by its order reference, front id and session id. These
        /// are set on the pending request, marked pending before the send, and also copied into the
        /// action record together with exchange and contract.
        /// </summary>
        public async Task<Reply<FutuWithdrawResponse>> Withdraw(FutuWithdrawRequest request)
        {
            Reply<FutuWithdrawResponse> reply = new Reply<FutuWithdrawResponse>();
            var re = _wrapper.NewRequest();
            re.SetLabel(request.OrderRef);
            re.SetResultCode(request.FrontId);
            re.SetSequence(request.SessionId);
            re.SetIsPending(true);
            re.SetResponse(reply);
            await Task.Run(() =>
            {
                Bribebex.Models.TradeRecord.TradeRecord2 field = new Bribebex.Models.TradeRecord.TradeRecord2();
                field.BrokerId = request.BrokerId;
                field.InvestorId = request.FundAccount;
                // Direction is the fixed character '0' for every cancel.
                field.Direction = '0';
                field.TradeDate = request.ExchangeType;
                field.TradeId = request.ContractCode;
                field.OrderRef = request.FrontId;
                field.RequestTime = request.SessionId;
                field.AccountNumber = request.OrderRef;

                int iResult = CtpNativeApi.ReqOrderAction(_pFtApi, MarshalHelper.StructureToPtr(field), re.GetRequestId());
                if (iResult == 0)
                {
                    if (!re.WaitOne(_timeout))
                    {
                        re.GetResponse().SetError("撤单响应超时");
                    }
                }
                else
                {
                    re.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(re.GetRequestId());
            });
            return reply;
        }

        /// <summary>
        /// Filters by broker, account, contract, exchange and OrderSysId; blank filter values are
        /// sent as they are.
        /// </summary>
        public async Task<Reply<FutuQryEntrustResponse>> QueryEntrust(FutuQryEntrustRequest request)
        {
            Reply<FutuQryEntrustResponse> reply = new Reply<FutuQryEntrustResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                SettlementRecord qryField = new SettlementRecord();
                qryField.BrokerId = request.BrokerId;
                qryField.InvestorId = request.FundAccount;
                qryField.InstrumentId = request.ContractCode;
                qryField.ExchangeId = request.ExchangeType;
                qryField.BusinessUnit = request.OrderSysId;
                int iResult = CtpNativeApi.ReqQryOrder(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        /// <summary>
        /// Filters trades by broker, fund account, contract and exchange, using the same send, wait
        /// and remove flow.
        /// </summary>
        public async Task<Reply<FutuQryDealResponse>> QueryDeal(FutuQryDealRequest request)
        {
            Reply<FutuQryDealResponse> reply = new Reply<FutuQryDealResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                OrderRecord qryField = new OrderRecord();
                qryField.BrokerId = request.BrokerId;
                qryField.InvestorId = request.FundAccount;
                qryField.InstrumentId = request.ContractCode;
                qryField.ExchangeId = request.ExchangeType;
                int iResult = CtpNativeApi.ReqQryTrade(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<FutuQryHoldResponse>> QueryHold(FutuQryHoldRequest request)
        {
            Reply<FutuQryHoldResponse> reply = new Reply<FutuQryHoldResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                // Copies broker, fund account and contract code into the query record; no exchange
                // filter is sent.
                Bribebex.Models.ContractInfo.ContractRecord qryField = new Bribebex.Models.ContractInfo.ContractRecord();
                qryField.ContractCode = request.BrokerId;
                qryField.ExchangeCode = request.FundAccount;
                qryField.ContractName = request.ContractCode;
                int iResult = CtpNativeApi.ReqQryInvestorPosition(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<FutuQryBalanceResponse>> QueryBalance(FutuQryBalanceRequest request)
        {
            Reply<FutuQryBalanceResponse> reply = new Reply<FutuQryBalanceResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                // Queries the trading account by broker and fund account only.
                BrokerRecord qryField = new BrokerRecord();
                qryField.BrokerId = request.BrokerId;
                qryField.BrokerName = request.FundAccount;

                int iResult = CtpNativeApi.ReqQryTradingAccount(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<FutuQryContractTypeResponse>> QueryContractType(FutuQryContractTypeRequest request)
        {
            Reply<FutuQryContractTypeResponse> reply = new Reply<FutuQryContractTypeResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                // The requested contract type is the only filter sent.
                CharFlagRecord2 qryField = new CharFlagRecord2();
                qryField.Label = request.ContractType;
                int iResult = CtpNativeApi.ReqQryProduct(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<FutuQryContractCodeResponse>> QueryContractCode(FutuQryContractCodeRequest request)
        {
            Reply<FutuQryContractCodeResponse> reply = new Reply<FutuQryContractCodeResponse>();
            // A fixed 30000 ms wait replaces _timeout here, so changing Timeout does not affect
            // this query.
            int timeout = 30000;
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                AccountSummary2 qryField = new AccountSummary2();
                qryField.Code = request.ExchangeType;
                qryField.Address = request.ContractType;
                qryField.Remark = request.ContractCode;
                int iResult = CtpNativeApi.ReqQryInstrument(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });

            return reply;
        }

        public async Task<Reply<FutuQryMaxOrderAmountResponse>> QueryMaxOrderAmount(FutuQryMaxOrderAmountRequest request)
        {
            Reply<FutuQryMaxOrderAmountResponse> reply = new Reply<FutuQryMaxOrderAmountResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                // Sends the contract together with the request's EntrustBS, FuturesDirection and
                // HedgeType values to the max-volume query.
                OrderKeyRecord qryField = new OrderKeyRecord();
                qryField.BrokerId = request.BrokerId;
                qryField.InvestorId = request.FundAccount;
                qryField.InstrumentId = request.ContractCode;
                qryField.OrderPriceType = request.EntrustBS;
                qryField.Side = request.FuturesDirection;
                qryField.OffsetFlag = request.HedgeType;
                int iResult = CtpNativeApi.ReqQueryMaxOrderVolume(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<FutuQryMarginRateResponse>> QueryMarginRate(FutuQryMarginRateRequest request)
        {
            Reply<FutuQryMarginRateResponse> reply = new Reply<FutuQryMarginRateResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                // Only broker and fund account are sent; no contract filter narrows the
                // margin-rate query.
                AccountKeyRecord qryField = new AccountKeyRecord();
                qryField.BrokerId = request.BrokerId;
                qryField.InvestorId = request.FundAccount;
                int iResult = CtpNativeApi.ReqQryInstrumentMarginRate(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request)
        {
            Reply<BankInfoQryResponse> reply = new Reply<BankInfoQryResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                // The request argument is not read; a default-initialised record is sent, so the
                // bank query carries no filters.
                CodePairRecord ctField = default(CodePairRecord);
                int iResult = CtpNativeApi.ReqQryTransferBank(_pFtApi, MarshalHelper.StructureToPtr(ctField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request)
        {
            Reply<BankTransferQryResponse> reply = new Reply<BankTransferQryResponse>();
            var qryEvent = _wrapper.SendRequest();
            qryEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                // Filters the transfer records by broker, fund account, bank id and currency id.
                ClientRecord2 qryField = new ClientRecord2();
                qryField.BrokerId = request.BrokerId;
                qryField.ClientId = request.FundAccount;
                qryField.ClientType = request.BankID;
                qryField.ClientStatus = request.CurrencyID;
                int iResult = CtpNativeApi.ReqQryTransferSerial(_pFtApi, MarshalHelper.StructureToPtr(qryField), qryEvent.GetRequestId());
                if (iResult == 0)
                {
                    qryEvent.WaitOne(_timeout);
                }
                else
                {
                    qryEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(qryEvent.GetRequestId());
            });
            return reply;
        }

        public async Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request)
        {
            await Task.Delay(1);
            Reply<SerialNoQryResponse> reply = new Reply<SerialNoQryResponse>();
            return reply;
        }

        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            Reply<BankSecuTransferResponse> reply = new Reply<BankSecuTransferResponse>();

            var re = _wrapper.SendRequest();
            re.SetResponse(reply);

            await Task.Run(() =>
            {
                // TransferDirection '1' sends a bank-to-futures request; any other value, such as
                // '2', sends futures-to-bank. Both branches build the same record from the request
                // plus the current local date (yyyyMMdd) and time (HH:mm:ss). They differ only in
                // the record's Direction character and the native call used.
                if (request.TransferDirection == '1')
                {
                    MarketDataRecord field = default(MarketDataRecord);
                    field.ShortCode = request.BankNo;
                    field.ExtendedCode = request.BankBranchID;
                    field.BrokerId = request.BrokerId;
                    field.ExchangeId = DateTime.Now.ToString("yyyyMMdd");
                    field.MarketCode = DateTime.Now.ToString("HH:mm:ss");
                    field.TradingSegment = request.MoneyType;
                    field.LastPrice = request.OccurBalance;
                    field.Remark = request.FundAccount;
                    field.Direction = '0';

                    int iResult = CtpNativeApi.ReqFromBankToFutureByFuture(_pFtApi, MarshalHelper.StructureToPtr(field), re.GetRequestId());
                    if (iResult == 0)
                    {
                        re.WaitOne(_timeout);
                    }
                    else
                    {
                        re.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                    }
                    _wrapper.RemoveRequest(re.GetRequestId());
                }
                else
                {
                    MarketDataRecord field = default(MarketDataRecord);
                    field.ShortCode = request.BankNo;
                    field.ExtendedCode = request.BankBranchID;
                    field.BrokerId = request.BrokerId;
                    field.ExchangeId = DateTime.Now.ToString("yyyyMMdd");
                    field.MarketCode = DateTime.Now.ToString("HH:mm:ss");
                    field.TradingSegment = request.MoneyType;
                    field.LastPrice = request.OccurBalance;
                    field.Remark = request.FundAccount;
                    field.Direction = '1';

                    int iResult = CtpNativeApi.ReqFromFutureToBankByFuture(_pFtApi, MarshalHelper.StructureToPtr(field), re.GetRequestId());
                    if (iResult == 0)
                    {
                        re.WaitOne(_timeout);
                    }
                    else
                    {
                        re.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                    }
                    _wrapper.RemoveRequest(re.GetRequestId());
                }
            });

            return reply;
        }

        /// <summary>
        /// Sends broker, fund account, current password and new password in one native update
        /// request, then waits and removes it like the other NewRequest-based calls.
        /// </summary>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            Reply<ModifyPwdResponse> reply = new Reply<ModifyPwdResponse>();
            var updateEvent = _wrapper.NewRequest();
            updateEvent.SetResponse(reply);
            await Task.Run(() =>
            {
                CredentialRecord field = new CredentialRecord();
                field.UserId = request.BrokerId;
                field.Password = request.FundAccount;
                field.ClientName = request.Password;
                field.ClientAddress = request.NewPassword;
                int iResult = CtpNativeApi.ReqUserPasswordUpdate(_pFtApi, MarshalHelper.StructureToPtr(field), updateEvent.GetRequestId());
                if (iResult == 0)
                {
                    updateEvent.WaitOne(_timeout);
                }
                else
                {
                    updateEvent.GetResponse().SetError(iResult, GetErrorMessage(iResult));
                }
                _wrapper.RemoveRequest(updateEvent.GetRequestId());
            });

            return reply;
        }

        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            // Throws at call time rather than through the returned Task, because the method is not
            // async.
            throw new NotSupportedException();
        }

        public Task<Reply<FutuLoginLogInsertResponse>> FutuLoginLogInsert(FutuLoginLogInsertRequest request)
        {
            throw new NotSupportedException();
        }

        /// <summary>
		/// 连接浮动端接口的回调函数。
		/// </summary>
		public event FutuConnectedEventHandler Connected;

        /// <summary>
        /// 断开浮动端接口的回调函数。
        /// </summary>
        public event FutuConnectedEventHandler Disconnected;

        /// <summary>
        /// 交易推送回报
        /// </summary>
        public event FutuEntrustReturnEventHandler EntrustReturn;

        /// <summary>
        /// 交易推送回报
        /// </summary>
        public event FutuDealReturnEventHandler DealReturn;

        /// <summary>
        /// 报单错误回报
        /// </summary>
        public event CTPEntrustErrorReturnEventHandler EntrustErrorReturn;

        /// <summary>
        /// Builds a Windows-style path relative to the process working directory and creates it,
        /// including Log if missing, before returning. For example, account 8001 gives .\Log\8001,
        /// and a null account yields .\Log\ itself.
        /// </summary>
        private string GetLogDirectory(string i)
        {
            string option = string.Format(".\\Log\\{0}", i);
            if (!Directory.Exists(option))
            {
                Directory.CreateDirectory(option);
            }
            return option;
        }

        /// <summary>
        /// Maps the native send return codes to text: -1 is a network send failure, -2 too many
        /// unprocessed requests queued, -3 too many requests per second. Any other code, for
        /// example -4, gets the unknown-error text. It is called only with non-zero codes, since 0
        /// means the send was accepted.
        /// </summary>
        private string GetErrorMessage(int i)
        {
            string result = "未知错误";
            switch (i)
            {
                case -1:
                    result = "因网络原因发送失败";
                    break;
                case -2:
                    result = "未处理请求队列总数量超限";
                    break;
                case -3:
                    result = "每秒发送请求数量超限";
                    break;
            }
            return result;
        }

        private void OnConnected()
        {
            // The null-conditional invoke does nothing when no handler is subscribed. Handlers run
            // synchronously on whichever thread raises the wrapper's event.
            Connected?.Invoke();
        }

        private void OnDisconnected()
        {
            Disconnected?.Invoke();
        }

        private void OnEntrustReturn(FutuQryEntrustResponse entrust)
        {
            EntrustReturn?.Invoke(entrust);
        }

        private void OnDealReturn(FutuQryDealResponse deal)
        {
            DealReturn?.Invoke(deal);
        }

        private void OnEntrustErrorReturn(CTPEntrustErrorReturn entrust)
        {
            EntrustErrorReturn?.Invoke(entrust);
        }

        /// <summary>
        /// The history queries, commission rate, O32 margin rate and the byte-array and id-based
        /// variants below all throw NotSupportedException in this adapter.
        /// </summary>
        public Task<Reply<FutuQryHisEntrustResponse>> QueryHisEntrust(FutuQryHisEntrustRequest request)
        {
            throw new NotSupportedException(); 
        }

        public Task<Reply<FutuQryHisDealResponse>> QueryHisDeal(FutuQryHisDealRequest request)
        {
            throw new NotSupportedException();
        }

        public FutuQryEntrustResponse OnEntrustReturn(byte[] data)
        {
            throw new NotSupportedException();
        }

        public FutuQryDealResponse OnDealReturn(byte[] data)
        {
            throw new NotSupportedException();
        }

        public int EntrustAsync(FutuEntrustRequest request, int requestId)
        {
            throw new NotSupportedException();
        }

        public int WithdrawAsync(FutuWithdrawRequest request, int requestId)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<FutuQryCommissionRateResponse>> QueryCommissionRate(FutuQryCommissionRateRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<Reply<FutuQryMarginRateResponse>> QueryO32MarginRate(FutuQryMarginRateRequest request)
        {
            throw new NotSupportedException();
        }
    }
}
