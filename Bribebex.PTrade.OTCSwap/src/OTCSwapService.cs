/*
 * Runs the OTC swap queries of one user's trading API for the UI. Each public query builds a
 * request from that user, awaits the matching private Send method, and on error shows a client
 * error box instead of throwing. Contract and ask-price results replace bindable collections as a
 * whole. Underlying codes are merged into a dictionary keyed by option underlying code. Bank cards
 * and customer categories are returned to the caller rather than stored.
 */
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Bribebex.PTrade.OTCSwap
{
    public class OTCSwapService : BindableBase
    {
        /// <summary>
        /// The user whose Api carries every request; it is read from the global object once, in the
        /// constructor, and not replaced later.
        /// </summary>
        private OTCSwapUser ContractUser;

        private Dictionary<string, string> m_dicUnderlyName;

        /// <summary>
        /// Shared instance from Singleton; the constructor is public, so any other instance gets
        /// its own user reference and its own empty dictionary.
        /// </summary>
        public static OTCSwapService Instance => Singleton<OTCSwapService>.Instance;

        /// <summary>
        /// Replaced with a new collection on each RefreshContractInfos call, and emptied when that
        /// query fails.
        /// </summary>
        public ObservableCollection<OTCSwapContractQryResponse> ContractInfos
        {
            get
            {
                return GetValue(() => ContractInfos);
            }
            set
            {
                SetValue(() => ContractInfos, value);
            }
        }

        public OTCSwapContractQryResponse ContractInfo
        {
            get
            {
                return GetValue(() => ContractInfo);
            }
            set
            {
                SetValue(() => ContractInfo, value);
            }
        }

        public ObservableCollection<OTCSwapAskPriceQryResponse> AskPriceInfos
        {
            get
            {
                return GetValue(() => AskPriceInfos);
            }
            set
            {
                SetValue(() => AskPriceInfos, value);
            }
        }

        /// <summary>
        /// Filled only by GetUnderlyCodeInfos, which adds entries but never removes or updates
        /// them.
        /// </summary>
        public Dictionary<string, OTCSwapUnderlyCodeQryResponse> UnderlyCodeDictionary
        {
            get
            {
                return GetValue(() => UnderlyCodeDictionary);
            }
            set
            {
                SetValue(() => UnderlyCodeDictionary, value);
            }
        }

        public OTCSwapService()
        {
            // Casts to the concrete Global and OTCSwapUser types, so a different registered
            // implementation throws InvalidCastException here.
            ContractUser = (OTCSwapUser)((Global)IoC.Get<IGlobal>(null)).OTCSwapUser;
            m_dicUnderlyName = new Dictionary<string, string>();

            // Created before any query runs so GetUnderlyCodeInfos can add to it without a null
            // check.
            UnderlyCodeDictionary = new Dictionary<string, OTCSwapUnderlyCodeQryResponse>();
        }

        public async Task RefreshContractInfos()
        {
            ObservableCollection<OTCSwapContractQryResponse> responses = new ObservableCollection<OTCSwapContractQryResponse>();
            OTCSwapContractQryRequest request = new OTCSwapContractQryRequest(ContractUser);
            Reply<OTCSwapContractQryResponse> response = await SendOTCSwapContractQryRequest(request);
            // On error the empty collection created above is kept, so the bound list is cleared
            // rather than left showing old contracts.
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, Bribebex.TradeApi.Language.error4Client);
            }
            else
            {
                responses = new ObservableCollection<OTCSwapContractQryResponse>(response.Result);
            }

            // A new collection instance goes through the setter, which is what lets bound views
            // pick up the change.
            ContractInfos = new ObservableCollection<OTCSwapContractQryResponse>(responses);
        }

        /// <summary>
        /// beginDate and endDate are passed to the request unchanged; no range or order check is
        /// made here.
        /// </summary>
        public async Task RefreshAskPriceInfos(int beginDate, int endDate)
        {
            List<OTCSwapAskPriceQryResponse> responses = new List<OTCSwapAskPriceQryResponse>();
            OTCSwapAskPriceQryRequest request = new OTCSwapAskPriceQryRequest(ContractUser)
            {
                BeginDate = beginDate,
                EndDate = endDate
            };
            Reply<OTCSwapAskPriceQryResponse> response = await SendOTCSwapAskPriceQryRequest(request);
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, Bribebex.TradeApi.Language.error4Client);
            }
            else
            {
                responses =
                    new List<OTCSwapAskPriceQryResponse>(response.Result);
            }

            // As with contracts, a failed query leaves this as an empty collection.
            AskPriceInfos = new ObservableCollection<OTCSwapAskPriceQryResponse>(responses);
        }

        /// <summary>
        /// Returns an empty list on error, so callers cannot tell a failure from an empty result
        /// except through the message box shown.
        /// </summary>
        public async Task<List<OTCSwapUnderlyCodeQryResponse>> QueryUnderlyCode()
        {
            List<OTCSwapUnderlyCodeQryResponse> responses = new List<OTCSwapUnderlyCodeQryResponse>();
            OTCSwapUnderlyCodeQryRequest request = new OTCSwapUnderlyCodeQryRequest(ContractUser);
            Reply<OTCSwapUnderlyCodeQryResponse> response = await SendOTCSwapUnderlyCodeQryRequest(request);
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, Bribebex.TradeApi.Language.error4Client);
            }
            else
            {
                responses = new List<OTCSwapUnderlyCodeQryResponse>(response.Result);
            }
            return responses;
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its exceptions. It mutates the
        /// dictionary in place without calling its setter.
        /// </summary>
        public async void GetUnderlyCodeInfos()
        {
            List<OTCSwapUnderlyCodeQryResponse> responses = new List<OTCSwapUnderlyCodeQryResponse>();
            responses = await QueryUnderlyCode();
            if (responses.Count > 0)
            {
                foreach (OTCSwapUnderlyCodeQryResponse response in responses)
                {
                    // Keeps the first response per code. If two responses both carry code X, only
                    // the first is added, and codes already stored from earlier calls are not
                    // overwritten. A null code makes ContainsKey throw ArgumentNullException.
                    if (!this.UnderlyCodeDictionary.ContainsKey(response.OptUnderlyCode))
                    {
                        this.UnderlyCodeDictionary.Add(response.OptUnderlyCode, response);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the CustomerCategory entries of the data dictionary and builds new ConfigItem
        /// objects carrying only Key and Name.
        /// </summary>
        public List<ConfigItem> InitialEquityPositions()
        {
            List<ConfigItem> customerCategoryItem = new List<ConfigItem>();
            foreach (ConfigItem item in DataDictionary.Instance["CustomerCategory"].Items)
            {
                ConfigItem newItem = new ConfigItem() { Key = item.Key, Name = item.Name };
                customerCategoryItem.Add(newItem);
            }
            return new List<ConfigItem>(customerCategoryItem);
        }

        /// <summary>
        /// On success returns the Result list from the reply itself, not a copy as the other
        /// queries make; on error returns an empty list.
        /// </summary>
        public async Task<List<OTCSwapBankCardQryResponse>> InitialBankCardInfos()
        {
            OTCSwapBankCardQryRequest request = new OTCSwapBankCardQryRequest(ContractUser);
            Reply<OTCSwapBankCardQryResponse> response = await SendOTCSwapBankCardQueryRequest(request);
            List<OTCSwapBankCardQryResponse> responses = new List<OTCSwapBankCardQryResponse>();
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, Bribebex.TradeApi.Language.error4Client);
            }
            else
            {
                responses = response.Result;
            }
            return responses;
        }

        /// <summary>
        /// This and the three Send methods below only forward the request to ContractUser.Api and
        /// return its reply.
        /// </summary>
        private async Task<Reply<OTCSwapContractQryResponse>> SendOTCSwapContractQryRequest(OTCSwapContractQryRequest request)
        {
            return await ContractUser.Api.OTCSwapContractQry(request);
        }

        private async Task<Reply<OTCSwapAskPriceQryResponse>> SendOTCSwapAskPriceQryRequest(OTCSwapAskPriceQryRequest request)
        {
            return await ContractUser.Api.OTCSwapAskPriceQry(request);
        }

        private async Task<Reply<OTCSwapUnderlyCodeQryResponse>> SendOTCSwapUnderlyCodeQryRequest(OTCSwapUnderlyCodeQryRequest request)
        {
            return await ContractUser.Api.OTCSwapUnderlyCodeQry(request);
        }

        private async Task<Reply<OTCSwapBankCardQryResponse>> SendOTCSwapBankCardQueryRequest(OTCSwapBankCardQryRequest request)
        {
            return await ContractUser.Api.QueryOTCSwapBankCard(request);
        }
    }
}
