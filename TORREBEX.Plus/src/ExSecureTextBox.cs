/*
 * A WPF password box built on HsSecureTextBox that adds a show/hide eye checkbox and a popup
 * on-screen keyboard. Text the user types reaches the inherited Value through a binding made in
 * the constructor, and OnTextChanged copies Value into PlainText. PlainText's change callback then
 * sends the text either to SetPasswordValue when the eye is closed or straight to Text when it is
 * open, and the eye handlers do the same switch on demand. The template parts are found in
 * OnApplyTemplate, so the eye and the popup keyboard only respond once a template containing those
 * named parts has been applied.
 */
using TORREBEX.WPF.Controls;
using Bribebex.WPF.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

namespace TORREBEX.Plus
{
    /// <summary>
    /// 底层采用封装HsSecureTextBox的可安全输入控件
    /// 采用Yunji的虚拟键盘
    /// </summary>
    public class ExSecureTextBox : HsSecureTextBox
    {
        #region Controls 控件
        
        /// <summary>
        /// Created anew each time the popup opens, so it stays null until the first opening and the
        /// Caps Lock sync in OnPreviewKeyDown does nothing before then.
        /// </summary>
        private CKeyboard _cKeyboard;
        
        /// <summary>
        /// Template part PART_KEYBOARD_POP; its Child is replaced by a fresh keyboard on every
        /// opening and it is closed whenever keyboard focus leaves the box.
        /// </summary>
        private Popup _popKeyboard;

        /// <summary>
        /// Template part PART_CHK_EYES, whose Checked and Unchecked events switch between showing
        /// the plain text and the password value.
        /// </summary>
        private CheckBox _chkEye;
        #endregion 控件

        #region 属性
        /// <summary>
        /// 获取或设置明文
        /// </summary>
        public string PlainText
        {
            get { return (string)GetValue(PlainTextProperty); }
            set { SetValue(PlainTextProperty, value); }
        }
        public static readonly DependencyProperty PlainTextProperty =
            DependencyProperty.Register("PlainText", typeof(string), typeof(ExSecureTextBox),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnPlainTextPropertyChanged)));
        /// <summary>
        /// PlainText改变后更新
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPlainTextPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // A null new value returns early, so clearing PlainText to null leaves the box
            // unchanged; clearing goes through an empty string or the keyboard's clear action
            // instead.
            var exBox = d as ExSecureTextBox;
            if (exBox == null || e.NewValue == null)
                return;
            // For example, with the eye closed, setting PlainText to "1234" calls
            // SetPasswordValue("1234"); with it open, the same value is put into Text as is.
            if (!exBox.IsEyeOpen)
            {
                exBox.SetPasswordValue(e.NewValue.ToString());
            }
            else
            {
                exBox.Text = exBox.PlainText;
            }
        }

        /// <summary>
        /// 获取或设置密文
        /// </summary>
        public string CipherText
        {
            get { return (string)GetValue(CipherTextProperty); }
            set { SetValue(CipherTextProperty, value); }
        }
        /// <summary>
        /// Binds two-way by default, so a binding on CipherText writes back to its source without
        /// naming a mode; the default value is null.
        /// </summary>
        public static readonly DependencyProperty CipherTextProperty =
            DependencyProperty.Register("CipherText", typeof(string), typeof(ExSecureTextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        
        public bool UseKeyboard
        {
            get { return (bool)GetValue(UseKeyboardProperty); }
            set { SetValue(UseKeyboardProperty, value); }
        }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty UseKeyboardProperty =
            DependencyProperty.Register("UseKeyboard", typeof(bool), typeof(ExSecureTextBox),
                new FrameworkPropertyMetadata(true));
        
        /// <summary>
        /// 控制是否只能输入数字
        /// </summary>
        public bool DigitOnly
        {
            get { return (bool)GetValue(DigitOnlyProperty); }
            set { SetValue(DigitOnlyProperty, value); }
        }
        public static readonly DependencyProperty DigitOnlyProperty =
            DependencyProperty.Register("DigitOnly", typeof(bool), typeof(ExSecureTextBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// 键盘样式
        /// </summary>
        public Style KeyboardStyle
        {
            get { return (Style)GetValue(KeyboardStyleProperty); }
            set { SetValue(KeyboardStyleProperty, value); }
        }
        public static readonly DependencyProperty KeyboardStyleProperty =
            DependencyProperty.Register("KeyboardStyle", typeof(Style),
            typeof(ExSecureTextBox));

        /// <summary>
        /// 键盘按钮样式
        /// </summary>
        public Style KeyboardButtonStyle
        {
            get { return (Style)GetValue(KeyboardButtonStyleProperty); }
            set { SetValue(KeyboardButtonStyleProperty, value); }
        }
        public static readonly DependencyProperty KeyboardButtonStyleProperty =
            DependencyProperty.Register("KeyboardButtonStyle", typeof(Style),
            typeof(ExSecureTextBox));

        /// <summary>
        /// 睁开的睛睛样式
        /// </summary>
        public Style EyesButtonStyle
        {
            get { return (Style)GetValue(EyesButtonStyleProperty); }
            set { SetValue(EyesButtonStyleProperty, value); }
        }
        public static readonly DependencyProperty EyesButtonStyleProperty =
            DependencyProperty.Register("EyesButtonStyle", typeof(Style),
            typeof(ExSecureTextBox));
        #endregion 属性

        #region 构造
        /// <summary>
        /// 静态构造
        /// </summary>
        static ExSecureTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExSecureTextBox),
                new FrameworkPropertyMetadata(typeof(ExSecureTextBox)));
        }
        /// <summary>
        /// 构造
        /// </summary>
        public ExSecureTextBox():base()
        {
            this.DefaultStyleKey = typeof(ExSecureTextBox);

            // Both settings are made before the Text binding so they are already in place when the
            // binding first pushes Value into Text.
            this.SecureTextBoxMode = SecureTextBoxMode.UseProtect;
            this.SupportEncoder = false;
            Binding tBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath(nameof(Value))
            };
            // TextBox.Text binds two-way by default, so typing updates Value and a change to Value
            // shows in the box; OnTextChanged relies on Value being current when it reads it.
            this.SetBinding(TextBox.TextProperty, tBinding);
        }
        #endregion 构造

        #region 嵌入事件
        #region 模板
        /// <summary>
        /// Override
        /// 1. 捕获相关模板事件
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // 绑定按钮事件
            var chkButton = this.Template.FindName("PART_EYES_CHK", this) as CheckBox;
            if (chkButton != null)
            {
                chkButton.Click += _chkEye_Click;
            }
            //绑定PopUp事件
            _popKeyboard = this.Template.FindName("PART_KEYBOARD_POP", this) as Popup;
            if (_popKeyboard != null)
            {
                this._popKeyboard.Opened += _popKeyboard_Opened;
            }
            
            //绑定睛睛事件
            _chkEye = this.Template.FindName("PART_CHK_EYES", this) as CheckBox;
            if (_chkEye != null)
            {
                this._chkEye.Checked += _chkEye_Checked;
                this._chkEye.Unchecked += _chkEye_Unchecked;
            }
        }


        /// <summary>
        /// Override
        /// 2. 失去焦点时,强制设置EyeOpen为闭
        /// </summary>
        /// 原因:让密文回调,正确更新密文
        /// <param name="e"></param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // The base lost-focus logic runs with the eye marked closed, and IsEyeOpen is restored
            // right afterwards so the visible mode does not change; the return keeps the base
            // method from running a second time.
            if (IsEyeOpen)
            {
                IsEyeOpen = false;
                base.OnLostFocus(e);
                IsEyeOpen = true;
                return;
            }
            base.OnLostFocus(e);
        }
        #endregion 模板

        #region 睁眼
        /// <summary>
        /// 闭上眼睛,显示密文
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _chkEye_Unchecked(object sender, RoutedEventArgs e)
        {
            // If PlainText is empty only the flag and the button visibility change; focus and the
            // caret are left where they were.
            IsEyeOpen = false;
            EyeButtonVisibility = Visibility.Collapsed;
            if (!String.IsNullOrEmpty(PlainText))
            {
                SetPasswordValue(PlainText);
                // The caret goes to the end of the text, e.g. index 3 for "abc", so typing
                // continues after the last character.
                CaretIndex = PlainText.Length;
                Focus();
            }
        }

        /// <summary>
        /// 睁开眼睛,只显示明文
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _chkEye_Checked(object sender, RoutedEventArgs e)
        {
            IsEyeOpen = true;
            EyeButtonVisibility = Visibility.Visible;
            if (!string.IsNullOrEmpty(PlainText))
            {
                // Writing Text fires OnTextChanged, which copies Value back into PlainText.
                Text = PlainText;
                CaretIndex = PlainText.Length;
                Focus();
            }
        }
        #endregion 睁眼

        #region 键盘事件
        /// <summary>
        /// 响应文本的改变
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Every text change, from typing or from the keyboard popup, goes through here, which
            // keeps PlainText following the inherited Value.
            PlainText = Value;
        }

        /// <summary>
        /// 实现键盘消失
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (_popKeyboard != null)
            {
                // Closing here means clicking anywhere that takes keyboard focus also hides the
                // on-screen keyboard.
                _popKeyboard.IsOpen = false;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (_cKeyboard != null)
            {
                // Console.CapsLock reads the Caps Lock state, so the on-screen shift follows the
                // physical key on each key press.
                _cKeyboard.IsShift = Console.CapsLock ? true : false;
            }
            base.OnPreviewKeyDown(e);
        }
        #endregion 键盘事件

        #region 设置键盘
        /// <summary>
        /// 获取文本框控件，并设置为Focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _chkEye_Click(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(this);
        }

        /// <summary>
        /// 设置键盘
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _popKeyboard_Opened(object sender, EventArgs e)
        {
            // Style and DigitOnly are copied when the popup opens, so later changes to
            // KeyboardStyle or DigitOnly take effect only at the next opening.
            _cKeyboard = new CKeyboard()
            {
                Style = KeyboardStyle,
                DigitOnly = DigitOnly,
                CloseAction = () =>
                {
                    // Only closes the popup; the text entered so far is kept.
                    _popKeyboard.IsOpen = false;
                },
                ClearAction = () =>
                {
                    // Clears the password value by handing SetPasswordValue an empty string.
                    SetPasswordValue(string.Empty);
                }
            };
            // Sets the initial shift state at creation, since the key-down sync only runs on later
            // key presses.
            _cKeyboard.IsShift = Console.CapsLock ? true : false;
            _popKeyboard.Child = _cKeyboard;
        }
        #endregion 设置键盘



        #endregion
    }
}
