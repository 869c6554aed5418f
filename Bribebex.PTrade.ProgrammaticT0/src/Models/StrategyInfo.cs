/*
 * Pairs a numeric strategy number with its name as two bindable properties, each read and written
 * through the base GetValue and SetValue calls.
 */
namespace Bribebex.PTrade.ProgrammaticT0.Models
{
    public class StrategyInfo : Bribebex.WPF.Core.BindableBase
    {
        public int StrategyNo
        {
            get { return GetValue(() => StrategyNo); }
            set { SetValue(() => StrategyNo, value); }
        }

        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }
    }
}
