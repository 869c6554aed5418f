/*
 * Displays a single error message: a templated control whose only state is the ErrorPrompt string,
 * styled by the theme entry keyed to its own type.
 */
using QUABERIX.Core;
using System.ComponentModel;
using System.Windows;

namespace Bribebex.PTrade.SmartInvest
{
    public class ErrorPromptGrid : ComponentBase
    {
        #region
        static ErrorPromptGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ErrorPromptGrid),
                    new FrameworkPropertyMetadata(typeof(ErrorPromptGrid)));
        }
        /// <summary>
        /// ErrorPrompt starts as an empty string rather than null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty ErrorPromptProperty =
            DependencyProperty.Register("ErrorPrompt", typeof(string), typeof(ErrorPromptGrid), new PropertyMetadata(""));

        /// <summary>
        /// 错误提示
        /// </summary>
        [Description("错误提示信息")]
        [Browsable(true)]
        public string ErrorPrompt
        {
            get { return (string)GetValue(ErrorPromptProperty); }
            set { SetValue(ErrorPromptProperty, value); }
        }


        #endregion
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
