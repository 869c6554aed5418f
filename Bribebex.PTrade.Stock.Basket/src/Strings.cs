namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// Texts of the basket setting screen: captions, messages, the import filter and the
    /// column names of the basket template it exports ({0} the error text).
    /// </summary>
    internal static class Strings
    {
        public const string MessageBoxTitle = "提示";
        public const string MessageTipCaption = "询问";
        public const string BasketHelpCaption = "帮助";
        public const string BasketHelpInfo = "组合篮子文件为CSV格式，首行为列名，各列依次为：成份代码、成份名称、委托数量、市场、相对权重、绝对权重、委托类型。";
        public const string ImportFilter = "CSV文件(*.csv)|*.csv";
        public const string PleaseAddBasket = "请先添加组合篮子";
        public const string BasketAlreadyExist = "组合篮子已存在，是否覆盖？";
        public const string BasketAlreadyExisted = "组合篮子已存在";
        public const string BasketNameAlreadyExits = "组合篮子名称已存在";
        public const string DoNotSupportedBasketComponents = "不支持的篮子成份";
        public const string ExistSelectComponents = "当前篮子已有成份，是否替换？";
        public const string CannotOpenCSVFile = "无法打开CSV文件";
        public const string FileTypeError = "文件格式错误";
        public const string ExportSuccessfully = "导出成功";
        public const string ExportFail = "导出失败：{0}";
        public const string BasketName = "组合篮子模板";
        public const string ComponentCode = "成份代码";
        public const string ComponentName = "成份名称";
        public const string EntrustAmount = "委托数量";
        public const string Market = "市场";
        public const string RelativeWeight = "相对权重";
        public const string AbsoluteWeight = "绝对权重";
        public const string BasketEntrustType = "委托类型";
        public const string ShangHaiPuDongFaZhanYinHang = "浦发银行";
        public const string BasketCreditBuyStandard = "普通买入";
        public const string BasketCreditSellStandard = "普通卖出";
        public const string BasketCreditBuyOnly = "担保品买入";
        public const string BasketCreditSellOnly = "担保品卖出";
        public const string BasketCreditBuyForSecurities = "买券还券";
        public const string BasketCreditSellForSecurities = "融券卖出";
        public const string BasketCreditBuyForFunds = "卖券还款";
        public const string BasketCreditSellForFunds = "融资买入";
    }
}
