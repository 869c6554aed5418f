/*
 * Shows option trade fill reports as a list with the newest at the top. HandleMessage turns each
 * OptionQryDealResponse into a display item and ignores every other message type. The item's note
 * comes from ReturnNotificationHelper using direction, open/close and covered flags, and its
 * remark from real type and status. A prompt message that arrives while isClose is set clears the
 * list before the base class handles it.
 */
using System.Collections.ObjectModel;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// 期权回报通知
    /// </summary>
    public class OptionReturnNotificationViewModel : NotificationViewModel
    {
        /// <summary>
        /// 通知的集合
        /// </summary>
        public ObservableCollection<OptionReturnNotificationInfo> NotificationInfos
        {
            get { return GetValue(() => NotificationInfos); }
            set { SetValue(() => NotificationInfos, value); }
        }

        public OptionReturnNotificationViewModel() : base(0)
        {
            NotificationInfos = new ObservableCollection<OptionReturnNotificationInfo>();
        }

        protected override void HandlePromptMessage(PromptMessage promptMessage)
        {
            if (isClose)
            {
                // The list is cleared before the base handler runs, so no old entries remain when
                // that prompt is processed.
                NotificationInfos.Clear();
            }
            base.HandlePromptMessage(promptMessage);
        }

        protected override void HandleMessage(object message)
        {
            var resp = message as OptionQryDealResponse;
            //交易回报
            if (resp != null)
            {
                var item = new OptionReturnNotificationInfo
                {
                    OptionCode = resp.OptionCode,
                    BusinessId = resp.BusinessId,
                    BusinessTime = resp.BusinessTime,
                    BusinessPrice = resp.BusinessPrice,
                    BusinessAmount = resp.BusinessAmount,
                    EntrustBS = resp.EntrustBS,
                    EntrustOC = resp.EntrustOC,
                    CoveredFlag = resp.CoveredFlag,
                    BusinessNote = ReturnNotificationHelper.GetOptionReturnBusinessNote(resp.EntrustBS, resp.EntrustOC, resp.CoveredFlag),
                    Remark = ReturnNotificationHelper.GetOptionReturnRemark(resp.RealType, resp.RealStatus),
                };
                // Inserting at index 0 keeps the newest fill first; the list has no size limit.
                NotificationInfos.Insert(0, item);
            }
        }
    }
}
