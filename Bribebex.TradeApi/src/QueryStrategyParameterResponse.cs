/*
 * Describes one strategy parameter, with its name, limits, scale, mask, control definition and
 * selectable options. Most members are plain auto-properties. Value, VisibleFlag and EditorFlag
 * are instead read and written through BindableBase's GetValue and SetValue. Value also passes
 * OnValueChanged to SetValue as a callback, which ties edits of Value to the internal ValueChanged
 * event.
 */
using Bribebex.WPF.Core;
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public partial class QueryStrategyParameterResponse : BindableBase, IResponse
    {
        public int Index { get; set; }
        public string ParamName { get; set; }
        public string DisplayName { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// Only this setter hands SetValue a callback, so ValueChanged is tied to Value alone and
        /// not to VisibleFlag or EditorFlag.
        /// </summary>
        public string Value { get { return GetValue<string>(() => Value); } set { SetValue(() => Value, value, OnValueChanged); } }
        public double LowValue { get; set; }
        public double TopValue { get; set; }
        public int FieldScale { get; set; }
        public bool MandatoryFlag { get; set; }
        public bool VisibleFlag { get { return GetValue<bool>(() => VisibleFlag); } set { SetValue(() => VisibleFlag, value); } }
        public bool EditorFlag { get { return GetValue<bool>(() => EditorFlag); } set { SetValue(() => EditorFlag, value); } }
        public double DisplayOrder { get; set; }
        public string RightDisplayText { get; set; }
        public string Mask { get; set; }
        public string OptimizedMask { get; set; }
        public string Description { get; set; }
        public AlgoControlDefine ControlDefine { get; set; }
        public List<AlgoParamSelect> AlgoParamSelects { get; set; }
        /// <summary>
        /// Being internal, only code in this assembly can subscribe to Value edits.
        /// </summary>
        internal event System.EventHandler ValueChanged;
        public char AlgoParamCheckMode { get; set; }
        public char LowValueDirection { get; set; }
        public char TopValueDirection { get; set; }

        /// <summary>
        /// Nothing is set here, so AlgoParamSelects and ControlDefine stay null until assigned,
        /// unlike the lists in the strategy info response.
        /// </summary>
        public QueryStrategyParameterResponse()
        {
        }

        void OnValueChanged()
        {
            // The null-conditional call does nothing when no handler is attached.
            ValueChanged?.Invoke(this, System.EventArgs.Empty);
        }
        public string MarketNo { get; set; }
        public int StrategyController { get; set; }
        public string StrategyParams { get; set; }
    }
}
