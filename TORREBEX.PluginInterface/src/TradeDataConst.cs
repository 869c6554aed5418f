namespace TORREBEX.PluginInterface
{
    public static class TradeDataConst
    {
        /// <summary>
        /// Entrust directions of a credit account, as the entrust_bs character.
        /// </summary>
        public static class CrdtEntrustType
        {
            public const char 买入 = '1';
            public const char 卖出 = '2';
        }
    }
}
