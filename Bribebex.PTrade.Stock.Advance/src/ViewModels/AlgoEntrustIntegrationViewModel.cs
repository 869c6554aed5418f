/*
 * Backs a form where the user builds a list of stocks, each with a direction and an amount, and
 * sends the checked rows to an algo trading web page and then as one scheme order. OnOpened binds
 * the AlgoBarService for GroupId, picks the code filter from its exchange type, reads the
 * integration URL and loads the baskets saved for the fund account. Baskets are cached in
 * BasketDictionaryTemp by BasketKey, and choosing one through BasketSelectionChanged replaces
 * StockInfos. The add, delete, batch-apply and open commands then read and edit those rows.
 * OpenAlgoCommand validates amounts, fetches the front id if it is missing, shows the page in a
 * dialog and, if the page returns success, submits a SchemeOrderRequest.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared creation gives each export request its own instance, so the row list, the basket
    /// cache and the dialog state are never shared between two open forms.
    /// </summary>
    [Export("AlgoEntrustIntegrationViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    // The integrated algo order form that AlgoSchemeViewModel opens (group 202, integration on) under this name.
    [Export("AlgoFormalRightView", typeof(IPlugin))]
    public class AlgoEntrustIntegrationViewModel : Plugin
    {

        /// <summary>
        /// Stock rows per basket, keyed by BasketKey. It is rebuilt by LoadUserDictionary and
        /// BasketSetCommand and read by BasketSelectionChanged. When two baskets share a key, the
        /// first one kept wins.
        /// </summary>
        private Dictionary<string, List<AlgoStockInfo>> BasketDictionaryTemp;

        /// <summary>
        /// Base address of the algo page, copied from the service config in OnOpened. GetUrlPath
        /// appends the encoded parameters to it, so OnOpened must run before OpenAlgoCommand.
        /// </summary>
        private string urlPath = null;

        /// <summary>
        /// Holds the exchange type, current user, config, tool menu id and cached front id that the
        /// commands use.
        /// </summary>
        public AlgoBarService Service
        {
            get => GetValue<AlgoBarService>(() => Service);
            set => SetValue(() => Service, value);
        }

        public bool? DialogResult
        {
            get => GetValue<bool?>(() => DialogResult);
            set => SetValue(() => DialogResult, value);
        }

        public string CodeFilterType
        {
            get => GetValue<string>(() => CodeFilterType);
            set => SetValue(() => CodeFilterType, value);
        }

        public QuoteCode QuoteCode
        {
            get => GetValue<QuoteCode>(() => QuoteCode);
            set => SetValue(() => QuoteCode, value);
        }

        /// <summary>
        /// Choices for a new row's direction: '1' is buy and '2' is sell. The same chars are copied
        /// into AlgoSchemeStock.EntrustDirection.
        /// </summary>
        public List<object> EntrustBSList
        {
            get => new List<object>()
            {
      
                new { Key = '1', Value = "买入"},
                new { Key = '2', Value = "卖出"}
          
            };
        }

        /// <summary>
        /// Input for ApplyCommand. It is read as a share count when AmountType is 0 and as a
        /// percentage of each row's EnableAmount when AmountType is 1.
        /// </summary>
        public int BatchEntrustAmount
        {
            get => GetValue<int>(() => BatchEntrustAmount);
            set => SetValue(() => BatchEntrustAmount, value);
        }

        /// <summary>
        /// Key 0 means the batch value is a share count and key 1 means it is a percentage,
        /// matching the branches in ApplyCommand.
        /// </summary>
        public List<object> AmountTypes
        {
            get => new List<object>()
            {
            
                new { Key = 0, Value = "委托股数(股)"},
                new { Key = 1, Value = "委托比例(%)"}
            
            };
        }

        public int AmountType
        {
            get => GetValue<int>(() => AmountType);
            set => SetValue(() => AmountType, value);
        }

        public ObservableCollection<Models.AlgoBasketInfo> BasketInfos
        {
            get => GetValue<ObservableCollection<Models.AlgoBasketInfo>>(() => BasketInfos);
            set => SetValue(() => BasketInfos, value);
        }

        public Models.AlgoBasketInfo BasketInfo
        {
            get => GetValue<Models.AlgoBasketInfo>(() => BasketInfo);
            set => SetValue(() => BasketInfo, value);
        }

        /// <summary>
        /// Setting this pushes the same checked state onto every row currently in StockInfos. Rows
        /// added later keep their own IsChecked value.
        /// </summary>
        public bool IsSelectedAll
        {
            get => GetValue<bool>(() => IsSelectedAll);
            set => SetValue(() => IsSelectedAll, value, () =>
            {

                foreach (var info in this.StockInfos)
                    info.IsChecked = IsSelectedAll;

            });
        }


        public ObservableCollection<AlgoStockInfo> StockInfos
        {
            get => GetValue<ObservableCollection<AlgoStockInfo>>(() => StockInfos);
            set => SetValue(() => StockInfos, value);
        }


        /// <summary>
        /// Direction stamped on rows added by QuoteCodeSelectedCommand. The constructor defaults it
        /// to '1'.
        /// </summary>
        public char EntrustBS
        {
            get => GetValue<char>(() => EntrustBS);
            set => SetValue(() => EntrustBS, value);
        }


        /// <summary>
        /// Set false while BasketSelectionChanged swaps the row collection and back to true
        /// afterwards, so the view can tell when the list is being replaced.
        /// </summary>
        public bool StockInfosIsIdle
        {
            get => GetValue<bool>(() => StockInfosIsIdle);
            set => SetValue(() => StockInfosIsIdle, value);
        }

        public string TipInfo
        {
            get => GetValue<string>(() => TipInfo);
            set => SetValue(() => TipInfo, value);
        }

        /// <summary>
        /// Creates the cache and the row list up front so commands and IsSelectedAll never see null
        /// collections before a basket loads.
        /// </summary>
        public AlgoEntrustIntegrationViewModel()
        {

            BasketDictionaryTemp = new Dictionary<string, List<AlgoStockInfo>>();
            StockInfos = new ObservableCollection<AlgoStockInfo>();
            EntrustBS = '1';

        }

        public override void OnOpened()
        {
            base.OnOpened();
            // The service is looked up by GroupId, and OpenAlgoCommand stores the front id on it.
            // Exchange types other than the two named ones fall through to the all-codes filter.
            this.Service = AlgoBarService.GetAlgoBarServiceInstance(GroupId);
        if (Service.ExchangeType==AlgoFormCodingContMark.ExchangeTypeSH)
            {
                CodeFilterType = AlgoFormCodingContMark.CodeFilterTypeSH;
            }
        else if (Service.ExchangeType==AlgoFormCodingContMark.ExchangeTypeSZ)
            {
                CodeFilterType = AlgoFormCodingContMark.CodeFilterTypeSZ;
            }
            else
            {
                CodeFilterType = AlgoFormCodingContMark.CodeFilterTypeAll;
            }
            urlPath =Service.AlgoConfigInfo.AlgoIntegrationURL;
            TipInfo = string.Format("提示：品种择股委托，股票数量委托上限为 {0}。",Service.AlgoConfigInfo.AdviceStockEntrustAmount);
            // Runs last because it needs SecuUser for the storage key and positions. It ends by
            // selecting the first basket and filling StockInfos.
            LoadUserDictionary();
        }

        /// <summary>
        /// Each read of a command property builds a new DelegateCommand. This one adds the quoted
        /// code as a checked row with zero amount, which OpenAlgoCommand refuses until an amount is
        /// entered.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand => new DelegateCommand(() =>
        {
            if (QuoteCode == null)
            {
                return;
            }

            // Duplicates are matched on code and direction only: the same code can be listed once
            // to buy and once to sell, and exchange type is not compared.
            if (StockInfos.Any(i => i.StockCode == QuoteCode.ProdCode && i.EntrustBS == EntrustBS))
            {
                MessageBox.Warn("该品种已存在相同委托方向，请重新选择", "提示");
                return;
            }

            var stockName = MarketExchangeTypeHelper.GetStockName(QuoteCode);
            var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);

            var info = new AlgoStockInfo
            {
                ExchangeType = exchangeType,
                StockName = stockName,
                StockCode = QuoteCode.ProdCode,
                EntrustBS = EntrustBS,
                EntrustAmount = 0,
                IsChecked = true
            };

            // Matches on both code and exchange type and takes the first position's EnableAmount.
            // With no position, EnableAmount keeps its default, and the percentage mode of
            // ApplyCommand then yields 0 for that row.
            var infos = SecuUser.TradeData.GetPositionInfos(i => i.StockCode == info.StockCode && i.ExchangeType == info.ExchangeType);

            if (infos.Count > 0)
            {
                info.EnableAmount = infos[0].EnableAmount;
            }

            StockInfos.Add(info);
        });


        /// <summary>
        /// Removes every checked row. Confirmation is asked before the check for any selection, so
        /// answering yes with nothing ticked still ends in the warning.
        /// </summary>
        public ICommand DeleteCommand => new DelegateCommand(() =>
        {
            if (StockInfos.Count == 0)
                return;

            if (MessageBox.Confirm("确定要删除选中品种吗?", "询问") != MessageBoxResult.Yes)
                return;

            var checkStockInfos = StockInfos.Where(i => i.IsChecked).ToList();

            if (checkStockInfos.Count() == 0)
            {
                MessageBox.Warn("请先勾选品种", "提示");
                return;
            }

            foreach (var item in checkStockInfos)
            {
                this.StockInfos.Remove(item);
            }
        });

        #region 打开交易系统择时比例择股委托

        /// <summary>
        /// Steps run in order: validate the checked rows, make sure a front id exists for the URL,
        /// show the web page, then submit a scheme order only if the page's DialogResult is true.
        /// </summary>
        public ICommand OpenAlgoCommand => new DelegateCommand(async () =>
        {
            #region 校验检校
            var checkStockInfos = StockInfos.Where(i => i.IsChecked).ToList();
            if (checkStockInfos.Count == 0)
            {
                MessageBox.Info("请选勾取要操作中的股票。", "提示");
                return;
            }

            // Zero is rejected separately from the lot check below, because 0 % 100 is 0 and would
            // pass it.
            if (checkStockInfos.Count(i => i.EntrustAmount == 0) > 0)
            {
                MessageBox.Info("委托数量不能为0，请检查。", "提示");
                return;
            }

            // Amounts must be whole lots of 100. For example, 250 fails here, while 200 and 1,000
            // pass.
            if (checkStockInfos.Count(i => i.EntrustAmount % 100 != 0) > 0)
            {
                MessageBox.Info("委托数量须为100的整数倍，请检查。", "提示");
                return;
            }

            // The front id is fetched once and cached on the shared Service. If the query reports
            // an error, the error is shown and the page is not opened.
            if (string.IsNullOrEmpty(Service.AlgobusFrontId))
            {
                var reply = await ((PTradeApi)SecuUser.Api).QueryAlgobusFrontId(new QueryAlgobusFrontIdRequest(Service.CurrUser));
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "提示");
                    return;
                }
                Service.AlgobusFrontId = reply.Response.AlgobusFrontId;

            }
            #endregion

            #region 构建URL打开交易系统
            // GetUrlPath reads Service.AlgobusFrontId, so the URL is built only after the cached
            // or freshly fetched id is set.
            var viewModel = new AlgoEntrustWebBrowserViewModel();
            viewModel.Url = GetUrlPath();
            WindowManager.ShowDialog(viewModel);
            #endregion

            #region 处理返回值
            // The strategy id and its parameters come from the page's SchemeOrderRequestData.
            // Without a true result nothing is sent and this form stays open.
            if (viewModel.DialogResult == true)
            {

                List<AlgoSchemeStock> SchemeStocks = new List<AlgoSchemeStock>();

                foreach (var item in checkStockInfos)
                {
                    // One scheme stock per checked row. Code, market, direction, amount and price
                    // come from the row, and the two char flags are fixed for every row.
                    var temp = new AlgoSchemeStock
                    {
                        ReportCode = item.StockCode,
                        MarketNo = item.ExchangeType,
                        EntrustDirection = item.EntrustBS.ToString(),
                        StockTargetType = '2',   
                        InsAmount = item.EntrustAmount,
                        InsPrice = item.EntrustPrice,
                        BusinClass = '1'
                    };

                    SchemeStocks.Add(temp);
                }

                // Marked as an algo integration order and tagged with the service's exchange type,
                // whatever exchange each row carries.
                var request = new SchemeOrderRequest(SecuUser)
                {                  
                    IsAlgoIntegration = true,
                    ExchangeType = Service.ExchangeType,
                    StrategyId = viewModel.SchemeOrderRequestData.FuncNo,
                    AlgoIntegrationStrategyParams = viewModel.SchemeOrderRequestData.StrategyParam,
                    SchemeStocks = SchemeStocks
                };

                // The op station string is built from the service's tool menu id and the user
                // before sending.
                request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
                var reply = await ((PTradeApi)SecuUser.Api).SchemeOrder(request);
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "方案委托提示");
                    IsIdle = true;
                    return;
                }

                // DialogResult is set only after a reply without error. On error the message is
                // shown and the form stays open with its rows intact.
                IsIdle = true;
                DialogResult = true;
            }
            #endregion
        });

        #endregion

        #region 获取URL路径
        /// <summary>
        /// Produces urlPath, then ALGO_FORM_URL_CONCAT, then the Base64 of the formatted parameter
        /// string. A fresh random number fills the first slot, so each call yields a different URL.
        /// </summary>
        private String GetUrlPath()
        {
            var randomNum = new Random().Next().ToString();
            // The fund account is passed for both the third and the fourth format arguments.
            var param = string.Format(AlgoParamConst.ALGO_FORM_URL_PARAM, randomNum, Service.AlgobusFrontId, Service.CurrUser.FundAccount, Service.CurrUser.FundAccount);
            // The parameters are encoded as UTF-8 before Base64. Any Environment.NewLine in the
            // result is replaced by the configured symbol before joining.
            var base64Param = Base64Encode(param).Replace(Environment.NewLine, AlgoFormCodingContMark.AlgoBase64EncodeSymbol);
            return urlPath + AlgoParamConst.ALGO_FORM_URL_CONCAT + base64Param;
        }

        private string Base64Encode(string inputs)
        {
                return   Convert.ToBase64String(Encoding.UTF8.GetBytes(inputs));
        }
        #endregion

        #region 择股委托的篮子设置
        /// <summary>
        /// After the settings dialog returns true, the basket cache and the basket list are rebuilt
        /// from its BasketDictionary, and the dictionary is saved under the same key
        /// LoadUserDictionary reads.
        /// </summary>
        public ICommand BasketSetCommand => new DelegateCommand(() =>
        {
           
            var viewModel = new AlgoBasketSettingViewModel();
            WindowManager.ShowDialog(viewModel);
            if (viewModel.DialogResult == true)
            {
                var basketInfos = new ObservableCollection<AlgoBasketInfo>();
                // Cleared first so baskets deleted in the dialog do not survive in the cache.
                this.BasketDictionaryTemp.Clear();
                foreach (var item in viewModel.BasketDictionary)
                {
                    var tempBasketInfo = item.Key;
                    var key = tempBasketInfo.BasketKey;
               
                    basketInfos.Add(tempBasketInfo);
         
                    var tempStockInfos = new List<AlgoStockInfo>();
                    foreach (var basketStock in item.Value)
                    {
                        int enableAmount = 0;
                        // Unlike QuoteCodeSelectedCommand, this lookup matches on stock code
                        // alone, so the first position with that code supplies EnableAmount
                        // whatever its exchange.
                        var infos = SecuUser.TradeData.GetPositionInfos(a => a.StockCode == basketStock.StockCode);
                        var info = infos?.FirstOrDefault();
                        if (info != null)
                        {
                            enableAmount = info.EnableAmount;
                        }

                        var stockInfo = new AlgoStockInfo
                        {
                            StockCode = basketStock.StockCode,
                            StockName = basketStock.StockName,
                            ExchangeType = basketStock.ExchangeType,
                            EntrustBS = basketStock.BasketEntrustBsInfo.EntrustBS,
                            EntrustAmount = basketStock.EntrustAmount,
                            EnableAmount = enableAmount
                        };

                        tempStockInfos.Add(stockInfo);
                    }
                   
                    // Keeps the first list for a repeated BasketKey, and later duplicates are
                    // dropped.
                    if (!BasketDictionaryTemp.ContainsKey(key))
                    {
                        BasketDictionaryTemp.Add(key, tempStockInfos);
                    }
                }

                // The path ends in the fund account, so each account keeps its own saved baskets.
                DataHelper.SaveUserToolJsonData($"Algo/AlgoBasket_{SecuUser.FundAccount}", viewModel.BasketDictionary);
               
                // The bound list holds new objects carrying only the key and name.
                // BasketSelectionChanged looks rows up by BasketKey, so only the key has to match
                // the cache.
                this.BasketInfos = QUABERIX.Core.Ex.GoObservableCollection(basketInfos.Select(e => new AlgoBasketInfo
                {
                    BasketKey = e.BasketKey,
                    BasketName = e.BasketName
                }));

                BasketInfo = this.BasketInfos.FirstOrDefault();
            }
        });
        #endregion

        #region 加载择股委托篮子存储的信息

        /// <summary>
        /// Mirrors BasketSetCommand but reads the saved data instead of a dialog result. When
        /// nothing is stored, baskets, selection and rows stay as they were.
        /// </summary>
        private void LoadUserDictionary()
        {
            // The saved dictionary is keyed by whole basket objects. Each basket's rows are
            // re-derived here with current position amounts, so EnableAmount reflects today's
            // holdings rather than the saved values.
            var dic = DataHelper.LoadUserToolJsonData<Dictionary<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>>>($"Algo/AlgoBasket_{SecuUser.FundAccount}");
           
            if (dic != null)
            {
                var BasketDictionary = new Dictionary<AlgoBasketInfo, ObservableCollection<AlgoStockInfo>>(dic);

                var basketInfos = new ObservableCollection<AlgoBasketInfo>();
                this.BasketDictionaryTemp.Clear();
                foreach (var item in BasketDictionary)
                {
                    var tempBasketInfo = item.Key;
                    var key = tempBasketInfo.BasketKey;
                 
                    basketInfos.Add(tempBasketInfo);

                    var tempStockInfos = new List<AlgoStockInfo>();

                    foreach (var basketStock in item.Value)
                    {
                        int enableAmount = 0;
                        var infos = SecuUser.TradeData.GetPositionInfos(a => a.StockCode == basketStock.StockCode);
                        var info = infos?.FirstOrDefault();
                        if (info != null)
                        {
                            enableAmount = info.EnableAmount;
                        }
                        var stockInfo = new AlgoStockInfo
                        {
                            StockCode = basketStock.StockCode,
                            StockName = basketStock.StockName,
                            ExchangeType = basketStock.ExchangeType,
                            EntrustBS = basketStock.BasketEntrustBsInfo.EntrustBS,
                            EntrustAmount = basketStock.EntrustAmount,
                            EnableAmount = enableAmount
                        };

                        tempStockInfos.Add(stockInfo);
                    }
                   
                    if (!BasketDictionaryTemp.ContainsKey(key))
                    {
                        BasketDictionaryTemp.Add(key, tempStockInfos);
                    }
                }
                
                this.BasketInfos = QUABERIX.Core.Ex.GoObservableCollection(   basketInfos.Select(e => new AlgoBasketInfo
                {
                    BasketKey = e.BasketKey,
                    BasketName = e.BasketName
                }));

                BasketInfo = this.BasketInfos.FirstOrDefault();

                // Runs the selection handler directly so the first basket's rows appear without
                // waiting for the view to raise the change.
                BasketSelectionChanged.Execute(null);                                         
        }

        }
        /// <summary>
        /// With no basket selected the rows are cleared. With a basket, StockInfos becomes a new
        /// collection over the cached row objects, so edits to a row also change the cache until it
        /// is rebuilt.
        /// </summary>
        public ICommand BasketSelectionChanged => new DelegateCommand(() =>
        {
            if (this.BasketInfo == null)
            {
                this.StockInfos.Clear();
                return;
            }

            this.StockInfosIsIdle = false;

            // If the key is not cached, StockInfos keeps its previous contents.
            if (this.BasketDictionaryTemp.TryGetValue(this.BasketInfo.BasketKey, out List<AlgoStockInfo> stockInfos))
            {
                this.StockInfos = new ObservableCollection<AlgoStockInfo>(stockInfos);
            }
                      
            this.StockInfosIsIdle = true;
                         

        });
        #endregion

        #region 批量修改
        /// <summary>
        /// Overwrites the amount of every checked row after confirmation, always rounding down to a
        /// whole lot of 100 and never going below 0.
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand(() =>
        {
            var checkStockInfos = StockInfos.Where(i => i.IsChecked).ToList();
            if (checkStockInfos.Count == 0)
            {
                MessageBox.Info("请先勾选品种", "提示");
                return;
            }

            if (MessageBox.Confirm("确定要批量修改选定的品种吗?", "询问") != MessageBoxResult.Yes)
                return;

            // Share mode applies the same count to each row. For example, 250 becomes 200 and -150
            // becomes 0.
            if (AmountType == 0)
            {
                foreach (var item in checkStockInfos)
                {
                    if (item.IsChecked)
                        item.EntrustAmount = Math.Max(BatchEntrustAmount / 100 * 100, 0);
                }
            }
            else if (AmountType == 1)
            {
                foreach (var item in checkStockInfos)
                {
                    // Percentage mode scales each row's EnableAmount. For example, 50 with 1,350
                    // available gives 675, which is truncated to 600.
                    if (item.IsChecked)
                        item.EntrustAmount = Math.Max((int)(BatchEntrustAmount / 100.0 * item.EnableAmount) / 100 * 100, 0);
                }
            }
         
        });
        #endregion

        #region 取消

        /// <summary>
        /// Sets DialogResult to false without clearing any rows, baskets or the cached front id.
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(() =>
        {
            DialogResult = false;
        });
        #endregion

       
    }
}
