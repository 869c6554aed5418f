/*
 * Each entrust record is written as one CSV line to the export stream, and the view's import
 * settings are loaded from and saved to the user and terminal configuration. FillExportInfo uses
 * GetEntrustBsValue for one column of the row. GenerateProfessionalInfo fills an entrust price
 * either from the quote number or from live quotes. IsOptionPurchase and checkStockCodes run
 * simple checks on entrust records. InitParaTemplateInfo reads the settings back under a key built
 * from the client id and view id.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.License;


namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillExportInfo(BasketImportEntrustInfo b)
        {
            // The table is used as a one-row scratch buffer, so it is cleared first and the CSV
            // loop below reads only Rows[0].
            exportTable.Rows.Clear();
            // The values must stay in the same order and count as exportTable's columns, because
            // Rows.Add maps them by position. Zero enum-like codes become "" so unset fields
            // export as blanks. In both error texts, commas become semicolons and line breaks are
            // removed, for example "a,b\r\nc" becomes "a;bc".
            exportTable.Rows.Add(new object[]
                                      {
                                            b.QuoteNo,
                                            b.FundAccount,
                                            b.EntrustNo,
                                            b.AlgorithmId,
                                            b.EntrustDate == 0 ? Int32.Parse(DateTime.Now.ToString("yyyyMMdd")) : b.EntrustDate, //委托日期
                                            b.EntrustTime,
                                            b.EntrustStatus == 0 ? "" : b.EntrustStatus.ToString(),
                                            b.EntrustProp,
                                            Math.Round(b.EntrustPrice, 4),
                                            b.EntrustAmount,
                                            b.OrderAmount,
                                            b.Progress,
                                            b.ExchangeType,
                                            GetEntrustBsValue(b),
                                            b.EntrustOC == 0 ? "" : b.EntrustOC.ToString(),
                                            b.ComponentCode,
                                            Math.Round(b.BusinessPrice, 4),
                                            b.BusinessAmount,
                                            b.BusinessBalance,
                                            b.CreateTime,
                                            b.OrderTime,
                                            DateTime.Now.ToString("HH:mm:ss:fff"),
                                            b.WithdrawAmount,
                                            b.CoveredFlag == 0 ? "" : b.CoveredFlag.ToString(),
                                            b.MaxPriceLevel,
                                            b.EntrustErrInfo?.Replace(',', ';').Replace("\r\n", "").Replace("\n", ""),
                                            b.HedgeType == 0 ? "" : b.HedgeType.ToString(),
                                            b.FexMinVolume,
                                            b.AssetProp == 0 ? "" : b.AssetProp.ToString(),
                                            string.IsNullOrEmpty(b.WithdrawErrorInfo) ? "" : "Withdraw:"+b.WithdrawErrorInfo.Replace(',', ';').Replace("\r\n", "").Replace("\n", ""),
                                            b.AlgoIncompleteAmount,
                                            b.SchemeInsCode,
                                      });
            // The CSV line is built by hand: each cell is turned into a string, stray newlines are
            // marked with the Unicode replacement character, and the cell is quoted if it still
            // holds a comma, a quote or a carriage return.
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < exportTable.Columns.Count; i++)
            {
                var str = exportTable.Rows[0][i].ToString();
                str = str.Replace('\n', '\uFFFD');
                if (str.Contains(',') || str.Contains('"') || str.Contains('\r') || str.Contains('\n'))
                {
                    str = string.Format("\"{0}\"", str);
                }
                sb.Append(str);

                // A separator goes only between cells, so N columns give N-1 commas and no
                // trailing comma.
                if (i < exportTable.Columns.Count - 1)
                {
                    sb.Append(',');
                }
            }
            // One line is written per call and the file is flushed right away, so each record
            // reaches the file as soon as it is processed.
            ExportStreamWriter.WriteLine(sb);
            ExportFileStream.Flush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEntrustBsValue(BasketImportEntrustInfo b)
        {
            // For algorithmic orders the direction comes from the separate EntrustBS field, and a
            // zero value exports as blank. Any other direction exports as the enum's integer
            // value.
            if (b.EntrustBs == EntrustBsEnum.Algo)
            {
                if (b.EntrustBS != 0)
                {
                    return b.EntrustBS.ToString();
                }
                return "";
            }
            return ((Int32)b.EntrustBs).ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void InitParaTemplateInfo()
        {
            // Terminal config 1004 chooses between automatic batch running and manual mode. It
            // decides whether monitoring and confirmation come from fixed values or from saved
            // settings.
            this.IsAutoRunMode = TradeHelper.GetTerminalConfig(1004);

            //遵循特殊情况原则, 如果是批量程序自动运行情况, 则默认需要启动看盘文件;
            if (this.IsAutoRunMode)
            {
                this.IsMonitorFile = true;

                //程序自动运行时,无需二次确认,直接审核即可
                this.needConfirmEntrust = false;
            }
            else
            {
                this.IsMonitorFile = SettingService.Read<bool>("BasketImport_IsMonitorFile");

                //手工模式可以设置二次确认委托,避免误操作情况出现.
                this.needConfirmEntrust = SettingService.Read<bool>("BasketImport_NeedConfirmEntrust");
            }
            //导入模式
            this.isImportChecked = SettingService.Read<bool>("BasketImport_useSwapinterfaceToUpload");
            //篮子单追单
            this.holdSingle = SettingService.Read<bool>("BasketImport_HoldSingel");


            // The per-view key has the form "{ClientId}_{viewId}_", so each client and view keeps
            // its own paths and flags.
            string keyName = string.Format("{0}_{1}_", base.SecuUser.ClientId, viewId);
            var conf = base.Global.UserConfig;
            this.monitorSwitch = TradeHelper.GetTerminalConfigInt(1007);
            this.EnableCheckInnerTradeNo();


            // Paths and flags are read only if an item already exists under this key. Otherwise
            // everything falls back to empty paths with auto-run off.
            var configItem = conf.GetItem(keyName);
            if (configItem != null)
            {
                this.BasketFilePath = ConfigHelper.Read<string>(keyName, "BasketFilePath", "", false);
                this.FileExportPath = ConfigHelper.Read<string>(keyName, "BasketFileExportFolder", "", false);
                this.IsClearData = ConfigHelper.Read<bool>(keyName, "IsClearData", true, false);

                // A false return from CreateDirectory is only logged, and loading goes on with the
                // configured path unchanged.
                if (!string.IsNullOrEmpty(this.BasketFilePath))
                {
                    if (!CreateDirectory(this.BasketFilePath))
                    {
                        LogHelper.LogInfo("看盘文件夹不存在，创建", "读取[导入模式开关]时，发现目录不存在！");
                    }
                }

                if (!string.IsNullOrEmpty(this.FileExportPath))
                {
                    if (!CreateDirectory(this.FileExportPath))
                    {
                        LogHelper.LogInfo("导出文件夹不存在，创建", "读取[导入模式开关]时，发现目录不存在！");
                    }
                }


                // Auto-run needs both a monitor folder and an export folder. If either is empty it
                // stays off, whatever value is stored.
                if (string.IsNullOrEmpty(this.BasketFilePath) || string.IsNullOrEmpty(this.FileExportPath))
                {
                    this.IsAutoRun = false;
                }
                else
                {
                    this.IsAutoRun = ConfigHelper.Read<bool>(keyName, "IsAutoRun", false, false);
                }
                // Outside automatic mode, auto-run is forced off even if it was read as true
                // above. FastEntrust is loaded only in automatic mode and otherwise keeps its
                // current value.
                if (this.IsAutoRunMode)
                {
                    this.FastEntrust = ConfigHelper.Read<bool>(keyName, "FastEntrust", false, false);
                }
                else
                {
                    this.IsAutoRun = false;
                }

            }
            else
            {
                this.BasketFilePath = "";
                this.FileExportPath = "";
                this.IsAutoRun = false;
            }

            this.registeFlag = SettingService.Read<bool>("Setting_IgnoreRegister") ? '1' : '0';
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SaveUserPara()
        {

            var conf = base.Global.UserConfig;
            // Booleans are stored as "True" or "False" text through ToString.
            var keyName = string.Format("{0}_{1}_/", base.SecuUser.ClientId, viewId);

            // Each value is stored under the shared key, as an item of its own name.
            conf.SetItem(keyName + "IsAutoRun", this.IsAutoRun.ToString());
            conf.SetItem(keyName + "BasketFilePath", this.BasketFilePath);
            conf.SetItem(keyName + "BasketFileExportFolder", this.FileExportPath);

            conf.SetItem(keyName + "FastEntrust", this.FastEntrust.ToString());
            conf.SetItem(keyName + "IsClearData", this.IsClearData.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateProfessionalInfo(BasketImportEntrustInfo b)
        {

            // Only ATP algorithm orders get a price here. All other orders keep their entrust
            // price.
            if (b.AlgoType == AlgoTypeEnum.ATP )
            {
                String secuPrice = "";
                // The price text is whatever follows the first 21 characters of the quote number.
                // For example, a 25-character quote number gives its last 4 characters, and
                // exactly 21 characters gives an empty string.
                if (b.QuoteNo.Length >= 21)
                {
                    secuPrice = b.QuoteNo.Substring(21);
                }

                decimal p;
                // If the quote-number text does not parse after formatting, the price falls back
                // to the live quote: Buy1 when EntrustBS is '1', Sell1 otherwise.
                if (Decimal.TryParse(FormatSecuPrice(secuPrice), out p))
                {
                    b.EntrustPrice = p;
                }
                else
                {
                    if (b.EntrustBS == '1')
                    {
                        b.EntrustPrice = (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy1);
                    }
                    else
                    {
                        b.EntrustPrice = (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell1);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsOptionPurchase(BasketImportEntrustInfo b)
        {
            // The range check is inclusive at both ends, so values 87 through 91 match and 86 or
            // 92 do not.
            if ((int)b.EntrustBs >= 87 && (int)b.EntrustBs <= 91)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkStockCodes(List<BasketImportEntrustInfo> infos)
        {
            // Each component code must match some contract id in the swap user's contract list.
            // The method returns false at the first miss, and it returns true for an empty list.
            foreach (var info in infos)
            {
                if (!base.SwapUser.TradeData.ContractInfos.Any(x => x.ContractId == info.ComponentCode))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
