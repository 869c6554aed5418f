/*
 * Numeric spin box built on HsNumericUpDown that adds configurable step keys, a step multiplier, a
 * MinAmount snap, a command run after each step and text selection on focus. OnApplyTemplate finds
 * the template's text box and repeat buttons, styles them and hooks the text box's focus and mouse
 * events. Key presses go through PreviewKeyDownMethod, which computes, clamps and shows the new
 * Value itself. The base class's increment and decrement events go through two handlers that scale
 * the step, clamp, apply MinAmount and then run Command. The focus handlers add and remove a mouse
 * hook so that a click which focuses the box leaves the selection made by SelectText.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using TORREBEX.Plus.Properties;
using TORREBEX.WPF.Controls;
using Bribebex.WPF.Core;

namespace TORREBEX.Plus
{
    public class FNumericUpDown : HsNumericUpDown
    {
        /// <summary>
        /// Run after every increment or decrement event, with a fixed direction string as the
        /// parameter; a null command is skipped.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(FNumericUpDown), new PropertyMetadata(null));

        public static readonly DependencyProperty TextBoxCornerRadiusProperty =
            DependencyProperty.Register("TextBoxCornerRadius", typeof(CornerRadius), typeof(FNumericUpDown),
                new FrameworkPropertyMetadata(new CornerRadius(0)));

        public static readonly DependencyProperty ToggleButtonVisibilityProperty =
            DependencyProperty.Register("ToggleButtonVisibility", typeof(Visibility), typeof(FNumericUpDown),
                new FrameworkPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty SelectModeProperty =
            DependencyProperty.Register("SelectMode", typeof(SelectMode), typeof(FNumericUpDown),
                new FrameworkPropertyMetadata(SelectMode.All));

        /// <summary>
        /// When empty, the Up arrow steps up; when set, only a key press whose ShortcutHelper
        /// string equals this value steps up, and the plain arrow no longer does.
        /// </summary>
        public static readonly DependencyProperty ValueUpKeyProperty =
            DependencyProperty.Register("ValueUpKey", typeof(string), typeof(FNumericUpDown),
                new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ValueDownKeyProperty =
            DependencyProperty.Register("ValueDownKey", typeof(string), typeof(FNumericUpDown),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Defaults to 1 and multiplies Interval on both the keyboard path and the event path, so
        /// Interval 0.5 with multiple 2 steps by 1.
        /// </summary>
        public static readonly DependencyProperty IntervalMultipleProperty =
            DependencyProperty.Register("IntervalMultiple", typeof(decimal), typeof(FNumericUpDown),
                new FrameworkPropertyMetadata(decimal.One));

        /// <summary>
        /// Defaults to true; when false and the buttons are not Visible, key steps change nothing
        /// and step events are marked handled.
        /// </summary>
        public static readonly DependencyProperty EnableUpDownWithNoButtonsProperty =
            DependencyProperty.Register("EnableUpDownWithNoButtons", typeof(bool), typeof(FNumericUpDown),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty InnerTextProperty =
            DependencyProperty.Register("InnerText", typeof(string), typeof(FNumericUpDown),
                new PropertyMetadata());

        /// <summary>
        /// Registered without a default value, so it reads as 0 until set.
        /// </summary>
        public static readonly DependencyProperty MinAmountProperty =
            DependencyProperty.Register("MinAmount", typeof(int), typeof(FNumericUpDown),
                new PropertyMetadata());

        /// <summary>
        /// Template parts; they stay null until OnApplyTemplate finds them by name.
        /// </summary>
        private HsTextBox _txtNum;
        private RepeatButton _upBtn;
        private RepeatButton _downBtn;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Visibility ToggleButtonVisibility
        {
            get { return (Visibility)GetValue(ToggleButtonVisibilityProperty); }
            set { SetValue(ToggleButtonVisibilityProperty, value); }
        }

        public CornerRadius TextBoxCornerRadius
        {
            get { return (CornerRadius)GetValue(TextBoxCornerRadiusProperty); }
            set { SetValue(TextBoxCornerRadiusProperty, value); }
        }

        public SelectMode SelectMode
        {
            get { return (SelectMode)GetValue(SelectModeProperty); }
            set { SetValue(SelectModeProperty, value); }
        }

        public string ValueUpKey
        {
            get { return (string)GetValue(ValueUpKeyProperty); }
            set { SetValue(ValueUpKeyProperty, value); }
        }

        public string ValueDownKey
        {
            get { return (string)GetValue(ValueDownKeyProperty); }
            set { SetValue(ValueDownKeyProperty, value); }
        }

        public decimal IntervalMultiple
        {
            get { return (decimal)GetValue(IntervalMultipleProperty); }
            set { SetValue(IntervalMultipleProperty, value); }
        }

        public bool EnableUpDownWithNoButtons
        {
            get { return (bool)GetValue(EnableUpDownWithNoButtonsProperty); }
            set { SetValue(EnableUpDownWithNoButtonsProperty, value); }
        }

        public string InnerText
        {
            get { return (string)GetValue(InnerTextProperty); }
            set { SetValue(InnerTextProperty, value); }
        }

        public int MinAmount
        {
            get { return (int)GetValue(MinAmountProperty); }
            set { SetValue(MinAmountProperty, value); }
        }
        /// <summary>
        /// Only the base's step events come through these handlers; key presses are handled in
        /// PreviewKeyDownMethod.
        /// </summary>
        public FNumericUpDown()
        {
            ValueIncremented += FNumericUpDown_ValueIncremented;
            ValueDecremented += FNumericUpDown_ValueDecremented;
        }

        public override void OnApplyTemplate()
        {
            // Any exception raised while applying the template is swallowed by the empty catch, so
            // a part that fails to set up leaves the control without it.
            try
            {
                base.OnApplyTemplate();
                _txtNum = GetTemplateChild("PART_TextBox") as HsTextBox;
                if (_txtNum != null)
                {
                    _txtNum.PreviewMouseDown += txtNum_PreviewMouseDown;
                    _txtNum.GotFocus += txtNum_GotFocus;
                    _txtNum.LostFocus += txtNum_LostFocus;
                    _txtNum.TextChanged += txtNum_TextChanged;

                    //背景色保持一致
                    _txtNum.SetBinding(BackgroundProperty, new Binding("Background") { Source = this });
                    _txtNum.BorderThickness = new Thickness(0);
                    _txtNum.BorderShadowVisibility = false;
                    // Height is copied once, not bound, so a later change to the control's Height
                    // does not reach the text box.
                    _txtNum.Height = Height;
                    _txtNum.VerticalContentAlignment = VerticalAlignment.Center;
                    var padding = _txtNum.Padding;
                    // The bottom padding grows by one unit on top of whatever the template set.
                    padding.Bottom += 1;
                    _txtNum.Padding = padding;

                    _txtNum.SetBinding(CornerRadiusProperty, new Binding("TextBoxCornerRadius") { Source = this });
                }

                _upBtn = GetTemplateChild("PART_UP_BTN") as RepeatButton;
                _downBtn = GetTemplateChild("PART_DOWN_BTN") as RepeatButton;

                // Without both buttons, the visibility bindings and the corner-radius rule below
                // are skipped.
                if (_upBtn == null || _downBtn == null)
                    return;

                _upBtn.SetBinding(VisibilityProperty, new Binding("ToggleButtonVisibility") { Source = this });
                _downBtn.SetBinding(VisibilityProperty, new Binding("ToggleButtonVisibility") { Source = this });

                // Checked only once, when the template is applied; with the buttons collapsed, the
                // text box takes the control's own CornerRadius.
                if (ToggleButtonVisibility == Visibility.Collapsed)
                {
                    _txtNum.CornerRadius = CornerRadius;
                }
            }
            catch { }
        }

        protected override void PreviewKeyDownMethod(KeyEventArgs e)
        {
            // Example: Interval 0.5 and IntervalMultiple 2 give a step of 1 for this key press.
            decimal interval = Interval * IntervalMultiple;
            string keyStr = ShortcutHelper.GetShortcut(e);

            //加数
            if ((string.IsNullOrEmpty(ValueUpKey) && e.Key == Key.Up) ||
            (!string.IsNullOrEmpty(ValueUpKey) && (keyStr == ValueUpKey)))
            {
                // The key is still marked handled when stepping is disabled, so it is swallowed
                // without changing Value.
                if (ToggleButtonVisibility == Visibility.Visible || EnableUpDownWithNoButtons)
                {
                    // A null Value steps up to the interval itself; with Value 9.5, interval 1 and
                    // Maximum 10 the result 10.5 is clamped to 10.
                    var adjustResult = Value.HasValue ? Value + interval : interval;
                    if (DisableNegative && adjustResult < 0)//如果禁用负数
                        adjustResult = 0;
                    Value = adjustResult < Maximum ? adjustResult : Maximum;
                }
                e.Handled = true;
            }
            //减数

            else if ((string.IsNullOrEmpty(ValueDownKey) && e.Key == Key.Down) ||
                     (!string.IsNullOrEmpty(ValueDownKey) && (keyStr == ValueDownKey)))
            {
                if (ToggleButtonVisibility == Visibility.Visible || EnableUpDownWithNoButtons)
                {
                    // A null Value goes straight to Minimum; with Value 0.3 and interval 1 the
                    // result is -0.7, which becomes 0 when negatives are disabled, then is raised
                    // to Minimum if Minimum is higher.
                    var adjustResult = Value.HasValue ? Value - interval : Minimum;
                    if (DisableNegative && adjustResult < 0)//如果禁用负数
                        adjustResult = adjustResult + (0 - adjustResult);
                    Value = adjustResult > Minimum ? adjustResult : Minimum;
                }
                e.Handled = true;
            }
            // After a handled step the text is rewritten from Value; unhandled keys go to the
            // base.
            if (e.Handled)
                InternalSetText(Value);

            if (!e.Handled)
                base.PreviewKeyDownMethod(e);
        }

        private void FNumericUpDown_ValueDecremented(object sender, NumericUpDownChangedRoutedEventArgs e)
        {
            // A null Value is treated as 0 before any comparison.
            Value = Value ?? 0;
            e.Interval = e.Interval * IntervalMultiple;
            // If Value plus the scaled interval falls below Minimum, Value is set to Minimum and
            // the event is marked handled.
            if ((Value + e.Interval) < Minimum)
            {
                Value = Minimum;
                e.Handled = true;
            }
            // This sets Value to 0 but does not mark the event handled.
            if (DisableNegative && (Value + e.Interval) < 0)
            {
                Value = Value + (0 - Value);
            }

            // Anything at or below MinAmount snaps to zero (only positive values when negatives are
            // allowed), so with MinAmount 100 a value of 80 becomes 0 instead of stepping down.
            if (Value <= MinAmount && (DisableNegative || Value > 0))
            {
                Value = 0;
                e.Handled = true;
            }
            // Values set above stay in place even when this marks the event handled.
            if (ToggleButtonVisibility != Visibility.Visible && !EnableUpDownWithNoButtons)
                e.Handled = true;

            Command?.Execute("减值");
        }

        private void FNumericUpDown_ValueIncremented(object sender, NumericUpDownChangedRoutedEventArgs e)
        {
            Value = Value ?? 0;
            e.Interval = e.Interval * IntervalMultiple;
            // If Value plus the scaled interval exceeds Maximum, Value is set to Maximum and the
            // event is marked handled.
            if ((Value + e.Interval) > Maximum)
            {
                Value = Maximum;
                e.Handled = true;
            }

            // A value below MinAmount jumps straight to MinAmount (not a negative value when
            // negatives are allowed), so the first step from 0 with MinAmount 100 lands on 100.
            if (Value < MinAmount && (DisableNegative || Value >= 0))
            {
                Value = MinAmount;
                e.Handled = true;
            }
            if (ToggleButtonVisibility != Visibility.Visible && !EnableUpDownWithNoButtons)
                e.Handled = true;

            Command?.Execute("加值");
        }

        /// <summary>
        /// Re-adds the mouse hook that GotFocus removed, so the next click from outside focuses the
        /// box without moving the caret.
        /// </summary>
        void txtNum_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_txtNum != null)
            {
                _txtNum.PreviewMouseDown += txtNum_PreviewMouseDown;
            }
        }

        /// <summary>
        /// Handling the mouse-down stops the click from placing the caret, so the selection made in
        /// GotFocus survives.
        /// </summary>
        void txtNum_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _txtNum.Focus();
            e.Handled = true;
        }

        void txtNum_GotFocus(object sender, RoutedEventArgs e)
        {
            // If the text contains the base's ValueChar (with any '.' removed), the text is
            // replaced by the plain Value string before the selection is made.
            if (_txtNum.Text.Contains(this.ValueChar.Replace(".", "")))
            {
                _txtNum.Text = Value.ToString();
            }
            SelectText(_txtNum);
            if (_txtNum != null)
            {
                // While focused, clicks inside the box behave normally until LostFocus adds the
                // hook back.
                _txtNum.PreviewMouseDown -= txtNum_PreviewMouseDown;
            }
        }

        void txtNum_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// 选中文字
        /// </summary>
        /// <param name="textBox"></param>
        private void SelectText(HsTextBox textBox)
        {
            if (textBox == null)
                return;

            switch (this.SelectMode)
            {
                case SelectMode.AfterDot:
                    int dotIndex = textBox.Text.LastIndexOf('.');

                    // Example: with "12.345" the dot is at index 2, so the selection starts at
                    // index 3, the first digit after the dot; a missing dot, a leading dot or a
                    // trailing dot selects everything.
                    if (dotIndex > 0 && dotIndex < textBox.Text.Length - 1)
                        textBox.Select(dotIndex + 1, textBox.Text.Length - dotIndex);
                    else
                        textBox.SelectAll();
                    break;
                case SelectMode.AfterDotOne:
                    int dotAfterOneIndex = textBox.Text.LastIndexOf('.');

                    // Example: with "12.345" the dot is at 2 and 2 < 4, so Select(4, 3) starts
                    // after the first decimal; "12.3" fails the check and selects everything.
                    if (dotAfterOneIndex > 0 && dotAfterOneIndex < textBox.Text.Length - 2)
                    {
                        try
                        {
                            textBox.Select(dotAfterOneIndex + 2, textBox.Text.Length - dotAfterOneIndex - 1);
                        }
                        catch (Exception)
                        {
                            textBox.SelectAll();
                        }
                    }
                    else
                        textBox.SelectAll();
                    break;
                case SelectMode.All:
                    textBox.SelectAll();
                    break;
            }
        }
    }
}
