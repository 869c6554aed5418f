/*
 * Lists every swap deal across all of the user's contracts and exports them to CSV. Refresh
 * queries the trade API once per contract, merges the successful replies and assigns AllDealInfos
 * in one step. The export command flattens whatever AllDealInfos holds into a DataTable under
 * fixed headers, passes it to FileHelper and reports the outcome through Notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Data;

using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure.Converters;
using Bribebex.WPF.Core;
using System.Windows.Input;
using Bribebex.Core;

namespace Bribebex.PTrade.Swap.ViewModels
{
    [Export("ReturnSwapAllDealQryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReturnSwapAllDealQryViewModel : QueryPlugin
    {
        public ObservableCollection<SwapDealQryResponse> AllDealInfos
        {
            get { return GetValue(() => AllDealInfos); }
            set { SetValue(() => AllDealInfos, value); }
        }

        public ReturnSwapAllDealQryViewModel()
        {
            AllDealInfos = new ObservableCollection<SwapDealQryResponse>();
        }

        public override async void OnOpened()
        {
            await base.OnRefresh();
        }

        protected override async Task Refresh()
        {
            Reply<SwapDealQryResponse> ret = new Reply<SwapDealQryResponse>();
            // Contracts are queried one at a time, each awaited before the next; with no contracts
            // the loop does nothing and the list ends up empty.
            var contrats = SwapUser.TradeData.GetContractInfos();
            foreach (var contrat in contrats)
            {
                var qryDeal = new SwapDealQryRequest(SwapUser) { ContractId = contrat.ContractId };
                var result = await SwapUser.Api.QuerySwapDeal(qryDeal);
                // A failed contract query is skipped with no message, so the list may be partial.
                if (!result.HasError)
                {
                    ret.Result.AddRange(result.Result);
                }
            }

            // Assigned once after the loop, so the view never sees a partly filled list.
            AllDealInfos = new ObservableCollection<SwapDealQryResponse>(ret.Result);
        }

        public ICommand ExportCommand
        {
            get
            {
                // Each read of the property builds a new DelegateCommand around OnExport.
                return new DelegateCommand(OnExport);
            }
        }

        private void OnExport()
        {
            DataTable dt = new DataTable();
            // Header order must match the value array below, since rows are added by position;
            // adding or moving a header needs the matching value at the same index. Paired headers
            // hold a raw value, then its text form.
            string[] str = { "资金账号", "账户资产编号", "成交编号","委托编号","证券代码","委托属性（类型）","委托属性","成交类型（类型）","成交类型",
                "交易类别（类型）","交易类别","买卖方向（类型）","买卖方向","开平仓方向（类型）","开平仓方向","成交日期","成交时间","成交数量","成交价格",
                "成交金额","备兑标志（类型）", "备兑标志","投资类型","最小成交量","资产属性","购回日期","算法母单编号","记录时间"}; 

            foreach (var s in str)
            {
                dt.Columns.Add(s);
            }

            DictionaryConverter converter = new DictionaryConverter();
            foreach (var response in AllDealInfos)
            {
                // Values are in header order, 28 of each. BusinessTime above 1000000 is divided by
                // 1000, so 93015000 becomes "93015", while 93015 stays as it is. AssetProp is
                // taken from the user, so every row shares it.
                object[] obj = { response.ContractId, response.AccountCode, response.BusinessId, response.OrderId, response.SecurityCode,
                    response.EntrustProp,converter.Convert(response.EntrustProp,typeof(string),1200,null),
                    response.EntrustType,converter.Convert(response.EntrustType,typeof(string),1202,null),
                    response.ExchangeType,converter.Convert(response.ExchangeType,typeof(string),100008,null),
                    response.OrderSide,converter.Convert(response.OrderSide,typeof(string),100004,null),
                    response.EntrustOC,response.EntrustOCTrans,response.InitDate,Convert.ToString(response.BusinessTime>1000000?response.BusinessTime/1000:response.BusinessTime), 
                    response.BusinessAmount,response.BusinessPrice,response.BusinessBalance,
                    response.CoveredFlag,response.CoveredFlagTrans,response.HedgeType,response.FexMinVolume,SwapUser.AssetProp,
                    response.RepurchaseDate,response.SchemeCode,response.ExportTime};
                dt.Rows.Add(obj);
            }
            Exception ex;
            // The name is "Deal_" plus today's date as yyyyMMdd, so exports made on the same day
            // share a name.
            if (FileHelper.ExportCSVFile(dt, "Deal_" + DateTime.Now.ToString("yyyyMMdd"), out ex))
            {
                Notification.Success("导出成功！");
            }
            else
            {
                // A failure that returns no exception shows no message at all.
                if(ex != null)
                Notification.Error(string.Format("收益互换盘后成交信息导出错误，错误信息:{0}",ex.Message));
            }
        }


    }
}
