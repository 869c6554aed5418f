/*
 * Static message-box entry points that all funnel into the four-argument Show. That method first
 * resolves an IMessageBox view model from IoC and shows it modally through WindowManager. It then
 * maps the nullable dialog result to a MessageBoxResult according to the button set. If any step
 * there throws, it falls back to the standard WPF MessageBox on the UI thread. Info, Success,
 * Warn, Error and Confirm only preset the button, the icon and a default caption.
 */
using Action = System.Action;

namespace Bribebex.WPF.Core
{
    public sealed class MessageBox
    {
        public static MessageBoxResult Show(string message)
        {
            return Show(message, string.Empty);
        }

        public static MessageBoxResult Show(string message, string caption)
        {
            return Show(message, caption, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button)
        {
            return Show(message, caption, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var messagebox = new MessageBoxModel()
            {
                message = message,
                caption = caption,
                button = button,
                icon = icon
            };

            try
            {
                IMessageBox content = IoC.Get<IMessageBox>();
                content.Message = messagebox.message;
                content.Caption = messagebox.caption;
                content.Button = messagebox.button;
                content.Icon = messagebox.icon;

                WindowManager windowManager = new WindowManager();
                var result = windowManager.ShowDialog(content);

                // A null dialog result maps to None for every button set except YesNoCancel, where
                // it means Cancel; for example, OKCancel with false gives Cancel, and YesNo with
                // true gives Yes.
                return button switch
                {
                    MessageBoxButton.OK => result == true ? MessageBoxResult.OK : MessageBoxResult.None,
                    MessageBoxButton.OKCancel => result == true ? MessageBoxResult.OK : result == false ? MessageBoxResult.Cancel : MessageBoxResult.None,
                    MessageBoxButton.YesNo => result == true ? MessageBoxResult.Yes : result == false ? MessageBoxResult.No : MessageBoxResult.None,
                    MessageBoxButton.YesNoCancel => result == true ? MessageBoxResult.Yes : result == false ? MessageBoxResult.No : MessageBoxResult.Cancel,
                    _ => result == true ? MessageBoxResult.OK : MessageBoxResult.None
                };
            }
            catch
            {
                // OK is what is returned if the UI-thread delegate has not assigned a result by
                // the time this line's value is read.
                var result = MessageBoxResult.OK;
                // The project's button, icon and result enums are converted to and from the WPF
                // ones by numeric cast, so their underlying values must line up.
                Execute.OnUIThread(() => result = (MessageBoxResult)System.Windows.MessageBox.Show(messagebox.message, messagebox.caption, (System.Windows.MessageBoxButton)messagebox.button, (System.Windows.MessageBoxImage)messagebox.icon));
                return result;
            }
        }

        /// <summary>
        /// 提示消息
        /// </summary>
        public static MessageBoxResult Info(string message, string caption = "提示")
        {
            return Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// 成功消息
        /// </summary>
        public static MessageBoxResult Success(string message, string caption = "成功")
        {
            // Success is a value of the project's own icon enum, so in the fallback path it
            // reaches WPF only as its numeric value.
            return Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Success);
        }

        /// <summary>
        /// 警告消息
        /// </summary>
        public static MessageBoxResult Warn(string message, string caption = "警告")
        {
            return Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// 错误消息
        /// </summary>
        public static MessageBoxResult Error(string message, string caption = "错误")
        {
            return Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// 确认消息
        /// </summary>
        public static MessageBoxResult Confirm(string message, string caption = "操作确认")
        {
            // Confirm is the only preset with two choices; callers compare the result to Yes or
            // No, and a null dialog result yields None.
            return Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Plain holder for the four Show arguments, read by both the dialog path and the fallback.
        /// </summary>
        private sealed class MessageBoxModel
        {
            public string message;
            public string caption;
            public MessageBoxButton button;
            public MessageBoxImage icon;
        }
    }
}
