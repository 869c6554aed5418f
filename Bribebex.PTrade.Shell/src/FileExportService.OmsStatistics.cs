/*
 * Exports the positions and the capital of every logged-in OMS account to CSV files in an
 * exportCsv folder under a base path. Both exports are async void methods guarded by the shared
 * flag y4SBXYCs7i, so a position export and a capital export never run at the same time. Each
 * opens one CsvWriter and writes a single header. It then visits the securities, credit, futures
 * (positions only), option and swap accounts in that order, querying each one and stamping account
 * fields onto the records before writing them. Non-swap query failures are logged and set
 * hasError, which decides whether the finished file is copied to its final name.
 * RemoveDuplicateSwapPositions filters repeated swap rows for PAN_JIAO_WANG nodes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CsvHelper;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        #region 导出OMS客户账户持仓
        /// <summary>
        /// Writes every account's holdings into a working file and then copies it to the dated
        /// export name. Positions are gathered per account type, and no sorting or merging happens
        /// across accounts.
        /// </summary>
        public async void ExportOMSPosStatistics()
        {
            // The flag is tested and set before the first await, so a call that arrives while
            // either export is still running returns at once. It is cleared only in the finally
            // block.
            if (y4SBXYCs7i)
            {
                return;
            }

            y4SBXYCs7i = true;
            // InvBjRPf2f takes priority and F7DBw5iOmg is used only when it is null or empty. The
            // same rule picks the time prefix in the capital export.
            string time = string.IsNullOrEmpty(InvBjRPf2f) ? F7DBw5iOmg : InvBjRPf2f;
            // The name is the time, an underscore, znQNBAsLy() and the localized position label,
            // with no extension added.
            string exportFileName = $"{time}_{znQNBAsLy()}{Languages.Current.Client_Accoun_Position}";
            string tempFileName = "";
            // The base path is joined to "exportCsv" by plain string concatenation, so it must end
            // with a backslash for the folder to be created inside it.
            string absoulutePath = string.IsNullOrEmpty(mM6BFGEp6p) ? _text01 : mM6BFGEp6p;
            if ((!Directory.Exists(absoulutePath + @"exportCsv")))
            {
                Directory.CreateDirectory(absoulutePath + @"exportCsv");
            }
            string absolutePath = string.IsNullOrEmpty(mM6BFGEp6p) ? _text01 : mM6BFGEp6p;
            // Because tempFileName is empty, the working file is always exportCsv\.csv. Every
            // position export overwrites that same file before copying it.
            string FilePath = absolutePath + string.Format(@"exportCsv\{0}.csv", tempFileName);
            var absoluPath = string.IsNullOrEmpty(mM6BFGEp6p) ? _text01 : mM6BFGEp6p;
            string ExportPath = absoluPath + @"exportCsv\" + exportFileName;
            try
            {
                bool hasError = false;
                // FileMode.Create truncates any earlier working file. All the writers are
                // disposed, and the data flushed, before the File.Copy below reads the file.
                using (FileStream fs = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                using (var csv = new CsvWriter(sw, CultureInfo.InvariantCulture))
                {
                    csv.Configuration.RegisterClassMap<PositionQryResponseMap>();
                    // This is the only header written. Futures, option and swap rows later go
                    // under it, each laid out by the class map registered just before its section.
                    csv.WriteHeader<PositionQryResponse>();
                    csv.NextRecord();
                    if (MultiAccountService.Instance.MultiSecuUsers.Count > 0)
                    {
                        // The cast yields null for any element that is not a SecuUser. The first
                        // member access on such an element throws and ends the export in the catch
                        // block.
                        List<SecuUser> secuUsers = MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll(a => a as SecuUser);
                        foreach (var user in secuUsers)
                        {
                            Reply result = await user.TradeData.QueryPositionInfo();
                            // The list is produced by inaqKN7YY0 and read through .Result. The
                            // node-type steps below receive this list and work on it before any
                            // row is written.
                            List<PositionQryResponse> positions = inaqKN7YY0(user).Result.ToList();
                            // OPERATOR and OPERATOR_SLAVE both go through PEeqS8fQam first. After
                            // that, a slave also runs dipqETAamS and an operator runs xccqUu3pyB,
                            // so each of them gets two steps in this order.
                            if (user.NodeType == NodeType.OPERATOR || user.NodeType == NodeType.OPERATOR_SLAVE)
                            {
                                await PEeqS8fQam(positions, user);
                            }
                            if (user.NodeType == NodeType.OPERATOR_SLAVE)
                            {
                                await dipqETAamS(positions, user);
                            }
                            if (user.NodeType == NodeType.OPERATOR)
                            {
                                await xccqUu3pyB(positions, user);
                            }
                            if (user.NodeType == NodeType.AP)
                            {
                                await zoxqMWFw0I(positions, user);
                            }
                            if (user.NodeType == NodeType.LISTED_FUTURE)
                            {
                                await pNsqNwkGW8(positions, user);
                            }
                            // The error check comes after the node-type steps, and a failed query
                            // still lets this account's rows be written. Only the final copy is
                            // affected by the error.
                            if (result.HasError)
                            {
                                LogHelper.LogInfo(result.ErrorInfo, Bribebex.PTrade.Core.PTradeConst.FormOperateLogHeader + "导出账户持仓");
                                hasError = true;
                            }
                            // AssetProp is overwritten from the account just before each row is
                            // written, so every row carries the account it came from.
                            foreach (var item in positions)
                            {
                                item.AssetProp = user.AssetProp;
                                csv.WriteRecord<PositionQryResponse>(item);
                                csv.NextRecord();
                            }
                        }
                    }
                    if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                    {
                        List<CreUser> creUsers = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(a => a as CreUser);
                        foreach (var user in creUsers)
                        {
                            Reply result = await user.TradeData.QueryPositionInfo();
                            if (result.HasError)
                            {
                                LogHelper.LogInfo(result.ErrorInfo, Bribebex.PTrade.Core.PTradeConst.FormOperateLogHeader + "导出账户持仓");
                                hasError = true;
                            }
                            // Credit rows come from the PositionInfos collection held on
                            // TradeData, which the query above is expected to refresh. They are
                            // written even when that query failed.
                            foreach (PositionQryResponse item in user.TradeData.PositionInfos)
                            {
                                item.AssetProp = user.AssetProp;
                                csv.WriteRecord<PositionQryResponse>(item);
                                csv.NextRecord();
                            }
                        }
                    }
                    if (_futuUser != null)
                    {
                        // Registering this map does not write a new header. Futures rows use their
                        // own layout under the position header.
                        csv.Configuration.RegisterClassMap<FutuQryHoldResponseMap>();
                        //更新持仓
                        Reply result = await _futuUser.TradeData.QueryHoldInfo();
                        if (result.HasError)
                        {
                            LogHelper.LogInfo(result.ErrorInfo, Bribebex.PTrade.Core.PTradeConst.FormOperateLogHeader + "导出账户持仓");
                            hasError = true;
                        }

                        // FundAccount is set on each hold record from the futures account, because
                        // the rows are written without any other account column being filled.
                        foreach (var item in _futuUser.TradeData.HoldInfos)
                        {
                            item.FundAccount = _futuUser.FundAccount;
                            item.AssetProp = _futuUser.AssetProp;
                            csv.WriteRecord<FutuQryHoldResponse>(item);
                            csv.NextRecord();
                        }
                    }
                    // Option positions are written per account from TradeData.Positions after
                    // QueryPositions, following the same log-and-continue pattern as the credit
                    // accounts.
                    if (MultiAccountService.Instance.MultiOptionUsers.Count > 0)
                    {
                        csv.Configuration.RegisterClassMap<OptionQryPositionResponseMap>();
                        List<OptionUser> optionUsers = MultiAccountService.Instance.MultiOptionUsers.ToList().ConvertAll(a => a as OptionUser);
                        foreach (var user in optionUsers)
                        {
                            Reply result = await user.TradeData.QueryPositions();
                            if (result.HasError)
                            {
                                LogHelper.LogInfo(result.ErrorInfo, PTradeConst.FormOperateLogHeader + "导出账户持仓");
                                hasError = true;
                            }
                            foreach (var item in user.TradeData.Positions)
                            {
                                item.FundAccount = user.FundAccount;
                                item.AssetProp = user.AssetProp;
                                csv.WriteRecord<OptionQryPositionResponse>(item);
                                csv.NextRecord();
                            }
                        }
                    }
                    if (_swapUser != null)
                    {
                        csv.Configuration.RegisterClassMap<SwapPositionQryResponseMap>();
                        // One position query is sent per contract returned by GetContracts, and
                        // each contract's rows are written as soon as its reply arrives.
                        var exportContractList = GetContracts(_swapUser, Languages.Current.Client_Accoun_Position);
                        foreach (var contractItem in exportContractList)
                        {
                            SwapPositionQryRequest request = new SwapPositionQryRequest(_swapUser) { ContractId = contractItem.ContractId };
                            Reply<SwapPositionQryResponse> result = await _swapUser.Api.QuerySwapPosition(request);
                            if (!result.HasError)
                            {
                                var swapPositionQryResponse = result.Result;

                                // For this node type, RemoveDuplicateSwapPositions replaces the
                                // list. Other node types write the reply unchanged.
                                if (_swapUser.SwapNodeType == SwapNodeType.PAN_JIAO_WANG)
                                {
                                    swapPositionQryResponse = RemoveDuplicateSwapPositions(swapPositionQryResponse);
                                }

                                foreach (var item in swapPositionQryResponse)
                                {
                                    item.AssetProp = _swapUser.AssetProp;
                                    item.ContractId = contractItem.ContractId;
                                    // The stock code is rewritten first, and GetAltExchangeType
                                    // then receives the already rewritten code. Swapping these two
                                    // lines would change the exchange type that is computed.
                                    item.SecurityCode = GetPositionStockCode(item.SecurityCode, item.ExchangeType);
                                    item.ExchangeType = GetAltExchangeType(item.SecurityCode, item.ExchangeType);
                                    csv.WriteRecord<SwapPositionQryResponse>(item);
                                    csv.NextRecord();
                                }
                                // The count is taken from the raw reply. For a PAN_JIAO_WANG
                                // contract with no positions, one fixed placeholder row with zero
                                // amounts and HoldType '1' is written, so the contract still
                                // appears in the file.
                                if (_swapUser.SwapNodeType == SwapNodeType.PAN_JIAO_WANG && result.Result.Count == 0)
                                {
                                    SwapPositionQryResponse swapPositionQryResponse2 = new SwapPositionQryResponse()
                                    {
                                        ContractId = contractItem.ContractId,
                                        ExchangeType = "0#",
                                        SecurityCode = "669801",
                                        CurrentAmount = 0,
                                        EnableAmount = 0,
                                        CostBalance = 0,
                                        IncomeBalance = 0,
                                        AssetProp = _swapUser.AssetProp,
                                        CostPrice = 0,
                                        HoldType = '1',
                                        MarketValue = 0,
                                        ImpawnAmount = 0
                                    };
                                    csv.WriteRecord<SwapPositionQryResponse>(swapPositionQryResponse2);
                                    csv.NextRecord();
                                }
                            }
                            else
                            {
                                // A failed swap query is only logged, and hasError is left
                                // unchanged.
                                LogHelper.LogInfo($"导出账户[{contractItem.ContractId}]持仓失败-->{result.ErrorInfo}", PTradeConst.FormOperateLogHeader + "导出账户互换持仓失败");
                            }
                            if (_swapUser.SwapNodeType == SwapNodeType.PAN_JIAO_WANG)
                            {
                                // The condition never becomes true, so this blocks the current
                                // thread for about 600 ms after each PAN_JIAO_WANG contract. The
                                // delay applies whether or not the query succeeded.
                                SpinWait.SpinUntil(() => false, 600);
                            }
                        }
                    }
                }
                // The copy runs when no non-swap query failed, or whenever a swap account exists
                // even if one did. Otherwise the data stays only in the working file.
                if (!hasError || _swapUser != null)
                {
                    File.Copy(FilePath, ExportPath, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a failed copy or file access, is logged here and is not
                // rethrown.
                LogHelper.LogException(ex, PTradeConst.FormOperateLogHeader + "导出账户持仓,异常：");
            }
            finally
            {
                // Clearing the flag here makes the next export possible even after an exception.
                y4SBXYCs7i = false;
            }
        }
        #endregion

        #region 导出OMS资金信息
        /// <summary>
        /// Writes one capital row per account straight into the final file name. Unlike the
        /// position export, it needs no separate working file.
        /// </summary>
        public async void ExportOMSCapitalStatistics()
        {
            if (y4SBXYCs7i)
            {
                return;
            }

            y4SBXYCs7i = true;
            string time = string.IsNullOrEmpty(InvBjRPf2f) ? F7DBw5iOmg : InvBjRPf2f;
            // The capital file name is built the same way as the position name but with the
            // capital label, so both exports share the same time prefix and znQNBAsLy() part.
            string fileName = $"{time}_{znQNBAsLy()}{Languages.Current.Client_Accoun_Capital}";
            string absolutePath = string.IsNullOrEmpty(mM6BFGEp6p) ? _text01 : mM6BFGEp6p;
            // The capital file has no ".csv" suffix, and the exportCsv folder is created below
            // when it does not exist yet.
            string FilePath = absolutePath + @"exportCsv\" + fileName;
            try
            {
                Directory.CreateDirectory(absolutePath + @"exportCsv");
                //创建文件流  
                bool hasError = false;
                // FileMode.Create overwrites an earlier capital export with the same name.
                // FileShare.Write lets other writers open the file while it is being written.
                using (FileStream fs = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                using (var csv = new CsvWriter(sw, CultureInfo.InvariantCulture))
                {
                    csv.Configuration.RegisterClassMap<CapitalQryResponseMap>();
                    csv.WriteHeader<CapitalQryResponse>();
                    csv.NextRecord();
                    if (MultiAccountService.Instance.MultiSecuUsers.Count > 0)
                    {
                        List<SecuUser> secuUsers = MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll(a => a as SecuUser);
                        foreach (var user in secuUsers)
                        {
                            // On failure the account is skipped with continue, so it produces no
                            // row and cannot trigger the BACK handling below.
                            Reply<CapitalQryResponse> result = await user.TradeData.QueryCapitalInfo();
                            if (result.HasError)
                            {
                                LogHelper.LogInfo(result.ErrorInfo, Bribebex.PTrade.Core.PTradeConst.FormOperateLogHeader + "资金查询");
                                hasError = true;
                                continue;
                            }

                            // SumAmount is called on this reply with the CapitalInfo of every
                            // securities account sharing its CompanyNo. The BACK account itself is
                            // included, since its CompanyNo matches.
                            if (user.NodeType == NodeType.BACK)
                            {
                                //代理商要把交易员资金合并成一条
                                secuUsers.FindAll(a => a.CompanyNo == user.CompanyNo).ForEach(a => result.Result.SumAmount(a.TradeData.CapitalInfo));
                            }
                            // These fields are overwritten after any merge, so the row always
                            // carries the current account's identifiers.
                            result.Result.FundAccount = user.FundAccount;
                            result.Result.AssetProp = user.AssetProp;
                            result.Result.CustodyTypeOrignal = user.CustodyTypeOrignal;
                            csv.WriteRecord<CapitalQryResponse>(result.Result);
                            csv.NextRecord();
                            // After a BACK account's row is written, the loop stops. Accounts
                            // listed after it are not exported, while accounts before it already
                            // have their own rows.
                            if (user.NodeType == NodeType.BACK)
                            {
                                break;
                            }
                        }
                    }
                    if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                    {
                        List<CreUser> creUsers = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(a => a as CreUser);
                        //获取信用账户信息
                        foreach (var user in creUsers)
                        {
                            // The credit asset reply supplies the row. The capital query that
                            // follows is awaited, but its reply is not checked.
                            Reply<CreditAssetQryResponse> result = await user.TradeData.QueryCreditAsset();
                            await user.TradeData.QueryCapitalInfo();
                            if (result.HasError)
                            {
                                LogHelper.LogInfo(result.ErrorInfo, Bribebex.PTrade.Core.PTradeConst.FormOperateLogHeader + "资金查询");
                                hasError = true;
                                continue;
                            }

                            // result.Result is used only when the query succeeded.
                            result.Result.FundAccount = user.FundAccount;
                            result.Result.AssetProp = user.AssetProp;
                            result.Result.CustodyTypeOrignal = user.CustodyTypeOrignal;
                            // The credit asset record is written with the capital type argument,
                            // so it is laid out by CapitalQryResponseMap.
                            csv.WriteRecord<CapitalQryResponse>(result.Result);
                            csv.NextRecord();
                        }
                    }
                    // Each option account's asset query is awaited, and a failure sets hasError.
                    // That in turn blocks the final copy.
                    if (MultiAccountService.Instance.MultiOptionUsers.Count > 0)
                    {
                        List<OptionUser> optionUsers = MultiAccountService.Instance.MultiOptionUsers.ToList().ConvertAll(a => a as OptionUser);
                        foreach (var user in optionUsers)
                        {
                            Reply result = await user.TradeData.QueryAsset();
                            if (result.HasError)
                            {
                                LogHelper.LogInfo(result.ErrorInfo, PTradeConst.FormOperateLogHeader + "资金查询");
                                hasError = true;
                            }
                        }
                    }
                    // Swap fund rows use SwapFundQryResponseMap under the capital header, one row
                    // per contract.
                    if (_swapUser != null)
                    {
                        csv.Configuration.RegisterClassMap<SwapFundQryResponseMap>();
                        //获取互换合约列表
                        var exportContractList = GetContracts(_swapUser, Languages.Current.Client_Accoun_Capital);
                        foreach (var contractItem in exportContractList)
                        {
                            //查询互换合约账户资金
                            SwapFundQryRequest request = new SwapFundQryRequest(_swapUser)
                            {
                                ContractId = contractItem.ContractId
                            };
                            // Unlike the swap position export, no pause is inserted between
                            // contracts here.
                            Reply<SwapFundQryResponse> result = await _swapUser.Api.QuerySwapFund(request);

                            if (!result.HasError)
                            {
                                result.Result.FundAccount = _swapUser.FundAccount;
                                result.Result.AssetProp = _swapUser.AssetProp;
                                result.Result.ContractId = contractItem.ContractId;
                                csv.WriteRecord<SwapFundQryResponse>(result.Result);
                                csv.NextRecord();
                            }
                            else
                            {
                                // A failed fund query is logged with its contract id and does not
                                // set hasError.
                                LogHelper.LogInfo($"导出账户[{contractItem.ContractId}]资金失败-->{result.ErrorInfo}", PTradeConst.FormOperateLogHeader + "导出账户互换持仓失败");
                            }
                        }
                    }
                }
                if (!hasError && !string.Equals(FilePath, absolutePath + @"exportCsv\" + time + "_" + znQNBAsLy() + Languages.Current.Client_Accoun_Capital, StringComparison.OrdinalIgnoreCase))
                {
                    // The target path is normally the same as FilePath, so the copy runs only
                    // when the two differ. When hasError is false the file is published in place either way,
                    // and when it is true the file stays there as well.
                    File.Copy(FilePath, absolutePath + @"exportCsv\" + time + "_" + znQNBAsLy() + Languages.Current.Client_Accoun_Capital, true);
                }

            }
            catch (System.Exception ex)
            {
                LogHelper.LogException(ex, PTradeConst.FormOperateLogHeader + "导出账户资金,异常：");
            }
            finally
            {
                y4SBXYCs7i = false;
            }
        }
        #endregion

        /// <summary>
        /// Keeps the first entry for each combination of HoldType, SecurityCode and ExchangeType
        /// when HoldType is '1' or '2'. Entries with any other HoldType are always kept, and the
        /// input order is preserved. For a non-PAN_JIAO_WANG node the input list is returned
        /// unchanged.
        /// </summary>
        private List<SwapPositionQryResponse> RemoveDuplicateSwapPositions(List<SwapPositionQryResponse> swapPositionQryResponse)
        {
            //固定盘交易网会出现重复数据，需要自行剔除（存在委托股份及可交易股份不同的情况）
            if (_swapUser.SwapNodeType == SwapNodeType.PAN_JIAO_WANG)
            {
                List<SwapPositionQryResponse> swapPositionQryResponse_new = new List<SwapPositionQryResponse>();

                foreach (var item in swapPositionQryResponse)
                {
                    // Both lookups scan only the entries already kept, so the cost grows with the
                    // square of the list length.
                    SwapPositionQryResponse entiryBuy = swapPositionQryResponse_new.FirstOrDefault(x => x.HoldType == '2' && x.SecurityCode == item.SecurityCode && x.ExchangeType == item.ExchangeType);
                    SwapPositionQryResponse entiryRedem = swapPositionQryResponse_new.FirstOrDefault(x => x.HoldType == '1' && x.SecurityCode == item.SecurityCode && x.ExchangeType == item.ExchangeType);
                    // Example: the input [A '2' S1, B '2' S1, C '1' S1] with equal exchange types
                    // yields [A, C]. B is skipped because A already holds the buy slot for S1.
                    if (entiryBuy != null && item.HoldType == '2')
                    {
                        continue;
                    }
                    if (entiryRedem != null && item.HoldType == '1')
                    {
                        continue;
                    }
                    else
                    {
                        // A '2' entry without an earlier match reaches this branch as well,
                        // because the '1' check fails for it.
                        swapPositionQryResponse_new.Add(item);
                    }
                }
                swapPositionQryResponse = swapPositionQryResponse_new;
            }

            // The first entry of a non-empty input is always kept, so a non-empty list never comes
            // back empty.
            return swapPositionQryResponse;
        }
    }
}
