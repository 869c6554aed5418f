/*
 * Carries an int AdjustType, three double quotas and an int SerialNo for a Request subtype. Every
 * setter stores its value as given, so nothing here makes TotalApplyQuota equal FinApplyQuota plus
 * SloApplyQuota.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class MarginQuoteAdjustRequest : Request
    {
        private int adjustType;
        private double finApplyQuota;
        private double sloApplyQuota;
        private double totalApplyQuota;

        public MarginQuoteAdjustRequest(IUser user) : base(user)
        {
        }

        public int AdjustType
        {
            get => 
                this.adjustType;
            set => 
                this.adjustType = value;
        }

        public double FinApplyQuota
        {
            get => 
                this.finApplyQuota;
            set => 
                this.finApplyQuota = value;
        }

        public double SloApplyQuota
        {
            get => 
                this.sloApplyQuota;
            set => 
                this.sloApplyQuota = value;
        }

        public double TotalApplyQuota
        {
            get => 
                this.totalApplyQuota;
            set => 
                this.totalApplyQuota = value;
        }
        /// <summary>
        /// This is an auto-property and an int, whereas MarginQuoteAdjustWithdrawRequest declares
        /// SerialNo as a string, so passing a value from one to the other needs a conversion.
        /// </summary>
        public int SerialNo { get; set; }
    }
}
