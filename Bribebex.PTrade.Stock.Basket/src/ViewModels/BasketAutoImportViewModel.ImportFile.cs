using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Controls;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using System.Text.RegularExpressions;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region ""

        /// <summary>
        /// 交易放
        /// </summary>
        private SecuUser secuUser;
        /// <summary>
        /// Account whose Api and ReportClient every query, batch request and report in this file
        /// goes through; it must be set before ImportFile or an event handler runs.
        /// </summary>
        public SecuUser SecuUser
        {
            get
            {
                return this.secuUser;
            }
            set
            {
                this.secuUser = value;
                NotifyOfPropertyChange("SecuUser");
            }
        }

        /// <summary>
        /// Taken once in InitData; it is part of each file's duplicate key, is the EntrustDate of
        /// every batch request, and decides 当日 versus 跨日 when compared with DeadLine.
        /// </summary>
        private DateTime entrustDate;

        /// <summary>
        /// Duplicate keys of files already imported; InitData replaces it with an empty set, so
        /// files imported before that can be imported again.
        /// </summary>
        private HashSet<string> importedFiles;

        /// <summary>
        /// 显示篮子清单记录
        /// </summary>
        private ObservableCollection<BasketImportEntrustInfo> entrustInfos;
        public ObservableCollection<BasketImportEntrustInfo> EntrustInfos
        {
            get
            {
                return this.entrustInfos;
            }
            set
            {
                this.entrustInfos = value;
                NotifyOfPropertyChange("EntrustInfos");
            }
        }

        /// <summary>
        /// 柜台换码记录
        /// </summary>
        private List<SwapCodeQryResponse> swapCodeInfos;

        #region 配置参数
        private string basketFilePath;

        private string fileExportPath;

        private bool isAutoRun;

        private bool isDirectionEntrust;
        /// <summary>
        /// 是否自动委托
        /// </summary>
        public bool IsDirectionEntrust
        {
            get
            {
                return this.isDirectionEntrust;
            }
            set
            {
                this.isDirectionEntrust = value;
                NotifyOfPropertyChange("IsDirectionEntrust");
            }
        }

        /// <summary>
        /// Defaults to the date this instance is built, in yyyyMMdd; ImportFile parses it with
        /// exactly that format, so a configured value in any other format makes batch building
        /// throw.
        /// </summary>
        private string deadLine = DateTime.Now.ToString("yyyyMMdd");
        public string DeadLine
        {
            get
            {
                return this.deadLine;
            }
            set
            {
                this.deadLine = value;
                NotifyOfPropertyChange("DeadLine");
            }
        }
        #endregion

        /// <summary>
        /// When true, MaintainExchangeType tries to convert exchange types listed in bourseArr to
        /// one that the counter reports.
        /// </summary>
        private bool isTransSwapExchangeType = false;

        #endregion

        #region "" HKex香港交易所
        /// <summary>
        /// Exchange types that MaintainExchangeType treats as candidates for conversion; a type
        /// outside this array is left as it is.
        /// </summary>
        private string[] bourseArr = { "0S", "XA", "XQ", "XH", "XO", "HK", "XD", "XR", "XI", "XN", "XS", "XB", "XX", "XL", "OX", "U2" };
        #endregion

        #region "" 交易所类型转换
        /// <summary>
        /// Maps an imported exchange type to the exchange types a counter record may carry for the
        /// same security. MaintainExchangeType accepts the first record whose type is in the list,
        /// so the order of the records decides, not the order here; for example a key of XHKG
        /// accepts a record on S_CONNECT.
        /// </summary>
        private Dictionary<string, List<string>> exchangeTypeMap = new Dictionary<string, List<string>>()
        {
            // XSHG
            { "XSHG", new List<string>(){ "XSHG", "XSHG2" } },

            // XSHE
            { "XSHE", new List<string>(){ "XSHE", "XSHE2" } },

            // XHKG
            { "XHKG", new List<string>(){ "XHKG", "XHKG2", "S_CONNECT", "H_CONNECT" } },

            // US
            { "US", new List<string>(){ "NASDAQ", "NYSE", "AMEX" } },

            // NYSE
            { "NYSE", new List<string>(){ "NYSE", "NASDAQ", "AMEX" } },

            // XOSS
            { "XOSS", new List<string>(){ "XOSS", "XMSC" } },

            // XOSM
            { "XOSM", new List<string>(){ "XOSM", "XMSC" } },

            // XOST
            { "XOST", new List<string>(){ "XOST", "XMSC" } },

            // XSSC
            { "XSSC", new List<string>(){ "XSSC", "XMSC" } },
        };

        #endregion

        #region ""
        /// <summary>
        /// F1 and F4 call their actions without awaiting them and report the key as handled; every
        /// other key goes to the base plugin, whose result is returned.
        /// </summary>
        protected override async Task<bool> OnShortcut(IShortcut shortcut)
        {
            bool isHandled = false;
            switch (shortcut.Key)
            {
                case "F1": OnManualImport(); isHandled = true; break;
                case "F4": OnEntrust(); isHandled = true; break;
                default: isHandled = await base.OnShortcut(shortcut); break;
            }
            return isHandled;
        }
        #endregion

        #region ""
        /// <summary>
        /// 初始化配置
        /// </summary>
        private void InitConfiguration()
        {
            // Paths and flags come from the shared configuration, with Check turning a key into
            // the bool each flag stores.
            this.BasketFilePath = Configuration.Instance["Stock.Basket.BasketFilePath"];
            this.FileExportPath = Configuration.Instance["Stock.Basket.FileExportPath"];
            this.IsAutoRun = Configuration.Instance.Check("Stock.Basket.IsAutoRun");
            this.IsDirectionEntrust = Configuration.Instance.Check("Stock.Basket.IsDirectionEntrust");
            this.IsTransSwapExchangeType = Configuration.Instance.Check("Stock.Basket.IsTransSwapExchangeType");
            // A missing DeadLine key keeps the default of today's date.
            this.DeadLine = Configuration.Instance["Stock.Basket.DeadLine"] == null ? this.DeadLine : Configuration.Instance["Stock.Basket.DeadLine"];

            // Each call adds another subscription, so calling this twice would make every client
            // event run the handler twice.
            ClientEvent.Instance.OnEvent += Instance_OnEvent;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // Fixing the date here means a session that runs past midnight keeps the old entrust
            // date until InitData runs again.
            this.entrustDate = DateTime.Now;
            this.importedFiles = new HashSet<string>();
        }

        /// <summary>
        /// 导入文件
        /// </summary>
        /// <param name="basketFilePath"></param>
        private async Task ImportFile(string basketFilePath)
        {
            string logHead = "导入:";
            string fileName = Path.GetFileName(basketFilePath);
            try
            {
                // 检查导入文件是否存在
                if (!File.Exists(basketFilePath))
                {
                    await OutputLogs(string.Format("{0}文件[{1}]不存在！", logHead, basketFilePath), LoggerLevel.Error);
                    return;
                }

                // 判断导入文件是否重复导入
                string fileKey = string.Format("{0}-{1}-{2}", fileName, File.GetLastWriteTimeUtc(basketFilePath).Ticks, entrustDate.ToString("yyyyMMdd"));
                // The key joins the file name, its last write time in UTC ticks and the entrust
                // date, so an unchanged file is refused while a rewritten copy with a new write
                // time is accepted. The key is added before parsing, so a file that turns out
                // empty or fails later still counts as imported until it changes.
                if (importedFiles.Contains(fileKey))
                {
                    await OutputLogs(string.Format("{0}文件[{1}]重复导入！", logHead, basketFilePath), LoggerLevel.Error);
                    return;
                }
                importedFiles.Add(fileKey);

                // 1.解析导入文件
                List<BasketImportEntrustInfo> components = ImportFileHelper.Parse(basketFilePath, false);
                // An empty file stops here, but its key stays in importedFiles.
                if (components.Count == 0)
                {
                    await OutputLogs(string.Format("{0}文件[{1}]没有记录！", logHead, basketFilePath), LoggerLevel.Warn);
                    return;
                }

                // 获取交易账号信息
                List<AmAssetQryResponse> assets = new List<AmAssetQryResponse>();
                // Grouping by FundAccount lists each account once in the log, and the same
                // grouping drives one query per account below.
                await OutputLogs(string.Format("导入文件包含{0}的交易账户，正在查询信息……", string.Join(",", components.GroupBy(c => c.FundAccount).Select(c => c.Key))));

                // All account queries start at once, and each continuation appends to the one
                // shared list; an error response or empty result adds nothing, so that account's
                // components take the not-found path below.
                var tasks = components.GroupBy(c => c.FundAccount).Select(async c =>
                {
                    var response = await SecuUser.Api.AmAssetQry(new AmAssetQryRequest(SecuUser) { AcctType = "0", FundAccount = c.Key, });
                    if (!response.HasError && response.Result.Count > 0)
                        assets.AddRange(response.Result);
                });

                // An exception from any query surfaces here and ends the import through the outer
                // catch before any component is added.
                await Task.WhenAll(tasks);

                foreach (var item in components)
                {
                    // Components whose account came back from the query fall through to the asset
                    // lookup after this if. The if always continues, so temp below is never null.
                    if (!assets.Exists(e => e.AccountCode == item.FundAccount))
                    {
                        // A component without an asset account is checked for a swap contract. If
                        // that marks it as a swap it goes through the swap contract change and is
                        // not added to EntrustInfos by this loop; otherwise it is added as failed
                        // with the reason shown.
                        await UtilServices.SwapContract(SecuUser, item);
                        if (item.IsSwap)
                        {
                            item.SwapContract = item.ContractId;
                            await UtilServices.SwapContractChange(SecuUser, item);
                            continue;
                        }
                        item.DealFlag = DealFlag.Failed;
                        item.EntrustErrInfo = "没有录入账户且查询不到该账户归属换约关系";
                        EntrustInfos.Add(item);
                        continue;
                    }
                    var temp = assets.FirstOrDefault(e => e.AccountCode == item.FundAccount);
                    // AccountType must name a UserType member; otherwise Enum.Parse throws and the
                    // outer catch stops the import, leaving the components added so far in the
                    // list.
                    item.UserType = (UserType)Enum.Parse(typeof(UserType), temp.AccountType);
                    item.BatchNum = temp.BatchNum;
                    EntrustInfos.Add(item);
                }

                // EntrustInfos is not cleared by this method, so this count and every step after
                // it also cover entries left from earlier imports.
                if (EntrustInfos.Count == 0)
                {
                    await OutputLogs(string.Format("{0}文件[{1}]没有匹配账户存在！", logHead, basketFilePath), LoggerLevel.Warn);
                    return;
                }

                // Builds one batch request for each batch number among stock entries, named after
                // the group's first task and totalling its entries; three entries of one batch
                // with amounts 100, 200 and 300 give SecurityCount 3 and TotalAmount 600. The
                // query is lazy, so DeadLine is parsed by the foreach header below, outside the
                // inner try, and a parse error reaches the outer catch.
                var requests = EntrustInfos.Where(e => e.UserType == UserType.Stock).GroupBy(c => c.BatchNum).Select(c => new InputBasketBatchRequest(SecuUser)
                {
                    BatchNumber = c.Key,
                    BasketName = c.First().TaskName,
                    DealLine = DateTime.ParseExact(DeadLine, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture) == entrustDate.Date ? "当日" : "跨日",
                    EntrustDate = entrustDate,
                    SecurityCount = c.Count(),
                    TotalAmount = c.Sum(d => d.EntrustAmount),
                });

                foreach (var item in requests)
                {
                    // Each batch is tried on its own, so an error response or exception for one
                    // batch is logged and the remaining batches are still sent.
                    try
                    {
                        var response = await SecuUser.Api.InputBasketBatch(item);
                        if (response.HasError)
                        {
                            await OutputLogs(string.Format("批次录入-批次号:{0},错误消息:{1}", item.BatchNumber, response.ErrorInfo), LoggerLevel.Warn);
                        }
                        else
                        {
                            // A successful response is written straight to Logger with the batch
                            // number, the response and its deal time.
                            Logger.Write(string.Format("BatchNum={0} Response={1},DealTime={2}", item.BatchNumber, response.Response, response.Response.DealTime), "", LoggerLevel.Error, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        await OutputLogs(string.Format("批次录入-批次号:{0},错误消息:{1}", item.BatchNumber, ex.Message), LoggerLevel.Error);
                    }
                }

                // Only stock entries still flagged "0" get an algorithm. InitAlgorithm is async
                // void and not awaited, so this loop does not wait for its stock-info queries, and
                // exceptions it raises after its first await never reach the catch below.
                foreach (var item in EntrustInfos.Where(e => e.DealFlag == "0" && e.UserType == UserType.Stock))
                {
                    InitAlgorithm(item);
                }
            }
            catch (Exception ex)
            {
                await OutputLogs(string.Format("导入文件过程-文件名:{0},错误消息:{1}", fileName, ex.Message), LoggerLevel.Error);
            }
        }

        /// <summary>
        /// 构造并初始化TWAP算法
        /// </summary>
        /// <param name="info"></param>
        private async void InitAlgorithm(BasketImportEntrustInfo info)
        {
            // In test run mode the entry is marked failed with a message and no algorithm is
            // built.
            if (base.Global.RunMode == RunMode.Test)
            {
                info.DealFlag = DealFlag.Failed;
                info.EntrustErrInfo = "测试数据无法下达委托";
                return;
            }

            // 构造TWAP算法
            info.AlgoInfo = new TWAPAlgorithm();
            // Fresh set for the entrust numbers that AlgoInfo_AlgorithmOrderCreated collects for
            // this entry.
            info.AlgoEntrustNoList = new HashSet<string>();
            var algorithm = (Bribebex.PTrade.Algorithm.Algorithm)info.AlgoInfo;

            // Defaults used when ParamStr supplies no readable begin or end time.
            int beginTime = 93000;
            int endTime = 150000;
            if (!string.IsNullOrEmpty(info.ParamStr))
            {
                // ParamStr needs at least two parts split by semicolons, the first starting with
                // 开始时间 and the second with 结束时间; parts in other positions are ignored. Every
                // non-digit is stripped before parsing, so 开始时间:10:00:00 becomes 100000.
                string[] strs = info.ParamStr.Split(';');
                if (strs.Length >= 2)
                {
                    if (strs[0].StartsWith("开始时间"))
                    {
                        // TryParse writes 0 into beginTime on failure, so the ternary restores the
                        // default; a part with no digits parses an empty string and gets 93000.
                        beginTime = Int32.TryParse(Regex.Replace(strs[0], "[^0-9]", ""), out beginTime) ? beginTime : 93000;
                    }

                    if (strs[1].StartsWith("结束时间"))
                    {
                        // Same fallback as the begin time, restoring 150000 when no number can be
                        // read.
                        endTime = Int32.TryParse(Regex.Replace(strs[1], "[^0-9]", ""), out endTime) ? endTime : 150000;
                    }
                }
            }
            // Interval, slice, withdraw time, amount cap and price offset are fixed; only the
            // times and Handicap depend on the entry, with Five when EntrustBS is '1' and Zero
            // otherwise.
            algorithm.Parameter = new TWAPAlgorithmParameter()
            {
                BeginTime = beginTime,
                EndTime = endTime,
                EntrustInterval = 5,
                Handicap = info.EntrustBS == '1' ? Handicap.Five : Handicap.Zero,
                MaxEntrustAmount = 500000,
                PriceOffset = 0,
                SliceTimeStep = 60,
                WithdrawTime = 30,
            };

            // Planned and remaining amount both start at the full entrust amount.
            algorithm.PlanAmount = (int)info.EntrustAmount;
            algorithm.RemainAmount = (int)info.EntrustAmount;
            algorithm.AlgorithmType = AlgorithmType.TWAP;
            algorithm.EntrustBS = info.EntrustBS;
            algorithm.ExchangeType = info.ExchangeType;
            algorithm.StockCode = info.ComponentCode;
            // The id is copied onto the entry as text; the handlers in this file match entries
            // through the AlgorithmId on AlgoInfo itself.
            info.AlgorithmId = algorithm.AlgorithmId.ToString();
            algorithm.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(info.ExchangeType);

            var request = new InputConfirmRequest(SecuUser)
            {
                ExchangeType = info.ExchangeType,
                StockCode = info.ComponentCode,
                EntrustProp = "0",
            };

            var response = await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
            // On an error response the entry keeps its DealFlag and takes the message, and the
            // algorithm gets no handlers and is never initialized.
            if (response.HasError)
            {
                // InputConfirm错误
                info.EntrustErrInfo = response.ErrorInfo;
                return;
            }

            // StockType is the one algorithm setting taken from the stock-info response.
            algorithm.StockType = response.Response.StockType;

            // 订阅Algo事件
            algorithm.AlgorithmOrderCreated += new AlgorithmOrderCreatedEventHandler(AlgoInfo_AlgorithmOrderCreated);
            algorithm.AlgorithmProgressChanged += new AlgorithmProgressChangedEventHandler(AlgoInfo_AlgorithmProgressChanged);

            // Init Algo
            algorithm.Init();
        }

        /// <summary>
        /// 维护单子-股票交易所类型
        /// </summary>
        /// <param name="info"></param>
        /// <param name="swapUser"></param>
        private async Task<Tuple<bool, string>> MaintainExchangeType(BasketImportEntrustInfo info, SwapUser swapUser)
        {
            // 匹配完整证券代码
            if (this.isMatchFullCode)
            {
                // With full-code matching on, an XHKG code of five or more characters loses its
                // first character, so 00700 becomes 0700. The first entry in fullCodes that starts
                // with the code plus a dot then replaces it; with no match the code stays as it
                // was.
                if (info.ExchangeType.Equals("XHKG") && info.ComponentCode.Length >= 5)
                {
                    info.ComponentCode = info.ComponentCode.Substring(1);
                }
                string codePrefix = string.Concat(info.ComponentCode, ".");
                foreach (string code in this.fullCodes)
                {
                    if (code.StartsWith(codePrefix))
                    {
                        info.ComponentCode = code;
                        break;
                    }
                }
            }

            // Success with an empty message is what callers get when no conversion applies.
            Tuple<bool, string> result = Tuple.Create(true, "");
            // Conversion runs only when enabled and the exchange type is in bourseArr; such a type
            // with no key in exchangeTypeMap returns failure with the not-supported message.
            if (this.IsTransSwapExchangeType && bourseArr.ToList().Contains(info.ExchangeType))
            {
                List<string> exchangeTypes;
                if (exchangeTypeMap.TryGetValue(info.ExchangeType, out exchangeTypes))
                {
                    // Starts as a failure, so finding no acceptable record returns the no-match
                    // message.
                    result = Tuple.Create(false, "柜台换码记录中没有匹配的交易所类型");

                    // 先从已缓存的柜台换码记录中查找
                    List<SwapCodeQryResponse> codeInfos = SwapCodeInfos.Where(e => e.SecurityCode == info.ComponentCode).ToList();
                    // Records are sought in three places in turn: the cache, then the swap user's
                    // trade data appended to the cache whole, then a counter query for this code
                    // whose results are cached too. A failed query leaves the list empty.
                    if (codeInfos.Count == 0)
                    {
                        if (swapUser.TradeData.CodeInfos.Count > 0)
                        {
                            SwapCodeInfos.AddRange(swapUser.TradeData.CodeInfos);
                            codeInfos = SwapCodeInfos.Where(e => e.SecurityCode == info.ComponentCode).ToList();
                        }

                        // 向柜台查询换码记录
                        if (codeInfos.Count == 0)
                        {
                            var response = await swapUser.Api.SwapCodeQry(new SwapCodeQryRequest(swapUser) { SecurityCode = info.ComponentCode });
                            if (!response.HasError)
                            {
                                codeInfos.AddRange(response.Result);
                                SwapCodeInfos.AddRange(codeInfos);
                            }
                        }
                    }

                    // The first record whose exchange type is accepted for this key sets the
                    // entry's exchange type and turns the result into success.
                    foreach (var codeInfo in codeInfos)
                    {
                        if (exchangeTypes.Contains(codeInfo.ExchangeType))
                        {
                            info.ExchangeType = codeInfo.ExchangeType;
                            result = Tuple.Create(true, "");
                            break;
                        }
                    }
                }
                else
                {
                    result = Tuple.Create(false, "不支持转换的交易所类型");
                }
            }

            return result;
        }
        #endregion

        #region ""
        /// <summary>
        /// 接收从主界面发来的事件
        /// </summary>
        /// <param name="e"></param>
        private async void Instance_OnEvent(ClientEvent.ClientEventArgs e)
        {
            // Branches are tried in order, the exact tag matches before the Contains checks, so an
            // event is handled only by the first branch it fits.
            string logHead = "AbleEventHandler:";

            // AlgoId
            string algoId;

            if (e.EventTag == "SaveAllBasketSucction")
            {
                // 收到全部篮子更新后，批量刷新浏览数据
                OnAutoImport();

                // After OnAutoImport is called, the end of the whole basket save is reported
                // through SecuUser's report client.
                await this.SecuUser.ReportClient.ReportRequestAsync(Bribebex.PBOXFAST.Infrastructure.Protocol.REPORT_BASKET_ALLEND, null);
            }
            else if ((new[] { "AlgoBasketEntrust-D-OK", "AlgoBasketEntrust-V-OK" }).Contains(e.EventTag))
            {
                await OutputLogs(string.Format("{0}接收:{1}", logHead, e.EventTag), LoggerLevel.Warn);

                // TWAP算法信息
                if (e.Argument is Bribebex.PBOXFAST.Infrastructure.AlgoReport)
                {
                    // The report's AlgoID is compared as text with the AlgorithmId of each TWAP
                    // entry; Status 1 marks the entry successful and any other status marks it
                    // processing.
                    Bribebex.PBOXFAST.Infrastructure.AlgoReport TWAPInfo = e.Argument as Bribebex.PBOXFAST.Infrastructure.AlgoReport;

                    // 广播状态 0-初始化，1-业务完成，2-业务终止
                    algoId = Convert.ToString(TWAPInfo.AlgoID);
                    // AlgoType is checked first in the &&, so AlgoInfo is cast only for TWAP
                    // entries.
                    var currentAlgoInfo = this.entrustInfos.FirstOrDefault(m => m.AlgoType == AlgoTypeEnum.TWAP && ((Bribebex.PTrade.Algorithm.Algorithm)m.AlgoInfo).AlgorithmId.ToString() == algoId);
                    if (currentAlgoInfo != null)
                    {
                        currentAlgoInfo.DealFlag = ((TWAPInfo.Status == 1) ? DealFlag.Success : DealFlag.Processing);
                    }
                }
            }
            else if ((new[] { "AlgoBasketEntrust-F1-OK", "AlgoBasketEntrust-F3-OK", "AlgoBasketEntrust-F4-OK", "AlgoBasketEntrust-D-F3-OK", "AlgoBasketEntrust-D-F4-OK", "AlgoBasketEntrust-V-F3-OK", "AlgoBasketEntrust-V-F4-OK", "AlgoBasketEntrust-F4-OK1", "AlgoBasketEntrust-OPERFAIL" }).Contains(e.EventTag))
            {
                await OutputLogs(string.Format("{0}接收:{1}", logHead, e.EventTag), LoggerLevel.Warn);

                // The algorithm id comes from the AlgoID field of a WindowRPAMessage, or else from
                // the argument converted to text.
                if (e.Argument is WindowRPAMessage)
                {
                    var msg = e.Argument as WindowRPAMessage;
                    algoId = msg.Field["AlgoID"];
                }
                else
                {
                    algoId = Convert.ToString(e.Argument);
                }
                var curentAlgoInfo = this.entrustInfos.FirstOrDefault(m => m.AlgoType == AlgoTypeEnum.TWAP && ((Bribebex.PTrade.Algorithm.Algorithm)m.AlgoInfo).AlgorithmId.ToString() == algoId);
                if (curentAlgoInfo != null)
                {
                    #region ""
                    // OPERFAIL stops the entry; every other tag in this branch sets 1017.
                    curentAlgoInfo.DealFlag = (e.EventTag == "AlgoBasketEntrust-OPERFAIL" ? DealFlag.StopSuccess : "1017"); //1017「已获取该算法全部委托单」
                    #endregion
                }
            }
            else if (e.EventTag == "PlaceOrderAgain")
            {
                await OutputLogs(string.Format("{0}接收:{1}", logHead, e.EventTag), LoggerLevel.Warn);

                // ToList takes a snapshot first, because removing from EntrustInfos while the
                // Where query still enumerates it would make the enumeration throw.
                foreach (var item in EntrustInfos.Where(m => m.DealFlag == "2" && (m.UserType == UserType.Future || m.UserType == UserType.Credit)).ToList())
                {
                    EntrustInfos.Remove(item);
                }
            }
            else if (e.EventTag.Contains("ToBasketImportDel"))
            {
                await OutputLogs(string.Format("{0}接收:{1}", logHead, e.EventTag), LoggerLevel.Warn);

                // 子篮子中的股票被删除
                List<string> json = (new[] { e.EventTag }).ToList();
                // The payload is read as strings in a fixed order: basket code, batch number,
                // component code, exchange type, create flag, then for flag 1 the entrust batch
                // id, package basket id and basket id.
                JsonHelper.Instance.Deserialize(e.Argument.ToString(), json);

                /// 说明在处理条数据期间，主界面录入数据，导致EntrustInfos重新生成
                if (this.EntrustInfos == null || this.EntrustInfos.Count == 0)
                {
                    return;
                }

                // Payloads with fewer than five values change nothing.
                if (json.Count >= 5)
                {
                    int index = 0;
                    string basketCode = json[index++];
                    string batchNum = json[index++];
                    string componentCode = json[index++];
                    string componentExchangeType = json[index++];
                    var componentInfos = this.EntrustInfos.Where(m => m.BasketCode.Equals(basketCode) && m.BatchNum.Equals(batchNum) && m.ComponentCode.Equals(componentCode) && m.ExchangeType.Equals(componentExchangeType)).ToList();
                    // Entries must match on all four keys. Flag 1 updates only the first match
                    // still at CreateFlag 1, giving it DealFlag "2", the three ids and CreateFlag
                    // 2; any other flag removes every match. The payload is then reported as a
                    // basket operation whenever any entry has CreateFlag 2, including entries set
                    // by earlier events.
                    int nCreateFlag = Convert.ToInt32(json[index++].ToString());

                    // 中证中登申报成功(申报状态需要修改)
                    if (nCreateFlag == 1)
                    {
                        var item = componentInfos.FirstOrDefault(m => m.CreateFlag == 1);

                        if (item != null)
                        {
                            item.DealFlag = "2";
                            item.EntrustBatchId = json[index++].ToString();
                            item.PackageBasketId = json[index++].ToString();
                            item.BasketId = json[index++].ToString();
                            item.CreateFlag = 2;
                        }
                    }
                    else
                    {
                        // 首先在组件清单中移除需要删除的组件信息
                        componentInfos.ForEach(m => this.EntrustInfos.Remove(m));
                    }

                    /// 当所有子篮子，都已经被删除的话
                    if (this.EntrustInfos.Count(m => m.CreateFlag == 2) > 0)
                    {
                        // This call is awaited, so a failure in it is observed here.
                        await this.SecuUser.ReportClient.ReportRequestAsync(Bribebex.PBOXFAST.Infrastructure.Protocol.REPORT_BASKET_OPT, json);
                    }
                }
            }
            else if (e.EventTag.Contains("ToBasketImportSwap"))
            {
                await OutputLogs(string.Format("{0}接收:{1}", logHead, e.EventTag), LoggerLevel.Warn);

                // 替换代码
                List<string> json = (new[] { e.EventTag }).ToList();
                JsonHelper.Instance.Deserialize(e.Argument.ToString(), json);

                /// 说明在处理条数据期间，主界面录入数据，导致EntrustInfos重新生成
                if (this.EntrustInfos == null || this.EntrustInfos.Count == 0)
                {
                    return;
                }

                // Payload order is basket code, batch number, component code, exchange type, new
                // code and new exchange type.
                int index = 0;
                string basketCode = json[index++];
                string batchNum = json[index++];
                string componentCode = json[index++];
                string componentExchangeType = json[index++];
                var componentInfos = this.EntrustInfos.Where(m => m.BasketCode.Equals(basketCode) && m.BatchNum.Equals(batchNum) && m.ComponentCode.Equals(componentCode) && m.ExchangeType.Equals(componentExchangeType)).ToList();
                string newCode = Convert.ToString(json[index++]);
                string exchangeType = Convert.ToString(json[index++]);

                // Every matching entry is changed, not just the first.
                foreach (var item in componentInfos)
                {
                    item.ComponentCode = newCode;
                    // An empty new exchange type keeps the entry's current one, while the code is
                    // replaced either way.
                    if (!string.IsNullOrEmpty(exchangeType)) item.ExchangeType = exchangeType;
                }
            }
            else if (e.EventTag.Contains("ToBasketImportUpdate"))
            {
                await OutputLogs(string.Format("{0}接收:{1}", logHead, e.EventTag), LoggerLevel.Warn);

                List<string> json = (new[] { e.EventTag }).ToList();
                JsonHelper.Instance.Deserialize(e.Argument.ToString(), json);

                /// 说明在处理条数据期间，主界面录入数据，导致EntrustInfos重新生成
                if (this.EntrustInfos == null || this.EntrustInfos.Count == 0)
                {
                    return;
                }

                // 删除操作
                int index = 0;
                // Only a first value of delete is acted on; any other value changes nothing. After
                // it the values follow the ToBasketImportDel order, shifted by one.
                if (json[index++].Equals("delete"))
                {
                    /// 进入删除标记
                    string basketCode = json[index++];
                    string batchNum = json[index++];
                    string componentCode = json[index++];
                    string componentExchangeType = json[index++];
                    var componentInfos = this.EntrustInfos.Where(m => m.BasketCode.Equals(basketCode) && m.BatchNum.Equals(batchNum) && m.ComponentCode.Equals(componentCode) && m.ExchangeType.Equals(componentExchangeType)).ToList();

                    if (componentInfos != null && componentInfos.Count > 0)
                    {
                        // The create flag is read only when some entry matched; flag 1 updates the
                        // first match still at CreateFlag 1, and any other flag removes all
                        // matches.
                        int nCreateFlag = Convert.ToInt32(json[index++].ToString());

                        // 中证中登申报成功(申报状态需要修改)
                        if (nCreateFlag == 1)
                        {
                            var item = componentInfos.FirstOrDefault(m => m.CreateFlag == 1);

                            if (item != null)
                            {
                                item.DealFlag = "2";
                                item.EntrustBatchId = json[index++].ToString();
                                item.PackageBasketId = json[index++].ToString();
                                item.BasketId = json[index++].ToString();
                                // This branch sets CreateFlag to 2, like the ToBasketImportDel
                                // branch.
                                item.CreateFlag = 2;
                            }
                        }
                        else
                        {
                            // 首先在组件清单中移除需要删除的组件信息
                            componentInfos.ForEach(m => this.EntrustInfos.Remove(m));
                        }

                        /// 当所有子篮子，都已经被删除的话
                        if (this.EntrustInfos.Count(m => m.CreateFlag == 2) > 0)
                        {
                            // Reports the payload, with the delete marker still at its head,
                            // whenever any entry has CreateFlag 2.
                            await this.SecuUser.ReportClient.ReportRequestAsync(Bribebex.PBOXFAST.Infrastructure.Protocol.REPORT_BASKET_OPT, json);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Algo状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="state"></param>
        /// <param name="progressText"></param>
        void AlgoInfo_AlgorithmProgressChanged(object sender, AlgorithmState state, string progressText)
        {
            // Only the Error state is acted on. The entry is found by comparing AlgorithmId values
            // directly and gets StopSucceed with the progress text as its error.
            if (state == AlgorithmState.Error)
            {
                Bribebex.PTrade.Algorithm.Algorithm algo = sender as Bribebex.PTrade.Algorithm.Algorithm;
                if (algo != null)
                {
                    var componentInfo = this.EntrustInfos.FirstOrDefault(m => m.AlgoType == AlgoTypeEnum.TWAP && ((Bribebex.PTrade.Algorithm.Algorithm)m.AlgoInfo).AlgorithmId == algo.AlgorithmId);

                    if (componentInfo != null)
                    {
                        componentInfo.DealFlag = DealFlag.StopSucceed;
                        componentInfo.EntrustErrInfo = progressText;
                    }
                }
            }
        }

        /// <summary>
        /// TWAP算法委托创建
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="exchangeId"></param>
        /// <param name="orderInfo"></param>
        void AlgoInfo_AlgorithmOrderCreated(object sender, int exchangeId, OrderInfo orderInfo)
        {
            // Each new order's entrust number is converted with Common.ConvertToCfetsNo and kept
            // once in the entry's set; the entry also takes the order's date and fund account.
            Bribebex.PTrade.Algorithm.Algorithm algo = sender as Bribebex.PTrade.Algorithm.Algorithm;
            if (algo != null)
            {
                var componentInfo = this.EntrustInfos.FirstOrDefault(m => m.AlgoType == AlgoTypeEnum.TWAP && ((Bribebex.PTrade.Algorithm.Algorithm)m.AlgoInfo).AlgorithmId == algo.AlgorithmId);

                if (componentInfo != null)
                {
                    if (!componentInfo.AlgoEntrustNoList.Contains(Common.ConvertToCfetsNo(orderInfo.EntrustNo)))
                    {
                        componentInfo.AlgoEntrustNoList.Add(Common.ConvertToCfetsNo(orderInfo.EntrustNo));
                    }

                    componentInfo.EntrustDate = Convert.ToString(orderInfo.EntrustDate);
                    componentInfo.FundAccount = orderInfo.FundAccount;
                    // The current number comes from the last element the set enumerates, converted
                    // once more.
                    componentInfo.CurrEntrustNo = Common.ConvertToCfetsNo(componentInfo.AlgoEntrustNoList.LastOrDefault());
                }
            }
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="text"></param>
        private async Task OutputLogs(string text, LoggerLevel level = LoggerLevel.Info, string key = "")
        {
            // Nothing here is awaited, so the method runs synchronously and returns a completed
            // task; a logging failure is caught and written through the exception overload instead
            // of reaching the caller.
            try
            {
                Logger.Write(text, key, level, null);
            }
            catch (Exception ex)
            {
                Logger.Write("输出Log异常", ex);
            }
        }
        #endregion
    }
}
