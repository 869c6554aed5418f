/*
 * Gives each focusable control across the dialogs its own fixed integer, so code that moves focus
 * can name a target by a number no other dialog shares. Regions group the targets by dialog up to
 * TriggerPrice = 62. From OptionCode = 63 the members stand ungrouped. Every value is written out,
 * running without a gap from 0 to 192, so converting a number back with Enum.ToString or
 * Enum.Parse yields exactly one name.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{/// <summary>
/// 弹框唯一标识
/// </summary>
    public enum FocusedElement
    {
        /// <summary>
        /// Zero is None, so an unset FocusedElement field means no element takes focus. Values are
        /// fixed and unique across every dialog group, so a new entry must take the next free
        /// number rather than reuse one.
        /// </summary>
        None = 0,
        /// <summary>
        /// Default, OperatorNo, Password and Captcha stand outside any region and take 1 to 4,
        /// ahead of the first dialog group.
        /// </summary>
        Default = 1,
        OperatorNo = 2,
        Password = 3,
        Captcha = 4,
        #region 修改密码
        /// <summary>
        /// The three change-password inputs take 5 to 7, in the order old, new, then the repeated
        /// new password.
        /// </summary>
        OldPassword = 5,
        NewPassword = 6,
        ReNewPassword = 7,
        #endregion

        #region 条件单窗口
        /// <summary>
        /// The amount, balance and percentage inputs here correspond to the entry modes in
        /// EntrustAmountType.
        /// </summary>
        EntrustAmount = 8,
        EntrustAmountInput = 9,
        EntrustBalanceInput = 10,
        EntrustBalancePer = 11,
        EntrustAmountPer = 12,
        EntrustPrice = 13,
        StockCode = 14,
        #endregion

        #region 修改委托地址
        /// <summary>
        /// Station name, address and port take 15 to 17; all three belong to the one dialog for
        /// changing the order address.
        /// </summary>
        StationName = 15,
        StationAddress = 16,
        StationPort = 17,
        #endregion

        #region 一键交易输入框
        /// <summary>
        /// The buy side and the sell side each get their own four targets, so one input per side
        /// can be told apart when both panels are open.
        /// </summary>
        StockCodeBuy = 18,
        EntrustPriceBuy = 19,
        EntrustAmountBuy = 20,
        EntrustBalanceBuy = 21,
        StockCodeSell = 22,
        EntrustPriceSell = 23,
        EntrustAmountSell = 24,
        EntrustBalanceSell = 25,
        #endregion

        #region 股权分红
        /// <summary>
        /// Several groups hold a single target, such as this one at 26, yet each group still takes
        /// a value of its own rather than reusing another group's.
        /// </summary>
        DividendMethod = 26,
        #endregion

        #region 标准券压转
        OutCode = 27,
        InCode = 28,
        #endregion

        #region 利息入账
        EntrustBalance = 29,
        #endregion

        #region 下单
        Entrust = 30,
        #endregion

        #region 二次输入密码窗口
        /// <summary>
        /// Ok and Cancel are buttons, not input fields, so focus can land on a button.
        /// </summary>
        Ok = 31,
        Cancel = 32, // 取消按钮
        #endregion

        #region 登录信息设置
        QueryType = 33,
        StockAccount = 34,
        #endregion

        #region 查询输入窗口
        StartDate = 35,
        EndDate = 36,
        #endregion

        #region 新股新债购买
        SplitNumber = 37,
        #endregion

        #region 资金转账
        /// <summary>
        /// The fund-transfer targets take 38 to 41, in the order bank, currency, fund password,
        /// bank password.
        /// </summary>
        BankNo = 38,
        MoneyType = 39,
        FundPassword = 40,
        BankPassword = 41,
        #endregion

        #region 分红配股
        OccurBalance = 42,
        #endregion

        #region 股份行权
        CostPrice = 43,
        #endregion

        #region 融资融券合约变更
        IncomeBalance = 44,  // 收益金额
        CompactType = 45,  // 负债类型
        ApplyQuota = 46,  // 申请额度
        #endregion

        #region 融资融券合约展期
        Direction = 47,  // 方向
        #endregion

        #region 买卖默认股数
        DefaultAmount = 48, // 默认股数
        LeftAmount = 49, //留存股数
        RightAmount = 50, //转出股数
        #endregion

        #region 计划任务-条件单默认值
        WarningPriceTemp = 51,  // 预警价
        #endregion

        #region 证券业务拆单设置
        BaseDeffier = 52,   // 基准差
        ObjectUpDown = 53,  // 目标涨跌
        PriceDeffierTrap = 54,  // 价格差异陷阱
        #endregion

        #region 期权签约
        TransferCode = 55,  // 转让编码
        TraderId = 56,  // 交易商代码
        OppoTraderId = 57,  // 对手交易商代码
        #endregion

        #region OTC收益互换
        CbpConferId = 58,  // 会议代码
        Remark = 59,  // 备注
        #endregion

        #region 机构代码
        AgencyNo = 60,  // 机构代码
        OppoAgencyNo = 61,  // 对手方机构代码
        #endregion

        #region 条件单弹窗
        /// <summary>
        /// New targets go after the highest value, which is 62 here.
        /// </summary>
        TriggerPrice = 62,  // 触发价格
        #endregion

        /// <summary>
        /// From here on, members belong to no region, so this file does not record which dialog
        /// owns each one. The numbering still runs on from 62 without a gap.
        /// </summary>
        OptionCode = 63,
        EntrustAmountTextBox = 64,
        EntrustBS = 65,
        NumeredIit = 66,
        Amount = 67,
        BtnEntrustBuy = 68,
        BtnEntrustSell = 69,
        Button = 70,
        Buy = 71,
        BuyConfirm = 72,
        BuyEntrustCountTextBox = 73,
        BuyEntrustPosition = 74,
        /// <summary>
        /// Spellings such as BuyEntrutPrice stand as they are. Renaming a member leaves its number
        /// unchanged but breaks any code or stored string that refers to it by name.
        /// </summary>
        BuyEntrutPrice = 75,
        BuyInputBox = 76,
        /// <summary>
        /// BuyInputBox (76) and BuyInputBoxes (77) are separate targets, as are SellInputBox (127)
        /// and SellInputBoxes (128), so a name that differs by one letter picks a different
        /// control.
        /// </summary>
        BuyInputBoxes = 77,
        BuyMoneyTextBox = 78,
        BuyPriceBox = 79,
        BuyPriceTextBox = 80,
        BuyQuoteCode = 81,
        BuySplitComboBox = 82,
        Code = 83,
        Ctrl_BasePrice = 84,
        Ctrl_BuyLevel = 85,
        Ctrl_CallbackRatio = 86,
        Ctrl_EntrustAmount = 87,
        Ctrl_RiseFallRatio = 88,
        Ctrl_StockCode = 89,
        DeadLineTextBox = 90,
        DefaultBuy = 91,
        DefaultSell = 92,
        ETFApply = 93,
        ETFCode = 94,
        EntrustButton_Buy = 95,
        EntrustButton_Sell = 96,
        EntrustCode = 97,
        EntrustPriceInput = 98,
        EntrustQtyBuy = 99,
        EntrustQtySell = 100,
        EntrustStkCode = 101,
        EntrustTextBox_Buy = 102,
        EntrustTextBox_Sell = 103,
        FaceEntrustPrice = 104,
        FallRatio = 105,
        FastTradeBuy = 106,
        FastTradeSell = 107,
        /// <summary>
        /// FirstElement (108), FirstInput (109), FirstControl (149) and FirstEditor (158) are four
        /// distinct values, not aliases of one another.
        /// </summary>
        FirstElement = 108,
        FirstInput = 109,
        GrabLimitUpBuy = 110,
        GrabLimitUpSell = 111,
        InitPrice = 112,
        InputBuyRatio = 113,
        InputSellRatio = 114,
        MainFundAccountInput = 115,
        PlanAmountInput = 116,
        PriceOffset = 117,
        QueryData = 118,
        QuoteCode = 119,
        QuoteControl = 120,
        Reset = 121,
        Sell = 122,
        SellConfirm = 123,
        SellEntrustCountTextBox = 124,
        SellEntrutPosition = 125,
        SellEntrutPrice = 126,
        SellInputBox = 127,
        SellInputBoxes = 128,
        SellMoneyTextBox = 129,
        SellPriceBox = 130,
        SellPriceTextBox = 131,
        SellSplitComboBox = 132,
        StockCodeInput = 133,
        StockEntrustGrid = 134,
        StockPartText = 135,
        Text = 136,
        TextBox = 137,
        TextBoxBasePrice = 138,
        TextBoxCallback = 139,
        TextBoxEntrustAmount = 140,
        TextBoxFallRadio = 141,
        TextBoxPriceOffset = 142,
        TextBoxRiseFall = 143,
        TextBoxStockCode = 144,
        TextBoxStockNum = 145,
        Tool = 146,
        UcEntrustBuyInfoApex = 147,
        UcEntrustSellInfoApex = 148,
        FirstControl = 149,
        SecondControl = 150,
        UpConvertibleCancelRateTB = 151,
        BackConvertibleCancelRateTB = 152,
        SPLIT_AMOUNT = 153,
        XXGC_WTJE = 154,
        BankInfo = 155,
        ControlContent = 156,
        UnderlyCode = 157,
        FirstEditor = 158,
        EntrustPriceUnit = 159,
        EntrustPriceBuyUnit = 160,
        EntrustPriceSellUnit = 161,
        EntrustPriceBuyInput = 162,
        EntrustPriceSellInput = 163,
        EntrustAmountUnit = 164,
        EntrustAmountBuyUnit = 165,
        EntrustAmountSellUnit = 166,
        /// <summary>
        /// The three handicap amount targets take 167 to 169. The unsuffixed name is the first of
        /// the three, not a shared alias for them.
        /// </summary>
        Handicap_EntrustAmount = 167,
        Handicap_EntrustAmount_1 = 168,
        Handicap_EntrustAmount_2 = 169,
        SecurityCode = 170,
        EntrustButton = 171,
        /// <summary>
        /// The six five-level entry targets take 172 to 177, with the buy and sell price and amount
        /// first and the two quick-amount targets last.
        /// </summary>
        FiveEntrustPriceBuy = 172,
        FiveEntrustPriceSell = 173,
        FiveEntrustAmountBuy = 174,
        FiveEntrustAmountSell = 175,
        FiveEntrustQuickAmount3 = 176,
        FiveEntrustQuickAmountReverse3 = 177,
        MouseInputAmount = 178,
        Input_StockCode = 179,
        FastEntrustAmount = 180,
        SwapCode = 181,
        EntrurstPrice = 182,
        EntrurstAmount = 183,
        OperatorName = 184,
        EntrustSwitchProdCode = 185,
        QryEntrust = 186,
        ProdCode = 187,
        Price = 188,
        LimitPrice = 189,
        WarningPricePreview = 190,
        OpPassword = 191,
        /// <summary>
        /// ReOpPassword = 192 is the highest value, so the next new target takes 193.
        /// </summary>
        ReOpPassword = 192,
    }
}
