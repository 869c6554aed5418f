/*
 * Checkable strategy entry with key, display name and remark, each raising PropertyChanged through
 * ModelBase when changed.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class StrategyModel : ModelBase
    {
        public StrategyModel(string key, bool isChecked, string name)
        {
            this.Key = key;
            this.IsChecked = isChecked;
            // Remark starts as an empty string rather than null; these constructor assignments
            // also raise PropertyChanged, though nothing can have subscribed yet.
            this.Remark = "";
            this.Name = name;
        }

        private string key;
        public string Key
        {
            get { return key; }
            set { SetProperty<string>(ref key, value); }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty<string>(ref name, value); }
        }

        private string remark;
        public string Remark
        {
            get { return remark; }
            set { SetProperty<string>(ref remark, value); }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty<bool>(ref isChecked, value); }
        }
    }
}
