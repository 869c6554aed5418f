/*
 * Exports capital-flow records for every account held by MultiAccountService into one CSV file,
 * and separately gathers purchase-quota rows for those accounts into the in-memory _buyableTable.
 * Both methods walk the securities, Cre and option user lists in that order. For each user they
 * await one query at a time and pick the query and the fields by the user's NodeType. Rows from
 * every list share one CSV file under a single header. Query errors are logged and skipped, while
 * an exception ends the whole run. Both methods clear _isExportRunning in their finally block,
 * which is the only sign to a caller that an async void run has finished.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// 导出文件服务类
    /// </summary>
    public partial class FileExportService
    {

        /// <summary>
        /// 全账户资金流水导出至csv
        /// </summary>
        public async void ExportCapitalFlowAccount1()
        {
            // With a start filter of D and a timestamp T, fileName is "D-T).csv". The path below
            // then adds "全账户资金流水(" in front, giving "全账户资金流水(D-T).csv". With no start filter,
            // CurrentDateTime takes the place of D.
            string fileName = (string.IsNullOrEmpty(_filterStartDate) ? CurrentDateTime : _filterStartDate) + "-" + GetExportTimeStamp() + ")" + ".csv";
            // Uses the filter export folder when one is set, otherwise _text01. The folder
            // is joined to the file name with a backslash, so it should not already end with one.
            string path = (string.IsNullOrEmpty(_filterExportFilePath) ? _text01 : _filterExportFilePath) + @"\" + "全账户资金流水" + "(" + fileName;

            // Any exception thrown while writing or querying ends the export at that point. It is
            // logged by the catch below, and the rows already written stay in the file.
            try
            {
                // FileMode.Create truncates any existing file with the same name. The three using
                // blocks dispose in reverse order, so the CSV writer and the StreamWriter flush
                // into the stream before it closes, even when an exception unwinds.
                using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (StreamWriter streamWriter = new StreamWriter(fs, System.Text.Encoding.Default))
                using (var csv = new CsvWriter(streamWriter, System.Globalization.CultureInfo.InvariantCulture))
                {
                    // The map has to be registered before WriteHeader so that the header columns
                    // and every later WriteRecord follow CapitalFlowQryResponseMap rather than
                    // default member mapping.
                    csv.Configuration.RegisterClassMap<CapitalFlowQryResponseMap>();
                    csv.WriteHeader<CapitalFlowQryResponse>();
                    // WriteHeader does not end the row, so without this NextRecord the first
                    // record would land on the header line.
                    csv.NextRecord();
                    // The securities section runs only when the _multiSecuUsers field is set. The
                    // Cre and option sections below check Count instead.
                    if (_multiSecuUsers != null)
                    {
                        // ToList takes a snapshot of the list before the awaits inside the loop,
                        // and each element is cast to SecuUser.
                        foreach (var user in MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll(o => (SecuUser)o))
                        {
                            // The two blocks are not exclusive. A 职业经理人 user gets only the flagged
                            // query below. A 机构客户 user gets both queries and contributes rows from
                            // each. Every other node type gets only this first query.
                            if (user.NodeType != NodeType.职业经理人)
                            {
                                // Queries are awaited one by one, so rows appear in user order and
                                // then in reply order.
                                var reply = await QuerySecuCapitalFlowAsync(user);
                                // A failed reply is logged and only this user's block is skipped,
                                // so the loop goes on with the next query or user.
                                if (reply.HasError)
                                    LogHelper.LogError(reply.ErrorInfo, "全账户资金流水查询错误！");
                                else
                                {
                                    // For 经纪人 users each row's FundAccount is taken from the row's
                                    // own AccountCode. For other users it is the user's
                                    // FundAccount.
                                    if (user.NodeType == NodeType.经纪人)
                                    {
                                        reply.Result.ForEach(e =>
                                        {
                                            // The fields are set on the reply objects themselves
                                            // just before each one is written.
                                            e.FundAccount = e.AccountCode;
                                            e.AssetProp = user.AssetProp;
                                            csv.WriteRecord(e);
                                            // NextRecord after each WriteRecord ends that row, so
                                            // each reply item becomes one CSV line.
                                            csv.NextRecord();
                                        });
                                    }
                                    else
                                    {
                                        reply.Result.ForEach(e =>
                                        {
                                            e.FundAccount = user.FundAccount;
                                            e.AssetProp = user.AssetProp;
                                            csv.WriteRecord(e);
                                            csv.NextRecord();
                                        });
                                    }
                                }
                            }
                            // The second query passes true and always stamps the user's
                            // FundAccount, with no 经纪人 case.
                            if (user.NodeType == NodeType.职业经理人 || user.NodeType == NodeType.机构客户)
                            {
                                var reply = await QuerySecuCapitalFlowAsync(user, true);
                                if (reply.HasError)
                                    LogHelper.LogError(reply.ErrorInfo, "全账户资金流水查询错误！");
                                else
                                {
                                    reply.Result.ForEach(e =>
                                    {
                                        e.FundAccount = user.FundAccount;
                                        e.AssetProp = user.AssetProp;
                                        csv.WriteRecord(e);
                                        csv.NextRecord();
                                    });
                                }
                            }

                        }
                    }

                    // The Cre section follows the same node-type pattern as the securities one,
                    // with its own query and error message.
                    if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                    {
                        foreach (var user in MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(o => (CreUser)o))
                        {
                            if (user.NodeType != NodeType.职业经理人)
                            {
                                var reply = await QueryCreCapitalFlowAsync(user);
                                if (reply.HasError)
                                    LogHelper.LogError(reply.ErrorInfo, "债券账户资金流水查询错误！");
                                else
                                {
                                    if (user.NodeType == NodeType.经纪人)
                                    {
                                        reply.Result.ForEach(e =>
                                        {
                                            e.FundAccount = e.AccountCode;
                                            e.AssetProp = user.AssetProp;
                                            csv.WriteRecord(e);
                                            csv.NextRecord();
                                        });
                                    }
                                    else
                                    {
                                        reply.Result.ForEach(e =>
                                        {
                                            e.FundAccount = user.FundAccount;
                                            e.AssetProp = user.AssetProp;
                                            csv.WriteRecord(e);
                                            csv.NextRecord();
                                        });
                                    }
                                }
                            }
                            // As with securities, a 机构客户 Cre user is queried twice, once without
                            // the flag and once with it.
                            if (user.NodeType == NodeType.职业经理人 || user.NodeType == NodeType.机构客户)
                            {
                                var reply = await QueryCreCapitalFlowAsync(user, true);
                                if (reply.HasError)
                                    LogHelper.LogError(reply.ErrorInfo, "债券账户资金流水查询错误！");
                                else
                                {
                                    reply.Result.ForEach(e =>
                                    {
                                        e.FundAccount = user.FundAccount;
                                        e.AssetProp = user.AssetProp;
                                        csv.WriteRecord(e);
                                        csv.NextRecord();
                                    });
                                }
                            }

                        }
                    }
                    // The option section writes rows into the same file after all Cre rows.
                    if (MultiAccountService.Instance.MultiOptionUsers.Count > 0)
                    {
                        foreach (var user in MultiAccountService.Instance.MultiOptionUsers.ToList().ConvertAll(o => (OptionUser)o))
                        {
                            // Option users of type 职业经理人, 投资组合 or 资产单元 skip the plain query. Of
                            // these, only 职业经理人 still gets the flagged query below.
                            if (user.NodeType != NodeType.职业经理人 && user.NodeType != NodeType.投资组合 && user.NodeType != NodeType.资产单元)
                            {
                                var reply = await QueryOptionCapitalFlowAsync(user);
                                if (reply.HasError)
                                    LogHelper.LogError(reply.ErrorInfo, "期权账户资金流水查询错误！");
                                else
                                {
                                    // Unlike the other two sections, option rows always take the
                                    // user's FundAccount, whatever the node type.
                                    reply.Result.ForEach(e =>
                                    {
                                        e.FundAccount = user.FundAccount;
                                        e.AssetProp = user.AssetProp;
                                        csv.WriteRecord(e);
                                        csv.NextRecord();
                                    });
                                }
                            }
                            if (user.NodeType == NodeType.职业经理人 || user.NodeType == NodeType.机构客户)
                            {
                                var reply = await QueryOptionCapitalFlowAsync(user, true);
                                if (reply.HasError)
                                    LogHelper.LogError(reply.ErrorInfo, "期权账户资金流水查询错误！");
                                else
                                {
                                    reply.Result.ForEach(e =>
                                    {
                                        e.FundAccount = user.FundAccount;
                                        e.AssetProp = user.AssetProp;
                                        csv.WriteRecord(e);
                                        csv.NextRecord();
                                    });
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch stops the exception from escaping an async void method, where it could
                // not be caught by the caller.
                LogHelper.LogException(ex, "全账户资金流水导出csv错误！");
            }
            finally
            {
                // The flag is cleared only after the last await or after a failure. Because the
                // method is async void, the caller regains control at the first await and must
                // rely on this flag to know the export is done.
                _isExportRunning = false;
            }
        }

        /// <summary>
        /// 全账户购买力汇总
        /// </summary>
        public async void BuyableAccount1()
        {
            // Collects purchase-quota rows for securities and Cre users into _buyableTable. Errors
            // are handled the same way as in ExportCapitalFlowAccount1.
            try
            {
                #region 初始化表结构

                // Each run replaces _buyableTable with a new table, so rows from an earlier run
                // are dropped from it.
                _buyableTable = new System.Data.DataTable();
                // These columns are added without a type, so they default to string. The object
                // arrays below must list their values in this same column order.
                _buyableTable.Columns.Add("资金账号");
                _buyableTable.Columns.Add("交易所类型");
                _buyableTable.Columns.Add("可买数量");
                _buyableTable.Columns.Add("科创板可买数量");
                _buyableTable.Columns.Add("资产属性");

                #endregion

                if (MultiAccountService.Instance.MultiSecuUsers != null)
                {
                    foreach (var user in MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll(o => (SecuUser)o))
                    {
                        if (user.NodeType != NodeType.职业经理人)
                        {
                            // Each securities user is queried twice, first with "SZ" and then with
                            // "SH", and the other arguments are empty strings. Rows from both
                            // replies are added in that order.
                            var reply = await QuerySecuPurchaseQuotaAsync(user, "", "SZ", "", "");
                            if (reply.HasError)
                                LogHelper.LogError(reply.ErrorInfo, "全账户购买力查询错误！");
                            else
                            {
                                // A successful reply for a 经纪人 user adds no rows, because this
                                // branch is empty.
                                if (user.NodeType == NodeType.经纪人)
                                {

                                }
                                else
                                {
                                    reply.Result.ForEach(e =>
                                    {
                                        // The values follow the column order: the user's fund
                                        // account, the exchange type, the enable amount, the STIB
                                        // quota, and the user's asset property.
                                        object[] customer = { user.FundAccount, e.ExchangeType, e.EnableAmount, e.StibEnableQuota, user.AssetProp };
                                        _buyableTable.Rows.Add(customer);
                                    });
                                }
                            }
                            reply = await QuerySecuPurchaseQuotaAsync(user, "", "SH", "", "");
                            if (reply.HasError)
                                LogHelper.LogError(reply.ErrorInfo, "全账户购买力查询错误！");
                            else
                            {
                                if (user.NodeType == NodeType.经纪人)
                                {

                                }
                                else
                                {
                                    reply.Result.ForEach(e =>
                                    {
                                        object[] customer = { user.FundAccount, e.ExchangeType, e.EnableAmount, e.StibEnableQuota, user.AssetProp };
                                        _buyableTable.Rows.Add(customer);
                                    });
                                }
                            }
                        }
                        // 职业经理人 and 机构客户 users enter this block. For a 机构客户 user the SZ and SH
                        // queries above and here both run, and rows from all four replies are
                        // added.
                        if (user.NodeType == NodeType.职业经理人 || user.NodeType == NodeType.机构客户)
                        {
                            var reply = await QuerySecuPurchaseQuotaAsync(user, "", "SZ", "", "");
                            if (reply.HasError)
                                LogHelper.LogError(reply.ErrorInfo, "买卖力查询错误！");
                            else
                            {
                                reply.Result.ForEach(e =>
                                {
                                    object[] customer = { user.FundAccount, e.ExchangeType, e.EnableAmount, e.StibEnableQuota, user.AssetProp };
                                    _buyableTable.Rows.Add(customer);
                                });
                            }
                            reply = await QuerySecuPurchaseQuotaAsync(user, "", "SH", "", "");
                            if (reply.HasError)
                                LogHelper.LogError(reply.ErrorInfo, "买卖力查询错误！");
                            else
                            {
                                reply.Result.ForEach(e =>
                                {
                                    object[] customer = { user.FundAccount, e.ExchangeType, e.EnableAmount, e.StibEnableQuota, user.AssetProp };
                                    _buyableTable.Rows.Add(customer);
                                });
                            }
                        }

                    }
                }

                // The Cre section uses QueryCrePurchaseQuotaAsync with no exchange argument, so
                // each call issues one query per user.
                if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                {
                    foreach (var user in MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(o => (CreUser)o))
                    {
                        if (user.NodeType != NodeType.职业经理人)
                        {
                            var reply = await QueryCrePurchaseQuotaAsync(user);
                            if (reply.HasError)
                                LogHelper.LogError(reply.ErrorInfo, "债券账户购买力查询错误！");
                            else
                            {
                                if (user.NodeType == NodeType.经纪人)
                                {

                                }
                                else
                                {
                                    reply.Result.ForEach(e =>
                                    {
                                        object[] customer = { user.FundAccount, e.ExchangeType, e.EnableAmount, e.StibEnableQuota, user.AssetProp };
                                        _buyableTable.Rows.Add(customer);
                                    });
                                }
                            }
                        }
                        // For a 机构客户 user this block and the one above both run the same call with
                        // the same argument, and each successful reply adds its rows.
                        if (user.NodeType == NodeType.职业经理人 || user.NodeType == NodeType.机构客户)
                        {
                            var reply = await QueryCrePurchaseQuotaAsync(user);
                            if (reply.HasError)
                                LogHelper.LogError(reply.ErrorInfo, "债券账户购买力查询错误！");
                            else
                            {
                                reply.Result.ForEach(e =>
                                {
                                    object[] customer = { user.FundAccount, e.ExchangeType, e.EnableAmount, e.StibEnableQuota, user.AssetProp };
                                    _buyableTable.Rows.Add(customer);
                                });
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here, and the rows added before the failure stay in
                // _buyableTable.
                LogHelper.LogException(ex, "全账户购买力导出excel错误！");
            }
            finally
            {
                // As in the export method, the flag clears only after every query has finished or
                // the run has failed.
                _isExportRunning = false;
            }
        }
    }
}
