/*
 * Holds one product's alert settings as a bindable object: three identifying strings, an upper and
 * a lower limit each paired with its own on/off flag, an income ratio, a trigger remark and a
 * no-remind flag. Every property keeps its value in BindableBase through SetValue and GetValue,
 * keyed by a lambda naming that property.
 */
using Bribebex.WPF.Core;
using System.Windows;
using Bribebex.PTrade.Core;



namespace Bribebex.PTrade.OTCFund
{
    public class LimitInfo : BindableBase
    {
        public string ProdtaNo { set { SetValue(() => ProdtaNo, value); } get { return GetValue(() => ProdtaNo); } }
        public string ProdCode { set { SetValue(() => ProdCode, value); } get { return GetValue(() => ProdCode); } }
        public string ProdName { set { SetValue(() => ProdName, value); } get { return GetValue(() => ProdName); } }

        /// <summary>
        /// The limit value and EnableUpLimit are separate properties, so setting UpLimit alone does
        /// not switch the upper limit on.
        /// </summary>
        public double UpLimit { set{ SetValue(() => UpLimit,value);} get{return GetValue(()=>UpLimit);} }
        public bool EnableUpLimit { set{ SetValue(()=>EnableUpLimit,value);} get{return GetValue(()=>EnableUpLimit);} }
        public double DownLimit { set{ SetValue(()=>DownLimit,value);} get{return GetValue(()=>DownLimit);} }
        public bool EnableDownLimit { set { SetValue(() => EnableDownLimit, value); } get { return GetValue(() => EnableDownLimit); } }
        public double IncomeRatio { set { SetValue(() => IncomeRatio, value); } get { return GetValue(() => IncomeRatio); } }

        /// <summary>
        /// TriggerRemark and NoRemind are stored like the other fields; no logic here reads them.
        /// </summary>
        public string TriggerRemark { set { SetValue(()=>TriggerRemark,value); } get { return GetValue(()=>TriggerRemark); } }
        public bool NoRemind { set { SetValue(()=>NoRemind,value); } get { return GetValue(()=>NoRemind); } }
    }
}
