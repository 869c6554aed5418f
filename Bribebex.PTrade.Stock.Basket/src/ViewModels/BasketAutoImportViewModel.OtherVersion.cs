// Members of other versions of BasketAutoImportViewModel whose work the built pieces already do (from BasketAutoImportViewModel.ImportFile.cs, .DoEntrust.cs, .ImportEntrust.cs and BasketAutoImportViewModel_.cs); moved aside (Left out).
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
    [Export("BasketAutoImportViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketAutoImportViewModel
    {
        public List<SwapCodeQryResponse> SwapCodeInfos
        {
            get
            {
                return this.swapCodeInfos;
            }
            set
            {
                this.swapCodeInfos = value;
                NotifyOfPropertyChange("SwapCodeInfos");
            }
        }
        public string BasketFilePath
        {
            get
            {
                return this.basketFilePath;
            }
            set
            {
                this.basketFilePath = value;
                NotifyOfPropertyChange("BasketFilePath");
            }
        }
        public string FileExportPath
        {
            get
            {
                return this.fileExportPath;
            }
            set
            {
                this.fileExportPath = value;
                NotifyOfPropertyChange("FileExportPath");
            }
        }
        public bool IsAutoRun
        {
            get
            {
                return this.isAutoRun;
            }
            set
            {
                this.isAutoRun = value;
                NotifyOfPropertyChange("IsAutoRun");

                // Assigning false re-enters this setter; the inner pass sees value false, so the
                // guard cannot recurse again. The outer pass then logs the corrected value, so the
                // log line is written twice and both entries read false.
                if ((string.IsNullOrEmpty(this.BasketFilePath) ||
                    string.IsNullOrEmpty(this.FileExportPath)) && value)
                {
                    Bribebex.WPF.Core.MessageBox.Error("自动导入需要设置篮子文件路径和导入记录导出路径！", "设置错误");
                    // A disabled auto-import is stored even when the paths are missing, because
                    // the check only fires when turning the flag on.
                    this.IsAutoRun = false;
                }
                LogHelper.LogInfo(string.Format("IsAutoRun = {0}", this.IsAutoRun));
            }
        }
        /// <summary>
        /// 是否转换柜台交易所类型
        /// </summary>
        public bool IsTransSwapExchangeType
        {
            get
            {
                return this.isTransSwapExchangeType;
            }
            set
            {
                this.isTransSwapExchangeType = value;
                NotifyOfPropertyChange("IsTransSwapExchangeType");
            }
        }

        [ImportingConstructor]
        public BasketAutoImportViewModel()
        {
            // The current user is captured once, when the plugin is created. Every later account,
            // batch and algorithm request is sent through this user.
            secuUser = UserManager.Instance.Current;
            SwapCodeInfos = new List<SwapCodeQryResponse>();
            EntrustInfos = new ObservableCollection<BasketImportEntrustInfo>();
            InitConfiguration();
            InitData();
        }
        /// <summary>
        /// The refresh is deferred through TaskHelper.RunAfter. A null Plugin skips it.
        /// </summary>
        public void OnImportsSatisfied()
        {
            TaskHelper.RunAfter(async () =>
            {
                if (Plugin != null) await Plugin.OnRefresh();
            });
        }
    }

    /// <summary>
    /// Members of other versions moved out of BasketAutoImportViewModel.DoEntrust.cs (the algorithm handlers and account query),
    /// BasketAutoImportViewModel.ImportEntrust.cs (the swap-registration order) and BasketAutoImportViewModel_.cs (the order export through the trade proxy): see README.
    /// </summary>
    public partial class BasketAutoImportViewModel
    {
        // moved from BasketAutoImportViewModel.DoEntrust.cs
        /// <summary>
        /// 算法委托更新
        /// </summary>
        /// <param name="args"></param>
        public void AlgorithmOrderCreated(AlgorithmOrderCreatedEventArgs args)
        {
            var algorithms = BasketComponentInfos.ToList().FindAll(e => e.AlgoType == AlgoTypeEnum.TWAP && ((Algorithm.Algorithm)e.AlgoInfo).AlgorithmId.ToString() == args.AlgorithmId.ToString());

            if (algorithms.Count == 0)
                return;

            //设置第一个
            algorithms.First().EntrustNo = args.EntrustNo;
            algorithms.First().DealFlag = EntrustSF_RetailOptions.SUBMITED;
            algorithms.First().EntrustErrInfo = "";
            BasketCache.BasketWaitToWithdrawEntrustBag.Add(algorithms.First());


            //剩余的都是非首单
            foreach (var algo in algorithms.Skip(1))
            {                
                ((Algorithm.Algorithm)algo.AlgoInfo).SetProcessingStatus(AlgorithmProgressStatus.Processing);
            }
        }

        // moved from BasketAutoImportViewModel.DoEntrust.cs
        /// <summary>
        /// 算法进度变化告知
        /// </summary>
        /// <param name="args"></param>
        public  void AlgorithmProgressChanged(AlgorithmProgressChangedEventArgs args)
        {
            var algorithm = BasketComponentInfos.ToList().Find(e => e.AlgoType == AlgoTypeEnum.TWAP && ((Algorithm.Algorithm)e.AlgoInfo).AlgorithmId == args.AlgorithmId);
            if (algorithm != null)
            {
                ((Algorithm.Algorithm)algorithm.AlgoInfo).Status = args.Status;

                if(((Algorithm.Algorithm)algorithm.AlgoInfo).Status == AlgorithmProgressStatus.End)
                    BasketCache.doingQueryCount--;

            }
        }

        // moved from BasketAutoImportViewModel.DoEntrust.cs
        /// <summary>
        /// 查询权限
        /// </summary>
        private async void QueryAccount()
        {
            foreach (var user in MultiAccountService.Instance.MultiSecuUsers.Cast<SecuUser>())
            {
                Reply<StockAccountQryResponse>  results;
                if (string.IsNullOrEmpty(user.AccountCode))
                {
                    results = await user.Api.StockAccountQuery(new StockAccountQryRequest(user));
                    if (results.HasError)
                    {
                        LogHelper.LogError(results.ErrorInfo);
                        continue;
                    }
                    else user.AccountCode = results.Response.AccountCode;
                }
                else results = await user.Api.StockAccountQuery(new StockAccountQryRequest(user, user.AccountCode));

                if (results.HasError)
                {
                    LogHelper.LogError(results.ErrorInfo);
                    continue;
                }
                else
                {
                    foreach (var basketComponent in basketEntrustListImport.Where(e => e.DealFlag == EntrustSF_RetailOptions.INIT ||
                    e.DealFlag == EntrustSF_RetailOptions.ERROR &&
                    (e.EntrustErrInfo.Contains("没有权限") || e.EntrustErrInfo == "") &&
                     (Bribebex.PBOXFAST.Infrastructure.User)user == (Bribebex.PBOXFAST.Infrastructure.User)e.SecuUser))
                    {
                        var viaAccountAmount = results.Response.StockAccounts.Find(e => e.ExchangeType == basketComponent.ExchangeType);
                    }
                }
            }

        }

        // moved from BasketAutoImportViewModel.ImportEntrust.cs
        /// <summary>
        /// 下发换登委托
        /// </summary>
        private async void SwapSecuEntrustAsync(User user, BasketImportEntrustInfo basketComponent)
        {
            // Only swap users can place swap orders. Any other user type is recorded with an error
            // at the end, and no server call is made.
            if (user is SwapUser)
            {
                var swapUser = user as SwapUser;
                // Drawn before the contract query so one value serves the whole order. Next(1000,
                // 9999) excludes the upper bound, so the code is always four digits, 1000 to 9998.
                // It is seeded from the clock ticks cast to int.
                var assetProp = new System.Random((int)DateTime.Now.Ticks).Next(1000, 9999).ToString();

                // Lists the user's securities swap contracts to find the client id for this row.
                // Any exception is turned into a recorded error row instead of being propagated.
                var swapContract = await (swapUser.Api as ServiceContext).SwapContractQry(new SwapContractQryRequest(swapUser) { SwapType = SwapType.SecuSwap })
                    .WithCatch(ex => {
                        basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                        basketComponent.EntrustErrInfo = LanguageMapping.GetLang(LangKeyConst.ctylzsxglhthsb);
                        _resultEntrustBlockEntr.Add(basketComponent);
                        // The failed row has already been recorded here. Returning null makes the
                        // check below skip all further work, so the row is added to the list only
                        // once.
                        return null;
                    });

                // Null means the contract query threw and the row was recorded in the catch
                // handler.
                if (swapContract != null)
                {

                    // The row's FundAccount column is matched against the contract id, and the
                    // first match wins. No match falls to the else branch, which shows the same
                    // error text as a failed query.
                    var swapContractInfo = swapContract.Response.Records.Where(e => e.ContractId.Equals(basketComponent.FundAccount)).FirstOrDefault();

                    if (swapContractInfo != null)
                    {
                        // The price type is always fixed price, and the product, fund and voucher
                        // fields come straight from the imported row.
                        var req = new SecuSwapEntrustRequest(swapUser)
                        {
                            ClientId = swapContractInfo.ClientId,
                            ExchangeType = basketComponent.ExchangeType,
                            StockCode = basketComponent.ComponentCode,
                            EntrustAmount = (int)basketComponent.EntrustAmount,
                            EntrustBalance = basketComponent.EntrustBalance,
                            EntrustBs = basketComponent.EntrustBS,
                            EntrustProp = basketComponent.EntrustProp,
                            AssetProp = assetProp,
                            ProductBs = basketComponent.ProductBs,
                            ProductNum = basketComponent.ProductNum,
                            ProductFee = basketComponent.ProductFee,
                            OriginalCapitalamount = basketComponent.OriginalCapitalamount,
                            FundDate = basketComponent.FundDate,
                            FundBalance = basketComponent.FundBalance,
                            FundVoucher = basketComponent.FundVoucher,
                            IssuedProductCode = basketComponent.IssuedProductCode,
                            PriceType = SwapPriceType.FixedPrice,
                            PtEntrustSrc = this.TradeMenuId
                        };
                        // Without a matching contract, no order is sent.
                        var resp = await swapUser.Api.SwapSecuBprEntrust(req);

                        if (resp.HasError)
                        {
                            basketComponent.EntrustErrInfo = resp.ErrorInfo;
                            basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                            _resultEntrustBlockEntr.Add(basketComponent);
                            return;
                        }

                        // The generated code is stored on the row only after the order is
                        // accepted, so rejected rows carry no asset code.
                        basketComponent.AssetPropCode = assetProp;
                        basketComponent.EntrustNo = resp.Response.EntrustNo.ToString();
                        basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                        basketComponent.EntrustErrInfo = "";
                        _resultEntrustBlockEntr.Add(basketComponent);

                    }
                    else
                    {
                        // A row with no matching contract is recorded with the same text as a
                        // failed contract query.
                        basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                        basketComponent.EntrustErrInfo = LanguageMapping.GetLang(LangKeyConst.ctylzsxglhthsb);
                        _resultEntrustBlockEntr.Add(basketComponent);
                    }

                }
            }
            else
            {
                // A non-swap user gets the same error text as the securities methods use for a
                // wrong user type.
                basketComponent.DealFlag = LanguageMapping.GetLang(LangKeyConst.mrwtsb);
                basketComponent.EntrustErrInfo = LanguageMapping.GetLang(LangKeyConst.cyzbqmzqlcsb);
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        // moved from BasketAutoImportViewModel_.cs
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Order Export Functions
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private async Task<Tuple<bool, string>> ExportStock(BasketImportEntrustInfo info, SwapUser swapUser)
        {
            var result = await swapUser.TradeProxyClient.AddEntrustBasketExportFromImport(info, TradingMode, TradingModeKey);
            return result;
        }

        // moved from BasketAutoImportViewModel_.cs
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void StockEntrustWarning(BasketImportEntrustInfo info)
        {
            var answer = MessageBox.Show(
                "Target file name:" + info.FileName + "\n" +
                "Order Time:" + DateTime.Now.ToString("HH:mm:ss") + "\n" +
                "Security Code:" + info.ComponentCode + "\n" +
                "Order Type:" + info.EntrustBsText + "\n" +
                "Order Price:" + info.EntrustPrice + "\n" +
                "Order Quantity:" + info.EntrustAmount,
                "Order Warning");
            // The order is sent only when the user confirms; any other answer sends and records
            // nothing.
            if (answer == DialogResult.OK)
            {
                var result = await ExportStock(info, SwapUser);

                var rowResults = exportTable.NewRow();

                rowResults["Order Time"] = DateTime.Now;
                rowResults["Security Code"] = info.ComponentCode;
                rowResults["Order Type"] = info.EntrustBsText;
                // The row records StockPrice, not the EntrustPrice shown in the dialog, and uses 0
                // when StockPrice is null.
                rowResults["Order Price"] = info.StockPrice ?? 0.0m;
                // Quantities are truncated to int for the export columns, so 100.9 is written as
                // 100.
                rowResults["Order Quantity"] = (int)info.EntrustAmount;

                // BarskyMark holds a check mark on success, otherwise the message returned by the
                // export call.
                rowResults["BarskyMark"] = result.Item1 ? "√" : result.Item2;

                rowResults["Actual order quantity"] = (int)info.ResEntrustAmount;
                rowResults["Entrustment Number"] = info.ResEntrustCode;
                rowResults["Security Code"] = info.ComponentCode;
                // The log says success after every confirmed export, whatever the call returned;
                // the actual outcome is in the row's BarskyMark.
                WriteLogData("Export Success");

                exportTable.Rows.Add(rowResults);

                WriteResult(rowResults);
            }
        }
    }
}
