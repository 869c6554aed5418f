/*
 * Holds miscellaneous arbitrage settings as observable properties stored through the base
 * Setting's GetValue/SetValue, with defaults set in the constructor. Validate accepts an empty
 * HandicapRatio and otherwise requires every colon-separated part to be a number from 0 to 1,
 * reporting failure through the owning setting's container message box.
 */
using System;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class OtherSetting : Setting
    {
        public OtherSetting()
        {
            // Defaults to 08:00 local time on the day the object is created.
            EtfUpdateTime = DateTime.Now.Date.AddHours(8);
            MaxBuyBasisDiff = 100;
            MinSellBasisDiff = 0;
            HandicapOffset = 1;
        }

        /// <summary>
        /// Colon-separated ratios such as "0.3:0.7"; Validate checks each part's format and range
        /// only, not how the parts add up.
        /// </summary>
        public string HandicapRatio
        {
            get { return GetValue(() => HandicapRatio); }
            set { SetValue(() => HandicapRatio, value); }
        }

        public double MaxBuyBasisDiff
        {
            get { return GetValue(() => MaxBuyBasisDiff); }
            set { SetValue(() => MaxBuyBasisDiff, value); }
        }

        public double MinSellBasisDiff
        {
            get { return GetValue(() => MinSellBasisDiff); }
            set { SetValue(() => MinSellBasisDiff, value); }
        }

        public double HandicapOffset
        {
            get { return GetValue(() => HandicapOffset); }
            set { SetValue(() => HandicapOffset, value); }
        }

        public double OddRatio
        {
            get { return GetValue(() => OddRatio); }
            set { SetValue(() => OddRatio, value); }
        }
        public double AccountRiskRate
        {
            get { return GetValue(() => AccountRiskRate); }
            set { SetValue(() => AccountRiskRate, value); }
        }
        public DateTime EtfUpdateTime
        {
            get { return GetValue(() => EtfUpdateTime); }
            set { SetValue(() => EtfUpdateTime, value); }
        }

        public double TemplateImoortErrorRatio
        {
            get { return GetValue(() => TemplateImoortErrorRatio); }
            set { SetValue(() => TemplateImoortErrorRatio, value); }
        }

        public override bool Validate()
        {
            // A null or empty ratio skips every check and counts as valid.
            if (string.IsNullOrEmpty(HandicapRatio)) return true;
            // Container must be a FutureSpotSetting whose own Container is a QCControl; this cast
            // runs before any parsing.
            FutureSpotSetting fatherSetting = (FutureSpotSetting)Container;
            // Each segment is checked on its own: "0.3:0.7" passes, "0.5:2" fails at 2, and "0.5:"
            // fails because its empty trailing segment does not parse.
            var strs = HandicapRatio.Split(':');
            foreach (var item in strs)
            {
                double value = 0;
                if (!double.TryParse(item, out value))
                {
                    ((QCControl)fatherSetting.Container).MessageBox.Show(Resource.InputErrorMsg1, Resource.ErrorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
                else if (value > 1 || value < 0)
                {
                    ((QCControl)fatherSetting.Container).MessageBox.Show(Resource.InputErrorMsg1, Resource.ErrorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
            }
            return true;
        }
    }
}
