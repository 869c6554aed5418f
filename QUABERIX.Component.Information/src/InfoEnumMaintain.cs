/*
 * Defines enums for announcement scope, information market category and in/out direction, plus the
 * delegate type for events that carry QuaberixInfoDetailEventArgs.
 */
namespace QUABERIX.Component.Information
{
    public enum AnnouncementType
    {
        IndividualStock = 0,
        Market = 1,        
    }

    public enum InfoMarketType
    {
        /// <summary>
        /// Only HS has an explicit value (0), and later members number upward from it, so inserting
        /// or reordering a member changes the stored value of every member after it.
        /// </summary>
        HS = 0,         //沪深
        HK,             //港股
        Fund,           //基金
        OnShoreRMB,     //在岸
        RMBFX,          //人民币汇率
        Bond,           //债券
        Future,         //期货
        Global,         //环球
        GlbalFuture,    //环球期货
        FXFuture,       //外汇期货
        OffShoreRMB,    //离岸
        FXNews,         //财经要闻(外汇)
        CentralBank,    //央行公告(外汇)
        Macro,          //宏观信息(外汇)       
    }

    public enum InOutDirection
    {
        Normal,
        In,
        Out,
    }

    public delegate void QuaberixInfoDetailEventHandler(object sender, QuaberixInfoDetailEventArgs e);

}
