/*
 * Pairs one ArbitrageData with a checked flag, and stores both through the Setting base's GetValue
 * and SetValue accessors.
 */
namespace SELLAFEN.FutureSpotArbitrage
{
    public class Info : Setting
    {
        public Info(ArbitrageData a)
        {
            this.ArbitrageData = a;
            // Every new wrapper starts unchecked, whatever the data it wraps.
            this.IsChecked = false;
        }
        public ArbitrageData ArbitrageData
        {
            get => GetValue(() => ArbitrageData);

            set => SetValue(() => ArbitrageData, value);
        }

        public bool IsChecked
        {
            get => GetValue(() => IsChecked);

            set => SetValue(() => IsChecked, value);
        }
    }

}
