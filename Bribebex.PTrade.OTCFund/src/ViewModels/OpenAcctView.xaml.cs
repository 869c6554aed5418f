/*
 * Drives a dialog that opens an account for a product the user picks. On open, it fills the
 * product list from a product-parameter cache held on the OTCFundService singleton, and queries
 * the server only when that cache is empty. The OK command checks that a product is selected, asks
 * the server whether a securities account already exists for it, and requests account opening only
 * when none is found. Success sets DialogResult to true and Cancel sets it to false. IsIdle is
 * cleared around the server calls and set back on each error path.
 */
namespace Bribebex.PTrade.OTCFund.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using Bribebex.PTrade.Core;
    using TORREBEX.Communication;
    using Newtonsoft.Json;

    /// <summary>
    /// 开立账户ViewModel
    /// </summary>
    public class OpenAcctViewModel : Plugin
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public OpenAcctViewModel()
            : base() 
        {
            // The list starts empty so bindings have a collection until OnOpened replaces it with
            // the shared cache.
            this.ProdtaList = new ObservableCollection<ExtProdProdArgQryResponse>();
        }

        /// <summary>
        /// 反馈结果
        /// </summary>
        public bool? DialogResult
        {
            // Stays null until a successful OK sets it to true or Cancel sets it to false.
            get { return this.GetValue(() => this.DialogResult); }
            set { this.SetValue(() => this.DialogResult, value); }
        }

        /// <summary>
        /// 产品列表
        /// </summary>
        public ObservableCollection<ExtProdProdArgQryResponse> ProdtaList
        {
            get { return this.GetValue(() => this.ProdtaList); }
            set { this.SetValue(() => this.ProdtaList, value); }
        }

        /// <summary>
        /// 选中产品
        /// </summary>
        public ExtProdProdArgQryResponse SelectedProdta
        {
            get { return this.GetValue(() => this.SelectedProdta); }
            set { this.SetValue(() => this.SelectedProdta, value); }
        }

        /// <summary>
        /// Because this is async void, the caller does not wait for the product load, and IsIdle
        /// stays false until the load finishes.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();

            this.IsIdle = false;

            await GetPrackInfo();

            this.IsIdle = true;
        }

        /// <summary>
        /// 确定命令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new DelegateCommand(async () =>
                    {
                        if (this.SelectedProdta == null)
                        {
                            MessageBox.Error("请选择产品！", "提示");
                            return;
                        }

                        this.IsIdle = false;

                        // The number is captured before the awaits, so both queries use the same
                        // product even if the selection changes meanwhile.
                        string prodtaNo = this.SelectedProdta.ProdtaNo;
                        var qryReply = await ExistsSecumAcct(prodtaNo);
                        if (qryReply.HasError)
                        {
                            this.IsIdle = true;
                            MessageBox.Error(string.Format("查询证券账户错误，{0}", qryReply.ErrorInfo), "提示");
                            return;
                        }
                        // Any returned row means an account already exists for this product, so
                        // opening is refused.
                        if (qryReply.Result.Count > 0)
                        {
                            this.IsIdle = true;
                            MessageBox.Error("account has been found！", "提示");
                            return;
                        }
                        // On success IsIdle is not reset, because the command ends by setting
                        // DialogResult instead.
                        var openreply = await OTCFundService.Instance.OpenAcct(prodtaNo);
                        if (openreply.HasError)
                        {
                            MessageBox.Error(openreply.ErrorInfo, "提示");
                            this.IsIdle = true;
                            return;
                        }

                        //确定开户
                        this.DialogResult = true;
                    });
            }
        }

        /// <summary>
        /// 证券账户查询
        /// </summary>
        /// <returns></returns>
        private Task<Reply<SecumAcctQryResponse>> ExistsSecumAcct(string prodtaNo)
        {
            //查询证券账户
            var qryReq = new SecumAcctQryRequest(this.SecuUser)
            {
                ProdtaNo = prodtaNo
            };
            // The task is returned without awaiting it, and OKCommand awaits it.
            return OTCFundService.Instance.Api.QuerySecumAcct(qryReq);
        }

        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand
        {
            get 
            {
                return new DelegateCommand(() =>
                    {
                        this.DialogResult = false;
                    });
            }
        }

        /// <summary>
        /// 查询产品信息接口
        /// </summary>
        /// <returns></returns>
        private async Task GetPrackInfo()
        {
            // The cache is shared through the singleton. After a failed query it stays empty, so
            // the next dialog retries the query.
            if(OTCFundService.Instance.ProdArgInfos.Count == 0)
            {
                var qryReply = await QueryExtProdProdArg();
                if (qryReply.HasError)
                {
                    MessageBox.Error(qryReply.ErrorInfo, "提示");
                }
                else
                {
                    OTCFundService.Instance.ProdArgInfos = new ObservableCollection<ExtProdProdArgQryResponse>(qryReply.Result);    
                }
            }
            // This assigns the shared collection itself, so the dialog and the cache hold the same
            // instance.
            this.ProdtaList = OTCFundService.Instance.ProdArgInfos;
        }

        /// <summary>
        /// 查询产品信息
        /// </summary>
        /// <returns></returns>
        private Task<Reply<ExtProdProdArgQryResponse>> QueryExtProdProdArg()
        {
            ExtProdProdArgQryRequest request = new ExtProdProdArgQryRequest(this.SecuUser);
            // Both attributes are optional, and a missing or empty value leaves the request field
            // at its default.
            var configItem = this.Global.SystemConfig.GetItem("QueryExtProdProdArgRequest");
            var prodType = configItem.GetAttribute("ProdType");
            if (!string.IsNullOrEmpty(prodType))
            {
                try
                {
                    // char.Parse accepts exactly one character: "1" gives '1', while "12" throws
                    // and the exception is swallowed.
                    request.ProdType = char.Parse(prodType);
                }
                catch (Exception)
                {
                }
            }

            var queryRequestNum = configItem.GetAttribute("QueryRequestNum");
            if (!string.IsNullOrEmpty(queryRequestNum))
            {
                try
                {
                    // For example, "50" gives 50, while non-numeric or out-of-range text throws
                    // and is swallowed.
                    request.QueryRequestNum = int.Parse(queryRequestNum);
                }
                catch (Exception) { }
            }

            return OTCFundService.Instance.Api.QueryExtProdProdArg(request);
        }
    }
}
