/*
 * Entrust panel for exercising an option combination made of a first and a second option code.
 * Once opened, it listens for combination messages whose GroupId matches its own. Each matching
 * message clears the fields, copies in the two codes and the exchange type, and queries the enable
 * amount. The command validates the input and shows a confirmation dialog. Only on explicit
 * confirmation does it send the exercise request through OptionUser.Api. It then shows either the
 * error info or the contract number and refreshes the enable amount.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Option.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System;
using System.Windows;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Option.ViewModels
{
    [Export("OptionCombExercisePanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class OptionCombExercisePanelViewModel : OptionEntrustPanel
    {
        /// <summary>
        /// Filled from combination messages and emptied by Clear; it must be non-empty before an
        /// exercise is sent.
        /// </summary>
        public string FirstOptionCode
        {
            get { return this.GetValue(() => this.FirstOptionCode); }
            set { this.SetValue(() => this.FirstOptionCode, value); }
        }
        public string SecondOptionCode
        {
            get { return this.GetValue(() => this.SecondOptionCode); }
            set { this.SetValue(() => this.SecondOptionCode, value); }
        }

        public OptionCombExercisePanelViewModel()
        {
        }

        public override void OnOpened()
        {
            this.SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            // The filter is evaluated per message, so only messages for this panel's group reach
            // CombOptionChange.
            this.EventAggregator.GetEvent<PubSubEvent<OptionCombMessage>>().Subscribe(this.CombOptionChange, this.SubscribeFilter);
        }
        /// <summary>
        /// Each read builds a new AsyncCommand wrapping OptCombExercise.
        /// </summary>
        public ICommand OptCombExerciseCommand
        {
            get
            {
                return new AsyncCommand(this.OptCombExercise);
            }
        }

        private async Task OptCombExercise()
        {
            // The checks run in order and stop at the first failure; only the amount check moves
            // focus.
            if (string.IsNullOrEmpty(this.FirstOptionCode))
            {
                MessageBox.Error("首选项合约为空!", Constants.ErrorTitle);
                return;
            }
            if (string.IsNullOrEmpty(this.SecondOptionCode))
            {
                MessageBox.Error("次选项合约为空!", Constants.ErrorTitle);
                return;
            }
            if (this.EntrustAmount == null || this.EntrustAmount == 0)
            {
                MessageBox.Error("委托数量为空或为0!", Constants.ErrorTitle);
                this.FocusedElement = FocusedElement.EntrustAmount;
                return;
            }
            // The confirmation shows the pair joined by " - ", so codes A and B appear as "A - B";
            // ComfirmType and EntrustBS are fixed for this panel.
            var confirmWindow = new OptionEntrustConfirmViewModel() { ComfirmType = '5', ExchangeType = this.ExchangeType, OptionCombCodes = string.Format("{0} - {1}", this.FirstOptionCode, this.SecondOptionCode), EntrustBS = '2' ,
                EntrustAmount = this.EntrustAmount.Value};
            // ShowDialog returns a nullable bool, and only true proceeds; cancelling or closing
            // the dialog sends nothing.
            if (this.WindowManager.ShowDialog(confirmWindow)==true)
            {
                // EntrustAmount.Value cannot be null here, because a null amount returned earlier.
                var request = new OptionCombExerciseRequest(this.OptionUser) { ExchangeType = this.ExchangeType, FirstOptionCode = this.FirstOptionCode, SecondOptionCode = this.SecondOptionCode ,EntrustAmount= this.EntrustAmount.Value};var reply = await this.OptionCombExercise(request);
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, Constants.ErrorTitle);
                }
                else
                {
                    // QueryEnableAmount is async void and not awaited, so the success message can
                    // appear before the new amount arrives.
                    this.QueryEnableAmount();
                    MessageBox.Success("申请发送成功。合同编号为:" + this.GetEntrustNoView(reply.Response.EntrustNo),"业务申请");
                }
            }
        }

        /// <summary>
        /// The request is built from the current codes and exchange type, so they must be set
        /// before this runs; a reply error is shown and EnableAmount stays unchanged.
        /// </summary>
        private async void QueryEnableAmount()
        {
            var request = new OptionCombExerciseCodeEnterRequest(this.OptionUser);request.ExchangeType = this.ExchangeType;
            request.FirstOptionCode = this.FirstOptionCode;
            request.SecondOptionCode = this.SecondOptionCode;var reply = await CompanyService.Instance.GetCompany(this.OptionUser).OptionCombExerciseCodeEnter(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Constants.ErrorTitle);
            }
            else
            {
                this.EnableAmount = reply.Response.EnableAmount;
            }
        }

        /// <summary>
        /// Resetting both amounts keeps values from the previous combination from lingering while
        /// the new query is pending.
        /// </summary>
        private void Clear()
        {
            this.FirstOptionCode = string.Empty;
            this.SecondOptionCode = string.Empty;
            this.EnableAmount = null;
            this.EntrustAmount = null;
        }

        /// <summary>
        /// Goes straight to OptionUser.Api, while the enable-amount query goes through
        /// CompanyService.
        /// </summary>
        private async Task<Reply<OptionCombExerciseResponse>> OptionCombExercise(OptionCombExerciseRequest request)
        {
            return await this.OptionUser.Api.OptionCombExercise(request);
        }
        private void CombOptionChange(OptionCombMessage message)
        {
            // Clearing first means EnableAmount is null until the query for the new pair replies.
            this.Clear();
            this.FirstOptionCode = message.OptionCombInfo.FirstOptionCode;
            this.SecondOptionCode = message.OptionCombInfo.SecondOptionCode;
            this.ExchangeType = message.OptionCombInfo.ExchangeType;
            this.QueryEnableAmount();
        }
        private bool SubscribeFilter(OptionCombMessage message)
        {
            return message.GroupId == this.GroupId;
        }
    }
}
