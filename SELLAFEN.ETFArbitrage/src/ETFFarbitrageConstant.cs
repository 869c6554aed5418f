using System;

namespace SELLAFEN.ETFArbitrage
{
    /// <summary>
    /// ETF系统的常量
    /// </summary>
    public static class ETFConstant
    {
        /// <summary>
        /// 按钮显示的内容："买+申购"
        /// </summary>
        public const String BUY_AND_PURCHASE_CONTENT = "买+申购";
        /// <summary>
        /// 按钮显示的内容："买+赎回"
        /// </summary>
        public const string BUYETF_AND_REDEEM_CONTENT = "买+赎回";
        /// <summary>
        /// 按钮显示的内容："停止"
        /// </summary>
        public const string STOP_CONTENT = "停止";
        /// <summary>
        /// 监控项启停按钮的两种状态
        /// </summary>
        public const string Start = "启动";
        public const string Stop = "停止";
        /// <summary>
        /// "买+申购"过来的，状态"新建"
        /// </summary>
        public const string ADD_TRADE_STATUS = "新建";
        /// <summary>
        /// "买+申购"过来的，状态"申购"
        /// </summary>
        public const string PURCHASE_STATUS = "申购";
        /// <summary>
        /// "买+申购"过来的，状态"申购完成"
        /// </summary>
        public const string PURCHASE_COMPLETE_STATUS = "申购完成";
        /// <summary>
        /// "买+申购"过来的，状态"买篮子"
        /// </summary>
        public const string BUY_BASKET_STATUS = "买篮子";
        /// <summary>
        /// "买+申购"过来的，状态"买篮子完成"
        /// </summary>
        public const string BUY_BASKET_COMPLETE_STATUS = "买篮子完成";
        /// <summary>
        /// "买+申购"过来的，状态"卖篮子"
        /// </summary>
        public const string SELL_BASKET_STATUS = "卖篮子";
        /// <summary>
        /// 套利完成
        /// </summary>
        public const string COMPLETE_STATUS = "完成";

        /// <summary>
        /// 状态"买ETF"
        /// </summary>
        public const string BUY_ETF_STATUS = "买ETF";
        /// <summary>
        /// 状态"买ETF完成"
        /// </summary>
        public const string BUY_ETF_COMPLETE_STATUS = "买ETF完成";
        /// <summary>
        /// 状态"卖ETF"
        /// </summary>
        public const string SELL_ETF_STATUS = "卖ETF";
        /// <summary>
        /// 状态"赎回"
        /// </summary>
        public const string REDEEM_STATUS = "赎回";
        /// <summary>
        /// 状态"赎回完成"
        /// </summary>
        public const string REDEEM__COMPLETE_STATUS = "赎回完成";
        /// <summary>
        /// 溢价
        /// </summary>
        public const string PREMIUM_TYPE = "溢价";
        /// <summary>
        /// 折价
        /// </summary>
        public const string DISCOUNT_TYPE = "折价";
        /// <summary>
        /// 清空篮子类型
        /// </summary>
        public const string CLEAR_BASKET_TYPE = "清篮子";
        /// <summary>
        /// 新建Trade为AddTrade
        /// </summary>
        public const string ADD_TRADE = "AddTrade";

        /// <summary>
        /// 由截面过来为AddBasketTrade
        /// </summary>
        public const string ADD_BASKET_TRADE = "AddBasketTrade";

        /// <summary>
        /// 申购类型
        /// </summary>
        public const string PURCHASE_TYPE = "Purchase";
        /// <summary>
        /// 赎回类型
        /// </summary>
        public const string REDEEM_TYPE = "Redeem";
        /// <summary>
        ///买篮子类型
        /// </summary>
        public const string BUYBASKET_TYPE = "BuyBasket";
        /// <summary>
        /// 卖篮子类型
        /// </summary>
        public const string SELLBASKET_TYPE = "SellBasket";
        /// <summary>
        /// 买ETF类型
        /// </summary>
        public const string BUYETF_TYPE = "BuyETF";
        /// <summary>
        /// 卖ETF类型
        /// </summary>
        public const string SELLETF_TYPE = "SellETF";

        /// <summary>
        /// 买+申购类型
        /// </summary>
        public const string PURCHASE_AND_BUYBASKET_TYPE = "PurchaseAndBuyBasket";
        /// <summary>
        /// 买+赎回类型
        /// </summary>
        public const string BUY_AND_REDEEM_TYPE = "BuyETFAndRedeem";

        /// <summary>
        /// 继续赎回
        /// </summary>
        public const string CONTINUE_REDEEM_TYPE = "continueRedeem";

        /// <summary>
        /// 继续买篮子
        /// </summary>
        public const string ADD_BUYBASKET_TYPE = "AddBuyBasket";

        /// <summary>
        /// 接面发报的最小时间
        /// </summary>
        public const int JieMianInt = 8000;
    }
    #region 套利状态
    /// <summary>
    ///套利交易状态 （"买股票"、"买股票完成"、"买股票+申购"、"申购"、"申购完成"、"卖ETF"、"卖ETF完成"、"买ETF"、"买ETF完成"）
    /// </summary>
    public enum ETFTradeStatus
    {
        /// <summary>
        /// Members have no explicit values, so each one's number is its position: BuyStock is 0,
        /// and Stop, the last, is 15. Inserting or reordering members renumbers every later one.
        /// That matters to any stored or serialized number; Newtonsoft.Json writes enums as numbers
        /// unless a string converter is set.
        /// </summary>
        [System.ComponentModel.Description("买股票")]

        /// <summary>
        /// 买股票
        /// </summary>
        BuyStock,
        /// <summary>
        /// The Description text is the Chinese label for the state. It is kept separately from the
        /// member name, so renaming a member leaves the label unchanged.
        /// </summary>
        [System.ComponentModel.Description("买股票完成")]

        /// <summary>
        /// 买股票完成
        /// </summary>
        BuyStockFinished,
        /// <summary>
        /// This combined state shares its label pattern with the "买+申购" button and type strings in
        /// ETFConstant. Keep the wording in both places aligned if either changes.
        /// </summary>
        [System.ComponentModel.Description("买股票+申购")]

        /// <summary>
        /// 买股票+申购
        /// </summary>
        BuyStockAndApply,
        [System.ComponentModel.Description("申购")]

        /// <summary>
        /// 申购
        /// </summary>
        Apply,
        [System.ComponentModel.Description("申购完成")]

        /// <summary>
        /// 申购完成
        /// </summary>
        ApplyFinished,
        [System.ComponentModel.Description("卖ETF")]

        /// <summary>
        /// 卖ETF
        /// </summary>
        SellETF,
        [System.ComponentModel.Description("卖ETF完成")]

        /// <summary>
        /// 卖ETF完成
        /// </summary>
        SellETFFinished,
        [System.ComponentModel.Description("买ETF")]

        /// <summary>
        /// 买ETF
        /// </summary>
        BuyETF,
        [System.ComponentModel.Description("买ETF完成")]

        /// <summary>
        /// 买ETF完成
        /// </summary>
        BuyETFFinished,
        [System.ComponentModel.Description("赎回")]

        /// <summary>
        /// 赎回
        /// </summary>
        Redeem,
        [System.ComponentModel.Description("赎回完成")]

        /// <summary>
        /// 赎回完成
        /// </summary>
        RedeemFinished,
        /// <summary>
        /// This is the combined buy-ETF-then-redeem state, the counterpart of BuyStockAndApply for
        /// the redeem side.
        /// </summary>
        [System.ComponentModel.Description("买ETF+赎回")]

        /// <summary>
        /// 买ETF+赎回
        /// </summary>
        BuyETFAndRedeem,
        /// <summary>
        /// The member name says Stock, but the label says basket (卖篮子). The label matches
        /// ETFConstant.SELL_BASKET_STATUS, not the member name.
        /// </summary>
        [System.ComponentModel.Description("卖篮子")]

        /// <summary>
        /// 卖篮子
        /// </summary>
        SellStock,
        /// <summary>
        /// The label is 卖篮子完成, again basket-worded despite the Stock member name.
        /// </summary>
        [System.ComponentModel.Description("卖篮子完成")]

        /// <summary>
        /// 卖篮子完成
        /// </summary>
        SellStockFinished,
        /// <summary>
        /// Init is 14, not 0, so an unassigned or default ETFTradeStatus field reads as BuyStock,
        /// not Init. Set Init explicitly where a fresh trade needs it.
        /// </summary>
        [System.ComponentModel.Description("初始化")]

        /// <summary>
        /// 初始化
        /// </summary>
        Init,
        /// <summary>
        /// This shares its label with ETFConstant.STOP_CONTENT, the button caption.
        /// </summary>
        [System.ComponentModel.Description("停止")]

        /// <summary>
        /// 停止
        /// </summary>
        Stop
    }

    /// <summary>
    /// 交易方向
    /// </summary>
    public enum ETFTtradeDirection
    {
        /// <summary>
        /// Premium is 0, so it is the default value of ETFTtradeDirection. An unset direction reads
        /// as a premium. The label matches ETFConstant.PREMIUM_TYPE.
        /// </summary>
        [System.ComponentModel.Description("溢价")]
        Premium,
        /// <summary>
        /// Discount is 1. Its label matches ETFConstant.DISCOUNT_TYPE, so changing either text
        /// alone leaves the enum label and the constant out of step.
        /// </summary>
        [System.ComponentModel.Description("折价")]
        Discount
    }
}
#endregion
