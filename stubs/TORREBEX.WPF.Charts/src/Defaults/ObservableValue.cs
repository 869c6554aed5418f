// Stand-in for LiveCharts 0.9's ObservableValue (carried by the program as TORREBEX.WPF.Charts.Defaults).
namespace TORREBEX.WPF.Charts.Defaults
{
    public class ObservableValue
    {
        public ObservableValue()
        {
        }

        public ObservableValue(double value)
        {
            Value = value;
        }

        public double Value { get; set; }
    }
}
