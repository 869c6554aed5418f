/*
 * Publishes a NotifyMessage event through the event aggregator from IoC; each helper only picks an
 * icon, and optionally a type, and forwards to the first Show overload, which silently drops the
 * message if no aggregator is registered.
 */
using TORREBEX.Communication;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Publishes notifications through the event aggregator; the message is dropped when no
    /// aggregator is registered.
    /// </summary>
    public static class Notification
    {
        #region Methods
        /// <summary>
        /// 发布提示消息
        /// </summary>
        public static void Show(object message, MessageBoxImage icon, NotificationType notificationType = NotificationType.Default)
        {
            // The aggregator is looked up on every call rather than cached, so notifications start
            // working as soon as one is registered.
            IEventAggregator eventAggregator = IoC.Get<IEventAggregator>();
            if (eventAggregator != null)
            {
                NotifyMessage msg = new NotifyMessage();
                msg.NotificationType = notificationType;
                msg.Icon = icon;
                msg.Message = message;
                eventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(msg);
            }
        }
        public static void Show(string message)
        {
            // Behaves exactly like Info: Information icon, Default type.
            Show(message, MessageBoxImage.Information);
        }

        public static void Info(string message)
        {
            Show(message, MessageBoxImage.Information);
        }

        public static void Success(string message)
        {
            Show(message, MessageBoxImage.Success);
        }

        public static void Warn(string message)
        {
            Show(message, MessageBoxImage.Warning);
        }

        public static void Error(string message)
        {
            Show(message, MessageBoxImage.Error);
        }

        /// <summary>
        /// 发布提示消息
        /// </summary>
        public static void ReturnInfo(object message, NotificationType notificationType)
        {
            // Unlike the helpers, this keeps the message as object and lets the caller choose the
            // type, with the icon fixed at Information.
            Show(message, MessageBoxImage.Information, notificationType);
        }
        #endregion
    }
}
