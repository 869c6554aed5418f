/*
 * Holds one ETF entry of a template: its code, amount and display name. Each value is read and
 * written through the Setting base's GetValue and SetValue, keyed by the property expression.
 */
using SELLAFEN.FutureSpotArbitrage.Themes;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;


namespace SELLAFEN.FutureSpotArbitrage
{
    public class DetailEtf : Setting
    {
        #region 公开属性
        public FullCode Code
        {
            get { return GetValue(() => Code); }
            set { SetValue(() => Code, value); }
        }
        public int Amount
        {
            get { return GetValue(() => Amount); }
            set { SetValue(() => Amount, value); }
        }
        public string Name { get => GetValue(() => Name); set => SetValue(() => Name, value); }
        #endregion
        public DetailEtf()
        {
        }
    }
}
