namespace SELLAFEN.Assets
{
    /// <summary>Texts shared by the SELLAFEN modules. Entrust_OrderNomal and Entrust_Close are also the words the cross-futures monitor tells opening from closing by.</summary>
    public static class Resources
    {
        public const string Prompt_Common = "提示";
        public const string Text_StrategyInitRed = "请先选择并初始化策略";
        public const string Entrust_OrderNomal = "建仓";
        public const string Entrust_Close = "平仓";
    }
}
