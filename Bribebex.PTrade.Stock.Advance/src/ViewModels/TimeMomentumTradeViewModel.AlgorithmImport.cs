/*
 * Holds the tool's commands for confirming one stock or importing a file of stocks, plus its
 * handler for quote-monitor messages. The import reads the chosen file into a DataTable and
 * normalises each first-column code. Each code is confirmed one at a time through InputConfirm,
 * and confirmed codes become TimeMomentumEntrustInfo entries. These entries go into both the
 * visible collection and the code-keyed run map. The quote handler writes timestamped status lines
 * to EntrustQryResponses. It refreshes the plugin only after a reconnect, and only if quoting has
 * started and no quote error has been flagged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class TimeMomentumTradeViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region Command

        /// <summary>
        /// Does nothing when no plugin is attached.
        /// </summary>
        private async Task RefreshPluginAsync()
        {
            if (Plugin != null)
                await Plugin.OnRefresh();
        }

        public async void EntrustAlgorithmAdd()
        {
            var reply = await InputConfirm(SelectedStock.ProdCode,
                SelectedStock.MarketCode.MarketCodeToExchangeType());

            if (reply.HasError)
            {
                // Error 101015 asks the user to log in instead of showing the error text.
                if (reply.ErrorNo == 101015)
                {
                    OnWantLogin();
                }
                else
                {
                    MessageBox.Error(reply.ErrorInfo, "错误");
                    Text = string.Empty;
                }

                // On any error, focus goes back to the stock input so the user can retry.
                FocusedElement = FocusedElement.StockPartText;
                return;
            }
            
            mInputConfirmResponse = reply.Response;
        }

        public async void EntrustAlgorithmImport()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter =
                    "All files(*.*)|*.*|txt files(*.txt)|*.txt|Excel(*.xlsx)|*.xlsx|Excel(2003-2003)(*.xls)|*.xls|csv(*.csv)|*.csv"
            };
            if (openFileDialog.ShowDialog() == true)
            {
                // The view stays busy and quoting is stopped for the whole import; IsIdle is set
                // back on both the read-failure path and the normal end.
                IsIdle = false;
                StopQuote();
                var errorLineNumber = 0;
                DataTable dt = new DataTable();
                var sb = new StringBuilder("");
                if (!Bribebex.PTrade.Core.FileHelper.ImportCSVFile(dt, openFileDialog.FileName, out var exception))
                {
                    IsIdle = true;
                    MessageBox.Error(exception.Message, "错误");
                    return;
                }
                int maxTimeline = 0;
                // Uses the largest TimeLine among the factors as each new entry's TickLength, or 0
                // when there are no factors.
                if (TimeMomentumFactors.Count > 0)
                {
                    maxTimeline = TimeMomentumFactors.Select(e => e.TimeLine).Max();
                }
                
                var codeSet = new HashSet<string>();

                foreach (DataRow item in dt.Rows)
                {
                    // Expects codes like "600000.SH"; rows without a dot-separated suffix are
                    // skipped without being counted as errors.
                    var str = item[0].ToString().Trim().Split('.');
                    if (str.Length < 2)
                    {
                        continue;
                    }

                    var stockCode = str[0];
                    // Only the exact suffix "SH" maps to Sse; any other suffix is treated as Szse.
                    var exchangeType =  (str[1] == "SH") ?  ExchangeType.Sse.ToString() : ExchangeType.Szse.ToString();
                    if(string.IsNullOrEmpty(stockCode))

                    {
                        continue;
                    }
                    // Codes are forced to six characters, e.g. "6000001" becomes "600000" and
                    // "600" becomes "000600".
                    if (stockCode.Length > 6)
                    {
                        stockCode = stockCode.Substring(0, 6);
                    }
                    else if (stockCode.Length < 6)
                    {
                        stockCode = stockCode.PadLeft(6, '0');
                    }
                    // Rejects codes that are not numeric after padding; like the empty and
                    // no-suffix cases, this skip is not counted.
                    if (!int.TryParse(stockCode, out var result))
                    {
                        continue;
                    }
                    
                    // The first occurrence of a code wins; later repeats are counted as errors and
                    // logged.
                    if (!codeSet.Add(stockCode))
                    {
                        errorLineNumber++;
                        LogHelper.LogInfo(string.Format("证券代码{0}重复，有误", stockCode));
                        continue;
                    }

                    // Each row is confirmed in turn, so a large file makes one awaited request per
                    // unique code.
                    var reply = await InputConfirm(stockCode, exchangeType);
                    if (!reply.HasError)
                    {
                        var we = new TimeMomentumEntrustInfo
                        {
                            StockCode = reply.Response.StockCode,
                            StockName = reply.Response.StockName,
                            ExchangeType = reply.Response.ExchangeType,
                            MarketCode = reply.Response.ExchangeType.ExchangeTypeToMarketCode(),
                            PriceOffset = PriceOffset, EntrustBalance = EntrustBalance,
                            Status = TimeMomentumStatus.Stop, PriceProp = PriceProp, TickLength = maxTimeline,
                            IsChecked = true,
                            StockType = reply.Response.StockType
                        };
                        // Codes in the serial blacklist are still imported but flagged with Black
                        // risk status.
                        if (mSerialBlacklist.ContainsKey(we.StockCode))
                        {
                            we.RiskStatus = TimeMomentumRiskStatus.Black;
                        }

                        TimeMomentumEntrustInfos.Add(we);
                        // TryAdd leaves an existing run-map entry for the same code in place,
                        // while the new entry is still added to the visible list.
                        mTaskRunEntrustDatas.TryAdd(we.StockCode, we);
                        
                        // History is only fetched when a close or high comparison is enabled; on
                        // failure the entry is kept but marked Wrong and counted as an error.
                        if ((IsCompareNClosePrice || IsCompareNHighPrice) && !we.CalHisPrice(CompareNClosePriceDays, CompareNHighPriceDays))
                        {
                            we.Status = TimeMomentumStatus.Wrong;
                            sb.Append(string.Format("股票代码{0}导入后，未能查询到历史行情\n", we.StockCode));
                            LogHelper.LogInfo(string.Format("{0}股票历史行情查询失败", we.StockCode), string.Format("RP1200-实时时间动量下单(文件导入)"));
                            errorLineNumber++;
                        }
                        
                    }
                    else
                    {
                        errorLineNumber++;
                        LogHelper.LogInfo(string.Format("{0}股票查询不到，无法导入", stockCode));
                    }
                }

                IsIdle = true;
                // The valid figure is the size of the whole TimeMomentumEntrustInfos collection
                // after the import.
                MessageBox.Info(string.Format("共导入{0}条有效记录,{1}条无效记录", TimeMomentumEntrustInfos.Count, errorLineNumber), "提示");
            }
        }
        #endregion

        #region 系统事件
        private async void OnQuoteMonitorMessageChanged(QuoteMonitorMessage msg)
        {
            // A quote error is handled first and sets _isQuoteError, which this handler never
            // clears, so later connected messages no longer trigger a refresh.
            if (msg.IsQuoteError)
            {
                _isQuoteError = true;
                RuningStatus();
                EntrustQryResponses.Add(new SwerveTradeMessage()
                {
                    InitTime = DateTime.Now.ToString("HH:mm:ss"),
                    Message = "行情异常"
                });
                return;
            }

            // A connected message only counts as a reconnect when quoting had already started;
            // otherwise it falls through and adds nothing.
            if (msg.IsQuoteConnected && !_isQuoteError && _hasQuoteStarted)
            {
                await RefreshPluginAsync();
                EntrustQryResponses.Add(new SwerveTradeMessage()
                {
                    InitTime = DateTime.Now.ToString("HH:mm:ss"),
                    Message = "行情重连成功"
                });
                return;
            }

            if (!msg.IsQuoteConnected)
            {
                RuningStatus();
                EntrustQryResponses.Add(new SwerveTradeMessage()
                {
                    InitTime = DateTime.Now.ToString("HH:mm:ss"),
                    Message = "行情断开连接"
                });
            }
        }
        #endregion
    }
}
