/*
 * Turns deal notifications for several asset types into rows of the shared DataTable _table02 and
 * writes the rows it has gathered to a new CSV file. The Udc_* converters wrap broker deal
 * responses in a NotifyMessage tagged with a NotificationType and pass it to OnNotifyReceived.
 * Trade_NotifyProcess first calls ExceptRevoke to add the current message's row, then exports, so
 * that row is already in the file it writes. Rows build up across calls until an export succeeds
 * and clears the table. tradeMode decides both which deals are dropped and how their id columns
 * are rewritten.
 */
using CsvHelper;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// Adds the message's row, then exports every row gathered so far. When isPrepareChange is
        /// true, the row is kept and nothing is written, so rows pile up until a later call passes
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Trade_NotifyProcess(NotifyMessage msg, bool isPrepareChange)
        {
            ExceptRevoke(msg);
            if (isPrepareChange)
            {
                return;
            }
            // With no rows, no file is created and _count02 is not incremented, because the
            // increment sits in the file name built below.
            if (_table02.Rows.Count == 0)
            {
                return;
            }
            // The prefix is _text08 unless it is null or empty, in which case it is _text10. For
            // example, an export at 09:30:05 with _count02 at 3 ends in "-093005$(3).csv". The
            // counter advances even if the write below fails, so two exports in the same second
            // still get different names.
            string fileName = $"{((string.IsNullOrEmpty(_text08) ? _text10 : _text08))}-TradeDetailsLog-{_secuUser.InitDate}-{DateTime.Now:HHmmss}$({_count02++}).csv";
            // The folder is _text09, or _text01 when _text09 is empty, joined with a literal
            // backslash rather than Path.Combine.
            string path = (string.IsNullOrEmpty(_text09) ? _text01 : _text09) + "\\" + fileName;
            try
            {
                // FileMode.Create overwrites a file that has the same name, and FileShare.None
                // keeps other readers out until the writers are disposed.
                using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // Encoding.Default depends on the runtime: the system ANSI code page on .NET
                    // Framework and UTF-8 on .NET Core, which affects how the Chinese text from
                    // the dictionary lookups is stored.
                    using (StreamWriter output = new StreamWriter(stream, Encoding.Default))
                    {
                        using (CsvWriter csvWriter = new CsvWriter(output, CultureInfo.InvariantCulture))
                        {
                            // The header row is the table's column names in column order, and each
                            // data row below is written by position under it.
                            foreach (DataColumn column in _table02.Columns)
                            {
                                csvWriter.WriteField(column.ColumnName);
                            }
                            csvWriter.NextRecord();
                            foreach (DataRow row in _table02.Rows)
                            {
                                for (int i = 0; i < _table02.Columns.Count; i++)
                                {
                                    csvWriter.WriteField(row[i]);
                                }
                                csvWriter.NextRecord();
                            }
                        }
                    }
                }
                // The rows are cleared only after the nested using blocks have flushed and closed
                // the file without throwing.
                _table02.Rows.Clear();
            }
            catch (Exception exception)
            {
                // On failure, the rows stay in _table02 and are written again, along with newer
                // rows, by the next export that succeeds.
                LogHelper.LogException(exception, null);
            }
        }

        /// <summary>
        /// Turns one deal notification into one table row. It may add nothing, depending on the
        /// notification type, the log type in tradeMode and the deal's RealType/RealStatus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExceptRevoke(NotifyMessage message)
        {
            // Each branch casts message.Message to the response type that matches
            // NotificationType, so a mismatched tag throws InvalidCastException. Any other
            // notification type adds no row.
            if (message.NotificationType == NotificationType.Secu)
            {
                // Deals whose EntrustReference starts with "CXT" are dropped before the cast.
                if (!string.IsNullOrEmpty(message.EntrustReference) && message.EntrustReference.StartsWith("CXT"))
                {
                    return;
                }
                DealReturn dealReturn = (DealReturn)message.Message;
                // balance is copied so the "J" case below can replace it without changing
                // dealReturn.
                double balance = dealReturn.BusinessBalance;
                // This exact-match check applies only to these two mode strings. Other tradeMode
                // values that merely contain 模拟 take the else branch.
                if (tradeMode == "模拟普通交易" || tradeMode == "模拟两融交易")
                {
                    if (dealReturn.RealType == '2' || dealReturn.RealStatus == '2')
                    {
                        return;
                    }
                }
                else
                {
                    if (dealReturn.EntrustProp == "s" && dealReturn.RealStatus == '4')
                    {
                        return;
                    }
                    // For a one-unit "J" deal reported with zero balance, the price is used as the
                    // balance. For example, amount 1, balance 0 and price 105.5 give 105.5 in the
                    // balance column.
                    if (dealReturn.EntrustProp == "J" && dealReturn.BusinessAmount == 1 && DoubleHelper.DoubleEquals(dealReturn.BusinessBalance, 0.0))
                    {
                        balance = dealReturn.BusinessPrice;
                    }
                }
                // The Secu, Futu, Option and Swap branches each build 32 values in the same slot
                // order, and Rows.Add maps them to _table02's columns by position. Slot 1 holds
                // the deal id and slot 2 the order number. BusinessTime values above 1000000 are
                // divided by 1000, so 93005000 becomes 93005, while 93005 is kept as is. Amount
                // and balance are made non-negative with Math.Abs.
                object[] values = new object[]
                {
                dealReturn.FundAccount,
                dealReturn.BusinessId,
                dealReturn.EntrustNo,
                dealReturn.StockCode,
                dealReturn.EntrustProp,
                SystemDictionaryHelper.GetDictionaryItemName(1200, dealReturn.EntrustProp),
                dealReturn.EntrustType,
                SystemDictionaryHelper.GetDictionaryItemName(1202, dealReturn.EntrustType),
                dealReturn.ExchangeType,
                SystemDictionaryHelper.GetDictionaryItemName(1301, dealReturn.ExchangeType),
                dealReturn.EntrustBS,
                SystemDictionaryHelper.GetDictionaryItemName(1204, dealReturn.EntrustBS),
                string.Empty,
                string.Empty,
                dealReturn.InitDate,
                (dealReturn.BusinessTime > 1000000) ? (dealReturn.BusinessTime/1000) : dealReturn.BusinessTime,
                Math.Abs(dealReturn.BusinessAmount),
                dealReturn.BusinessPrice,
                Math.Abs(balance),
                string.Empty,
                string.Empty,
                dealReturn.RealStatus,
                string.Empty,
                0,
                message.AssetProp,
                dealReturn.DateBack,
                dealReturn.SchemeCode==null?"":dealReturn.SchemeCode,
                dealReturn.AccountCode,
                message.HashValue,
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                "",
                GetCancelInfo(dealReturn.CancelInfo)
                };
                // The two exact mode strings have already dropped RealType '2' and RealStatus '2',
                // so the three id rewrites below only take effect for other tradeMode values
                // containing 模拟.
                if (tradeMode.Contains("模拟"))
                {
                    if (dealReturn.RealType == '0' && dealReturn.RealStatus == '2')
                    {
                        // The deal id column becomes 0 for RealType '0' with RealStatus '2'.
                        values[1] = 0;
                    }
                    else if (dealReturn.RealType == '2' && dealReturn.RealStatus == '0')
                    {
                        // Builds the id from WithdrawNo and BusinessId, so WithdrawNo 5001 with
                        // BusinessId "77" gives "5001-77", and it puts WithdrawNo in the
                        // order-number column.
                        values[1] = string.Format("{0}-{1}", dealReturn.WithdrawNo, dealReturn.BusinessId);
                        values[2] = dealReturn.WithdrawNo;
                    }
                    else if (dealReturn.RealType == '2' && dealReturn.RealStatus == '2')
                    {
                        // The new Guid prefix gives every such row a distinct id, even when
                        // BusinessId repeats.
                        values[1] = string.Format("{0}-{1}", Guid.NewGuid().ToString(), dealReturn.BusinessId);
                        values[2] = dealReturn.WithdrawNo;
                    }
                    // Non-exact 模拟 modes already dropped "s" with RealStatus '4' in the else
                    // branch above, so this check only fires under the two exact mode strings.
                    if (dealReturn.EntrustProp == "s" && dealReturn.RealType == '0' && dealReturn.RealStatus == '4')
                    {
                        return;
                    }
                }
                // The row is added only after all the slot rewrites, and Rows.Add throws if the
                // array has more values than the table has columns.
                _table02.Rows.Add(values);
            }
            else if (message.NotificationType == NotificationType.Futu)
            {
                FutuQryDealResponse futuQryDealResponse = (FutuQryDealResponse)message.Message;
                // Futures rows apply no filter. The fund account and init date come from _futuUser
                // rather than the response, and the balance is computed as |amount × price|, so 2
                // at 3500.0 gives 7000. Slots 5 and 6 combine the entrust property with the time,
                // volume and minimum-volume conditions through _futuPropMap.
                object[] values = new object[]
                {
                    _futuUser.FundAccount,
                    futuQryDealResponse.BusinessId,
                    futuQryDealResponse.EntrustNo,
                    futuQryDealResponse.ContractCode,
                    _futuPropMap.TransEntrustProp(futuQryDealResponse.EntrustProp,futuQryDealResponse.TimeCondition,futuQryDealResponse.VolumeCondition,futuQryDealResponse.FexMinVolume,futuQryDealResponse.ExchangeType),
                    _futuPropMap.GetEntrustName(futuQryDealResponse.EntrustProp,futuQryDealResponse.TimeCondition,futuQryDealResponse.VolumeCondition,futuQryDealResponse.FexMinVolume,futuQryDealResponse.ExchangeType),
                    string.Empty,
                    string.Empty,
                    futuQryDealResponse.ExchangeType,
                    SystemDictionaryHelper.GetDictionaryItemName(Common_FexExchangeTypeContants.SystemDictionaryClassify, futuQryDealResponse.ExchangeType, isJunshengFutures),
                    futuQryDealResponse.EntrustBS,
                    SystemDictionaryHelper.GetDictionaryItemName(Common_FexDealBuySellContants.SystemDictionaryClassify, futuQryDealResponse.EntrustBS, isJunshengFutures),
                    futuQryDealResponse.FuturesDirection,
                    SystemDictionaryHelper.GetDictionaryItemName(Common_FuturesDirectionContants.SystemDictionaryClassify, futuQryDealResponse.FuturesDirection, isJunshengFutures),
                    _futuUser.InitDate,
                    (futuQryDealResponse.BusinessTime > 1000000)? futuQryDealResponse.BusinessTime/1000: futuQryDealResponse.BusinessTime,
                    Math.Abs(futuQryDealResponse.BusinessAmount),
                    futuQryDealResponse.BusinessPrice,
                    Math.Abs(futuQryDealResponse.BusinessAmount * futuQryDealResponse.BusinessPrice),
                    string.Empty,
                    string.Empty,
                    futuQryDealResponse.EntrustStatus,
                    futuQryDealResponse.HedgeType,
                    futuQryDealResponse.FexMinVolume,
                    message.AssetProp,
                    futuQryDealResponse.RepurchaseDate,
                    "",
                    "",
                    "",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    "",
                    ""
                };
                _table02.Rows.Add(values);
            }
            else if (message.NotificationType == NotificationType.Option)
            {
                OptionQryDealResponse optionQryDealResponse = (OptionQryDealResponse)message.Message;
                // Option deals with EntrustProp "KV" are dropped under every mode.
                if (optionQryDealResponse.EntrustProp == "KV")
                {
                    return;
                }
                if (tradeMode == "模拟普通交易" || tradeMode == "模拟两融交易")
                {
                    if (optionQryDealResponse.RealType == '2' || optionQryDealResponse.RealStatus == '2')
                    {
                        return;
                    }
                }
                // The code slot falls back to StockCode when OptionCode is empty or the literal
                // text "null". EntrustOC and CoveredFlag are written as '0' when they hold '\0',
                // but their dictionary lookups still receive the raw character. The price is
                // rounded to 4 decimals, so 0.123456 becomes 0.1235.
                object[] values = new object[]
                {
                    optionQryDealResponse.FundAccount,
                    optionQryDealResponse.BusinessId,
                    optionQryDealResponse.EntrustNo,
                    (optionQryDealResponse.OptionCode == "null" || string.IsNullOrEmpty(optionQryDealResponse.OptionCode))? optionQryDealResponse.StockCode:optionQryDealResponse.OptionCode,
                    optionQryDealResponse.EntrustProp,
                    SystemDictionaryHelper.GetDictionaryItemName(1200, optionQryDealResponse.EntrustProp),
                    string.Empty,
                    string.Empty,
                    optionQryDealResponse.ExchangeType,
                    SystemDictionaryHelper.GetDictionaryItemName(1301, optionQryDealResponse.ExchangeType),
                    optionQryDealResponse.EntrustBS,
                    SystemDictionaryHelper.GetDictionaryItemName(Common_FexDealBuySellContants.SystemDictionaryClassify, optionQryDealResponse.EntrustBS, isJunshengFutures),
                    optionQryDealResponse.EntrustOC=='\0'?'0':optionQryDealResponse.EntrustOC,
                    SystemDictionaryHelper.GetDictionaryItemName(36003, optionQryDealResponse.EntrustOC),
                    optionQryDealResponse.InitDate,
                    (optionQryDealResponse.BusinessTime > 1000000)? optionQryDealResponse.BusinessTime/1000: optionQryDealResponse.BusinessTime,
                    Math.Abs(optionQryDealResponse.BusinessAmount),
                    Math.Round(optionQryDealResponse.BusinessPrice,4),
                    Math.Abs(optionQryDealResponse.BusinessBalance),
                    optionQryDealResponse.CoveredFlag =='\0'?'0':optionQryDealResponse.CoveredFlag,
                    SystemDictionaryHelper.GetDictionaryItemName(36004, optionQryDealResponse.CoveredFlag),
                    optionQryDealResponse.RealStatus,
                    string.Empty,
                    0,
                    message.AssetProp,
                    optionQryDealResponse.RepurchaseDate,
                    "",
                    "",
                    optionQryDealResponse.HashValue,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    "",
                    GetCancelInfo(optionQryDealResponse.CancelInfo)
                };
                // As in the Secu branch, the exact-mode filter above means these rewrites only
                // take effect for other 模拟 mode strings. Here the composite id uses EntrustNo
                // instead of WithdrawNo.
                if (tradeMode.Contains("模拟"))
                {
                    if (optionQryDealResponse.RealType == '0' && optionQryDealResponse.RealStatus == '2')
                    {
                        values[1] = 0;
                    }
                    else if (optionQryDealResponse.RealType == '2' && optionQryDealResponse.RealStatus == '0')
                    {
                        values[1] = string.Format("{0}-{1}", optionQryDealResponse.EntrustNo, optionQryDealResponse.BusinessId);
                        values[2] = optionQryDealResponse.EntrustNo;
                    }
                    else if (optionQryDealResponse.RealType == '2' && optionQryDealResponse.RealStatus == '2')
                    {
                        values[1] = string.Format("{0}-{1}", Guid.NewGuid().ToString(), optionQryDealResponse.BusinessId);
                        values[2] = optionQryDealResponse.EntrustNo;
                    }
                }
                _table02.Rows.Add(values);
            }
            else if (message.NotificationType == NotificationType.Swap)
            {
                // Swap deals are filtered only by the same exact-mode RealType/RealStatus rule.
                // They have no "CXT" or entrust-property exclusion.
                SwapDealQryResponse swapDealQryResponse = (SwapDealQryResponse)message.Message;
                if (tradeMode == "模拟普通交易" || tradeMode == "模拟两融交易")
                {
                    if (swapDealQryResponse.RealType == '2' || swapDealQryResponse.RealStatus == '2')
                    {
                        return;
                    }
                }
                // ContractId fills the account slot. The code and exchange columns go through
                // GetPositionStockCode and GetAltExchangeType, while the exchange-name lookup uses
                // the raw ExchangeType. The date-back slot is fixed at 0, and CompoFlag takes slot
                // 31, which the other branches leave empty.
                object[] values = new object[]
                {
                    swapDealQryResponse.ContractId,
                    swapDealQryResponse.BusinessId,
                    swapDealQryResponse.OrderId,
                    GetPositionStockCode(swapDealQryResponse.SecurityCode,swapDealQryResponse.ExchangeType),
                    swapDealQryResponse.EntrustProp,
                    string.Empty,
                    swapDealQryResponse.EntrustType,
                    SystemDictionaryHelper.GetDictionaryItemName(1202, swapDealQryResponse.EntrustType),
                    GetAltExchangeType(swapDealQryResponse.SecurityCode,swapDealQryResponse.ExchangeType),
                    SystemDictionaryHelper.GetDictionaryItemName(100008, swapDealQryResponse.ExchangeType),
                    swapDealQryResponse.OrderSide,
                    SystemDictionaryHelper.GetDictionaryItemName(100004, swapDealQryResponse.OrderSide),
                    string.Empty,
                    string.Empty,
                    swapDealQryResponse.InitDate,
                    (swapDealQryResponse.BusinessTime > 1000000)? swapDealQryResponse.BusinessTime/1000: swapDealQryResponse.BusinessTime,
                    Math.Abs(swapDealQryResponse.BusinessAmount),
                    swapDealQryResponse.BusinessPrice,
                    Math.Abs(swapDealQryResponse.BusinessBalance),
                    string.Empty,
                    string.Empty,
                    swapDealQryResponse.RealStatus,
                    string.Empty,
                    0,
                    message.AssetProp,
                    0,
                    "",
                    "",
                    "",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    swapDealQryResponse.CompoFlag,
                    GetCancelInfo(swapDealQryResponse.CancelInfo)
                };
                if (tradeMode.Contains("模拟"))
                {
                    if (swapDealQryResponse.RealType == '0' && swapDealQryResponse.RealStatus == '2')
                    {
                        values[1] = 0;
                    }
                    else if (swapDealQryResponse.RealType == '2' && swapDealQryResponse.RealStatus == '0')
                    {
                        // The composite id and the order-number column use OrderId for swaps.
                        values[1] = string.Format("{0}-{1}", swapDealQryResponse.OrderId, swapDealQryResponse.BusinessId);
                        values[2] = swapDealQryResponse.OrderId;
                    }
                    else if (swapDealQryResponse.RealType == '2' && swapDealQryResponse.RealStatus == '2')
                    {
                        values[1] = string.Format("{0}-{1}", Guid.NewGuid(), swapDealQryResponse.BusinessId);
                        values[2] = swapDealQryResponse.OrderId;
                    }
                }
                _table02.Rows.Add(values);
            }
        }

        /// <summary>
        /// Starts three background tasks and returns at once, without awaiting them or observing
        /// their exceptions. The Func&lt;Task&gt; overload unwraps CheckEntrustInfo, so its task
        /// runs until that async method finishes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TaskList()
        {
            Task.Run(new Action(processStockMessagesSave));
            Task.Run(new Action(processCreditMessagesSave));
            Task.Run(new Func<Task>(CheckEntrustInfo));
        }

        /// <summary>
        /// Returns an init date, not a path. When _swapUser is set and its date differs, that date
        /// wins over _secuUser's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CreateFilePath()
        {
            int initDate = _secuUser.InitDate;
            // _secuUser must be non-null here, while _swapUser may be null.
            if (_swapUser != null && _swapUser.InitDate != initDate)
            {
                initDate = _swapUser.InitDate;
            }
            return initDate;
        }

        /// <summary>
        /// Counts files in the top level of path only. With actualEntity "TradeDetailsLog", it
        /// matches the names Trade_NotifyProcess builds for the current _secuUser.InitDate,
        /// whatever their prefix. Directory.GetFiles throws if path does not exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int loadFileCount(string path, string actualEntity)
        {
            return Directory.GetFiles(path, $"*-{actualEntity}-{_secuUser.InitDate}-*").Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Udc_SecurityTrade(DealQryResponse trade)
        {
            // These converters do nothing under "模拟普通交易". They queue every deal through OnNotifyReceived,
            // which leads to ExceptRevoke.
            if (tradeMode == "模拟普通交易")
            {
                return;
            }
            // WithdrawNo is set to EntrustNo, so the composite id ExceptRevoke builds for RealType
            // '2' deals starts with this deal's entrust number.
            DealReturn message = new DealReturn
            {
                AccountCode = trade.AccountCode,
                BusinessAmount = trade.BusinessAmount,
                BusinessBalance = trade.BusinessBalance,
                BusinessId = trade.BusinessId,
                BusinessPrice = trade.BusinessPrice,
                BusinessTime = trade.BusinessTime,
                EntrustBS = trade.EntrustBS,
                EntrustNo = trade.EntrustNo,
                EntrustProp = trade.EntrustProp,
                EntrustType = trade.EntrustType,
                ExchangeType = trade.ExchangeType,
                FundAccount = trade.FundAccount,
                InitDate = trade.InitDate,
                OrderId = trade.OrderId,
                RealStatus = trade.RealStatus,
                RealType = trade.RealType,
                ReportNo = trade.ReportNo,
                StockAccount = trade.StockAccount,
                StockCode = trade.StockCode,
                StockName = trade.StockName,
                WithdrawNo = trade.EntrustNo
            };
            // Only this converter copies EntrustReference, so the "CXT" exclusion in ExceptRevoke
            // can act on these deals. The margin converters below do not set it.
            NotifyMessage notifyMessage = new NotifyMessage
            {
                AssetProp = trade.AssetProp,
                Message = message,
                NotificationType = NotificationType.Secu,
                EntrustReference = trade.EntrustReference,
                AccountCode = trade.AccountCode
            };
            OnNotifyReceived(notifyMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Udc_MarginTrade(SecuprtDealQryResponse trade)
        {
            if (tradeMode == "模拟普通交易")
            {
                return;
            }
            // A zero BusinessAmount falls back to EntrustAmount, and a zero price falls back to
            // ExpireYearRate, so amount 0 with EntrustAmount 100 is reported as 100. This happens
            // before ExceptRevoke's "J" check, which tests the adjusted amount. RepurchaseDate
            // becomes DateBack for the date-back column.
            DealReturn message = new DealReturn
            {
                AccountCode = trade.AccountCode,
                BusinessAmount = (trade.BusinessAmount == 0) ? trade.EntrustAmount : trade.BusinessAmount,
                BusinessBalance = trade.BusinessBalance,
                BusinessId = trade.BusinessId,
                BusinessPrice = ((trade.BusinessPrice == 0.0) ? trade.ExpireYearRate : trade.BusinessPrice),
                BusinessTime = trade.BusinessTime,
                EntrustBS = trade.EntrustBS,
                EntrustNo = trade.EntrustNo,
                EntrustProp = trade.EntrustProp,
                EntrustType = trade.EntrustType,
                ExchangeType = trade.ExchangeType,
                FundAccount = trade.FundAccount,
                InitDate = trade.InitDate,
                RealStatus = trade.RealStatus,
                RealType = trade.RealType,
                StockAccount = trade.StockAccount,
                StockCode = trade.StockCode,
                StockName = trade.StockName,
                EntrustAmount = trade.EntrustAmount,
                EntrustPrice = trade.EntrustPrice,
                DateBack = trade.RepurchaseDate
            };
            NotifyMessage notifyMessage = new NotifyMessage
            {
                AssetProp = trade.AssetProp,
                Message = message,
                NotificationType = NotificationType.Secu,
                AccountCode = trade.AccountCode
            };
            OnNotifyReceived(notifyMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Udc_MarginTrade(MarginDealQryResponse trade)
        {
            if (tradeMode == "模拟普通交易")
            {
                return;
            }
            // WithdrawNo and DateBack are not set here, so those columns carry whatever DealReturn
            // holds by default.
            DealReturn message = new DealReturn
            {
                AccountCode = trade.AccountCode,
                BusinessAmount = trade.BusinessAmount,
                BusinessBalance = trade.BusinessBalance,
                BusinessId = trade.BusinessId,
                BusinessPrice = trade.BusinessPrice,
                BusinessTime = trade.BusinessTime,
                EntrustBS = trade.EntrustBS,
                EntrustNo = trade.EntrustNo,
                EntrustProp = trade.EntrustProp,
                EntrustType = trade.EntrustType,
                ExchangeType = trade.ExchangeType,
                FundAccount = trade.FundAccount,
                InitDate = trade.InitDate,
                OrderId = trade.OrderId,
                RealStatus = trade.RealStatus,
                RealType = trade.RealType,
                ReportNo = trade.ReportNo,
                StockAccount = trade.StockAccount,
                StockCode = trade.StockCode,
                StockName = trade.StockName
            };
            NotifyMessage notifyMessage = new NotifyMessage
            {
                AssetProp = trade.AssetProp,
                Message = message,
                NotificationType = NotificationType.Secu,
                AccountCode = trade.AccountCode
            };
            OnNotifyReceived(notifyMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Udc_OptionTrade(OptionQryDealResponse optionQryDealResponse)
        {
            if (tradeMode == "模拟普通交易")
            {
                return;
            }
            // The response object is passed unchanged, and its Option tag is what makes
            // ExceptRevoke cast it to OptionQryDealResponse.
            NotifyMessage notifyMessage = new NotifyMessage
            {
                AssetProp = optionQryDealResponse.AssetProp,
                Message = optionQryDealResponse,
                NotificationType = NotificationType.Option
            };
            OnNotifyReceived(notifyMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Udc_SwapTrade(SwapDealQryResponse swapDealQryResponse)
        {
            if (tradeMode == "模拟普通交易")
            {
                return;
            }
            // The Swap tag must match the SwapDealQryResponse object, because ExceptRevoke casts
            // by tag.
            NotifyMessage notifyMessage = new NotifyMessage
            {
                AssetProp = swapDealQryResponse.AssetProp,
                Message = swapDealQryResponse,
                NotificationType = NotificationType.Swap
            };
            OnNotifyReceived(notifyMessage);
        }
    }
}
