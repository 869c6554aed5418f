using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SELLAFEN.DataCenter
{
    /// <summary>
    /// Keeps the accounts, the orders and the positions of the modules and sends their orders and
    /// queries through the host's data service. Order reports are kept by key and handed to the
    /// subscribers of that key, of the report's account and of every report (key "").
    /// </summary>
    public class EntrustData
    {
        private readonly ConcurrentDictionary<string, Account> accounts = new ConcurrentDictionary<string, Account>();
        private readonly ConcurrentDictionary<string, QueryResponse> responses = new ConcurrentDictionary<string, QueryResponse>();
        private readonly List<Subscription> subscriptions = new List<Subscription>();
        private List<ContractCodeQueryResponse> contractCodes;
        private List<ETFCodeQueryResponse> etfCodes;
        private int batchSeed;
        private IDataApi dataApi;

        public event Action<StockQryBalanceResponse, Account> StockBalanceUpdate;

        public event Action<FutureQryBalanceResponse, Account> FutuBalanceUpdate;

        public IDataApi DataApi
        {
            get { return dataApi; }
        }

        /// <summary>Sets the data service; its order reports come to this store from then on.</summary>
        public void SetDataApi(IDataApi api)
        {
            if (dataApi == api)
            {
                return;
            }
            if (dataApi != null)
            {
                dataApi.SecuEntrustReturn -= OnResponse;
                dataApi.FutuEntrustReturn -= OnResponse;
                dataApi.OptionEntrustReturn -= OnResponse;
            }
            dataApi = api;
            if (api != null)
            {
                api.SecuEntrustReturn += OnResponse;
                api.FutuEntrustReturn += OnResponse;
                api.OptionEntrustReturn += OnResponse;
            }
        }

        public void AddAccount(Account account)
        {
            if (account != null && account.AccountID != null)
            {
                accounts[account.AccountType + ":" + account.AccountID] = account;
            }
        }

        public IEnumerable<Account> Accounts
        {
            get { return accounts.Values; }
        }

        #region settings

        /// <summary>Saves a value as JSON under the account, the module and the name.</summary>
        public void Save(string accountId, string modelName, string name, object value)
        {
            string json = JsonConvert.SerializeObject(value, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, Formatting = Formatting.Indented });
            Api.Save(accountId, modelName, name, json);
        }

        /// <summary>The value saved under the account, the module and the name, or null.</summary>
        public T Load<T>(string accountId, string modelName, string name) where T : class
        {
            return Api.Load<T>(accountId, modelName, name);
        }

        #endregion

        #region queries

        public List<ContractCodeQueryResponse> QueryAllContractCode()
        {
            if (contractCodes == null || contractCodes.Count == 0)
            {
                contractCodes = Api.QueryAllContractCode() ?? new List<ContractCodeQueryResponse>();
            }
            return contractCodes;
        }

        public List<ETFCodeQueryResponse> QueryETFCode()
        {
            if (etfCodes == null || etfCodes.Count == 0)
            {
                etfCodes = Api.QueryETFCode() ?? new List<ETFCodeQueryResponse>();
            }
            return etfCodes;
        }

        public ETFDetailInfoResponse GetETFDetailInfo(ETFDetailInfoRequest request)
        {
            return Api.QueryEtfDetail(request)?.FirstOrDefault();
        }

        public List<OptionCodeItem> QueryOptionCodes()
        {
            return Api.QueryOptionCodes();
        }

        public StockQryBalanceResponse QueryStockBalance(Account account)
        {
            var balance = Api.QueryStockBalance(account?.AccountID);
            if (balance != null)
            {
                StockBalanceUpdate?.Invoke(balance, account);
            }
            return balance;
        }

        public FutureQryBalanceResponse QueryFutureBalance(Account account)
        {
            var balance = Api.QueryFutureBalance(account?.AccountID);
            if (balance != null)
            {
                FutuBalanceUpdate?.Invoke(balance, account);
            }
            return balance;
        }

        /// <summary>The stock positions of the account, only those of the codes when codes are given.</summary>
        public List<StockHoldInfoQueryResponse> GetStockHoldInfos(Account account, HashSet<string> codes = null)
        {
            var holds = Api.QueryStockHold(account?.AccountID) ?? new List<StockHoldInfoQueryResponse>();
            return codes == null ? holds : holds.Where(h => codes.Contains(h.StockCode)).ToList();
        }

        public List<FutureHoldInfoQueryResponse> GetFutuHoldInfos(Account account, HashSet<string> codes = null)
        {
            var holds = Api.QueryFutureHold(account?.AccountID) ?? new List<FutureHoldInfoQueryResponse>();
            return codes == null ? holds : holds.Where(h => codes.Contains(h.ContractCode)).ToList();
        }

        public List<OptionHoldItem> GetOptionHoldInfos(Account account, HashSet<string> underlyingCodes = null)
        {
            var holds = Api.QueryOptionHolds(account?.AccountID) ?? new List<OptionHoldItem>();
            return underlyingCodes == null ? holds : holds.Where(h => underlyingCodes.Contains(h.StockCode)).ToList();
        }

        public List<StockEntrustQueryResponse> GetStockEntrustInfos(Account account)
        {
            var list = Api.QueryStockEntrust(account?.AccountID) ?? new List<StockEntrustQueryResponse>();
            foreach (var item in list)
            {
                Keep(item, account);
            }
            return list;
        }

        public List<FutureEntrustQueryResponse> GetFutuEntrusts(Account account)
        {
            var list = Api.QueryFutureEntrust(account?.AccountID) ?? new List<FutureEntrustQueryResponse>();
            foreach (var item in list)
            {
                Keep(item, account);
            }
            return list;
        }

        public List<StockHistEntrustQueryResponse> QueryHistStockEntrust(int start, int end, Account account)
        {
            return Api.QueryHistStockEntrust(start, end, account?.AccountID);
        }

        public FutureEntrustQueryResponse QueryFutureEntrustByEntrustNo(Account account, FutureQryEntrustRequest query)
        {
            var response = Api.QueryFutureEntrustByEntrustNo(query);
            if (response != null)
            {
                Keep(response, account);
            }
            return response;
        }

        public StockOptionEntrustResponse QueryOptioneEntrustByEntrustNo(Account account, int entrustNo)
        {
            return Api.QueryOptioneEntrustByEntrustNo(entrustNo);
        }

        /// <summary>The last report kept under the key for the account; asks the data service first when query is set.</summary>
        public QueryResponse GetResponse(string key, Account account, bool query = false)
        {
            if (query && account != null)
            {
                if (account.AccountType == OptionGroupAccountType.Futu)
                {
                    GetFutuEntrusts(account);
                }
                else
                {
                    GetStockEntrustInfos(account);
                }
            }
            QueryResponse response;
            responses.TryGetValue(Key(key, account?.AccountID), out response);
            return response;
        }

        #endregion

        #region orders

        /// <summary>A new batch number: the prefix followed by a running number, length digits in all.</summary>
        public int GetBatchNo(int prefix, int length)
        {
            int digits = Math.Max(1, length - prefix.ToString().Length);
            int modulo = (int)Math.Pow(10, Math.Min(digits, 9));
            int next = Interlocked.Increment(ref batchSeed) % modulo;
            return (int)Math.Min(int.MaxValue, prefix * (long)modulo + next);
        }

        /// <summary>Places a stock order; with subscribe set, the order is kept as a report at once, so its key is known before the first report.</summary>
        public StockEntrustResponse StockEntrust(StockEntrustRequest request, TriggerInfos infos = null, bool subscribe = false)
        {
            var response = Api.StockEntrust(request);
            if (subscribe && response != null && !response.HasError)
            {
                Keep(ArbitrageHelper.ConvertStockResponse(response), infos?.Account);
            }
            return response;
        }

        public void StockEntrustAsyc(StockEntrustRequest request, TriggerInfos infos = null, bool subscribe = false, Action<StockEntrustResponse> callback = null)
        {
            Task.Run(() =>
            {
                var response = StockEntrust(request, infos, subscribe);
                callback?.Invoke(response);
            });
        }

        /// <summary>Places a batch of stock orders; with subscribe set, each accepted order is kept as a report at once.</summary>
        public ComStockEntrustResponse ComStockEntrust(List<StockEntrustRequest> requests, int batchNo, TriggerInfos infos = null, bool subscribe = false)
        {
            var response = Api.ComStockBatchEntrust(requests, batchNo);
            if (subscribe && response != null && response.stockEntrustResponses != null)
            {
                foreach (var item in response.stockEntrustResponses.Where(r => r != null && !r.HasError))
                {
                    Keep(ArbitrageHelper.ConvertStockResponse(item), infos?.Account);
                }
            }
            return response;
        }

        public StockWithdrawResponse StockWithdraw(StockWithdrawEntrustRequest request, TriggerInfos infos = null)
        {
            return Api.StockWithdrawEntrust(request);
        }

        public void StockWithdrawAsyc(StockWithdrawEntrustRequest request, TriggerInfos infos = null, Action<StockWithdrawResponse> callback = null)
        {
            Task.Run(() =>
            {
                var response = StockWithdraw(request, infos);
                callback?.Invoke(response);
            });
        }

        public FutureEntrustResponse FutuEntrust(FutureEntrustRequest request, TriggerInfos infos = null, bool subscribe = false)
        {
            var response = Api.FutureEntrust(request);
            if (subscribe && response != null && !response.HasError)
            {
                Keep(ArbitrageHelper.ConvertFutureResponse(response, request), infos?.Account);
            }
            return response;
        }

        public FutureWithdrawResponse FutureWithdraw(FutureWithdrawRequset request, TriggerInfos infos = null)
        {
            return Api.FutureWithdrawEntrust(request);
        }

        public ETFApplyResonse ETFApply(ETFApplyRequest request, TriggerInfos infos = null)
        {
            return Api.ETFApply(request);
        }

        public ETFRedeemResponse ETFRedeem(ETFRedeemRequest request, TriggerInfos infos = null)
        {
            return Api.ETFRedeem(request);
        }

        public StockOptionEntrustResponse StockOptionEntrust(StockOptionEntrustRequest request, TriggerInfos infos = null, bool subscribe = false)
        {
            var response = Api.StockOptionEntrust(request);
            if (subscribe && response != null && !response.HasError)
            {
                Keep(ArbitrageHelper.ConvertStockOptionResponse(response, request), infos?.Account);
            }
            return response;
        }

        public StockOptionWithDrawResponse StockOptionWithDraw(StockOptionWithdrawRequest request, TriggerInfos infos = null)
        {
            return Api.StockOptionWithdrawEntrust(request);
        }

        #endregion

        #region reports

        public void AddSubscriber(object key, IUpdateResponse subscriber, EntrustKeyType type = default(EntrustKeyType))
        {
            AddSubscriber(key, new[] { subscriber }, type);
        }

        public void AddSubscriber(object key, IEnumerable<IUpdateResponse> subscribers, EntrustKeyType type = default(EntrustKeyType))
        {
            Add(KeyOf(key), subscribers, SubscriberLevel.Low);
        }

        public void AddSubscriber(string key, IUpdateResponse subscriber, SubscriberLevel level)
        {
            Add(key ?? string.Empty, new[] { subscriber }, level);
        }

        /// <summary>Stops the subscriber's reports under the key; the key "" stops all of them.</summary>
        public void CancelSubscriber(string key, IUpdateResponse subscriber, SubscriberLevel level = SubscriberLevel.Low)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Subscriber == subscriber && (string.IsNullOrEmpty(key) || s.Key == key));
            }
        }

        /// <summary>Keeps a report and hands it to its subscribers, the higher levels first.</summary>
        public void OnResponse(QueryResponse response)
        {
            if (response == null)
            {
                return;
            }
            Keep(response, null);
            string entrustKey = response.GetEntrustKey();
            List<Subscription> targets;
            lock (subscriptions)
            {
                targets = subscriptions.Where(s => s.Key == entrustKey || s.Key == string.Empty || s.Key == response.AccountID)
                    .OrderByDescending(s => s.Level).ToList();
            }
            foreach (var target in targets)
            {
                try
                {
                    target.Subscriber.UpdateResponse(response);
                }
                catch (Exception ex)
                {
                    SELLAFENUserContext.Logger.LogException(ex);
                }
            }
        }

        private void OnResponse(StockEntrustQueryResponse response)
        {
            OnResponse((QueryResponse)response);
        }

        private void OnResponse(FutureEntrustQueryResponse response)
        {
            OnResponse((QueryResponse)response);
        }

        private void OnResponse(OptionEntrustItem response)
        {
            OnResponse((QueryResponse)response);
        }

        private void Add(string key, IEnumerable<IUpdateResponse> subscribers, SubscriberLevel level)
        {
            lock (subscriptions)
            {
                foreach (var subscriber in subscribers)
                {
                    if (subscriber != null && !subscriptions.Any(s => s.Key == key && s.Subscriber == subscriber))
                    {
                        subscriptions.Add(new Subscription { Key = key, Subscriber = subscriber, Level = level });
                    }
                }
            }
        }

        private void Keep(QueryResponse response, Account account)
        {
            if (account != null && string.IsNullOrEmpty(response.AccountID))
            {
                response.AccountID = account.AccountID;
            }
            responses[Key(response.GetEntrustKey(), response.AccountID)] = response;
        }

        private static string Key(string entrustKey, string accountId)
        {
            return (accountId ?? string.Empty) + "|" + entrustKey;
        }

        private static string KeyOf(object key)
        {
            if (key is QueryResponse response)
            {
                return response.GetEntrustKey();
            }
            return key?.ToString() ?? string.Empty;
        }

        private IDataApi Api
        {
            get
            {
                if (dataApi == null)
                {
                    throw new InvalidOperationException("The data service has not been set.");
                }
                return dataApi;
            }
        }

        private class Subscription
        {
            public string Key;
            public IUpdateResponse Subscriber;
            public SubscriberLevel Level;
        }

        #endregion
    }
}
