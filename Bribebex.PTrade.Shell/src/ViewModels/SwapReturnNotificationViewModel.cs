/*
 * Keeps a newest-first list of swap deal query responses for a NotificationViewModel whose base
 * constructor gets 0. When a prompt message arrives while the inherited isClose flag is set, the
 * list is emptied before the base class handles the prompt.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// swap返还通知view model
    /// </summary>
    public class SwapReturnNotificationViewModel : NotificationViewModel
    {
        public SwapReturnNotificationViewModel() : base(0)
        {
            NotificationInfos = new ObservableCollection<SwapDealQryResponse>();
        }

        public ObservableCollection<SwapDealQryResponse> NotificationInfos
        {
            get { return GetValue(() => NotificationInfos); }
            set { SetValue(() => NotificationInfos, value); }
        }

        protected override void HandlePromptMessage(PromptMessage promptMessage)
        {
            if (isClose)
            {
                // The list is cleared before the base call, so the prompt is handled with the list
                // already empty.
                NotificationInfos.Clear();//清空列表

            }
            base.HandlePromptMessage(promptMessage);
        }
        /// <summary>
        /// 处理swap返还弹出框
        /// </summary>
        /// <param name="message"></param>
        protected override void HandleMessage(object message)
        {

            // Only SwapDealQryResponse messages are added; any other message type is ignored.
            if (message is SwapDealQryResponse)
            {
                SwapDealQryResponse notificationInfo = (SwapDealQryResponse)message;
                // Index 0 keeps the newest response at the top of the list.
                this.NotificationInfos.Insert(0, notificationInfo); 
            }
        }
    }
}
