/*
 * Builds one CSV snapshot of capital and balance data for every logged-in account group, then
 * publishes it under a timestamped name. ExportCollectData first writes to a fixed holding.csv
 * under the client's data\downloads folder. It then walks the securities, credit, futures, option
 * and swap accounts in that order, awaiting each account's query and writing rows through a single
 * CsvWriter whose class map is switched per section. A shared queryFailed flag collects query
 * errors and decides whether the finished file is copied to its timestamped destination. As an
 * async void method it returns to its caller at the first await and clears isExporting only when
 * the whole run ends.
 */
using CsvHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// 资金持仓文件
        /// </summary>
        public async void ExportCollectData()
        {
            // The published name is built from the export folder and the timestamp, and the next
            // line prefixes it with the client folder by plain concatenation. So a client folder
            // C:\c and export folder exp give C:\c\exp\Holding<stamp>.csv.
            string holdingFileName = (string.IsNullOrEmpty(ExportPath) ? DefaultExportPath : ExportPath) + "\\Holding" + GetTimeStamp() + ".csv";
            string s = (string.IsNullOrEmpty(ClientPath) ? DefaultClientPath : ClientPath) + "\\" + holdingFileName;
            string fileName = "holding";
            // The folder is created first because opening the FileStream below with
            // FileMode.Create throws when the directory does not exist.
            string downloadFolder = ((!string.IsNullOrEmpty(ClientPath)) ? ClientPath : DefaultClientPath) + "\\data\\downloads";
            if (!Directory.Exists(downloadFolder))
            {
                Directory.CreateDirectory(downloadFolder);
            }
            // The working file always has the same name. FileMode.Create truncates the previous
            // run's content, and the file stays in place after the copy.
            string path = ((!string.IsNullOrEmpty(ClientPath)) ? ClientPath : DefaultClientPath) + string.Format("\\data\\downloads\\{0}.csv", fileName);
            try
            {
                // Declared outside the using blocks so the flag survives until the copy decision,
                // after the writers are disposed.
                bool queryFailed = false;
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default))
                    {
                        // InvariantCulture fixes the number format, so a decimal always uses a dot
                        // whatever the machine's regional settings are.
                        using (CsvWriter csv = new CsvWriter(streamWriter, CultureInfo.InvariantCulture))
                        {
                            if (CapitalMap != null)
                            {
                                // The header row is written only in this section. When CapitalMap
                                // is null the file has no header, and rows from the later sections
                                // follow this one header even though they register other maps.
                                csv.Configuration.RegisterClassMap<CapitalQryResponseMap>();
                                csv.WriteHeader<CapitalQryResponse>();
                                csv.NextRecord();
                                // Each entry is cast to SecuUser. An entry of another type would
                                // throw InvalidCastException, which the outer catch logs, ending
                                // the export without the copy.
                                List<SecuUser> secuUsers = MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll((User p) => (SecuUser)p);
                                foreach (SecuUser user in secuUsers)
                                {
                                    // A failed query is logged and flagged but does not skip the
                                    // account, so the rows below come from whatever CapitalInfos
                                    // holds after the call.
                                    Reply reply = await user.TradeData.QueryCapitalInfo();
                                    if (reply.HasError)
                                    {
                                        LogHelper.LogInfo(reply.ErrorInfo, "同步导出数据文件");
                                        queryFailed = true;
                                    }
                                    // For this node type every capital row is written on its own,
                                    // and the objects in TradeData are changed in place before
                                    // writing.
                                    if (user.NodeType == NodeType.证券双边)
                                    {
                                        if (user.TradeData.CapitalInfos.Count <= 0)
                                        {
                                            continue;
                                        }
                                        foreach (CapitalQryResponse item in user.TradeData.CapitalInfos)
                                        {
                                            item.AssetProp = user.AssetProp;
                                            item.CashAsset = item.HkEnableBalance;
                                            csv.WriteRecord(item);
                                            csv.NextRecord();
                                        }
                                        continue;
                                    }
                                    // Other node types get one summed row per account. The
                                    // credit-side enable balance queried here later replaces two
                                    // of the summed fields.
                                    Reply<CapitalQryResponse> crdtCapitalReply = await QueryCrdtCapitalAssetInfo(user);
                                    if (crdtCapitalReply.HasError)
                                    {
                                        LogHelper.LogInfo(crdtCapitalReply.ErrorInfo, "同步导出数据文件");
                                    }
                                    // Falls back to 0 when the credit query fails or returns no
                                    // rows. Only the first returned row is used.
                                    double crdtEnableBalance = 0.0;
                                    if (!crdtCapitalReply.HasError && crdtCapitalReply.Result.Count > 0)
                                    {
                                        crdtEnableBalance = crdtCapitalReply.Result.First().EnableBalance;
                                    }
                                    // An account with no capital rows writes nothing, although the
                                    // credit query above has already been sent.
                                    if (user.TradeData.CapitalInfos.Count > 0)
                                    {
                                        CapitalQryResponse capitalQryResponse = new CapitalQryResponse();
                                        capitalQryResponse.FundAccount = user.FundAccount;
                                        foreach (CapitalQryResponse current2 in user.TradeData.CapitalInfos)
                                        {
                                            // Each balance field is summed across the account's
                                            // rows. For example, rows with EnableBalance 100 and
                                            // 50 give one row with 150.
                                            capitalQryResponse.CurrentBalance += current2.CurrentBalance;
                                            capitalQryResponse.EnableBalance += current2.EnableBalance;
                                            capitalQryResponse.FetchBalance += current2.FetchBalance;
                                            capitalQryResponse.AssetBalance += current2.AssetBalance;
                                            capitalQryResponse.FundBalance += current2.FundBalance;
                                            capitalQryResponse.HkEnableBalance += current2.HkEnableBalance;
                                            capitalQryResponse.ProdMarketValue += current2.ProdMarketValue;
                                            capitalQryResponse.MarketValue += current2.MarketValue;
                                            capitalQryResponse.NetAsset += current2.NetAsset;
                                            capitalQryResponse.CashAsset += current2.CashAsset;
                                            capitalQryResponse.FrozenBalance += current2.FrozenBalance;
                                            capitalQryResponse.UncomeBalance += current2.UncomeBalance;
                                            capitalQryResponse.UnFrozenBalance += current2.UnFrozenBalance;
                                            capitalQryResponse.FrozenBailBalance += current2.FrozenBailBalance;
                                            capitalQryResponse.EnableBailBalance += current2.EnableBailBalance;
                                        }
                                        // RepoBalance is taken from QueryRepo rather than summed,
                                        // and it is used again below for single-sided nodes.
                                        capitalQryResponse.RepoBalance = QueryRepo(user);
                                        capitalQryResponse.AccountCode = user.AccountCode;
                                        capitalQryResponse.AssetNo = user.AssetNo;
                                        // Both fields are overwritten with the credit enable
                                        // balance, which discards the sums just built for them.
                                        capitalQryResponse.HkEnableBalance = crdtEnableBalance;
                                        capitalQryResponse.CashAsset = crdtEnableBalance;
                                        capitalQryResponse.AssetProp = user.AssetProp;
                                        if (user.NodeType == NodeType.证券单边)
                                        {
                                            // For this node type the repo amount is taken out of
                                            // the fund balance. For example, FundBalance 1000 with
                                            // RepoBalance 200 is written as 800.
                                            capitalQryResponse.FundBalance -= capitalQryResponse.RepoBalance;
                                        }
                                        csv.WriteRecord(capitalQryResponse);
                                        csv.NextRecord();
                                    }
                                }
                            }
                            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                            {
                                List<CreUser> creUsers = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll((User p) => (CreUser)p);
                                foreach (CreUser creUser in creUsers)
                                {
                                    // Unlike the securities loop, a failed query here skips the
                                    // credit account entirely, so no row is written for it.
                                    Reply capitalReply = await creUser.TradeData.QueryCapitalInfo();
                                    if (capitalReply.HasError)
                                    {
                                        LogHelper.LogInfo(capitalReply.ErrorInfo, "同步导出数据文件");
                                        queryFailed = true;
                                        continue;
                                    }
                                    if (creUser.NodeType == NodeType.证券双边)
                                    {
                                        if (creUser.TradeData.CapitalInfos.Count <= 0)
                                        {
                                            continue;
                                        }
                                        foreach (CapitalQryResponse capital in creUser.TradeData.CapitalInfos)
                                        {
                                            capital.AssetProp = creUser.AssetProp;
                                            csv.WriteRecord(capital);
                                            csv.NextRecord();
                                        }
                                        continue;
                                    }
                                    // The JSON round trip builds a separate object, so the field
                                    // changes below do not alter creUser.TradeData.CapitalInfo.
                                    CapitalQryResponse response = JsonConvert.DeserializeObject<CapitalQryResponse>(JsonConvert.SerializeObject(creUser.TradeData.CapitalInfo));
                                    // For these two node types, AssetBalance and MarketValue come
                                    // from a fresh capital query. If that query returns no row,
                                    // the copied values stay as they are.
                                    if (creUser.NodeType == NodeType.信德双边 || creUser.NodeType == NodeType.信德单边)
                                    {
                                        Reply<CapitalQryResponse> capitalQueryReply = await creUser.Api.QueryCapital(new CapitalQryRequest(creUser));
                                        if (!capitalQueryReply.HasError)
                                        {
                                            CapitalQryResponse queriedCapital = capitalQueryReply.Result.FirstOrDefault();
                                            if (queriedCapital != null)
                                            {
                                                response.AssetBalance = queriedCapital.AssetBalance;
                                                response.MarketValue = queriedCapital.MarketValue;
                                            }
                                        }
                                        else
                                        {
                                            LogHelper.LogInfo(capitalQueryReply.ErrorInfo, "信德查资金错误");
                                            queryFailed = true;
                                        }
                                    }
                                    if (creUser.NodeType == NodeType.深圳期权)
                                    {
                                        // For this node type, the business frozen amount is what
                                        // gets exported as the frozen balance.
                                        response.FrozenBalance = response.BusinessFrozenBalance;
                                    }
                                    // A failure here is only logged and does not set queryFailed,
                                    // so it never blocks the copy. The row is then written with
                                    // its copied FundBalance.
                                    Reply<CreditAssetQryResponse> creditAssetReply = await CompanyService.Instance.GetCompany(creUser).GetCreditAssetInfos("");
                                    if (creditAssetReply.HasError)
                                    {
                                        LogHelper.LogInfo(creditAssetReply.ErrorInfo, "现金");
                                    }
                                    else
                                    {
                                        response.FundBalance = creditAssetReply.Response.CashAsset;
                                        // For cash-pledge accounts at two specific company names,
                                        // the asset balance replaces the cash asset as the fund
                                        // balance.
                                        if (creUser.NodeType == NodeType.信德现金质押账户 && (CompanyName == "金元期货" || CompanyName == "宏源期货"))
                                        {
                                            response.FundBalance = creditAssetReply.Response.AssertBalance;
                                        }
                                    }
                                    // Set after all the overrides, so CashAsset always mirrors the
                                    // final EnableBalance of the copy.
                                    response.CashAsset = response.EnableBalance;
                                    response.AssetProp = creUser.AssetProp;
                                    csv.WriteRecord(response);
                                    csv.NextRecord();
                                }
                            }
                            if (FutureUser != null)
                            {
                                // Registering the futures map changes how the rows below are laid
                                // out, but no new header is written for them.
                                csv.Configuration.RegisterClassMap<FutuQryBalanceResponseMap>();
                                Reply balanceReply = await FutureUser.TradeData.QueryBalanceInfo();
                                if (balanceReply.HasError)
                                {
                                    LogHelper.LogInfo(balanceReply.ErrorInfo, "导出场外数据");
                                    queryFailed = true;
                                }
                                // These rows are written even when the balance query failed, using
                                // whatever BalanceInfos already holds.
                                foreach (FutuQryBalanceResponse balanceInfo in FutureUser.TradeData.BalanceInfos)
                                {
                                    balanceInfo.FundAccount = FutureUser.FundAccount;
                                    balanceInfo.AssetProp = FutureUser.AssetProp;
                                    csv.WriteRecord(balanceInfo);
                                    csv.NextRecord();
                                }
                            }
                            if (MultiAccountService.Instance.MultiOptionUsers.Count > 0)
                            {
                                // As with futures, asset rows are written after a failed query
                                // too, each tagged with the option user's AssetProp.
                                csv.Configuration.RegisterClassMap<OptionQryAssetResponseMap>();
                                List<OptionUser> optionUsers = MultiAccountService.Instance.MultiOptionUsers.ToList().ConvertAll((User p) => (OptionUser)p);
                                foreach (OptionUser optionUser in optionUsers)
                                {
                                    Reply assetReply = await optionUser.TradeData.QueryAsset();
                                    if (assetReply.HasError)
                                    {
                                        LogHelper.LogInfo(assetReply.ErrorInfo, "信德期权数据");
                                        queryFailed = true;
                                    }
                                    foreach (OptionQryAssetResponse asset in optionUser.TradeData.Asset)
                                    {
                                        asset.AssetProp = optionUser.AssetProp;
                                        csv.WriteRecord(asset);
                                        csv.NextRecord();
                                    }
                                }
                            }
                            if (SwapUser != null)
                            {
                                csv.Configuration.RegisterClassMap<SwapCapitalQryResponseMap>();
                                // Funds are queried one contract at a time, using that contract's
                                // id and money type.
                                List<SwapContractQryResponse> swapContracts = GetSwapContracts(SwapUser, "同步导出数据文件");
                                foreach (SwapContractQryResponse swapContract in swapContracts)
                                {
                                    SwapFundQryRequest swapFundQryRequest = new SwapFundQryRequest(SwapUser)
                                    {
                                        ContractId = swapContract.ContractId,
                                        MoneyType = swapContract.MoneyType
                                    };
                                    Reply<SwapFundQryResponse> swapFundReply = await SwapUser.Api.SwapFundQry(swapFundQryRequest);
                                    if (!swapFundReply.HasError)
                                    {
                                        foreach (SwapFundQryResponse swapFund in swapFundReply.Result)
                                        {
                                            swapFund.AssetProp = SwapUser.AssetProp;
                                            csv.WriteRecord(swapFund);
                                            csv.NextRecord();
                                        }
                                    }
                                    else
                                    {
                                        // A failed fund query is logged with its contract id and
                                        // flagged, and the loop moves on to the next contract.
                                        LogHelper.LogInfo(string.Format("{0} 无数据：{1}", swapContract.ContractId, swapFundReply.ErrorInfo), "中小彩上海测试");
                                        queryFailed = true;
                                    }
                                    if (SwapUser.SwapNodeType == SwapNodeType.中盈证券)
                                    {
                                        // The condition is never true, so this always waits the
                                        // full 600 ms. It spaces out fund queries for this node
                                        // type and holds the current thread while waiting.
                                        SpinWait.SpinUntil(() => false, 600);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only after the using blocks are disposed, which flushes every buffered
                // row into the working file. The copy happens when all queries succeeded or
                // whenever a swap user is present, so with a swap user the file is published even
                // if some query failed.
                if (!queryFailed || SwapUser != null)
                {
                    File.Copy(path, s, overwrite: true);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast or a file error, is logged here. Because
                // the method is async void, an exception left uncaught would not reach any caller.
                LogHelper.LogException(ex, "导出持仓数据异常");
            }
            finally
            {
                // The finally block runs only after every awaited query has finished, so the flag
                // is cleared whether the export succeeded or failed.
                isExporting = false;
            }
        }
    }
}
