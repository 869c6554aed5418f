/*
 * Loads OTC product codes for the current user, caches them on the shared OTCFundService instance,
 * and shows a filtered copy. On open or refresh, Refresh calls the trade API with a product kind
 * read from settings and passes the list to ExecuteCallback. ExecuteCallback replaces the shared
 * list and reapplies the search filter. The same callback is handed to the query parameter object,
 * so results it delivers can take that path too. Double-clicking a row publishes its codes to
 * listeners in the same group.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    [Export("QueryOTCProdCodeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOTCProdCodeViewModel : QueryPlugin
    {
        public QueryOTCProdCodeViewModel()
        {
            this.Title = OTCResource.QueryOTCProdCodeViewModelTitle;
            // QueryParam receives ExecuteCallback, so query results it hands back also update the
            // shared cache and the displayed list.
            this.QueryParam = new OTCProdCodeQueryParam(ExecuteCallback);
            this.ProCodeInfos = new ObservableCollection<SecumProCodeQryResponse>();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public string SearchText { get => GetValue(() => SearchText); set => SetValue(() => SearchText, value); }

        /// <summary>
        /// 查询参数
        /// </summary>
        public OTCProdCodeQueryParam QueryParam { get => GetValue(() => QueryParam); set => SetValue(() => QueryParam, value); }

        /// <summary>
        /// 产品信息列表
        /// </summary>
        public ObservableCollection<SecumProCodeQryResponse> ProCodeInfos { get => GetValue(() => ProCodeInfos); set => SetValue(() => ProCodeInfos, value); }

        /// <summary>
        /// 激活事件
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 查询业务
        /// </summary>
        protected override async Task Refresh()
        {
            QueryParam.CurrAmount = 0;
            var result = await QueryHolding();
            if(!result.HasError)
                ExecuteCallback(result.Result);
            else
                MessageBox.Error(result.ErrorInfo,"执行查询错误！");
        }

        #region 命令

        /// <summary>
        /// Each read of this property builds a new command; the IsIdle check skips filtering while
        /// the view is busy.
        /// </summary>
        public ICommand SearchCommand => new DelegateCommand(() =>
        {
            if (IsIdle)
                SearchData();
        });

        public ICommand RowDoubleClickCommand => new DelegateCommand<SecumProCodeQryResponse>((e) =>
        {
            if (e == null) return;
            // The message carries this view's GroupId and the view itself as Source, so receivers
            // can tell which group and sender it came from.
            EventAggregator.GetEvent<PubSubEvent<OTCCodeInputMessage>>().Publish(new OTCCodeInputMessage { Code=new OTCCode { ProdtaNo=e.ProdtaNo,ProdCode=e.ProdCode},GroupId=GroupId,Source=this});
        });
        #endregion

        #region 回调
        private void ExecuteCallback(List<SecumProCodeQryResponse> result)
        {
            if (result != null)
            {
                // A null result leaves both the cached list and the displayed list unchanged.
                OTCFundService.Instance.ProCodeInfos = new ObservableCollection<SecumProCodeQryResponse>(result);

                SearchData();
            }
        }

        #endregion

        #region 自定义方法
        private void SearchData()
        {
            // Both branches rebuild ProCodeInfos from the cached list, so the displayed collection
            // is a separate object from the cache.
            if (string.IsNullOrEmpty(SearchText))
            {
                ProCodeInfos = new ObservableCollection<SecumProCodeQryResponse>(OTCFundService.Instance.ProCodeInfos.ToList());
            }
            else
            {
                // A row stays if CompareResult matches the search text; for example, "00" keeps a
                // row whose ProdCode is "000123".
                var nfs = OTCFundService.Instance.ProCodeInfos.Where(cust => CompareResult(cust)).ToList();
                ProCodeInfos = new ObservableCollection<SecumProCodeQryResponse>(nfs);
            }
        }
        #endregion

        #region 第三方接口调用
        private async Task<Reply<SecumProCodeQryResponse>> QueryHolding()
        {
            var request = new SecumProCodeQryRequest(SecuUser);
            request.EnProdcodeKind = SettingService.Read<string>("OTC_Qry_ProdcodeKind");//要查讯的product_code的产品类型（0-非结构化产品，1-结构化产品）[字典表:ProdcodeKind]
            return await OTCFundService.Instance.Api.QuerySecumProCode(request, QueryParam);
        }
        #endregion

        /// <summary>
        /// 比较结果
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool CompareResult(SecumProCodeQryResponse e)
        {
            // String.Contains here is an ordinal, case-sensitive substring test, so "abc" does not
            // match a name containing "ABC".
            return e.ProdCode.Contains(SearchText) || e.ProdName.Contains(SearchText) || e.ProdcompanyName.Contains(SearchText);
        }
    }
}
