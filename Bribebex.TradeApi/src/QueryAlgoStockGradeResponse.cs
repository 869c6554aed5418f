/*
 * Carries one stock's grade result within a market, and can be passed wherever an IResponse is
 * expected. Each property reads and writes through BindableBase's GetValue and SetValue, keyed by
 * a lambda that names that same property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class QueryAlgoStockGradeResponse : BindableBase, IResponse
    {
        public string MarketNo 
        { 
            get => GetValue(() => MarketNo);
            set => SetValue(() => MarketNo, value);
        }

        public string StockCode 
        { 
            get => GetValue(() => StockCode);
            set => SetValue(() => StockCode, value);
        }

        public string StockName 
        { 
            get => GetValue(() => StockName);
            set => SetValue(() => StockName, value);
        }

        public int GradeType
        { 
            get => GetValue(() => GradeType);
            set => SetValue(() => GradeType, value);
        }
    }
}
