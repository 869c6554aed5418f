/*
 * Exports every order the application can reach into one CSV file, then copies that file into a
 * backup folder under a timestamped name. OnExportEntrusts goes through the account groups in a
 * fixed order: securities users, the futures API, option users, margin users and the swap user.
 * Each group's reply records are enriched with account data and one shared export time before they
 * are written. The CSV writer is shared across all groups, so the code registers the matching
 * class map before each record type is written. The isExport field is cleared at the end whether
 * the export succeeded or not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using CsvHelper;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// Runs the whole export in one pass over a single CSV writer. Each account's queries are
        /// awaited one after another, so rows appear grouped by account and by query type. Any
        /// exception stops the export, is logged, and no backup copy is made.
        /// </summary>
        private async Task OnExportEntrusts()
        {
            // The backup name uses the custom file name when one is set and the default otherwise.
            // It adds a timestamp so each backup gets a different name, while the main export file
            // keeps one fixed name.
            var backName = (string.IsNullOrEmpty(this.customFileName) ? this.defaultFileName : this.customFileName) + "EntrustBackup_" + GetFileTimestamp() + ".csv";
            // This value is used only as the main file's name, so the export always lands in
            // EntrustExport/EntrustExport.csv under the chosen root.
            var exportPath = "EntrustExport";
            // The custom path wins over the default path whenever it is non-empty. The same choice
            // is repeated for both file paths below.
            var exportFolder = (string.IsNullOrEmpty(this.customPath) ? this.defaultPath : this.customPath) + "/EntrustExport";
            if (!Directory.Exists(exportFolder))
                Directory.CreateDirectory(exportFolder);
            // FileMode.Create below truncates this file, so each export replaces the previous one
            // rather than appending to it.
            string filePath = (string.IsNullOrEmpty(this.customPath) ? this.defaultPath : this.customPath) + string.Format("/EntrustExport/{0}.csv", exportPath);
            // This is only the target of the final copy. Nothing is written here directly.
            string filePath1 = (string.IsNullOrEmpty(this.customPath) ? this.defaultPath : this.customPath) + "/pSenseDataBackups/" + backName;
            try
            {
                // FileShare.Write lets other handles write to the file while it is open, but not
                // read it.
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    // Encoding.Default is the platform's default encoding, so the file's byte
                    // layout depends on the machine running the export.
                    using (var sw = new StreamWriter(fileStream, Encoding.Default))
                    {
                        using (var csvWriter = new CsvWriter(sw, CultureInfo.InvariantCulture))
                        {
                            // The header row comes from EntrustQryResponse's map only. Rows of
                            // other types written later reuse these columns through their own
                            // maps.
                            csvWriter.Configuration.RegisterClassMap<EntrustQryResponseMap>();
                            csvWriter.WriteHeader<EntrustQryResponse>();
                            csvWriter.NextRecord();
                            // One timestamp is taken before any query runs, so every row in the
                            // file carries the same export time however long the queries take.
                            string exportTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

                            #region 证券账户委托

                            // Securities users come first. A user can add up to five kinds of
                            // rows, depending on node type.
                            if (MultiAccountService.Instance.MultiSecuUsers.Count > 0)
                            {
                                // A snapshot list is taken and each entry is cast to SecuUser, so
                                // the loop does not iterate the live collection.
                                List<SecuUser> secuUsers =
                                    MultiAccountService.Instance.MultiSecuUsers.ToList()
                                        .ConvertAll(user => (SecuUser)user);
                                foreach (SecuUser user in secuUsers)
                                {
                                    // Only Advanced, Basic and DMA nodes get the two extra queries
                                    // below: the secuprt query and the algo-bar query.
                                    if (user.NodeType == NodeType.Advanced || user.NodeType == NodeType.Basic ||
                                        user.NodeType == NodeType.DMA)
                                    {
                                        // This must be registered before the secuprt rows are
                                        // written. Otherwise the writer would still use the
                                        // previous map.
                                        csvWriter.Configuration.RegisterClassMap<SecuprtEntrustQryResponseMap>();
                                        // A predicate that rejects every object is passed to the
                                        // company query calls.
                                        Predicate<object> returnFalse = (obj) => { return false; };
                                        // EnEntrustProp "0" is sent with this request. The margin
                                        // block below sends "1" to a different query.
                                        SecuprtEntrustQryRequest request = new SecuprtEntrustQryRequest(user)
                                        {
                                            EnEntrustProp = "0"
                                        };

                                        Reply<SecuprtEntrustQryResponse> secuprtReply =
                                            await
                                                CompanyService.Instance.GetCompany((User)user).QuerySecuprtEntrust(
                                                    returnFalse, request);

                                        // On error the secuprt rows are skipped without logging.
                                        // This differs from the other queries in this loop, which
                                        // log the error.
                                        if (!secuprtReply.HasError)
                                        {
                                            foreach (var secuprtEntrust in secuprtReply.Result)
                                            {
                                                string quoteno = "";
                                                // The quote number comes from the user's quote
                                                // cache, keyed by entrust number.
                                                user.TradeData.EntrustQuoteDictionary.TryGetValue(secuprtEntrust.EntrustNo, out quoteno);
                                                secuprtEntrust.QuoteNo = quoteno;
                                                secuprtEntrust.AssetProp = user.AssetProp;
                                                secuprtEntrust.ExportTime = exportTime;
                                                csvWriter.WriteRecord<SecuprtEntrustQryResponse>(secuprtEntrust);
                                                csvWriter.NextRecord();
                                            }
                                        }

                                        // Algo-bar rows are written even when the secuprt query
                                        // failed, because they come from a separate call.
                                        csvWriter.Configuration.RegisterClassMap<AlgoBarEntrustQryResponseMap>();
                                        var list = await OnGetAlgobarEntrust(user);
                                        foreach (var algoEntrust in list)
                                        {
                                            // The raw status is passed through
                                            // OnEntrustStatusConvert before export. The fund
                                            // account is filled from the user, not taken from the
                                            // reply.
                                            algoEntrust.EntrustStatus = OnEntrustStatusConvert(algoEntrust.EntrustStatus);
                                            algoEntrust.FundAccount = user.FundAccount;
                                            algoEntrust.AssetProp = user.AssetProp;
                                            algoEntrust.ExportTime = exportTime;
                                            csvWriter.WriteRecord<QueryAlgoEntrustResponse>(algoEntrust);
                                            csvWriter.NextRecord();
                                        }
                                    }

                                    // Switches back to the base map, since the secuprt or algo
                                    // branches may have replaced it. Every securities user,
                                    // whatever the node type, runs this ordinary order query.
                                    csvWriter.Configuration.RegisterClassMap<EntrustQryResponseMap>();
                                    Reply<EntrustQryResponse> res = await OnQueryEntrust(user);
                                    // An error is only logged. The loop below still runs over
                                    // res.Result.
                                    if (res.HasError)
                                    {
                                        LogHelper.LogInfo(res.ErrorInfo, "委托查询");
                                    }
                                    foreach (var x in res.Result)
                                    {
                                        // Orders with EntrustType '2' are left out of the export.
                                        if (x.EntrustType != '2')
                                        {
                                            // Orders whose reference starts with "Yunfutureroll"
                                            // are also skipped. A null or empty reference passes
                                            // this filter.
                                            if (string.IsNullOrEmpty(x.EntrustReference) ||
                                                !x.EntrustReference.StartsWith("Yunfutureroll"))
                                            {
                                                // Withdrawn quantity is derived here for DMA or
                                                // Advanced1 users, or for the Shanghai and Shenzhen
                                                // B-share markets.
                                                if ((user.NodeType == NodeType.DMA || user.NodeType == NodeType.Advanced1)
                                                    || x.ExchangeType == ExchangeType.上海B股 || x.ExchangeType == ExchangeType.深圳B股)
                                                {
                                                    // For status '5' or '6', the withdrawn amount is
                                                    // what was not executed. For example, 1000 entrusted
                                                    // with 300 traded gives 700.
                                                    if (x.EntrustStatus == '5' ||
                                                        x.EntrustStatus == '6')
                                                    {
                                                        x.WithdrawAmount = x.EntrustAmount - x.BusinessAmount;
                                                    }
                                                }

                                                // The quote number and create time come from local
                                                // caches, keyed by entrust number.
                                                EntrustQryResponse cachedEntrust;
                                                // If the exchange type occurs in this string, the HK
                                                // cache is tried first. On a miss there, the else-if
                                                // below still tries the general cache, because it
                                                // runs whenever the combined condition is false.
                                                if (@"JSJDJDGT_FY|PSJDGT".Contains(x.ExchangeType) &&
                                                    user.TradeData.HKEntrustDictionary.TryGetValue(x.EntrustNo, out cachedEntrust))
                                                {
                                                    x.QuoteNo = cachedEntrust.QuoteNo;
                                                    x.CreateTime = cachedEntrust.CreateTime;
                                                }
                                                else if (user.TradeData.EntrustDictionary.TryGetValue(x.EntrustNo, out cachedEntrust))
                                                {
                                                    x.QuoteNo = cachedEntrust.QuoteNo;
                                                    x.CreateTime = cachedEntrust.CreateTime;
                                                }

                                                // The asset property and export time are set on
                                                // every row that passed the filters, whether or not
                                                // a cache hit occurred.
                                                x.AssetProp = user.AssetProp;
                                                x.ExportTime = exportTime;
                                                csvWriter.WriteRecord<EntrustQryResponse>(x);
                                                csvWriter.NextRecord();
                                            }
                                        }

                                    }
                                    // Bond-trade orders apply to Basic and Shareholder nodes, so a
                                    // Basic user gets both this block and the ref/extfin block
                                    // below.
                                    if (user.NodeType == NodeType.Basic || user.NodeType == NodeType.Shareholder)
                                    {
                                        csvWriter.Configuration.RegisterClassMap<BondTradeEntrustQryResponseMap>();
                                        var reply = await OnBondTradeEntrustQry(user);
                                        if (reply.HasError)
                                        {
                                            LogHelper.LogInfo(reply.ErrorInfo, "委托查询");
                                        }
                                        else
                                        {
                                            foreach (var status in reply.Result)
                                            {
                                                status.AssetProp = user.AssetProp;
                                                status.ExportTime = exportTime;
                                                // TradeReportType '3' overrides EntrustProp with the
                                                // reverse-repo description. That text is what gets
                                                // exported and copied into any synthetic deal below.
                                                if (status.TradeReportType == '3')
                                                    status.EntrustProp = EntrustPropType.逆回购.SafeGetDescription();
                                                // For status '6' the whole entrusted amount counts
                                                // as withdrawn, since no traded amount is subtracted
                                                // here.
                                                if (status.EntrustStatus == '6')
                                                    status.WithdrawAmount = status.EntrustAmount;
                                                // Status '6' or '9' orders also produce a
                                                // zero-quantity deal record through
                                                // OnAddBondTradeSuc.
                                                if (status.EntrustStatus == '6' ||
                                                    status.EntrustStatus == '9')
                                                {
                                                    // The key is "w" followed by the fund account and
                                                    // entrust number. The deal is added only when Add
                                                    // returns true. Because isers is a field, an order
                                                    // already seen in an earlier export is not added
                                                    // again.
                                                    if (this.isers.Add(string.Format("w{0}{1}", status.FundAccount, status.EntrustNo)))
                                                    {
                                                        // Price, amount and balance are zero. Status '6'
                                                        // maps to RealStatus '0' and RealType '2'. Status
                                                        // '9' maps to RealStatus '2' and RealType '0'.
                                                        OnAddBondTradeSuc(
                                                            new DealQryResponse()
                                                            {
                                                                FundAccount = user.FundAccount,
                                                                AccountCode = user.AccountCode,
                                                                AssetProp = user.AssetProp,
                                                                BusinessAmount = 0,
                                                                BusinessBalance = 0,
                                                                BusinessPrice = 0,
                                                                EntrustBS = status.EntrustBS,
                                                                EntrustNo = status.EntrustNo,
                                                                EntrustProp = status.EntrustProp,
                                                                EntrustType = status.EntrustType,
                                                                StockCode = status.StockCode,
                                                                ExchangeType = status.ExchangeType,
                                                                InitDate = status.InitDate,
                                                                BusinessTime = status.CurrTime,
                                                                RealStatus = status.EntrustStatus == '6' ? '0' : '2',
                                                                RealType = status.EntrustStatus == '6' ? '2' : '0',
                                                                StockName = status.StockName
                                                            });
                                                    }
                                                }
                                                // The bond row is written after the possible deal
                                                // side effect, so it carries any EntrustProp or
                                                // WithdrawAmount changes made above.
                                                csvWriter.WriteRecord<BondTradeEntrustQryResponse>(status);
                                                csvWriter.NextRecord();
                                            }
                                        }
                                    }

                                    // Only Basic nodes export ref entrusts and the extfin orders
                                    // that follow.
                                    if (user.NodeType == NodeType.Basic)
                                    {
                                        csvWriter.Configuration.RegisterClassMap<RefEntrustQryResponseMap>();
                                        // On error nothing is written for this query. The extfin
                                        // query still runs.
                                        var reply = await OnGetRefEntrust(user);
                                        if (reply.HasError)
                                        {
                                            LogHelper.LogInfo(reply.ErrorInfo, "委托查询");
                                        }
                                        else
                                        {
                                            foreach (var entrustQryResponse in reply.Result)
                                            {
                                                entrustQryResponse.AssetProp = user.AssetProp;
                                                entrustQryResponse.ExportTime = exportTime;
                                                csvWriter.WriteRecord<RefEntrustQryResponse>(entrustQryResponse);
                                                csvWriter.NextRecord();
                                            }
                                        }

                                        #region 调出

                                        // The extfin map is registered right before its rows,
                                        // after any ref rows have been written.
                                        csvWriter.Configuration.RegisterClassMap<ExtfinEntrustQyrResponseMap>();
                                        // This assumes the user's Api is a PTradeApi. The cast
                                        // throws otherwise, which ends the whole export in the
                                        // catch block. EntrustType '0' is sent as the filter.
                                        var reply1 =
                                            await
                                                ((PTradeApi)user.Api).QueryExtfinEntrust(new ExtfinEntrustQyrRequest(user)
                                                {
                                                    EntrustType = '0'
                                                });
                                        if (reply1.HasError)
                                        {
                                            LogHelper.LogInfo(reply1.ErrorInfo, "委托查询");
                                        }
                                        else
                                        {
                                            foreach (var extfinEntrustQyrResponse in reply1.Result)
                                            {
                                                extfinEntrustQyrResponse.AssetProp = user.AssetProp;
                                                extfinEntrustQyrResponse.ExportTime = exportTime;
                                                csvWriter.WriteRecord<ExtfinEntrustQyrResponse>(extfinEntrustQyrResponse);
                                                csvWriter.NextRecord();
                                            }
                                        }
                                        #endregion
                                    }

                                }
                            }

                            #endregion
                            #region 期货委托

                            // Futures orders are exported only when the futures API object is
                            // present.
                            if (CpAPI != null)
                            {
                                csvWriter.Configuration.RegisterClassMap<FutuQryEntrustResponseMap>();
                                // This call refreshes the cached order list. An error is logged,
                                // but the cached EntrustInfos are still written below.
                                var reply = await CpAPI.TradeData.QueryEntrustInfo();
                                if (reply.HasError)
                                {
                                    LogHelper.LogInfo(reply.ErrorInfo, "委托查询");
                                }
                                // Enumeration happens under EntrustLocker, so the shared list
                                // cannot change while it is being written. The await above stays
                                // outside the lock.
                                lock (CpAPI.TradeData.EntrustLocker)
                                {
                                    foreach (var n in CpAPI.TradeData.EntrustInfos)
                                    {
                                        // The trade date, fund account and asset property are
                                        // filled from the API object, not from each order.
                                        n.InitDate = CpAPI.InitDate;
                                        n.FundAccount = CpAPI.FundAccount;
                                        n.AssetProp = CpAPI.AssetProp;
                                        n.ExportTime = exportTime;
                                        csvWriter.WriteRecord<FutuQryEntrustResponse>(n);
                                        csvWriter.NextRecord();
                                    }
                                }
                            }

                            #endregion

                            #region 期权委托

                            // One map is registered for all option users, since nothing else is
                            // written inside this loop.
                            if (MultiAccountService.Instance.MultiOptionUsers.Count > 0)
                            {
                                csvWriter.Configuration.RegisterClassMap<OptionQryEntrustResponseMap>();
                                List<OptionUser> optionUsers =
                                    MultiAccountService.Instance.MultiOptionUsers.ToList()
                                        .ConvertAll(user => (OptionUser)user);
                                foreach (OptionUser user in optionUsers)
                                {
                                    // A failed query is logged, and the loop still runs over
                                    // reply.Result.
                                    var reply = await OnQueryOptEntrust(user);
                                    if (reply.HasError)
                                    {
                                        LogHelper.LogInfo(reply.ErrorInfo, "委托查询");
                                    }
                                    foreach (var x in reply.Result)
                                    {
                                        // As with securities, orders with EntrustType '2' are
                                        // dropped.
                                        if (x.EntrustType != '2')
                                        {
                                            // A missing balance on a traded order is filled in
                                            // only when the contract is found in the option code
                                            // cache.
                                            if (x.BusinessAmount > 0 && x.BusinessBalance == 0)
                                            {
                                                OptionQryOptionCodeResponse p;
                                                if (
                                                    user.TradeData.AllOptionCodeDic.TryGetValue(x.OptionCode,
                                                        out p))
                                                {
                                                    // Balance is price × quantity × contract size. For
                                                    // example, price 0.25, 4 lots and 10000 per hand
                                                    // give 10000.
                                                    x.BusinessBalance = x.BusinessPrice * x.BusinessAmount *
                                                                        p.AmountPerHand;
                                                }
                                            }
                                            // The quote number and create time come from the
                                            // option user's own order cache.
                                            OptionQryEntrustResponse cachedEntrust;
                                            if (user.TradeData.EntrustDictionary.TryGetValue(x.EntrustNo, out cachedEntrust))
                                            {
                                                x.QuoteNo = cachedEntrust.QuoteNo;
                                                x.CreateTime = cachedEntrust.CreateTime;
                                            }
                                            x.AssetProp = user.AssetProp;
                                            x.ExportTime = exportTime;
                                            csvWriter.WriteRecord<OptionQryEntrustResponse>(x);
                                            csvWriter.NextRecord();
                                        }
                                    }
                                }
                            }

                            #endregion

                            #region 融资融券委托

                            // Margin users each export ordinary margin orders, and for some node
                            // types A/H stock orders as well.
                            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                            {
                                List<CreUser> creusers = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(user=>(CreUser)user);
                                foreach (CreUser creuser in creusers)
                                {
                                    // Registered inside the loop because the A/H block below
                                    // switches to the secuprt map for the same user.
                                    csvWriter.Configuration.RegisterClassMap<MarginEntrustQryResponseMap>();
                                    var marginEntrustReply = await OnMaginEntrustQry(creuser);
                                    if (marginEntrustReply.HasError)
                                    {
                                        // Errors are logged under a different label here than in
                                        // the other blocks.
                                        LogHelper.LogInfo(marginEntrustReply.ErrorInfo, "QueryMaginEntrust");
                                    }
                                    foreach (var entrust in marginEntrustReply.Result)
                                    {
                                        // Type '2' orders are excluded here too. The fund account
                                        // is then overwritten from the credit user.
                                        if (entrust.EntrustType != '2')
                                        {
                                            MarginEntrustQryResponse cachedEntrust;
                                            if (creuser.TradeData.EntrustDictionary.TryGetValue(
                                                entrust.EntrustNo, out cachedEntrust))
                                            {
                                                entrust.QuoteNo = cachedEntrust.QuoteNo;
                                                entrust.CreateTime = cachedEntrust.CreateTime;
                                            }
                                            entrust.FundAccount = creuser.FundAccount;
                                            entrust.AssetProp = creuser.AssetProp;
                                            entrust.ExportTime = exportTime;
                                            csvWriter.WriteRecord<MarginEntrustQryResponse>(entrust);
                                            csvWriter.NextRecord();
                                        }

                                    }

                                    // A/H stock orders apply only to Basic, Advanced and DMA
                                    // credit nodes.
                                    if (creuser.NodeType == NodeType.Basic || creuser.NodeType == NodeType.Advanced || creuser.NodeType == NodeType.DMA)
                                    {
                                        csvWriter.Configuration.RegisterClassMap<SecuprtEntrustQryResponseMap>();
                                        Predicate<object> returnFalse = (obj) => { return false; };
                                        // EnEntrustProp "1" is passed here, where the securities
                                        // secuprt request above uses "0".
                                        string enEntrustProp = "1";
                                        var marginAHStocks =
                                            await
                                                CompanyService.Instance.GetCompany((User)creuser)
                                                    .GetMarginAHStockEntrustInfos(returnFalse, enEntrustProp);

                                        // These rows have no error check. Whatever the call
                                        // returns is written directly.
                                        foreach (var marginahstock in marginAHStocks)
                                        {
                                            marginahstock.AssetProp = creuser.AssetProp;
                                            marginahstock.ExportTime = exportTime;
                                            csvWriter.WriteRecord<SecuprtEntrustQryResponse>(marginahstock);
                                            csvWriter.NextRecord();
                                        }
                                    }
                                }
                            }

                            #endregion
                            #region 掉期委托

                            // The swap block runs only when a swap user is set.
                            if (_swapUser != null)
                            {
                                csvWriter.Configuration.RegisterClassMap<SwapEntrustQryResponseMap>();
                                // Errors are logged, and the loop still runs over reply.Result.
                                var reply = await OnQuerySwapEntrust(_swapUser);
                                if (reply.HasError)
                                {
                                    LogHelper.LogInfo(reply.ErrorInfo, "委托查询");
                                }
                                foreach (var n in reply.Result)
                                {
                                    // The security code is converted first. The exchange type is
                                    // then derived from the converted code, so swapping these two
                                    // lines would change the result.
                                    n.SecurityCode = GetSwapSecurityCode(n.SecurityCode, n.ExchangeType);
                                    n.AssetProp = _swapUser.AssetProp;
                                    n.ExchangeType = GetSwapExchangeType(n.SecurityCode, n.ExchangeType);
                                    n.ExportTime = exportTime;
                                    csvWriter.WriteRecord<SwapEntrustQryResponse>(n);
                                    csvWriter.NextRecord();
                                }
                            }

                            #endregion
                        }
                    }
                }
                // The copy runs only after all using blocks have closed, so the file is flushed
                // and its handle released. The third argument overwrites an existing backup of the
                // same name.
                File.Copy(filePath, filePath1, true);
            }
            catch (Exception ex)
            {
                // Any failure, whether in a query, a cast, file access or the copy, is logged here
                // and ends the export.
                LogHelper.LogException(ex, "委托导出");
            }
            finally
            {
                // isExport is cleared on every path, including after an exception.
                isExport = false;
            }
        }
    }
}
