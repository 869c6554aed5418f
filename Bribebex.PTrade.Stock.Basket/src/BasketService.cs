/*
 * Gives basket-wide static settings and one permission check. It supplies preference keys for the
 * default entrust price and over-price options, and descriptors for the two system baskets. It
 * also keeps the list of reserved system basket names. Static field initializers run in textual
 * order, so the two basket descriptors already hold their names when SystemBasketNames reads them.
 * All members are static, so callers use them without creating an instance.
 */
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// 篮子主板提供的服务
    /// </summary>
    public partial class BasketService
    {
        /// <summary>
        /// These three paths sit under SystemSetting and serve as keys for the basket's default
        /// price type, over-price type and over-price value.
        /// </summary>
        public static string PRE_BASKET_DEFAULT_ENTRUSTPRICE_TYPE = "SystemSetting/BasketDefaultEntrustPriceType";
        public static string PRE_BASKET_DEFAULT_OVERPRICE_TYPE = "SystemSetting/BasketDefaultOverPriceType";
        public static string PRE_BASKET_DEFAULT_OVERPRICE_VALUE = "SystemSetting/BasketDefaultOverPriceValue";

        /// <summary>
        /// 系统组合-账户持仓 篮子key,name
        /// </summary>
        public static BasketInfo SecuPositionBasketInfo = new BasketInfo()
        {
             BasketKey = "系统组合-账户持仓",
             BasketName = "系统组合-账户持仓",
        };

        /// <summary>
        /// 组合调仓-篮子key,name
        /// </summary>
        public static BasketInfo ChangePositionBasketInfo = new BasketInfo()
        {
            BasketKey = "系统组合-调仓篮子",
            BasketName = "系统组合-调仓篮子",
        };

        /// <summary>
        /// 系统组合名称集合
        /// </summary>
        public static string[] SystemBasketNames = new string[] {"持仓篮子", SecuPositionBasketInfo.BasketName, ChangePositionBasketInfo.BasketName };

        /// <summary>
        /// 立即执行是否具有组合调仓权限
        /// </summary>
        /// <returns></returns>
        public static bool IsEnableChangePosition()
        {
            // The check asks RightHelper whether the special-tool menu grants the basket
            // rebalancing key, passing null as the third argument.
            return RightHelper.HasRight(new ConfigItem() 
            { Key = Constant.SPECIAL_TOOL_BASKET_CHANGE_POSITION }, Constant.MENU_SPECIAL_TOOL, null);
        }
    }
}
