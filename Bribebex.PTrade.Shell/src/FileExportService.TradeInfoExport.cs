/*
 * Exports trade executions from the securities, futures, option, credit and cross-border swap
 * accounts into one CSV file, and forwards newly seen executions to a database. A single async
 * method visits each kind of user in turn. For each user it refreshes the deal data, stamps
 * account fields and a shared export timestamp onto every record, and writes the record through
 * CsvHelper using the class map for that record type. Apart from futures, each record is also
 * checked against the shared ExportRecord set, and only keys added for the first time reach
 * ExportToDatabase. The _isExporting flag makes a second call during a run do nothing, and the
 * finished working file is then copied to its report name.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CsvHelper;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// 导出交易成交记录
        /// </summary>
        public async void ExportSecuritiesTradeInfo()
        {
            // A call made while an earlier export is still awaiting returns immediately without
            // writing anything.
            if (_isExporting)
            {
                return;
            }
            // The flag is set before the first await and is cleared only in the finally block, so
            // it is released on success and on failure alike.
            _isExporting = true;

            try
            {
                // The working file is named after today's calendar date in yyyyMMdd form, while
                // the report name uses GetTradeDate().
                string time = DateTime.Now.ToString("yyyyMMdd");
                // With CsvFileName empty and UserName "u1", the result is "u1成交明细_" followed by
                // the trade date and ".csv"; a non-empty CsvFileName replaces UserName.
                string fileName = $"{(string.IsNullOrEmpty(CsvFileName) ? UserName : CsvFileName)}成交明细_{GetTradeDate()}.csv";
                string srcFileName = string.Empty;
                // Directory_RCD is used when it is non-empty and UAP_RCD otherwise. The STOCK
                // subfolder is created first because FileStream does not create missing folders.
                if (!Directory.Exists($"{(string.IsNullOrEmpty(Directory_RCD) ? UAP_RCD : Directory_RCD)}\\STOCK"))
                {
                    Directory.CreateDirectory($"{(string.IsNullOrEmpty(Directory_RCD) ? UAP_RCD : Directory_RCD)}\\STOCK");
                }
                // For a root of D:\rcd, this gives D:\rcd\STOCK\yyyyMMdd.csv.
                srcFileName = $"{(string.IsNullOrEmpty(Directory_RCD) ? UAP_RCD : Directory_RCD)}\\STOCK\\{time}.csv";
                string destFileName = $"{(string.IsNullOrEmpty(Directory_RCD) ? UAP_RCD : Directory_RCD)}\\{fileName}";
                // FileMode.Create truncates any same-day file, so each run rewrites the whole
                // export rather than appending to it.
                using (FileStream fs = new FileStream(srcFileName, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                using (var csv = new CsvWriter(sw, CultureInfo.InvariantCulture))
                {
                    // The header row is written once, from the SecuprtDealQryResponse map. Each
                    // later WriteRecord uses the map registered for that record's own type.
                    csv.Configuration.RegisterClassMap<SecuprtDealQryResponseMap>();
                    csv.WriteHeader<SecuprtDealQryResponse>();
                    csv.NextRecord();
                    // 获取系统时间，导出数据中添加 “生成报表时间” 列
                    string exportTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    // ToList takes a snapshot before the loop. Any element that is not a SecuUser
                    // throws InvalidCastException here, and the outer catch ends the run.
                    foreach (var securUser in MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll(o=>(SecuUser)o))
                    {
                        // Only these three node types query the secuprt deal endpoint. The
                        // ordinary and HK deal sections below run for every user in the snapshot.
                        if (securUser.NodeType == NodeType.RZRQ
                            || securUser.NodeType == NodeType.Securities
                            || securUser.NodeType == NodeType.SecuFinance)
                        {
                            csv.Configuration.RegisterClassMap<SecuprtDealQryResponseMap>();
                            // The predicate accepts every deal, so filtering relies only on
                            // EnEntrustProp and the checks inside the loop.
                            Predicate<object> predicate = (d) => true;
                            var secuprtDealQryRequest = new SecuprtDealQryRequest(securUser)
                            {
                                EnEntrustProp = "XG",       //滤除多余的新股T0通过正常成交导出来
                            };   //申购类型为 AM:申购失败  AM0:通过T0配售过掉的机构户 AM1:申购成功
                            // Users are processed one after another because each query is awaited
                            // before the next user starts.
                            var dealInfosResult =
                                await CompanyService.Instance.GetCompany(securUser as User)
                                    .QuerySecuprtDeal(predicate, secuprtDealQryRequest);
                            // When this query fails, the whole block is skipped and nothing is
                            // logged for it.
                            if (!dealInfosResult.HasError)
                            {
                                foreach (var dealInfo in dealInfosResult.Result)
                                {
                                    // Deals carrying these two codes are left out of both the CSV
                                    // and the database export.
                                    if (dealInfo.EntrustProp == "AM" || dealInfo.EntrustProp == "AM0")
                                    {
                                        continue;
                                    }

                                    // Account fields come from the owning user, and every row in
                                    // one run shares the same exportTime.
                                    dealInfo.FundAccount = securUser.FundAccount;
                                    dealInfo.AssetProp = securUser.AssetProp;
                                    dealInfo.ExportTime = exportTime;
                                    csv.WriteRecord(dealInfo);
                                    csv.NextRecord();

                                    // 信用账户获取融通到期日
                                    var request = new SecuBprEntrustQyrRequest(securUser)
                                    {
                                        ActionIn = 3
                                    };
                                    // The credit-entrust query runs once for every written deal,
                                    // even when that deal's key is already in ExportRecord.
                                    var creResult = await securUser.Api.QuerySecuBprEntrust(request);
                                    if (creResult.HasError)
                                    {
                                        // A failure is only logged. Execution continues to the
                                        // code that reads creResult.Result.
                                        LogHelper.LogInfo(creResult.ErrorInfo, "证券导出-查询融资融券业务");
                                    }

                                    // The key joins fund account, business id and business time,
                                    // for example "F1.B7.093015". The CSV row has already been
                                    // written, but only a key that Add accepts for the first time
                                    // triggers the lookup and the database export.
                                    if (ExportRecord.Add(
                                        $"{dealInfo.FundAccount}.{dealInfo.BusinessId}.{dealInfo.BusinessTime}"))
                                    {
                                        if (creResult.Result.Count() > 0)
                                        {
                                            // A credit record matches only when match code,
                                            // entrust number, price and amount are all equal, and
                                            // the first match wins.
                                            var creInfo = creResult.Result.FirstOrDefault(x =>
                                                x.MatchCode == dealInfo.MatchCode && x.EntrustNo == dealInfo.EntrustNo &&
                                                x.BusinessPrice == dealInfo.BusinessPrice && x.BusinessAmount == dealInfo.BusinessAmount);
                                            // RepurchaseDate is assigned after WriteRecord has
                                            // run, so it reaches the database export but not this
                                            // CSV row.
                                            if (creInfo != null)
                                                dealInfo.RepurchaseDate = creInfo.RealDateBack;
                                        }
                                        // The task is discarded rather than awaited, so the loop
                                        // continues at once and any failure inside
                                        // ExportToDatabase is not observed here.
                                        _ = ExportToDatabase(dealInfo);
                                    }
                                }
                            }
                        }

                        // 普通成交
                        csv.Configuration.RegisterClassMap<DealQryResponseMap>();
                        // The call refreshes TradeData. The rows written below are then read from
                        // DealDictionary, not from the result object.
                        var secuDealInfoResult = await securUser.TradeData.QueryDealInfo();
                        if (secuDealInfoResult.HasError)
                        {
                            LogHelper.LogInfo(secuDealInfoResult.ErrorInfo, "证券导出-查询普通成交");
                        }
                        else
                        {
                            foreach (var dealInfo in securUser.TradeData.DealDictionary.Values)
                            {
                                // Records whose RealType is '2' are skipped. The HK, option and
                                // credit ordinary loops apply the same filter.
                                if (dealInfo.RealType == '2')
                                {
                                    continue;
                                }

                                dealInfo.FundAccount = securUser.FundAccount;
                                dealInfo.AssetProp = securUser.AssetProp;
                                dealInfo.ExportTime = exportTime;
                                csv.WriteRecord(dealInfo);
                                csv.NextRecord();

                                if (ExportRecord.Add(
                                    $"{dealInfo.FundAccount}.{dealInfo.BusinessId}.{dealInfo.BusinessTime}"))
                                    _ = ExportToDatabase(dealInfo);
                            }

                            // 港股通成交
                            foreach (var dealInfo in securUser.TradeData.HKDealDictionary.Values)
                            {
                                // HK deals follow exactly the same filter, stamping and dedup
                                // rules as the ordinary deals above.
                                if (dealInfo.RealType == '2')
                                {
                                    continue;
                                }

                                dealInfo.FundAccount = securUser.FundAccount;
                                dealInfo.AssetProp = securUser.AssetProp;
                                dealInfo.ExportTime = exportTime;
                                csv.WriteRecord(dealInfo);
                                csv.NextRecord();

                                if (ExportRecord.Add(
                                    $"{dealInfo.FundAccount}.{dealInfo.BusinessId}.{dealInfo.BusinessTime}"))
                                    _ = ExportToDatabase(dealInfo);
                            }
                        }
                    }

                    // 期货成交
                    if (futuUser != null)
                    {
                        // Futures deals are written to the CSV only; they never pass through
                        // ExportRecord or ExportToDatabase.
                        csv.Configuration.RegisterClassMap<FutuQryDealResponseMap>();
                        var futuDealInfoResult = await futuUser.TradeData.QueryDealInfo();
                        if (futuDealInfoResult.HasError)
                        {
                            LogHelper.LogInfo(futuDealInfoResult.ErrorInfo, "期货导出-查询期货成交");
                        }
                        else
                        {
                            // DealLocker is held while the rows are written. No await occurs
                            // inside the block, which C# does not allow within a lock.
                            lock (futuUser.TradeData.DealLocker)
                            {
                                // Every futures deal is written, with no RealType filter.
                                foreach (var dealInfo in futuUser.TradeData.DealInfos)
                                {
                                    // InitDate is copied from the user so that every futures row
                                    // carries the account's initialisation date.
                                    dealInfo.InitDate = futuUser.InitDate;
                                    dealInfo.FundAccount = futuUser.FundAccount;
                                    dealInfo.AssetProp = futuUser.AssetProp;
                                    dealInfo.ExportTime = exportTime;
                                    csv.WriteRecord(dealInfo);
                                    csv.NextRecord();
                                }
                            }
                        }
                    }

                    // 期权成交
                    if (MultiAccountService.Instance.MultiOptionUsers.Count > 0)
                    {
                        csv.Configuration.RegisterClassMap<OptionQryDealResponseMap>();
                        foreach (var optionUser in MultiAccountService.Instance.MultiOptionUsers.ToList().ConvertAll(o=>(OptionUser)o))
                        {
                            // A failed query skips only this option user; the remaining users are
                            // still exported.
                            var optionDealInfoResult = await optionUser.TradeData.QueryDealInfos();
                            if (optionDealInfoResult.HasError)
                            {
                                LogHelper.LogInfo(optionDealInfoResult.ErrorInfo, "期权导出-查询期权成交");
                                // Here the failure moves on to the next user, whereas the credit
                                // section below writes DealDictionary even after an error.
                                continue;
                            }

                            foreach (var dealInfo in optionUser.TradeData.DealDictionary.Values)
                            {
                                if (dealInfo.RealType == '2')
                                {
                                    continue;
                                }

                                dealInfo.FundAccount = optionUser.FundAccount;
                                dealInfo.AssetProp = optionUser.AssetProp;
                                dealInfo.ExportTime = exportTime;
                                csv.WriteRecord(dealInfo);
                                csv.NextRecord();

                                if (ExportRecord.Add(
                                    $"{dealInfo.FundAccount}.{dealInfo.BusinessId}.{dealInfo.BusinessTime}"))
                                    _ = ExportToDatabase(dealInfo);
                            }
                        }
                    }

                    // Every credit user is cast to CreUser, so an element of any other type throws
                    // and ends the run through the outer catch.
                    foreach (var creUser in MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(o=>(CreUser)o)) // 查询多信用账户
                    {
                        // 两融/机构普通
                        csv.Configuration.RegisterClassMap<MarginDealQryResponseMap>();
                        // When this query fails, the error is only logged, and whatever
                        // DealDictionary already holds is still written below.
                        var generalDealInfoResult = await creUser.TradeData.QueryDealInfo();
                        if (generalDealInfoResult.HasError)
                        {
                            LogHelper.LogInfo(generalDealInfoResult.ErrorInfo, "信用导出-查询两融普通成交成功");
                        }

                        foreach (var dealInfo in creUser.TradeData.DealDictionary.Values)
                        {
                            if (dealInfo.RealType == '2')
                            {
                                continue;
                            }

                            dealInfo.FundAccount = creUser.FundAccount;
                            dealInfo.AssetProp = creUser.AssetProp;
                            dealInfo.ExportTime = exportTime;
                            csv.WriteRecord(dealInfo);
                            csv.NextRecord();

                            if (ExportRecord.Add(
                                $"{dealInfo.FundAccount}.{dealInfo.BusinessId}.{dealInfo.BusinessTime}"))
                                _ = ExportToDatabase(dealInfo);
                        }

                        // 两融/机构担保品
                        if (creUser.NodeType == NodeType.RZRQ || creUser.NodeType == NodeType.Institution ||
                            creUser.NodeType == NodeType.SecuCre)
                        {
                            // Collateral deals apply to these three node types only and are
                            // fetched through the company service, not through TradeData.
                            csv.Configuration.RegisterClassMap<SecuprtDealQryResponseMap>();
                            Predicate<object> dealInfoPredicate = (o) => true;
                            var multiCreDealResult = await CompanyService.Instance
                                .GetCompany(creUser as User).GetMarginAHStockDealInfos(dealInfoPredicate);
                            // Every returned record is written, with no RealType or EntrustProp
                            // filter.
                            foreach (var dealInfo in multiCreDealResult)
                            {
                                dealInfo.FundAccount = creUser.FundAccount;
                                dealInfo.AssetProp = creUser.AssetProp;
                                dealInfo.ExportTime = exportTime;
                                csv.WriteRecord(dealInfo);
                                csv.NextRecord();

                                if (ExportRecord.Add(
                                        $"{dealInfo.FundAccount}.{dealInfo.BusinessId}.{dealInfo.BusinessTime}"))
                                    _ = ExportToDatabase(dealInfo);
                            }
                        }
                    }

                    // 两融汇率
                    if (hkUser != null)
                    {
                        csv.Configuration.RegisterClassMap<SwapDealQryResponseMap>();
                        // A failed query is logged, but finSwapDeals.Result is still iterated.
                        var finSwapDeals = await QueryFinSwapDealinfo(hkUser);
                        if (finSwapDeals.HasError)
                        {
                            LogHelper.LogInfo(finSwapDeals.ErrorInfo, $"两融汇率-查询两融汇率成交");
                        }

                        foreach (var dealInfo in finSwapDeals.Result)
                        {
                            // FundAccount is not assigned here, so both the row and the dedup key
                            // keep the value returned by the query.
                            dealInfo.AssetProp = hkUser.AssetProp;
                            // The code is converted first because GetReportExchange on the next
                            // line receives the already converted SecurityCode.
                            dealInfo.SecurityCode = GetHKSecurityCode(dealInfo.SecurityCode, dealInfo.ExchangeType);
                            dealInfo.ExchangeType = GetReportExchange(dealInfo.SecurityCode, dealInfo.ExchangeType);
                            dealInfo.ExportTime = exportTime;
                            csv.WriteRecord(dealInfo);
                            csv.NextRecord();

                            if (ExportRecord.Add(
                                $"{dealInfo.FundAccount}.{dealInfo.BusinessId}.{dealInfo.BusinessTime}"))
                                _ = ExportToDatabase(dealInfo);
                        }
                    }
                }
                // The copy happens after the writers are disposed, so the file is complete. An
                // existing report with the same name is overwritten.
                File.Copy(srcFileName, destFileName, true);
            }
            catch (Exception ex)
            {
                // Because the method is async void, a caller cannot observe failures. Any
                // exception ends the run, is logged here, and skips the copy, leaving a partial
                // working file behind.
                LogHelper.LogException(ex, null);
            }
            finally
            {
                // Resetting the flag here lets the next call start a fresh export whether this run
                // succeeded or failed.
                _isExporting = false;
            }

        }
    }
}
