/*
 * Confirms a delayed withdrawal. Both buttons close the window. When the dialog closes with a true
 * result, the stored source, group, entrust number, exchange type and entrust property are
 * published as a DayTradeDelayWithdrawMessage for whoever handles the actual withdrawal.
 */
using System.Linq.Expressions;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    /// <summary>
    /// 延时撤单确认插件
    /// </summary>
    public class DayTradeDelayWithdrawViewModel : EntrustConfirmPlugin
    {
        /// <summary>
        /// 源数据
        /// </summary>
        public object Source
        {
            get { return GetValue(() => this.Source); }
            set { SetValue(() => this.Source, value); }
        }
        /// <summary>
        /// 上层当前选中撤单条目的委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => this.EntrustNo); }
            set { SetValue(() => this.EntrustNo, value); }
        }
        /// <summary>
        /// 延时撤单的委托类型
        /// </summary>
        public char EntrustType
        {
            get { return GetValue(() => this.EntrustType); }
            set { SetValue(() => this.EntrustType, value); }
        }

        /// <summary>
        /// 窗体关闭时执行
        /// </summary>
        public override void OnClosed()
        {
            // Only an explicit true result publishes the message. Cancelling or closing otherwise
            // just closes.
            if (this.DialogResult== true)
            {
                //继续发送延迟撤单确认消息
                DayTradeDelayWithdrawMessage message = new DayTradeDelayWithdrawMessage()
                {
                    Source = this.Source,
                    GroupId = this.GroupId,
                    EntrustNo = this.EntrustNo,
                    ExchangeType = this.ExchangeType,
                    EntrustProp = this.EntrustProp,
                };
                // Published before base.OnClosed runs, while this dialog's property values are
                // still in place.
                this.EventAggregator.GetEvent<PubSubEvent<DayTradeDelayWithdrawMessage>>().Publish(message);
            }
            base.OnClosed();
        }

        /// <summary>
        /// 确认按钮回调
        /// </summary>
        protected override void OnYes()
        {
            base.OnYes();
            // Closing comes after the base handler, so OnClosed sees whatever result that handler
            // recorded.
            this.TryClose();
        }

        /// <summary>
        /// 取消按钮回调
        /// </summary>
        protected override void OnNo()
        {
            base.OnNo();
            this.TryClose();
        }
    }
}
