/*
 * Backs a MEF-exported dialog in which a screen field and a formula type are picked from key/value
 * lists and a numeric value can be entered. Both lists are rebuilt on every read, pairing each
 * enum member's ToString name as Key with its DescAttribute description as Value. Confirming runs
 * DoAdd, which resolves CurScreenFieldKey against the field list and copies the matching
 * description into CurScreenFieldValue. The dialog closes with true only when that lookup
 * succeeds. Cancel closes with false and leaves the properties as they are.
 */
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using QUABERIX.Engine.BackTesting;
using System.Windows.Input;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.Models;
using QUABERIX.Adapter.Quote;
using Bribebex.Core;
using QUABERIX.Common.Models;
using TORREBEX.Log;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported under its own contract name as an IPlugin; NonShared makes the container create a
    /// new instance for each request, so each opened dialog keeps its own selection state.
    /// </summary>
    [Export("UpdataStrategyScreenViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UpdataStrategyScreenViewModel : Plugin
    {
        public UpdataStrategyScreenViewModel()
        {

        }

        /// <summary>
        /// Field choices for the selection list, in display order. Key is the enum member's
        /// ToString name and Value its description, so a selection can be stored as the Key string
        /// and shown as the Value text.
        /// </summary>
        public List<ComboxKeyValue> ComboxScreenField
        {
            get
            {
                // A new list with new entries is built on every read, so two reads never share
                // entry objects; matching must go by Key, as DoAdd does, not by reference.
                // Offering another ScreenField member means adding a line here.
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key=ScreenField.最高价.ToString(),Value=DescAttribute.GetDescription(ScreenField.最高价) },
                    new ComboxKeyValue{Key=ScreenField.买一价.ToString(),Value=DescAttribute.GetDescription(ScreenField.买一价) },
                    new ComboxKeyValue{Key=ScreenField.买一量.ToString(),Value=DescAttribute.GetDescription(ScreenField.买一量) },
                    new ComboxKeyValue{Key=ScreenField.买五量.ToString(),Value=DescAttribute.GetDescription(ScreenField.买五量) },
                    new ComboxKeyValue{Key=ScreenField.最低价.ToString(),Value=DescAttribute.GetDescription(ScreenField.最低价) },
                    new ComboxKeyValue{Key=ScreenField.卖一价.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖一价) },
                    new ComboxKeyValue{Key=ScreenField.卖一量.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖一量) },
                    new ComboxKeyValue{Key=ScreenField.卖五量.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖五量) },
                    new ComboxKeyValue{Key=ScreenField.成交量.ToString(),Value=DescAttribute.GetDescription(ScreenField.成交量) },
                    new ComboxKeyValue{Key=ScreenField.成交额.ToString(),Value=DescAttribute.GetDescription(ScreenField.成交额) },
                    new ComboxKeyValue{Key=ScreenField.内外盘之差.ToString(),Value=DescAttribute.GetDescription(ScreenField.内外盘之差) },
                    new ComboxKeyValue{Key=ScreenField.外盘.ToString(),Value=DescAttribute.GetDescription(ScreenField.外盘) },
                    new ComboxKeyValue{Key=ScreenField.开盘价.ToString(),Value=DescAttribute.GetDescription(ScreenField.开盘价) },
                    new ComboxKeyValue{Key=ScreenField.收盘价.ToString(),Value=DescAttribute.GetDescription(ScreenField.收盘价) },
                    new ComboxKeyValue{Key=ScreenField.前收价.ToString(),Value=DescAttribute.GetDescription(ScreenField.前收价) },
                    new ComboxKeyValue{Key=ScreenField.比较收盘价.ToString(),Value=DescAttribute.GetDescription(ScreenField.比较收盘价) },
                    new ComboxKeyValue{Key=ScreenField.内盘.ToString(),Value=DescAttribute.GetDescription(ScreenField.内盘) },
                    new ComboxKeyValue{Key=ScreenField.振幅.ToString(),Value=DescAttribute.GetDescription(ScreenField.振幅) },
                    new ComboxKeyValue{Key=ScreenField.换手率.ToString(),Value=DescAttribute.GetDescription(ScreenField.换手率) },
                    new ComboxKeyValue{Key=ScreenField.委比.ToString(),Value=DescAttribute.GetDescription(ScreenField.委比) },
                    new ComboxKeyValue{Key=ScreenField.委差.ToString(),Value=DescAttribute.GetDescription(ScreenField.委差) },
                    new ComboxKeyValue{Key=ScreenField.涨速.ToString(),Value=DescAttribute.GetDescription(ScreenField.涨速) },
                    new ComboxKeyValue{Key=ScreenField.内外盘比.ToString(),Value=DescAttribute.GetDescription(ScreenField.内外盘比) },
                    new ComboxKeyValue{Key=ScreenField.被顶部离度.ToString(),Value=DescAttribute.GetDescription(ScreenField.被顶部离度) },
                    new ComboxKeyValue{Key=ScreenField.被底部离度.ToString(),Value=DescAttribute.GetDescription(ScreenField.被底部离度) },
                    new ComboxKeyValue{Key=ScreenField.买先.ToString(),Value=DescAttribute.GetDescription(ScreenField.买先) },
                    new ComboxKeyValue{Key=ScreenField.卖先.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖先) },
                    new ComboxKeyValue{Key=ScreenField.买一重量.ToString(),Value=DescAttribute.GetDescription(ScreenField.买一重量) },
                    new ComboxKeyValue{Key=ScreenField.卖一重量.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖一重量) },
                    new ComboxKeyValue{Key=ScreenField.买超大单额.ToString(),Value=DescAttribute.GetDescription(ScreenField.买超大单额) },
                    new ComboxKeyValue{Key=ScreenField.买大单额.ToString(),Value=DescAttribute.GetDescription(ScreenField.买大单额) },
                    new ComboxKeyValue{Key=ScreenField.买中单额.ToString(),Value=DescAttribute.GetDescription(ScreenField.买中单额) },
                    new ComboxKeyValue{Key=ScreenField.买小单额.ToString(),Value=DescAttribute.GetDescription(ScreenField.买小单额) },
                    new ComboxKeyValue{Key=ScreenField.卖超大单额.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖超大单额) },
                    new ComboxKeyValue{Key=ScreenField.卖大单额.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖大单额) },
                    new ComboxKeyValue{Key=ScreenField.卖中单额.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖中单额) },
                    new ComboxKeyValue{Key=ScreenField.卖小单额.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖小单额) },
                    new ComboxKeyValue{Key=ScreenField.买入量.ToString(),Value=DescAttribute.GetDescription(ScreenField.买入量) },
                    new ComboxKeyValue{Key=ScreenField.卖出量.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖出量) },
                    new ComboxKeyValue{Key=ScreenField.买委托笔.ToString(),Value=DescAttribute.GetDescription(ScreenField.买委托笔) },
                    new ComboxKeyValue{Key=ScreenField.卖委托笔.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖委托笔) },
                    new ComboxKeyValue{Key=ScreenField.买撤单量.ToString(),Value=DescAttribute.GetDescription(ScreenField.买撤单量) },
                    new ComboxKeyValue{Key=ScreenField.卖撤单量.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖撤单量) },
                    new ComboxKeyValue{Key=ScreenField.买撤单笔.ToString(),Value=DescAttribute.GetDescription(ScreenField.买撤单笔) },
                    new ComboxKeyValue{Key=ScreenField.卖撤单笔.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖撤单笔) },
                    new ComboxKeyValue{Key=ScreenField.买入额.ToString(),Value=DescAttribute.GetDescription(ScreenField.买入额) },
                    new ComboxKeyValue{Key=ScreenField.卖出额.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖出额) },
                    new ComboxKeyValue{Key=ScreenField.量比.ToString(),Value=DescAttribute.GetDescription(ScreenField.量比) },
                    new ComboxKeyValue{Key=ScreenField.卖二价.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖二价) },
                    new ComboxKeyValue{Key=ScreenField.卖三价.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖三价) },
                    new ComboxKeyValue{Key=ScreenField.卖四价.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖四价) },
                    new ComboxKeyValue{Key=ScreenField.卖五价.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖五价) },
                    new ComboxKeyValue{Key=ScreenField.卖二量.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖二量) },
                    new ComboxKeyValue{Key=ScreenField.卖三量.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖三量) },
                    new ComboxKeyValue{Key=ScreenField.卖四量.ToString(),Value=DescAttribute.GetDescription(ScreenField.卖四量) },
                    new ComboxKeyValue{Key=ScreenField.买二价.ToString(),Value=DescAttribute.GetDescription(ScreenField.买二价) },
                    new ComboxKeyValue{Key=ScreenField.买三价.ToString(),Value=DescAttribute.GetDescription(ScreenField.买三价) },
                    new ComboxKeyValue{Key=ScreenField.买四价.ToString(),Value=DescAttribute.GetDescription(ScreenField.买四价) }
                };
            }
        }
        /// <summary>
        /// Formula type choices, built the same way as the field list but from EFormulaType. It is
        /// exposed as IEnumerable, so unlike ComboxScreenField it offers no Find; nothing in this
        /// class reads it back.
        /// </summary>
        public IEnumerable<ComboxKeyValue> ComboxScreenType
        {
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key=EFormulaType.公式.ToString(),Value=DescAttribute.GetDescription(EFormulaType.公式) },
                    new ComboxKeyValue{Key=EFormulaType.多条件.ToString(),Value=DescAttribute.GetDescription(EFormulaType.多条件) },
                    new ComboxKeyValue{Key=EFormulaType.稳投稳利.ToString(),Value=DescAttribute.GetDescription(EFormulaType.稳投稳利) }
                };
            }
        }
        /// <summary>
        /// Holds the Key string of the chosen field; DoAdd compares it with each entry's Key by
        /// exact, case-sensitive string equality.
        /// </summary>
        public string CurScreenFieldKey { get { return GetValue(() => CurScreenFieldKey); } set { SetValue(() => CurScreenFieldKey, value); } }
        /// <summary>
        /// Written by DoAdd from the matched entry just before a successful close, so after a true
        /// result it holds the description belonging to CurScreenFieldKey.
        /// </summary>
        public string CurScreenFieldValue { get { return GetValue(() => CurScreenFieldValue); } set { SetValue(() => CurScreenFieldValue, value); } }
        /// <summary>
        /// Stored only; no code in this class checks it against the ComboxScreenType keys.
        /// </summary>
        public string CurScreenType { get { return GetValue(() => CurScreenType); } set { SetValue(() => CurScreenType, value); } }
        /// <summary>
        /// Nullable, so an empty entry stays null instead of being read as 0; this class does not
        /// check it before closing.
        /// </summary>
        public double? CurScreenValue { get { return GetValue(() => CurScreenValue); } set { SetValue(() => CurScreenValue, value); } }
        /// <summary>
        /// Not assigned anywhere in this class, including when DoAdd fails.
        /// </summary>
        public string ErrorInfo { get { return GetValue(() => ErrorInfo); } set { SetValue(() => ErrorInfo, value); } }

        public ICommand OKCommand
        {
            get
            {
                // Each read of the property creates a new DelegateCommand; the command holds no
                // state, so every instance behaves the same.
                return new DelegateCommand(() =>
                {
                    // When DoAdd returns false the dialog stays open with no property changed, so
                    // a valid field can be picked and OK pressed again.
                    if (this.DoAdd())
                    {
                        // Closing with true only after CurScreenFieldValue is filled means a
                        // caller seeing a true result can read both the field Key and its
                        // description.
                        TryClose(true);
                    }
                });
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Closes with false without running DoAdd, so CurScreenFieldValue keeps
                    // whatever it held before.
                    TryClose(false);
                });
            }
        }

        /// <summary>
        /// Looks up the selected key in a freshly built field list and copies that field's
        /// description into CurScreenFieldValue for the caller. It expects CurScreenFieldKey to
        /// equal one of the listed keys, because Find returns null when nothing matches. The method
        /// returns false when no field matches and true otherwise.
        /// </summary>
        private bool DoAdd()
        {
            // ComboxScreenField is rebuilt by this call, so the lookup runs on fresh entries.
            // Example: with CurScreenFieldKey equal to ScreenField.成交量.ToString(), Find returns
            // that entry and its description becomes CurScreenFieldValue.
            var field = ComboxScreenField.Find(a => a.Key == CurScreenFieldKey);
            // A null or unlisted key ends here, since every listed Key is a non-null enum name and
            // none equals it.
            if (field == null)
            {
                return false;
            }
            CurScreenFieldValue = field.Value;
            return true;
        }

        /// <summary>
        /// Nothing is prepared when the dialog opens; the choice lists are built on demand by their
        /// getters.
        /// </summary>
        public override void OnOpened()
        {
            
        }
    }
}
