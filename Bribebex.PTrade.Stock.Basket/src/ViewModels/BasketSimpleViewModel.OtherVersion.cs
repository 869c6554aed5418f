namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    using System.Runtime.CompilerServices;

    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;

    /// <summary>
    /// Another version's load of the simple basket's trade day (moved from BasketSimpleViewModel.OptionFutures.cs;
    /// Left out): it asks a tool-date web service (HttpHelper.DoGetAsync, Global.ActionCode, SetMenuNum)
    /// that no file of this version holds, and nothing calls it; this version's screen restores its
    /// basket and trade day in OnImportsSatisfied.
    /// </summary>
    public partial class BasketSimpleViewModel
    {
        /// <summary>
        /// 加载交易数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async void LoadTradeData()
        {
            // Only the text before the first '/' is stored as the trade day, so a reply "a/b"
            // stores "a". An empty or null reply falls back to today in yyyyMMdd form.
            var tradeDay = await HttpHelper.DoGetAsync("Tool/GetToolDate", Global.ActionCode, ToolMenuId);
            if (!string.IsNullOrEmpty(tradeDay))
                Global.UserConfig.SetItem("BasketSimpleTradeDay", tradeDay.Split('/')[0]);
            else
                Global.UserConfig.SetItem("BasketSimpleTradeDay", System.DateTime.Today.ToString("yyyyMMdd"));
            SetMenuNum(Global.UserConfig.GetDateTimeItem("BasketSimpleTradeDay", System.DateTime.Today.ToString("yyyyMMdd")) > System.DateTime.Today ? 0 : 0);

        }
    }
}
