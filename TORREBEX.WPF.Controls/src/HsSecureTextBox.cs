using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace TORREBEX.WPF.Controls
{
    public enum SecureTextBoxMode
    {
        /// <summary>The box shows what is typed.</summary>
        Normal,
        /// <summary>The box shows a mask character for each character typed.</summary>
        UseProtect,
    }

    /// <summary>
    /// A password box. What is typed is kept out of Text (which shows masks in UseProtect mode
    /// unless IsEyeOpen); Value holds it, encoded when SupportEncoder, and Decode gives it back.
    /// </summary>
    public class HsSecureTextBox : TextBox
    {
        private const char Mask = '●';

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(HsSecureTextBox),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsEyeOpenProperty =
            DependencyProperty.Register("IsEyeOpen", typeof(bool), typeof(HsSecureTextBox), new FrameworkPropertyMetadata(false, (d, e) => ((HsSecureTextBox)d).ShowPassword()));

        public static readonly DependencyProperty EyeButtonVisibilityProperty =
            DependencyProperty.Register("EyeButtonVisibility", typeof(Visibility), typeof(HsSecureTextBox), new FrameworkPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty SecureTextBoxModeProperty =
            DependencyProperty.Register("SecureTextBoxMode", typeof(SecureTextBoxMode), typeof(HsSecureTextBox), new FrameworkPropertyMetadata(SecureTextBoxMode.UseProtect, (d, e) => ((HsSecureTextBox)d).ShowPassword()));

        public static readonly DependencyProperty SupportEncoderProperty =
            DependencyProperty.Register("SupportEncoder", typeof(bool), typeof(HsSecureTextBox), new FrameworkPropertyMetadata(true, (d, e) => ((HsSecureTextBox)d).StoreValue()));

        private string _password = string.Empty;
        private bool _updating;

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsEyeOpen
        {
            get { return (bool)GetValue(IsEyeOpenProperty); }
            set { SetValue(IsEyeOpenProperty, value); }
        }

        public Visibility EyeButtonVisibility
        {
            get { return (Visibility)GetValue(EyeButtonVisibilityProperty); }
            set { SetValue(EyeButtonVisibilityProperty, value); }
        }

        public SecureTextBoxMode SecureTextBoxMode
        {
            get { return (SecureTextBoxMode)GetValue(SecureTextBoxModeProperty); }
            set { SetValue(SecureTextBoxModeProperty, value); }
        }

        public bool SupportEncoder
        {
            get { return (bool)GetValue(SupportEncoderProperty); }
            set { SetValue(SupportEncoderProperty, value); }
        }

        /// <summary>
        /// The password held in an encoded Value; a value that is not encoded comes back as it is.
        /// </summary>
        public static string Decode(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(value));
            }
            catch (FormatException)
            {
                return value;
            }
        }

        private static string Encode(string password)
        {
            return string.IsNullOrEmpty(password) ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
        }

        /// <summary>
        /// Replaces the password and shows it.
        /// </summary>
        public void SetPasswordValue(string password)
        {
            _password = password ?? string.Empty;
            StoreValue();
            ShowPassword();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!_updating)
            {
                if (IsMasked)
                {
                    var password = new StringBuilder(_password);
                    foreach (var change in e.Changes)
                    {
                        var offset = Math.Min(change.Offset, password.Length);
                        password.Remove(offset, Math.Min(change.RemovedLength, password.Length - offset));
                        password.Insert(offset, (Text ?? string.Empty).Substring(change.Offset, change.AddedLength));
                    }
                    _password = password.ToString();
                    var caret = CaretIndex;
                    ShowPassword();
                    CaretIndex = Math.Min(caret, Text.Length);
                }
                else
                {
                    _password = Text ?? string.Empty;
                }
                StoreValue();
            }
            base.OnTextChanged(e);
        }

        private bool IsMasked
        {
            get { return SecureTextBoxMode == SecureTextBoxMode.UseProtect && !IsEyeOpen; }
        }

        private void StoreValue()
        {
            Value = SupportEncoder ? Encode(_password) : _password;
        }

        private void ShowPassword()
        {
            _updating = true;
            try
            {
                Text = IsMasked ? new string(Mask, _password.Length) : _password;
            }
            finally
            {
                _updating = false;
            }
        }
    }
}
