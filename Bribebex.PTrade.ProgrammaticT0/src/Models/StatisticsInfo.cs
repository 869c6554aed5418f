/*
 * Holds a key and a display name for one statistics entry as two bindable properties, each read
 * and written through the base GetValue and SetValue calls.
 */
namespace Bribebex.PTrade.ProgrammaticT0.Models
{
    public class StatisticsInfo : Bribebex.WPF.Core.BindableBase
    {
        public string StatisticsKey
        {
            get { return GetValue(() => StatisticsKey); }
            set { SetValue(() => StatisticsKey, value); }
        }

        public string StatisticsName
        {
            get { return GetValue(() => StatisticsName); }
            set { SetValue(() => StatisticsName, value); }
        }
    }
}
