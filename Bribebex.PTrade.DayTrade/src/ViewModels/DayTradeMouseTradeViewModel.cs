/*
 * A mouse-trade view model that adds a minimal-mode flag. Keyboard behaviour counts as on when
 * either minimal or keyboard mode is enabled. In minimal mode, focus requests for the mouse amount
 * box are sent to the stock code input. Setting the flag re-applies focus to the current element.
 */
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.DayTrade.Models;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeMouseTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeMouseTradeViewModel : DayTradeEntrustPlugin
    {
        protected override bool IsKeyBoard
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EnableMinimal || EnableKeyboard; }
        }

        #region Property

        public bool EnableMinimal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EnableMinimal); }
            // OnEnableMinimalChanged is passed to SetValue as the callback for this property.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EnableMinimal, value, () => OnEnableMinimalChanged()); }
        }
        #endregion

        #region Method
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void FocusedTo(FocusedElement element)
        {
            // Other targets pass through unchanged, and with minimal mode off the mouse amount box
            // keeps focus.
            if (element == FocusedElement.MouseInputAmount && EnableMinimal)
            {
                element = FocusedElement.Input_StockCode;
            }
            base.FocusedTo(element);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEnableMinimalChanged()
        {
            // Because FocusedTo is virtual, this also goes through derived overrides such as the
            // handicap remapping.
            FocusedTo(FocusedElement);
        }
        #endregion

    }
}
