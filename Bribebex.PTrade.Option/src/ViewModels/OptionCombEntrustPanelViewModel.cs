/*
 * Turns position and combination selections into combination option orders. The view model listens
 * for OptionCombMessage events that carry its own GroupId. It fills the option codes, hold types
 * and combination identifiers from each message, then queries the enable amount. Running the
 * command checks the fields according to CombBS and OptionCombCode, asks the user to confirm, and
 * sends an OptionCombEntrustRequest through OptionUser.Api. Changing CombBS clears all fields and
 * publishes OptionCombBSChangedMessage to the same group. The subscription is made only in
 * OnOpened, so messages published before that are not received.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Option.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so every panel keeps separate fields
    /// and its own GroupId-filtered subscription.
    /// </summary>
    [Export("OptionCombEntrustPanelViewModel",typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OptionCombEntrustPanelViewModel : OptionEntrustPanel
    {
        /// <summary>
        /// These hold types are not bound properties. They are set only by
        /// OnOptionCombMessageReceived, reset by ClearData, and copied into both the query request
        /// and the entrust request.
        /// </summary>
        private char FirstOptHoldType;
        private char SecondOptHoldType;
        public char CombBS
        {
            get
            {
                return GetValue<char>(()=>CombBS);
            }
            set
            {
                // SendOptionCombMessage is passed to SetValue as a callback, so a change of side
                // clears the entered data and announces the new side to the group.
                SetValue(()=>CombBS,value,
                    ()=>SendOptionCombMessage());
            }
        }
        public string FirstOptionCode
        {
            get
            {
                return GetValue<string>(()=>FirstOptionCode);
            }
            set
            {
                SetValue(()=>FirstOptionCode,value);
            }
        }
        public string SecondOptionCode
        {
            get
            {
                return GetValue<string>(()=>SecondOptionCode);
            }
            set
            {
                SetValue(()=>SecondOptionCode,value);
            }
        }
        public string OptionCombCode
        {
            get
            {
                return GetValue<string>(()=>OptionCombCode);
            }
            set
            {
                SetValue(()=>OptionCombCode,value);
            }
        }
        public string OptionCombId
        {
            get
            {
                return GetValue<string>(()=>OptionCombId);
            }
            set
            {
                SetValue(()=>OptionCombId,value);
            }
        }
        public OptionCombEntrustPanelViewModel()
        {
            // This assignment goes through the property, not a backing field, so the setter's
            // callback can clear data and publish during construction, before OnOpened subscribes.
            CombBS = '1';
        }
        public override void OnOpened()
        {
            SubscribeOptionCombMessage();
        }
        private void SubscribeOptionCombMessage()
        {
            EventAggregator.GetEvent<PubSubEvent<OptionCombMessage>>()
                .Subscribe(OnOptionCombMessageReceived
                ,OnOptionCombMessageFilter);
        }
        public ICommand OptCombEntrustCommand 
        {
            get
            {
                // Each read of the property builds a new AsyncCommand around the same method.
                return new AsyncCommand(OptCombEntrustExecuteAsync);
            }
        }
        /// <summary>
        /// The side-specific checks run first, then the strategy check, then the amount check. For
        /// example, with CombBS '1' and OptionCombCode "S", an empty SecondOptionCode passes. With
        /// any other strategy, including an empty one, it fails with the second-code error before
        /// the empty-strategy check is reached.
        /// </summary>
        private async Task OptCombEntrustExecuteAsync()
        {
            if (CombBS == '1')
            {
                if (string.IsNullOrEmpty(FirstOptionCode))
                {
                    MessageBox.Error("卖房期权代码不能为空!"
                        ,"提示");
                    return;
                }
                if (OptionCombCode != "S")
                {
                    if (string.IsNullOrEmpty(SecondOptionCode))
                    {
                        MessageBox.Error("买房权利代码不能为空!"
                        , "提示");
                        return;
                    }
                }
            }
            // For code "C" only FirstOptionCode is required. Every other strategy, including an
            // empty one, needs OptionCombId instead.
            if (CombBS == '2')
            {
                if (OptionCombCode == "C")
                {
                    if (string.IsNullOrEmpty(FirstOptionCode))
                    {
                        MessageBox.Error("卖房期权代码不能为空!"
                        , "提示");
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(OptionCombId))
                    {
                        MessageBox.Error("备兑组合编码不能为空!"
                    , "提示");
                        return;
                    }
                }
            }
            // A CombBS value other than '1' or '2' skips both side blocks and is checked only from
            // here on.
            if (string.IsNullOrEmpty(OptionCombCode))
            {
                MessageBox.Error("期权组合策略不能为空!"
                    ,"提示");
                return;
            }
            // Both null and zero are rejected, and focus moves to the amount box. Negative values
            // are not caught by this check.
            if (!EntrustAmount.HasValue || EntrustAmount == 0)
            {
                MessageBox.Error("股票委托量不能为空!"
                    , "提示");
                FocusedElement = FocusedElement.EntrustAmountTextBox;
                return;
            }
            // Any CombBS other than '1' gives ComfirmType '4'. The displayed codes are joined with
            // a space: first "X" and second "Y" give "X Y". An empty second code shows the first
            // code alone.
            var confirmViewModel = new OptionEntrustConfirmViewModel()
            {
                ComfirmType = CombBS=='1'
                ?'3':'4'
                , ExchangeType = ExchangeType
                , OptionCombCodes = string.IsNullOrEmpty(SecondOptionCode)
                ? FirstOptionCode : string.Format("{0} {1}"
                , FirstOptionCode, SecondOptionCode)
                , OptionCombCode = OptionCombCode
                , OptionCombId = OptionCombId
                , EntrustBS = CombBS
                , EntrustAmount = EntrustAmount.Value
            };
            var dialogResult = WindowManager.ShowDialog(confirmViewModel);
            // A false or null dialog result ends the method quietly without sending anything.
            if (dialogResult == true)
            {
                var request = new OptionCombEntrustRequest(OptionUser)
                {
                    ExchangeType = ExchangeType
                    , OptCombCode = OptionCombCode
                    , OptCombId = OptionCombId
                    , FirstOptionCode = FirstOptionCode
                    , FirstOptHoldType = FirstOptHoldType
                    , SecondOptionCode = SecondOptionCode
                    , SecondOptHoldType = SecondOptHoldType
                    , EntrustAmount = EntrustAmount.Value
                    , CombBS = CombBS
                };
                var reply = await OptionCombEntrustAsync(request);
                // On error the fields are left as entered, so the user can correct them and submit
                // again.
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "提示");
                    return;
                }
                // This refresh is not awaited. The success message appears while the enable amount
                // is still being queried, and any query error is shown separately.
                QueryOptCombCodeEnter();
                MessageBox.Success("委托成功!合同序号:"
                    + GetEntrustNoView(reply.Response.EntrustNo), "成功");
            }
        }
        private void SendOptionCombMessage()
        {
            // Clearing before publishing stops codes picked for the previous side from being
            // submitted with the new one.
            ClearData();
            var message = new OptionCombBSChangedMessage()
            {
                CombBS = CombBS
                ,
                GroupId =  GroupId
            };
            EventAggregator.GetEvent<PubSubEvent<OptionCombBSChangedMessage>>()
                .Publish(message);
        }
        /// <summary>
        /// The query is built from whatever fields are current, so after a message it reflects the
        /// newly filled codes. Callers cannot await it because it returns void.
        /// </summary>
        private async void QueryOptCombCodeEnter()
        {
            var request = new OptionCombEntrustCodeEnterRequest(OptionUser);
            request.ExchangeType = ExchangeType;
            request.OptCombCode = OptionCombCode;
            request.CombBS = CombBS;
            request.FirstOptionCode = FirstOptionCode;
            request.FirstOptHoldType = FirstOptHoldType;
            request.SecondOptionCode = SecondOptionCode;
            request.SecondOptHoldType = SecondOptHoldType;
            request.OptCombId = OptionCombId;
            var reply = await QueryOptCombCodeEnterAsync(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "提示");
                return;
            }
            // On error EnableAmount is not written. After ClearData it stays null.
            EnableAmount = reply.Response.EnableAmount;
        }
        private async Task<Reply<OptionCombEntrustCodeEnterResponse>> QueryOptCombCodeEnterAsync
            (OptionCombEntrustCodeEnterRequest request)
        {
            return await OptionUser.Api.OptionCombEntrustCodeEnter(request);
        }
        private async Task<Reply<OptionCombEntrustResponse>> OptionCombEntrustAsync
            (OptionCombEntrustRequest request)
        {
            return await OptionUser.Api.OptionCombEntrust(request);
        }
        /// <summary>
        /// This runs only for messages that pass OnOptionCombMessageFilter. The message's CombBS
        /// selects the branch but is never copied into this panel's CombBS.
        /// </summary>
        private void OnOptionCombMessageReceived(OptionCombMessage message)
        {
            // ClearData resets codes, amounts, FirstOptHoldType and SecondOptHoldType. A branch
            // below that does not set a hold type leaves it at its default value in later
            // requests.
            ClearData();
            var combBS = message.CombBS;
            var combCode = message.OptionCombCode;
            // Strategy "S" under '1' and "C" under '2' read the single-position info. Other
            // strategies read OptionCombInfo under '1' or OptionCombPositionInfo under '2'. Any
            // other combBS value only clears the fields and then queries.
            if (combBS == '1')
            {
                if (combCode == "S")
                {
                    FirstOptionCode = message.OptionPositionInfo.OptionCode;
                    FirstOptHoldType = message.OptionPositionInfo.HoldType;
                    OptionCombCode = "S";
                    ExchangeType = message.OptionPositionInfo.ExchangeType;
                }
                else
                {
                    FirstOptionCode = message.OptionCombInfo.FirstOptionCode;
                    FirstOptHoldType = message.OptionCombInfo.FirstHoldType;
                    SecondOptionCode = message.OptionCombInfo.SecondOptionCode;
                    SecondOptHoldType = message.OptionCombInfo.SecondHoldType;
                    OptionCombCode = message.OptionCombInfo.OptionCombType;
                    ExchangeType = message.OptionCombInfo.ExchangeType;
                }
            }
            else if (combBS == '2')
            {
                if (combCode == "C")
                {
                    FirstOptionCode = message.OptionPositionInfo.OptionCode;
                    FirstOptHoldType = message.OptionPositionInfo.HoldType;
                    OptionCombCode = "C";
                    ExchangeType = message.OptionPositionInfo.ExchangeType;
                }
                else
                {
                    // Only the id, strategy and exchange are filled here. Both option codes stay
                    // empty, so the confirmation dialog shows an empty code string.
                    OptionCombId = message.OptionCombPositionInfo.OptCombId;
                    OptionCombCode = message.OptionCombPositionInfo.OptCombCode;
                    ExchangeType = message.OptionCombPositionInfo.ExchangeType;
                }
            }
            QueryOptCombCodeEnter();
        }
        private bool OnOptionCombMessageFilter(OptionCombMessage message)
        {
            // Only messages whose GroupId equals this panel's GroupId are handled. Panels in other
            // groups ignore them.
            if (message.GroupId == GroupId)
                return true;
            return false;
        }
        private void ClearData()
        {
            // Strings are reset to empty rather than null, and the IsNullOrEmpty checks in the
            // entrust command treat both as missing.
            FirstOptionCode = string.Empty;
            SecondOptionCode = string.Empty;
            OptionCombCode = string.Empty;
            OptionCombId = string.Empty;
            FirstOptHoldType = default(char);
            SecondOptHoldType = default(char);
            // Nulling both amounts makes the amount check fail until the user enters a new
            // quantity.
            EnableAmount = null;
            EntrustAmount = null;
        }
    }
}
