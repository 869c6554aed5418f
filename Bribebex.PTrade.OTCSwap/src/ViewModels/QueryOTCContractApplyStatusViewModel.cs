/*
 * Lists OTC swap entrust records for a date range held as yyyyMMdd integers, with both ends set to
 * today at construction. Opening the screen, running the query command or receiving a matching
 * refresh message all lead into one query routine, which sends the current range through the
 * user's trade API. On failure it shows an error box and keeps the rows it already has; on success
 * it replaces the bound collection with one built from the reply.
 */
using System;
using System.Collections.Generic;
using Bribebex.WPF.Core;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.WPF.Controls;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    [Export("QueryOTCContractApplyStatusViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOTCContractApplyStatusViewModel : QueryPlugin
    {
        /// <summary>
        /// Start of the query range as a yyyyMMdd integer; comparing integers of this form follows
        /// calendar order, which the refresh filter in HandleOTCSwapResponse relies on.
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        public ObservableCollection<OTCSwapEtrustQryResponse> ContractEntrustInfos
        {
            get { return GetValue(() => ContractEntrustInfos); }
            set { SetValue(() => ContractEntrustInfos, value); }
        }

        public QueryOTCContractApplyStatusViewModel()
        {
            int v_now;
            // Formatting today as yyyyMMdd and parsing it gives one eight-digit integer, so both
            // ends of the range start on the same day.
            EndDate = v_now = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            BeginDate = v_now;

            ContractEntrustInfos = new ObservableCollection<OTCSwapEtrustQryResponse>();
        }

        public override async void OnOpened()
        {
            await Refresh();
        }

        protected override async Task Refresh()
        {
            await QueryContractEntrustInfo();
        }

        protected override void RegisterMessages()
        {
            EventAggregator.GetEvent<PubSubEvent<RefreshInfoMessage>>().Subscribe(async msg => await this.HandleOTCSwapResponse(msg));
        }
  
        /// <summary>
        /// Re-queries only when the message carries this plugin's title and today falls inside the
        /// inclusive range; if today is outside the range, the query is skipped.
        /// </summary>
        private async Task HandleOTCSwapResponse(RefreshInfoMessage msg)
        {
            var _now = DateTime.Now;
            int nowday = int.Parse(_now.ToString("yyyyMMdd"));
            if (msg.QryPluginTitle.Equals("查询合约申购赎回状态") && (nowday >= this.BeginDate && nowday <= this.EndDate))
            {
                await QueryContractEntrustInfo();
            }           
        }

        #region
        public AsyncCommand QueryContractEntrustInfoCommand
        {
            get
            {
                // A new command object is built on every read of this property.
                return new AsyncCommand(() => 
                    QueryContractEntrustInfo());
            }
        }
        #endregion

        private async Task QueryContractEntrustInfo()
        {
            List<OTCSwapEtrustQryResponse> v_tmp_entrust_infos = new List<OTCSwapEtrustQryResponse>();
            Reply<OTCSwapEtrustQryResponse> reply = await GetQueryContractEntrustInfo();
            // Returning here leaves ContractEntrustInfos as it was, so the previous rows stay on
            // screen after a failed query.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "查询失败");
                return;
            }
            else
            {
                v_tmp_entrust_infos = reply.Result;
            }

            // The whole collection instance is replaced rather than edited in place.
            this.ContractEntrustInfos = new ObservableCollection<OTCSwapEtrustQryResponse>(v_tmp_entrust_infos);
        }

        #region Refresh stuffs

        private async Task<Reply<OTCSwapEtrustQryResponse>> GetQueryContractEntrustInfo()//查询合约状态信息
        {
            // The request uses the range as it stands at call time, so edits to BeginDate or
            // EndDate take effect on the next query.
            var req = new OTCSwapEtrustQryRequest(this.OTCSwapUser)
            {
                BeginDate = this.BeginDate,
                EndDate = this.EndDate
            };
            var reply = await this.OTCSwapUser.Api.OTCSwapEtrustQry(req);

            return reply;
        }        

        #endregion
    }
}
