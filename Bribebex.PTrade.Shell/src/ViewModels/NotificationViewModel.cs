/*
 * Turns futures deal query responses into notification rows. FutuReturnNotificationViewModel
 * appends one FutuReturnNotificationInfo for each FutuQryDealResponse to NotificationInfos and
 * ignores every other message type. On a prompt message it empties the list while the inherited
 * isClose flag is set, before the base handling runs. LoginNotificationViewModel only passes 0 to
 * the base constructor.
 */
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Shell.Models;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class FutuReturnNotificationViewModel : NotificationViewModel
    {
        public FutuReturnNotificationViewModel()
            : base(0)
        {
            NotificationInfos = new ObservableCollection<FutuReturnNotificationInfo>();
        }

        public ObservableCollection<FutuReturnNotificationInfo> NotificationInfos
        {
            get { return GetValue(() => NotificationInfos); }
            set { SetValue(() => NotificationInfos, value); }
        }

        protected override void HandlePromptMessage(PromptMessage promptMessage)
        {
            // When isClose is set, earlier rows are dropped before the base sees the prompt, so
            // the list restarts from the next responses.
            if (isClose)
            {
                NotificationInfos.Clear();
            }
            base.HandlePromptMessage(promptMessage);
        }

        protected override void HandleMessage(object message)
        {
            var query = message as FutuQryDealResponse;
            if (query != null)
            {
                var info = new FutuReturnNotificationInfo
                {
                    ContractCode = query.ContractCode,
                    BusinessId = query.BusinessId,
                    BusinessTime = query.BusinessTime,
                    BusinessPrice = query.BusinessPrice,
                    BusinessAmount = query.BusinessAmount,
                    EntrustBS = query.EntrustBS,
                    FuturesDirection = query.FuturesDirection,
                    BusinessNote = ReturnNotificationHelper.GetFutuReturnBusinessNote(query.EntrustBS, query.FuturesDirection),
                    EntrustStatus = query.EntrustStatus,
                };
                NotificationInfos.Add(info);
            }
        }
    }

    public class LoginNotificationViewModel : NotificationViewModel
    {
        public LoginNotificationViewModel()
            : base(0)
        {
        }

    }
}
