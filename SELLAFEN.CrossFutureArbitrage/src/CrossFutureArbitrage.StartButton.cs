/*
 * Holds the start button that OnApplyTemplate finds in the control template.
 */
using System.Windows;
using System.Windows.Controls;
using QUABERIX.Core.Common;
using SELLAFEN.DataCenter;


namespace SELLAFEN.CrossFutureArbitrage
{
    public partial class CrossFutureArbitrage
    {
        private Button button_Start;
    }
}
