/*
 * Loads, edits and saves a block of market risk settings: a switch, a long/short ratio, up-limit
 * and down-limit counts, and change thresholds for three indexes, each paired with a type chosen
 * from two fixed strings. Opening the plugin calls QueryMarketRisk, which fills the properties
 * from the API result or resets them to defaults and sets InfoPrompt. SaveCommand packs the
 * current properties into ZALBELIXMarketRiskParamInfo and sends them to the API, and ResetCommand
 * reloads them after a confirmation. UpdateParam rewrites the incoming parameter array, sets
 * IsShowButton and forwards the array to a second plugin resolved in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.HttpRequest;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so each opened view keeps its own
    /// property values. The named export lets the host pick this plugin out of all IPlugin exports
    /// by that contract name.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ZALBELIXMarketViewModel", typeof(IPlugin))]
    public class ZALBELIXMarketViewModel : Plugin
    {
        #region
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ZALBELIXMarketViewModel()
        {
            // The embedded plugin is fetched once here through IoC by contract name. UpdateParam
            // calls it later, so it has to be set before any parameters arrive.
            this.ZALBELIXIndexMarketPlugin = IoC.Get<IPlugin>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(29520));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // Each open runs a fresh query, so values that were edited but not saved are replaced
            // by what the API returns.
            this.QueryMarketRisk();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void UpdateParam(object param)
        {
            // The 'as' cast yields the same array object, not a copy, so the element written below
            // is seen by the caller and by the plugin that receives the array. The code reads
            // index 0 and writes index 1, so the array needs at least two elements.
            string[] paramArray = param as string[];
            // Either of two first-element values picks the first branch, and any other value picks
            // the second.
            if (paramArray[0] == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27688) || paramArray[0] == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23648))
            {
                // For those two values the second element becomes one fixed string and the buttons
                // are hidden. The else branch writes a different fixed string and shows them.
                paramArray[1] = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32202);
                this.IsShowButton = false;
            }
            else
            {
                paramArray[1] = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31552);
                this.IsShowButton = true;
            }
            // The forward happens after the rewrite, so the embedded plugin sees the second
            // element chosen here rather than the caller's value.
            this.ZALBELIXIndexMarketPlugin.UpdateParam(paramArray);
        }
        #endregion

        #region Method

        /// <summary>
        /// 查询市场风控
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void QueryMarketRisk()
        {
            // Two of these string arguments, keys 24588 and 32230, are also passed to
            // ZALBELIXTemplateParamsAdd in Save.
            var pModel = QuantizationStatic.GetApi().ZALBELIXMarketRiskQuery(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23818), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32230));
            // There are three outcomes. A nonzero ErrorNo shows the API's ErrorInfo, a zero
            // ErrorNo with a Result loads that Result, and a zero ErrorNo with a null Result falls
            // to the last branch. Both failure branches reset every field to the same defaults, so
            // the view never keeps values from an earlier query.
            if (pModel.ErrorNo != 0)
            {
                this.MarketCheck = false;
                this.LongShortRatio = 0;
                this.UpLimitNumber = 0;
                this.DownLimitNumber = 0;
                this.SHChange = 0;
                this.SZChange = 0;
                this.CYChange = 0;
                this.SHChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                this.SZChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                this.CYChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                this.InfoPrompt = pModel.ErrorInfo;
            }
            else if (pModel.ErrorNo == 0 && pModel.Result != null)
            {
                // Only a market_switch of 1 turns the check on; 0, 2 or any other number leaves it
                // off. Save writes back 1 or 0.
                this.MarketCheck = pModel.Result.market_switch == 1 ? true : false;
                this.LongShortRatio = pModel.Result.long_short_ratio;
                this.UpLimitNumber = pModel.Result.up_limit_num;
                this.DownLimitNumber = pModel.Result.down_limit_num;
                // The sh, sz and cy changes arrive as text and are each handled the same way. Null
                // gives 0 with the default type from key 32270. Text containing the marker from
                // key 27496 gets that marker as its type. Any other text is parsed whole and gets
                // the default type.
                if (pModel.Result.sh_change == null)
                {
                    this.SHChange = 0;
                    this.SHChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                }
                else if (pModel.Result.sh_change.Contains(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496)))
                {
                    // The final character is cut off before parsing, so text such as "1.5"
                    // followed by one trailing character yields 1.5. decimal.Parse uses the
                    // current culture, so the decimal separator in the text has to match it.
                    this.SHChange = decimal.Parse(pModel.Result.sh_change.Substring(0, pModel.Result.sh_change.Length - 1));
                    this.SHChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496);
                }
                else
                {
                    // Without the marker the whole string must parse as a decimal; for example,
                    // "-2" gives -2 with the default type.
                    this.SHChange = decimal.Parse(pModel.Result.sh_change);
                    this.SHChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                }
                if (pModel.Result.sz_change == null)
                {
                    this.SZChange = 0;
                    this.SZChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                }
                else if (pModel.Result.sz_change.Contains(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496)))
                {
                    this.SZChange = decimal.Parse(pModel.Result.sz_change.Substring(0, pModel.Result.sz_change.Length - 1));
                    this.SZChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496);
                }
                else
                {
                    this.SZChange = decimal.Parse(pModel.Result.sz_change);
                    this.SZChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                }
                if (pModel.Result.cy_change == null)
                {
                    this.CYChange = 0;
                    this.CYChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                }
                else if (pModel.Result.cy_change.Contains(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496)))
                {
                    this.CYChange = decimal.Parse(pModel.Result.cy_change.Substring(0, pModel.Result.cy_change.Length - 1));
                    this.CYChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496);
                }
                else
                {
                    this.CYChange = decimal.Parse(pModel.Result.cy_change);
                    this.CYChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                }
                // A successful load clears any prompt left by an earlier failed query.
                this.InfoPrompt = "";
            }
            else
            {
                // This branch is reached only when ErrorNo is 0 but Result is null. The values
                // reset as in the error branch, but the prompt comes from a fixed string instead
                // of ErrorInfo.
                this.MarketCheck = false;
                this.LongShortRatio = 0;
                this.UpLimitNumber = 0;
                this.DownLimitNumber = 0;
                this.SHChange = 0;
                this.SZChange = 0;
                this.CYChange = 0;
                this.SHChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                this.SZChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                this.CYChangeType = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270);
                this.InfoPrompt = xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32276);
            }
        }
        #endregion

        #region  property
        public IPlugin ZALBELIXIndexMarketPlugin
        {
            // Holds the plugin resolved in the constructor. GetValue and SetValue from the Plugin
            // base store it keyed by the property expression, and every stored property in this
            // class uses the same pattern.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<IPlugin>(() => ZALBELIXIndexMarketPlugin); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<IPlugin>(() => ZALBELIXIndexMarketPlugin, value); }
        }

        /// <summary>
        /// 多空比
        /// </summary>
        public decimal LongShortRatio
        {
            // Filled from long_short_ratio and sent back unchanged by Save. Both failure branches
            // set it to 0.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => LongShortRatio); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<decimal>(() => LongShortRatio, value); }
        }
        /// <summary>
        /// 启用市场风控
        /// </summary>
        public bool MarketCheck
        {
            // Held as a bool here but carried as 1 or 0 in market_switch, both on load and on
            // save.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<bool>(() => MarketCheck); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<bool>(() => MarketCheck, value); }
        }
        /// <summary>
        /// 上证指数
        /// </summary>
        public decimal SHChange
        {
            // Holds only the number. Whether the value carries the marker is kept separately in
            // SHChangeType and joined back into one string in Save; SZChange and CYChange work the
            // same way.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => SHChange); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<decimal>(() => SHChange, value); }
        }
        /// <summary>
        /// 深圳成指
        /// </summary>
        public decimal SZChange
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => SZChange); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<decimal>(() => SZChange, value); }
        }
        /// <summary>
        /// 创业板指
        /// </summary>
        public decimal CYChange
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<decimal>(() => CYChange); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<decimal>(() => CYChange, value); }
        }
        /// <summary>
        /// 涨停数量
        /// </summary>
        public int UpLimitNumber
        {
            // Copied straight from up_limit_num and back again. Both failure branches reset it to
            // 0, as they do DownLimitNumber.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<int>(() => UpLimitNumber); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<int>(() => UpLimitNumber, value); }
        }
        /// <summary>
        /// 跌停数量
        /// </summary>         
        public int DownLimitNumber
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<int>(() => DownLimitNumber); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<int>(() => DownLimitNumber, value); }
        }
        /// <summary>
        /// 市场风控提示
        /// </summary>
        public string InfoPrompt
        {
            // Set to ErrorInfo or a fixed message when a query fails, and emptied after a
            // successful load or save, so it shows only the latest problem.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => InfoPrompt); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<string>(() => InfoPrompt, value); }
        }
        /// <summary>
        /// 是否显示button
        /// </summary>
        public bool IsShowButton
        {
            // Only UpdateParam sets this, based on the first element of the parameter array.
            // Opening the plugin or running a query does not change it.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<bool>(() => IsShowButton); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<bool>(() => IsShowButton, value); }
        }
        /// <summary>
        /// 上证类型
        /// </summary>
        public List<string> SHChangeTypes
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // A new list is built on every read. It holds the same two strings that
                // QueryMarketRisk assigns to SHChangeType, so any type loaded from the API is one
                // of the listed choices.
                return new List<string>() { xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) };
            }
        }

        /// <summary>
        /// 深圳类型
        /// </summary>
        public List<string> SZChangeTypes
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Same two choices as SHChangeTypes, matching the values QueryMarketRisk assigns
                // to SZChangeType.
                return new List<string>() { xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) };
            }
        }

        /// <summary>
        ///  创业类型
        /// </summary>
        public List<string> CYChangeTypes
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Same two choices again, matching the values assigned to CYChangeType.
                return new List<string>() { xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32270), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) };
            }
        }

        /// <summary>
        /// 上证类型
        /// </summary>
        public string SHChangeType
        {
            // Save compares this value with the marker string. Any other value, including the
            // default, adds an empty suffix instead.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => SHChangeType); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<string>(() => SHChangeType, value); }
        }
        /// <summary>
        /// 深证类型
        /// </summary>
        public string SZChangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => SZChangeType); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<string>(() => SZChangeType, value); }
        }
        /// <summary>
        /// 创业类型
        /// </summary>
        public string CYChangeType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CYChangeType); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue<string>(() => CYChangeType, value); }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public ICommand ResetCommand
        {
            // Each read creates a new DelegateCommand wrapping Reset; no command object is kept
            // between reads, and SaveCommand does the same.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(Reset); }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public ICommand SaveCommand
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(Save); }
        }
        #endregion

        #region  Private Method

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Reset()
        {
            // Answering No leaves the edited values in place. Any other result goes on to reload
            // everything from the API, which drops unsaved edits.
            if (MessageBox.Confirm(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(30134), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(598)) == MessageBoxResult.No)
            {
                return;
            }
            this.QueryMarketRisk();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Save()
        {
            // Each change is rebuilt as text using the format string from key 32298. The number is
            // passed as argument 0, and argument 1 is the marker when the matching type equals it,
            // else an empty string. This is the form QueryMarketRisk takes apart by checking for
            // the marker.
            ZALBELIXMarketRiskParamInfo pInfo = new ZALBELIXMarketRiskParamInfo()
            {
                market_switch = MarketCheck ? 1 : 0,
                long_short_ratio = this.LongShortRatio,
                up_limit_num = this.UpLimitNumber,
                down_limit_num = DownLimitNumber,
                cy_change = string.Format(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32298), CYChange, this.CYChangeType == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) ? xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) : ""),
                sh_change = string.Format(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32298), SHChange, this.SHChangeType == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) ? xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) : ""),
                sz_change = string.Format(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32298), SZChange, this.SZChangeType == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) ? xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27496) : ""),
            };
            // The settings are sent as one JSON string built from pInfo, so the field names of
            // ZALBELIXMarketRiskParamInfo form the wire format and renaming them changes what the
            // server receives.
            var pModel = QuantizationStatic.GetApi().ZALBELIXTemplateParamsAdd(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32230), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(32314), Newtonsoft.Json.JsonConvert.SerializeObject(pInfo));
            // A failure shows ErrorInfo and leaves the properties and InfoPrompt as they were.
            if (pModel.ErrorNo != 0)
            {
                MessageBox.Error(pModel.ErrorInfo, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(16784));
            }
            else
            {
                // On success the prompt is cleared, but the values are not reloaded from the API;
                // the view keeps showing what was just sent.
                MessageBox.Success(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(30172), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27936));
                this.InfoPrompt = "";
            }
        }
        #endregion
    }
}
