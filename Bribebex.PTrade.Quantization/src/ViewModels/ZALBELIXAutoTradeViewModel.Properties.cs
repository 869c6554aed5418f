namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 菜单(workspace)的内容数据 - 属性
    /// </summary>
    public partial class ZALBELIXAutoTradeViewModel
    {
        
    }
}
