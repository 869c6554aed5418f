using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// The auto-import screen's own state and steps that its pieces use and no piece declares,
    /// written from their callers. Where a piece holds a member that does the same work, the
    /// callers were pointed at it instead (README, 019).
    /// </summary>
    public partial class BasketAutoImportViewModel
    {
        #region 字段

        /// <summary>Whether imported rows start checked (the import-mode setting InitParaTemplateInfo reads).</summary>
        private bool isImportChecked;
        /// <summary>Whether unconfirmable algorithm rows are refused (the hold setting InitParaTemplateInfo reads).</summary>
        private bool holdSingle;
        /// <summary>The monitor switch of the terminal configuration (InitParaTemplateInfo).</summary>
        private int monitorSwitch;
        /// <summary>Whether the export file is open.</summary>
        private bool isExportFileOpen;
        /// <summary>Whether a securities row needs the account's style-asset right (no piece sets it).</summary>
        private bool needStyleAssetRight;
        /// <summary>Whether the import info is exported and the cancelled orders resynced (no piece sets them).</summary>
        private bool isSaveTradeData;
        private int syncEntrustStatus;
        /// <summary>The last run switch of the window message.</summary>
        private int runRPA;
        /// <summary>Set once the exporter node logged in.</summary>
        private bool isExporterLoggedIn;

        /// <summary>The header of the export file (InitTitle) and the row FillExportInfo writes.</summary>
        private DataTable exportTable;
        /// <summary>The export file (InitExportFilePath).</summary>
        private string exportFilePath;
        /// <summary>The day the rows were last loaded or saved.</summary>
        private DateTime LastDate;
        /// <summary>The voucher types InitStockVoucher reads.</summary>
        private readonly List<string> voucherTypes = new List<string>();
        /// <summary>DecryptText's key and vector: no file gives them (own-name tokens; DecryptText decodes nothing).</summary>
        private readonly string VOBEMOsjtb = "VOBEMOsjtb";
        private readonly byte[] MBFEiujRLk = System.Text.Encoding.UTF8.GetBytes("MBFEiujRLk");
        /// <summary>The screen's part of the settings keys it saves its paths under (its own name).</summary>
        private readonly string viewId = nameof(BasketAutoImportViewModel);

        /// <summary>The menu entrust ways, each looked up once for its kind of account.</summary>
        private char stockEntrustWay;
        private char marginEntrustWay;
        private char optionApplyEntrustWay;
        private char futuEntrustWay;
        private char _opEntrustWay;
        private char _secuEntrustWay;
        private char _creditEntrustWay;
        private char _optionEntrustWay;
        private char _menuIEW;
        private char OpEntrustWay;

        /// <summary>
        /// Sent orders by fund account and order number: HK orders, margin, option and futures
        /// orders (the stock orders are in entrustInfoDictionary).
        /// </summary>
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> hkEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> marginEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> optionEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> futuEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();

        /// <summary>The sent bond orders whose status is checked, and the orders cancelled after a delay (ms).</summary>
        private readonly BlockingCollection<BasketImportEntrustInfo> _entrustCheckQueue = new BlockingCollection<BasketImportEntrustInfo>();
        private readonly BlockingCollection<Tuple<int, BasketImportEntrustInfo>> _delayedWithdrawQueue = new BlockingCollection<Tuple<int, BasketImportEntrustInfo>>();

        /// <summary>The planned stock-amount monitoring (StockAmountMonitoring): its times in ms.</summary>
        private Stopwatch queryDataStopwatch;
        private bool isStockAmountMonitoring;
        private long PlanStamp;
        private double PlanInterval;
        private int TimeExp;
        private int QueryDataInterval;

        #endregion

        #region 初始化

        /// <summary>The value of a switched-on special right, the rights the constructor reads are compared with.</summary>
        private void InitSecurityRight()
        {
            _securityRightStr = SpecialRightHelper.SignalGuid;
        }

        /// <summary>The swap account's strategy mapping and voucher types.</summary>
        private void InitPluginData()
        {
            InitReflectDictionary();
            InitStockVoucher();
        }

        private void InitAlgoBarTradeData()
        {
            algoBarTradeData = new AlgoBarTradeData(TradeMenuId);
        }

        /// <summary>The export file under the export path (its header first).</summary>
        private void InitErrorPath()
        {
            if (exportTable == null)
            {
                InitTitle();
            }
            InitExportFilePath();
        }

        /// <summary>Opening the screen loads it (EnableAll).</summary>
        private Task ReLoadAsync(bool isOpening)
        {
            if (isOpening)
            {
                EnableAll();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The screen's consumer loops: the queued orders (sent one at a time) on their own
        /// thread, and the order updates and errors on this one.
        /// </summary>
        private void HandleBasketAutoImportMessage()
        {
            Task.Run(() => HandleEntrustListCocurrent());
            ProcessEntrustData();
        }

        /// <summary>
        /// No piece of this version checks an inner trade number and no file shows the switch, so
        /// there is nothing to switch on.
        /// </summary>
        private void EnableCheckInnerTradeNo()
        {
        }

        #endregion

        #region 行处理

        /// <summary>
        /// Attaches a TWAP algorithm to a row, as another version's import (moved aside with BasketAutoImportViewModel.ImportFile.cs)
        /// builds it: between 09:30 and 15:00 unless the row's parameters name a start and end
        /// time ("开始时间…;结束时间…"), for the row's code, side and amount.
        /// </summary>
        private void InitBizAlgorithm(BasketImportEntrustInfo item)
        {
            var algorithm = new TWAPAlgorithm { AlgorithmId = Guid.NewGuid() };
            int beginTime = 93000;
            int endTime = 150000;
            if (!string.IsNullOrEmpty(item.ParamStr))
            {
                string[] strs = item.ParamStr.Split(';');
                if (strs.Length >= 2)
                {
                    if (strs[0].StartsWith("开始时间"))
                    {
                        beginTime = int.TryParse(Regex.Replace(strs[0], "[^0-9]", ""), out beginTime) ? beginTime : 93000;
                    }
                    if (strs[1].StartsWith("结束时间"))
                    {
                        endTime = int.TryParse(Regex.Replace(strs[1], "[^0-9]", ""), out endTime) ? endTime : 150000;
                    }
                }
            }
            algorithm.Parameter = new TWAPAlgorithmParameter
            {
                BeginTime = beginTime,
                EndTime = endTime,
                EntrustInterval = 5,
                Handicap = Handicap.LastPrice,
                MaxEntrustAmount = 500000,
                PriceOffset = 0,
                SliceTimeStep = 60,
                WithdrawTime = 30,
            };
            algorithm.PlanAmount = (int)item.EntrustAmount;
            algorithm.RemainAmount = (int)item.EntrustAmount;
            algorithm.EntrustBS = item.EntrustBS;
            algorithm.ExchangeType = item.ExchangeType;
            algorithm.StockCode = item.ComponentCode;
            algorithm.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType);
            item.AlgoInfo = algorithm;
            item.AlgoEntrustNoList = new HashSet<string>();
            item.AlgorithmId = algorithm.AlgorithmId.ToString();
        }

        /// <summary>A TWAP row's algorithm is joined to the screen and started.</summary>
        private void TwapEntrustStocks(BasketImportEntrustInfo b)
        {
            StartAlgorithmEntrust(b);
            AddBasketWeights(b);
        }

        /// <summary>A read or checked row gets its ATP price and its texts.</summary>
        private void CompleteBasketEntrust(BasketImportEntrustInfo b)
        {
            GenerateProfessionalInfo(b);
            QryOultRuleText(b);
        }

        /// <summary>Fast entrust: the file's rows are listed and sent at once, grouped as the one-click send groups them.</summary>
        private void storageToDataBase(List<BasketImportEntrustInfo> rows)
        {
            Execute.OnUIThread(() => rows.ForEach(AddBasketComponentInfo));
            EntrustRelatePlugin(rows);
        }

        /// <summary>One row sent on its own.</summary>
        private void DealSingleEntrust(BasketImportEntrustInfo b)
        {
            DealEntrusts(new List<BasketImportEntrustInfo> { b });
        }

        private bool IsSwap(BasketImportEntrustInfo b)
        {
            return b.UserType == UserType.Swap;
        }

        private bool IsOptContractExist(BasketImportEntrustInfo b, User user)
        {
            return user is OptionUser optionUser && optionUser.TradeData.AllOptionCodeDic.ContainsKey(b.ComponentCode);
        }

        /// <summary>A pledge into the credit account: frozen in the securities account, then committed (DoSur's buy side).</summary>
        private void CreditPledgeInEntrust(BasketImportEntrustInfo b, User user)
        {
            b.EntrustBS = '1';
            DoSur(b, user);
        }

        /// <summary>A pledge out of the credit account: committed back without a freeze (DoSur's other side).</summary>
        private void CreditPledgeOutEntrust(BasketImportEntrustInfo b, User user)
        {
            b.EntrustBS = '2';
            DoSur(b, user);
        }

        /// <summary>The price text taken from the quote number.</summary>
        private string FormatSecuPrice(string secuPrice)
        {
            return secuPrice.Trim();
        }

        /// <summary>A collateral-return row keeps its earlier error text in its remark before the next one is set.</summary>
        private void ReportCrdCollRetErrInfo(BasketImportEntrustInfo b)
        {
            if (!string.IsNullOrEmpty(b.EntrustErrInfo))
            {
                b.Remark = string.IsNullOrEmpty(b.Remark) ? b.EntrustErrInfo : b.Remark + ";" + b.EntrustErrInfo;
            }
        }

        private void CallWithOverride(Action action)
        {
            action();
        }

        /// <summary>An updated row goes to the export queue, as the other order paths' rows do.</summary>
        private void UpdateProcess(BasketImportEntrustInfo b, bool isFinished)
        {
            _resultEntrustBlockEntr.Add(b);
        }

        /// <summary>Every listed row is written to the export file.</summary>
        private void ExportBasketComponentInfo()
        {
            foreach (var b in BasketComponentInfos.ToList())
            {
                _resultEntrustBlockEntr.Add(b);
            }
        }

        /// <summary>The loaded TWAP rows of this account get their algorithms back.</summary>
        private void AddQueryAlgorithms()
        {
            foreach (var b in BasketComponentInfos.Where(b => b.AlgoInfo != null && IsAccountAlgorithmEntrust(b)).ToList())
            {
                StartAlgorithmEntrust(b);
            }
        }

        /// <summary>The loaded rows of this account that were imported and not sent go back to the send list.</summary>
        private void AddQueryCondition()
        {
            lock (oneTimeObjLock)
            {
                basketEntrustListImport.AddRange(BasketComponentInfos.Where(IsAccountManualEntrust).Except(basketEntrustListImport).ToList());
            }
        }

        /// <summary>A swap row's amount is checked against the local maximum before it is sent.</summary>
        private Task<Tuple<bool, string>> EntrustInfoCheckData(BasketImportEntrustInfo b, SwapUser swapUser)
        {
            return Task.FromResult(CheckLocalMaxEntrustAmount(b, swapUser)
                ? Tuple.Create(true, "")
                : Tuple.Create(false, EntrustAmountErrorText));
        }

        /// <summary>Every row's fund account is one of the swap account's contracts.</summary>
        private bool IsFundAccountValid(List<BasketImportEntrustInfo> infos)
        {
            return infos.All(info => SwapUser.TradeData.ContractInfos.Any(s => s.ContractId == info.FundAccount));
        }

        /// <summary>The bond inquiry's reply is shown in the screen's log.</summary>
        private void LogBondInquiryReply(string title, Reply<BondInquiryEntrustResponse> reply)
        {
            WriteLogData(title + reply.Response?.EntrustNo);
        }

        private Task DelayAsync(int milliseconds)
        {
            return Task.Delay(milliseconds);
        }

        #endregion

        #region 配置

        /// <summary>The config file of the portfolio upload service and its items (own names; the file is named in its own message).</summary>
        protected const string MODULE_KEY = "StockPlugin.xml";
        protected const string STOCK_BASKET_UPLOAD_PATH = "STOCK_BASKET_UPLOAD_PATH";
        protected const string STOCK_BASKET_IMPORT_PATH = "STOCK_BASKET_IMPORT_PATH";
        protected const string STOCK_BASKET_LICENSE_KEY = "STOCK_BASKET_LICENSE_KEY";

        #endregion
    }
}
