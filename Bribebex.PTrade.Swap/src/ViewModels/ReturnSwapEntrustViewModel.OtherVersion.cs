// Another version's member of ReturnSwapEntrustViewModel, moved aside (Left out): nothing calls it, and it
// reads that version's ViewData and SwapUser.Cache, which this version has not.
namespace Bribebex.PTrade.Swap.ViewModels
{
    public partial class ReturnSwapEntrustViewModel
    {
        /// <summary>
        /// Loads the security for the current view symbol. Unless force is set, the per-user cache
        /// is used first. A failed or empty query clears SwapCode and returns false. A successful
        /// one fills the cache.
        /// </summary>
        protected async Task<bool> Reloadcode(bool force=false)
        {
            if (SwapUser == null)
            {
                return false;
            }

            // 不强制刷新则使用缓存
            if (!force)
            {
                var cache = SwapUser.Cache.GetSwapCode(this.ViewData.SwapMarketType, ViewData.Symbol);
                if (cache != null)
                {
                    this.SwapCode = cache;
                    return true;
                }
            }

            var request = new SwapCodeQryRequest(SwapUser)
            {
                SecurityCode = this.ViewData.Symbol,
                Exchange = this.ViewData.SwapMarketType.GetDescription(),
            };
            var reply = await this.SwapCodeQry(request);
            if (reply.HasError || reply.Response == null)
            {
                this.SwapCode = null;
                return false;
            }
            else
            {
                this.SwapCode = reply.Response;
                SwapUser.Cache.AddOrUpdateSwapCode(this.SwapCode);
                return true;
            }
        }
    }
}
