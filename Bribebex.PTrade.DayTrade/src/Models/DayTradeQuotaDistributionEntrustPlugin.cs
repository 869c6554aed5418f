/*
 * Specialises DayTradeEntrustPlugin for quota-distribution entrusts by overriding its
 * configuration hooks. The default amount comes from a stored setting and the query price is left
 * empty. The input flags are fixed, and some entrust error messages are replaced before the base
 * class shows them.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    using Bribebex.PBOXFAST.Infrastructure;

    public class DayTradeQuotaDistributionEntrustPlugin : DayTradeEntrustPlugin
    {
        protected override int ConfigDefaultAmount
        {
            get
            {
                // Read each time the property is accessed, so a changed
                // "QuotaDistributionDefaultQuota" setting takes effect on the next read.
                return SettingService.Read<int>("QuotaDistributionDefaultQuota");
            }
        }

        protected override bool NeedAddOptional
        {
            get
            {
                return false;
            }
        }

        protected override bool IsFillWithPosition
        {
            get
            {
                return false;
            }
        }

        protected override bool NeedClearInput
        {
            get
            {
                return false;
            }
        }

        protected override bool IsKeyBoard
        {
            get
            {
                return true;
            }
        }

        protected override double? QueryPrice
        {
            get
            {
                // Returns null, so this plugin supplies no query price.
                return new double?();
            }
        }

        protected override void ShowEntrustError(string errorInfo)
        {
            // If the message contains the text of string 6472, the whole message is swapped for
            // string 6484; any other message reaches the base unchanged.
            if (errorInfo.Contains(StringTable.Get(6472)))
            {
                errorInfo = StringTable.Get(6484);
            }
            base.ShowEntrustError(errorInfo);
        }

        public DayTradeQuotaDistributionEntrustPlugin()
        {
        }
    }
}
