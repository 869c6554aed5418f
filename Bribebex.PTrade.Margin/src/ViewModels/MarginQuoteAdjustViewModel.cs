/*
 * Submits a margin credit quota adjustment from an entry panel. The user picks an adjustment mode
 * and an amount, and the amount goes into the one request field that matches the mode. OnEntrust
 * may first show a confirmation dialog. It then awaits the API and reports either an error or the
 * returned serial number. On success it publishes an update message carrying the user's fund
 * account.
 */
using System;
using System.Threading.Tasks;

using System.ComponentModel.Composition;

using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;

using Bribebex.PTrade.Core;
using Bribebex.PTrade.Margin.Models;
using Bribebex.PTrade.Margin.ViewModels;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [Export("MarginQuoteAdjustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginQuoteAdjustViewModel : MarginEntrustPanel
    {
        public MarginQuoteAdjustViewModel()
            : base()
        {
            // EntrustBS is fixed to '1' here and is copied into the confirmation dialog.
            this.EntrustBS = '1';
        }

        public double AdjustBalance
        {
            get { return GetValue<double>(() => AdjustBalance); }
            set { SetValue<double>(() => AdjustBalance, value); }
        }

        public QuotaAdjustMode AdjustMode
        {
            get { return GetValue<QuotaAdjustMode>(() => AdjustMode); }
            set { SetValue<QuotaAdjustMode>(() => AdjustMode, value); }
        }

        protected override async Task OnEntrust()
        {
            if (!NeedConfirmEntrust || ConfirmEntrust())
            {
                var request = new MarginQuoteAdjustRequest(CreUser);
                // AdjustType carries the enum's integer value. The switch fills only the matching
                // quota field, so a mode outside the three cases is sent with no quota field set.
                request.AdjustType = (int)AdjustMode;
                switch (AdjustMode)
                {
                    case QuotaAdjustMode.FinanceAdjust:
                        request.FinApplyQuota = AdjustBalance;
                        break;
                    case QuotaAdjustMode.SecurityAdjust:
                        request.SloApplyQuota = AdjustBalance;
                        break;
                    case QuotaAdjustMode.TotalAdjust:
                        request.TotalApplyQuota = AdjustBalance;
                        break;
                }
                // The transport-level HasError is tested before Response is read, and only then is
                // the backend ErrorNo checked.
                var reply = await CreUser.Api.MarginQuoteAdjust(request);
                // Errors, the transport's and the backend's refusal alike, are shown as info rather
                // than thrown, so a failed request leaves the panel values unchanged for retry.
                if (reply.HasError)
                {
                    MessageBox.Info(reply.ErrorInfo, "融资融券额度调整");
                }
                else if (reply.Response.ErrorNo != 0)
                {
                    MessageBox.Info(reply.Response.ErrorInfo, "融资融券额度调整");
                }
                else
                {
                    MessageBox.Success(string.Format("额度调整申请成功,申请单号:{0}", reply.Response.SerialNo), "融资融券额度调整");
                    // The message is published only after success and carries just the current
                    // user's fund account.
                    var message = new MarginQuoteAdjustUpdateMessage();
                    message.FundAccount = CreUser.FundAccount;
                    EventAggregator.GetEvent<PubSubEvent<MarginQuoteAdjustUpdateMessage>>().Publish(message);
                }
            }
        }

        protected override bool ConfirmEntrust()
        {
            var confirmViewMdoel = new MarginQuotaAdjustConfirmViewModel()
            {
                EntrustBS = this.EntrustBS,
                AdjustBalance = this.AdjustBalance,
                AdjustMode = GetEnumDescription(AdjustMode)
            };
            // The dialog receives the mode's description text rather than the raw enum name.
            var dialog = WindowManager.ShowDialog(confirmViewMdoel);           
            // A null dialog result, meaning it was closed without a choice, counts as a cancel.
            return dialog != null ? (bool)dialog : false;
        }

        /// <summary>
        /// 获取枚举类子项描述信息
        /// </summary>
        /// <param name="enumValue">枚举类子项</param>
        public string GetEnumDescription(Enum enumValue)
        {
            string value = enumValue.ToString();
            // The enum value's name is used to find its field by reflection.
            System.Reflection.FieldInfo field = enumValue.GetType().GetField(value);
            object[] objs = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);    //获取描述属性
            // If the field has no DescriptionAttribute, the name itself is returned; for example,
            // an unannotated TotalAdjust yields "TotalAdjust".
            return objs.Length == 0 ? value : ((System.ComponentModel.DescriptionAttribute)objs[0]).Description;    //返回枚举值的描述信息
        }
    }
}
