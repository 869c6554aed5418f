using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        
    }
}
