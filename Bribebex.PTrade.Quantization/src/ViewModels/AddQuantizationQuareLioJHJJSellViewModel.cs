/*
 * Dialog model that collects sell-template parameters for a set of stock codes, loads and saves
 * them through the user config item "SopDownloadValue", and submits them to the quantization API.
 * OnOpened fills the bound properties from that item, or writes default attributes when it is
 * absent. OK runs ParamsAdd, which calls JHJJSELLTemplateParamsAdd. Only when ErrorNo is 0 does it
 * write the current values back to the same item, save, and close with true. The AMTime and PMTime
 * setters pass callbacks that move the hour to 9 and 14 while keeping the minutes.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported by MEF under this contract name as an IPlugin; NonShared gives each import its own
    /// instance, so each dialog starts from the constructor defaults.
    /// </summary>
    [Export("AddQuantizationQuareLioJHJJSellViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AddQuantizationQuareLioJHJJSellViewModel : Plugin
    {


        /// <summary>
        /// Defaults used until OnOpened reads the config. Convert.ToDateTime on a bare time gives
        /// today's date at that time of day, and only the HH:mm part is used later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddQuantizationQuareLioJHJJSellViewModel()
        {
            ThreeOf1 = 0.01;
            ThreeOf2 = 0.01;
            ThreeOf3 = 0.01;
            ThreeRatioOf1 = 1;
            ThreeRatioOf2 = 1;
            ThreeRatioOf3 = 1;
            SellRate = 1;
            AMTime = Convert.ToDateTime("09:15");
            PMTime = Convert.ToDateTime("14:57");
        }


        /// <summary>
        /// Attribute names map to properties as follows: ThreeOf1, CheXiaoWTWTOf1 and CheWeiTuoOf1
        /// to ThreeOf1..3; ThreeRatioOf1, SalesDeclaration and FundOrder to ThreeRatioOf1..3;
        /// StartTime and EndTime to AMTime and PMTime. The item's own value holds SellRate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            base.OnOpened();
            var configItem = QuantizationStatic.UserConfig?.GetItem("SopDownloadValue");
            if (configItem == null)
            {
                // On first use only SellRate changes here; the other properties keep their
                // constructor values, and the attributes written below are what the next open will
                // load.
                SellRate = 3;
                var item = QuantizationStatic.UserConfig?.SetItem("SopDownloadValue", SellRate.ToString());
                // SetItem yields null when UserConfig is null, so attributes are written only when
                // a config exists, while UserConfigSave still runs.
                if(item!=null)
                {
                    item.SetAttribute("ThreeOf1", "0.01");
                    item.SetAttribute("CheXiaoWTWTOf1", "0.01");
                    item.SetAttribute("CheWeiTuoOf1", "0.01");
                    item.SetAttribute("ThreeRatioOf1", "100");
                    item.SetAttribute("SalesDeclaration", "100");
                    item.SetAttribute("FundOrder", "100");
                    item.SetAttribute("StartTime", "09:15");
                    item.SetAttribute("EndTime", "14:57");
                }
                QuantizationStatic.UserConfigSave();
                return;
            }
            // An empty item value falls back to 3. The parses use the current culture, matching
            // the ToString calls in ParamsAdd, and a malformed attribute makes them throw.
            SellRate = string.IsNullOrEmpty(configItem.Value) ? 3 : double.Parse(configItem.Value);
            ThreeOf1 = double.Parse(configItem.GetAttribute("ThreeOf1"));
            ThreeOf2 = double.Parse(configItem.GetAttribute("CheXiaoWTWTOf1"));
            ThreeOf3 = double.Parse(configItem.GetAttribute("CheWeiTuoOf1"));
            ThreeRatioOf1 = int.Parse(configItem.GetAttribute("ThreeRatioOf1"));
            ThreeRatioOf2 = int.Parse(configItem.GetAttribute("SalesDeclaration"));
            ThreeRatioOf3 = int.Parse(configItem.GetAttribute("FundOrder"));
            AMTime = Convert.ToDateTime(configItem.GetAttribute("StartTime"));
            PMTime = Convert.ToDateTime(configItem.GetAttribute("EndTime"));
        }
        /// <summary>
        /// Each get builds a new DelegateCommand bound to OK or Cancel.
        /// </summary>
        public ICommand OKCommand {[MethodImpl(MethodImplOptions.NoInlining)]get {return new DelegateCommand(OK);}}
        public ICommand CancelCommand {[MethodImpl(MethodImplOptions.NoInlining)]get {return new DelegateCommand(Cancel);}}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OK()
        {
            // The dialog stays open when ParamsAdd returns false, so the values can be corrected
            // and submitted again.
            if (ParamsAdd())
            {
                TryClose(true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Cancel()
        {
            TryClose(false);
        }

        /// <summary>
        /// StockCodes gets no default here and is passed to the API unchanged.
        /// </summary>
        public string StockCodes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => StockCodes); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockCodes, value); }
        }
        public int ThreeRatioOf1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ThreeRatioOf1); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ThreeRatioOf1, value); }
        }
        public int ThreeRatioOf2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ThreeRatioOf2); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ThreeRatioOf2, value); }
        }
        public int ThreeRatioOf3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ThreeRatioOf3); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ThreeRatioOf3, value); }
        }
        public double ThreeOf1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ThreeOf1); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ThreeOf1, value); }
        }
        public double ThreeOf2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ThreeOf2); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ThreeOf2, value); }
        }
        public double ThreeOf3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ThreeOf3); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ThreeOf3, value); }
        }
        public DateTime AMTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => AMTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => AMTime, value, new Action(AMTime_m)); }
        }
        public DateTime PMTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => PMTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => PMTime, value, new Action(PMTime_m)); }
        }

        public double SellRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => SellRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => SellRate, value); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ParamsAdd()
        {
            var threearradio = "";
            var threearg = "";
            var sellrate = "";

            // With the constructor defaults this gives "0.01,0.01,0.01" and "1|1|1". The doubles
            // use the current culture's decimal separator.
            threearg = string.Concat(new object[] { ThreeOf1, ",", ThreeOf2, ",", ThreeOf3 });
            threearradio = string.Concat(new object[] { ThreeRatioOf1, "|", ThreeRatioOf2, "|", ThreeRatioOf3 });
            // SellRate is entered as a percentage and sent as a fraction: a SellRate of 100 is
            // sent as "1".
            sellrate = (SellRate * 0.01).ToString();

            // Times go out as 24-hour "HH:mm" strings, so the date part from Convert.ToDateTime is
            // dropped.
            QuantizationApiResult apiResult = QuantizationStatic.GetApi().JHJJSELLTemplateParamsAdd("JHJJSell", StockCodes, threearradio, threearg, AMTime.ToString("HH:mm"), PMTime.ToString("HH:mm"), sellrate);
            // A nonzero ErrorNo shows ErrorInfo in an error box and returns false before any
            // config is touched.
            if (apiResult.ErrorNo!=0)
            {
                MessageBox.Error("参数添加失败!原因:" + apiResult.ErrorInfo, "错误");
                return false;
            }
            var configItem = QuantizationStatic.UserConfig?.GetItem("SopDownloadValue");
            // A new item is set when none exists or its value differs from SellRate, so the item
            // value matches the submitted rate before its attributes are rewritten.
            if (configItem == null || configItem.Value != SellRate.ToString())
            {
                configItem = QuantizationStatic.UserConfig?.SetItem("SopDownloadValue", SellRate.ToString());
            }
            configItem.SetAttribute("ThreeOf1", ThreeOf1.ToString());
            configItem.SetAttribute("CheXiaoWTWTOf1", ThreeOf2.ToString());
            configItem.SetAttribute("CheWeiTuoOf1", ThreeOf3.ToString());
            configItem.SetAttribute("ThreeRatioOf1", ThreeRatioOf1.ToString());
            configItem.SetAttribute("SalesDeclaration", ThreeRatioOf2.ToString());
            configItem.SetAttribute("FundOrder", ThreeRatioOf3.ToString());
            configItem.SetAttribute("StartTime", AMTime.ToString("HH:mm"));
            configItem.SetAttribute("EndTime", PMTime.ToString("HH:mm"));
            // Values are persisted only after a successful API call.
            QuantizationStatic.UserConfigSave();
            return true;
        }

        /// <summary>
        /// Moves AMTime to hour 9 and keeps the minutes: 10:30 gives m = -1 and becomes 9:30.
        /// Assigning AMTime goes through the same setter again, and with the hour now 9 this method
        /// makes no further change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AMTime_m()
        {
            if (AMTime.Hour!=9)
            {
                int m = 9 - AMTime.Hour;
                AMTime = AMTime.AddHours(m);
            }
            
        }
        /// <summary>
        /// Does the same for PMTime at hour 14: 15:05 gives m = -1 and becomes 14:05, and 13:40
        /// gives m = 1 and becomes 14:40.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PMTime_m()
        {
            if (PMTime.Hour!=14)
            {
                int m = 14 - PMTime.Hour;
                PMTime = PMTime.AddHours(m);
            }
        }

    }
}
