/*
 * Loads and saves how transfer capital is split between the two exchange accounts. OnOpened
 * queries on a background task and sets IsQueryed once the query finishes, whether or not it
 * failed. Validate blocks its caller until the update call returns and returns false on any error.
 * Editing either ratio sets the other to its complement out of 100.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("CapitalRatioSettingViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CapitalRatioSettingViewModel : Bribebex.PTrade.Core.ConfigPlugin
    {
        /// <summary>
        /// 避免联动重复赋值时产生循环行为
        /// </summary>
        private bool _isCancelLink = false;
        /// <summary>
        /// Both node ids come from the query and are sent back by Validate. Each stays 0 if its
        /// entry was missing from the reply.
        /// </summary>
        private int SHFTNodeId, SZFTNodeId;
        public CapitalRatioSettingViewModel()
        {
            IsQueryed = false;
        }

        #region 属性
        public bool IsQueryed
        {
            get { return GetValue(() => IsQueryed); }
            set { SetValue(() => IsQueryed, value); }
        }
        public double SHCapitalRatio
        {
            get { return GetValue(() => SHCapitalRatio); }
            set { SetValue(() => SHCapitalRatio, value, () => CancelLink("沪市账户", value)); }
        }
        public double SZCapitalRatio
        {
            get { return GetValue(() => SZCapitalRatio); }
            set { SetValue(() => SZCapitalRatio, value, () => CancelLink("深市账户", value)); }
        }
        #endregion
        public override void OnOpened()
        {
            IsQueryed = false;
            // The query runs off the calling thread, so the property setters below run on a pool
            // thread.
            Task.Run(async () =>
            {
                var response = new TransferCapitalQryRequest(SecuUser);
                var reply = await SecuUser.Api.QueryTransferCapital(response);
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "提示");
                }
                else
                {
                    var shitem = reply.Result.FirstOrDefault(r => r.ExchangeType == "沪市账户");
                    var szitem = reply.Result.FirstOrDefault(r => r.ExchangeType == "深市账户");
                    if (shitem != null)
                    {
                        // Assigning a ratio goes through CancelLink, so the other ratio is set to
                        // its complement. If the setter runs CancelLink on a change, the later SZ
                        // assignment leaves SH at 100 minus the SZ rate: SZ rate 60 gives SH 40.
                        SHCapitalRatio = shitem.Rate;
                        SHFTNodeId = shitem.NodeID;
                    }
                    if (szitem != null)
                    {
                        SZCapitalRatio = szitem.Rate;
                        SZFTNodeId = szitem.NodeID;
                    }
                }
                IsQueryed = true;
            });
        }

        public override bool Validate()
        {
            var qryblockThread = new AutoResetEvent(false);
            // The reply is created up front so that reply.HasError can be read even when the call
            // throws.
            Reply<TransferCapitalUpdateResponse> reply = new Reply<TransferCapitalUpdateResponse>();
            Exception updateError = null;
            Task.Run(async () =>
             {
                 try
                 {
                 var response = new TransferCapitalUpdateRequest(SecuUser)
                 {
                     NodeID1= this.SHFTNodeId,
                     NodeID2 = this.SZFTNodeId,
                     Rate1 = this.SHCapitalRatio,
                     Rate2 = this.SZCapitalRatio
                 };
                 reply = await SecuUser.Api.UpdateTransferCapital(response);
                 }
                 catch (Exception ex)
                 {
                     updateError = ex;
                 }
                 finally
                 {
                     // Signalling in finally guarantees WaitOne below returns, even on an
                     // exception.
                     qryblockThread.Set();
                 }
             });
            // The calling thread blocks here until the update finishes, because Validate must
            // return a synchronous result.
            qryblockThread.WaitOne();
            if (updateError != null)
            {
                MessageBox.Error(updateError.Message, "提示");
                return false;
            }
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "提示");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 取消资金联动
        /// </summary>
        void CancelLink(string accountCode, double value)
        {
            // The guard stops the partner setter's CancelLink from bouncing the value back and
            // recursing.
            if (_isCancelLink)
            {
                return;
            }
            _isCancelLink = true;
            if (accountCode == "沪市账户")
            {
                // The complement is capped at 0, so 30 gives 70 and 120 gives 0. A negative value
                // such as -10 gives 110.
                SZCapitalRatio = value > 100 ? 0 : 100 - value;
            }
            else if (accountCode == "深市账户")
            {
                SHCapitalRatio = value > 100 ? 0 : 100 - value;
            }
            // The flag is cleared so that the next user edit links again.
            _isCancelLink = false;
        }
    }
}
