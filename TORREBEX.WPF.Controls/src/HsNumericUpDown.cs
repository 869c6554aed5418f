using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TORREBEX.WPF.Controls
{
    /// <summary>
    /// What a step of HsNumericUpDown is about to add to the value; a handler may change Interval
    /// or set Handled to stop the step.
    /// </summary>
    public class NumericUpDownChangedRoutedEventArgs : RoutedEventArgs
    {
        public NumericUpDownChangedRoutedEventArgs(decimal interval)
        {
            Interval = interval;
        }

        public decimal Interval { get; set; }
    }

    /// <summary>
    /// A number box with up and down buttons (PART_TextBox, PART_UP_BTN, PART_DOWN_BTN). The
    /// buttons and the Up/Down keys step the value by Interval within Minimum and Maximum; the box
    /// shows the value followed by ValueChar.
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(HsTextBox))]
    [TemplatePart(Name = "PART_UP_BTN", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_DOWN_BTN", Type = typeof(RepeatButton))]
    public class HsNumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal?), typeof(HsNumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(decimal), typeof(HsNumericUpDown), new FrameworkPropertyMetadata(decimal.MinValue));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(decimal), typeof(HsNumericUpDown), new FrameworkPropertyMetadata(decimal.MaxValue));

        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(decimal), typeof(HsNumericUpDown), new FrameworkPropertyMetadata(decimal.One));

        public static readonly DependencyProperty DisableNegativeProperty =
            DependencyProperty.Register("DisableNegative", typeof(bool), typeof(HsNumericUpDown), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ValueCharProperty =
            DependencyProperty.Register("ValueChar", typeof(string), typeof(HsNumericUpDown), new FrameworkPropertyMetadata(string.Empty, (d, e) => ((HsNumericUpDown)d).InternalSetText(((HsNumericUpDown)d).Value)));

        public static readonly DependencyProperty IsReadOnlyProperty =
            TextBoxBase.IsReadOnlyProperty.AddOwner(typeof(HsNumericUpDown));

        public static readonly DependencyProperty CornerRadiusProperty =
            HsTextBox.CornerRadiusProperty.AddOwner(typeof(HsNumericUpDown));

        private HsTextBox _textBox;
        private RepeatButton _upButton;
        private RepeatButton _downButton;
        private bool _settingText;

        static HsNumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HsNumericUpDown), new FrameworkPropertyMetadata(typeof(HsNumericUpDown)));
        }

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<decimal?>), typeof(HsNumericUpDown));

        public event RoutedPropertyChangedEventHandler<decimal?> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public event EventHandler<NumericUpDownChangedRoutedEventArgs> ValueIncremented;

        public event EventHandler<NumericUpDownChangedRoutedEventArgs> ValueDecremented;

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public decimal Interval
        {
            get { return (decimal)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public bool DisableNegative
        {
            get { return (bool)GetValue(DisableNegativeProperty); }
            set { SetValue(DisableNegativeProperty, value); }
        }

        public string ValueChar
        {
            get { return (string)GetValue(ValueCharProperty); }
            set { SetValue(ValueCharProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_textBox != null)
                _textBox.LostFocus -= TextBox_LostFocus;
            if (_upButton != null)
                _upButton.Click -= UpButton_Click;
            if (_downButton != null)
                _downButton.Click -= DownButton_Click;

            _textBox = GetTemplateChild("PART_TextBox") as HsTextBox;
            _upButton = GetTemplateChild("PART_UP_BTN") as RepeatButton;
            _downButton = GetTemplateChild("PART_DOWN_BTN") as RepeatButton;

            if (_textBox != null)
            {
                _textBox.LostFocus += TextBox_LostFocus;
                _textBox.SetBinding(TextBoxBase.IsReadOnlyProperty, new System.Windows.Data.Binding("IsReadOnly") { Source = this });
            }
            if (_upButton != null)
                _upButton.Click += UpButton_Click;
            if (_downButton != null)
                _downButton.Click += DownButton_Click;
            InternalSetText(Value);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            PreviewKeyDownMethod(e);
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Up and Down step the value; Enter commits the typed text.
        /// </summary>
        protected virtual void PreviewKeyDownMethod(KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                Step(Interval, ValueIncremented);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Step(-Interval, ValueDecremented);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                CommitText();
            }
        }

        /// <summary>
        /// Shows the value in the text box: the number followed by ValueChar, or nothing.
        /// </summary>
        protected void InternalSetText(decimal? value)
        {
            if (_textBox == null)
                return;
            _settingText = true;
            try
            {
                _textBox.Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) + ValueChar : string.Empty;
            }
            finally
            {
                _settingText = false;
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            Step(Interval, ValueIncremented);
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            Step(-Interval, ValueDecremented);
        }

        private void Step(decimal interval, EventHandler<NumericUpDownChangedRoutedEventArgs> handler)
        {
            CommitText();
            var args = new NumericUpDownChangedRoutedEventArgs(interval);
            handler?.Invoke(this, args);
            if (args.Handled)
                return;
            Value = (Value ?? 0) + args.Interval;
            InternalSetText(Value);
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            CommitText();
        }

        /// <summary>
        /// Parses the text box (less ValueChar) into Value; text that is no number restores the
        /// shown value.
        /// </summary>
        private void CommitText()
        {
            if (_textBox == null || _settingText)
                return;
            var text = _textBox.Text ?? string.Empty;
            if (!string.IsNullOrEmpty(ValueChar))
                text = text.Replace(ValueChar, string.Empty);
            text = text.Trim();
            if (text.Length == 0)
                Value = null;
            else if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var parsed))
                Value = parsed;
            InternalSetText(Value);
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var control = (HsNumericUpDown)d;
            var value = (decimal?)baseValue;
            if (!value.HasValue)
                return null;
            var v = value.Value;
            if (control.DisableNegative && v < 0)
                v = 0;
            if (v > control.Maximum)
                v = control.Maximum;
            if (v < control.Minimum)
                v = control.Minimum;
            return v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (HsNumericUpDown)d;
            if (control._textBox != null && !control._textBox.IsKeyboardFocusWithin)
                control.InternalSetText((decimal?)e.NewValue);
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<decimal?>((decimal?)e.OldValue, (decimal?)e.NewValue, ValueChangedEvent));
        }
    }
}
