/*
 * Keeps the scheme list and the entrust and deal lists of the selected scheme in step with query
 * results. QuerySchemeList reloads the schemes, filters them by GroupId and restores the earlier
 * selection into CurrSchemeInfo. The two by-id methods then merge single entrust or deal records
 * into SchemeEntrustInfos and SchemeDealInfos; apart from the H5 entrust path, they do so only
 * when the record's scheme is CurrSchemeInfo. Each shared collection is changed under its own lock
 * object, so updates from overlapping queries do not interleave.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
// ReSharper disable InconsistentNaming

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoBarService : BindableBase
    {
        /// <summary>
        /// Merges one entrust record without callers being able to await it, and a reply with an
        /// error changes nothing. A row already listed with the same EntrustNo is updated in place;
        /// otherwise the record goes to the top of the list.
        /// </summary>
        public async void QueryEntrustAlgoById(string entrustNo, long schemeCode, string stockCode, string marketNo)
        {
            Reply<QueryAlgoEntrustResponse> response = await QueryAlgoEntrustsAsync(schemeCode, stockCode, marketNo, entrustNo);
            if (!response.HasError)
            {
                if (IsH5Mode)
                {
                    // In H5 mode the reply is searched for the requested entrust number and the
                    // selected scheme is not checked, so records of any scheme are merged.
                    var info = response.Result.FirstOrDefault(entrust => entrust.EntrustNo == entrustNo);
                    if (info != null)
                    {
                        lock (lockAlgoEntrustInfos)
                        {
                            var orgInfo =
                                SchemeEntrustInfos.FirstOrDefault(entrust => entrust.EntrustNo == entrustNo);
                            if (orgInfo != null)
                            {
                                orgInfo.Update(info);
                            }
                            else
                            {
                                SchemeEntrustInfos.Insert(0, info);
                            }
                        }
                    }
                }
                else
                {
                    // Outside H5 mode the first returned record is taken, and it is kept only
                    // while its scheme is still selected; a reply for scheme 5 that arrives after
                    // the selection moved to scheme 8 is ignored.
                    var info = response.Result.FirstOrDefault();
                    if (info != null && schemeCode == CurrSchemeInfo?.SchemeCode)
                    {
                        lock (lockAlgoEntrustInfos)
                        {
                            var orgInfo =
                                SchemeEntrustInfos.FirstOrDefault(entrust => entrust.EntrustNo == entrustNo);
                            if (orgInfo != null)
                            {
                                orgInfo.Update(info);
                            }
                            else
                            {
                                SchemeEntrustInfos.Insert(0, info);
                            }
                        }
                    }
                }

            }
        }

        public async void QueryDealAlgoById(long schemeCode, string entrustNo, string dealNo, string stockCode, string marketNo)
        {
            Reply<QueryAlgoDealResponse> response = await QueryAlgoDealsAsync(schemeCode, stockCode, marketNo, entrustNo, dealNo);
            if (!response.HasError)
            {
                var info = response.Result.FirstOrDefault();
                if (info != null && schemeCode == CurrSchemeInfo?.SchemeCode)
                {
                    lock (lockAlgoDealInfos)
                    {
                        // Deals are only added, never updated: a deal already listed with the same
                        // scheme, entrust and deal numbers leaves the list unchanged.
                        if (SchemeDealInfos.FirstOrDefault(deal => deal.SchemeCode == schemeCode && deal.EntrustNo == entrustNo && deal.DealNo == dealNo) == null)
                        {
                            SchemeDealInfos.Insert(0, info);
                        }
                    }
                }
            }
        }

        public async Task<Reply> QuerySchemeList()
        {
            // Remembers the selection before reloading so it can be restored after the list is
            // replaced.
            OldSchemeInfo = CurrSchemeInfo;

            Reply<QuerySchemeInfoResponse> response;
            // SuperStyle groups read the user's schemes and every other group reads the general
            // scheme query, both called with 0.
            if (GroupId == (int)LeafGroup.SuperStyle)
            {
                response = await QueryUsersSchemeInfosAsync(0);
            }
            else
            {
                response = await QuerySchemeInfosAsync(0);
            }

            if (!response.HasError || response.Result.Count > 0)
            {
                if (OldSchemeInfo != null)
                {
                    // Swaps the remembered scheme for the fresh record with the same SchemeCode,
                    // or null when that scheme no longer appears.
                    OldSchemeInfo = response.Result.FirstOrDefault(scheme => scheme.SchemeCode == OldSchemeInfo.SchemeCode);
                }

                List<QuerySchemeInfoResponse> datas = response.Result;
                // Groups 197 and 201 hide schemes whose Schedule is 500 with AlgoStatus "240".
                // Group 202 hides status "O" and takes each Schedule from schemeScheduleDictionary
                // when it has an entry for that SchemeCode.
                if (GroupId == 197 || GroupId == 201)
                {
                    datas = datas.Where(data => !(data.Schedule == 500 && data.AlgoStatus == "240")).ToList();
                }
                else if (GroupId == 202)
                {
                    datas = datas.Where(data => data.AlgoStatus != "O").ToList();
                    for (int i = 0; i < datas.Count; i++)
                    {
                        QuerySchemeInfoResponse info = datas[i];
                        double schedule;
                        if (schemeScheduleDictionary.TryGetValue(info.SchemeCode, out schedule))
                        {
                            info.Schedule = schedule;
                        }
                    }
                }
                else
                {
                    SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>(datas);
                }

                // The list, the selection and IsInitCurrSchemeInfo are all set under one lock, so
                // code that takes lockTaskStatus sees them change together.
                lock (lockTaskStatus)
                {
                    SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>(datas);

                    // The selection is looked up by the previous scheme (OldSchemeInfo). When nothing matches, the first
                    // listed scheme is taken, and an empty list leaves CurrSchemeInfo null.
                    CurrSchemeInfo = response.Result.FirstOrDefault(scheme => scheme.SchemeCode == OldSchemeInfo?.SchemeCode);
                    if (CurrSchemeInfo == null)
                    {
                        CurrSchemeInfo = SchemeInfos.FirstOrDefault();
                    }

                    IsInitCurrSchemeInfo = true;
                }
            }
            else
            {
                // On failure the list and both selections are cleared, while IsInitCurrSchemeInfo
                // keeps its earlier value.
                lock (lockTaskStatus)
                {
                    OldSchemeInfo = null;
                    CurrSchemeInfo = null;
                    SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>();
                }
            }

            // The reply is returned unchanged, so callers can check HasError themselves.
            return response;
        }
    }
}
