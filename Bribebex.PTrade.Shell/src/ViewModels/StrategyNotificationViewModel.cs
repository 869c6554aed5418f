/*
 * Keeps a newest-first list of strategy notifications for a NotificationViewModel whose base
 * constructor gets the CallMessage type value as an int. When a prompt message arrives while the
 * inherited isClose flag is set, the list is emptied before the base class handles the prompt.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// 策略通知view model
    /// </summary>
    public class StrategyNotificationViewModel : NotificationViewModel
    {
        public StrategyNotificationViewModel() : base((int) StrategyNotificationType.CallMessage)
        {
            NotificationInfos = new ObservableCollection<StrategyNotificationInfo>();
        }

        public ObservableCollection<StrategyNotificationInfo> NotificationInfos
        {
            get { return GetValue(() => NotificationInfos); }
            set { SetValue(() => NotificationInfos, value); }
        }

        protected override void HandlePromptMessage(PromptMessage promptMessage)
        {
            // The list is cleared before the base call, so the prompt is handled with the list
            // already empty.
            if (isClose)
            {
                NotificationInfos.Clear();//清空列表

            }
            base.HandlePromptMessage(promptMessage);
        }
        /// <summary>
        /// 处理策略通知信息
        /// </summary>
        /// <param name="message"></param>
        protected override void HandleMessage(object message)
        {
            StrategyNotificationInfo notificationInfo;
            // Messages of any other type fail the cast and are ignored.
            if ((notificationInfo = message as StrategyNotificationInfo) != null)
            {
                // Inserting at index 0 puts the newest notification first.
                this.NotificationInfos.Insert(0, notificationInfo); 
            }
        }
    }
}
