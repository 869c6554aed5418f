/*
 * Night-session order panel: Entrust builds an EntrustRequest from the panel's fields, swapping in
 * the default price for some entrust properties, and sends it through the user's NightEntrust API.
 * Confirmation is skipped, a success shows a fixed message, and the query refresh is published as
 * an AHStockRefreshMessage for this panel's group.
 */
using System;
using System.Linq;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class NightEntrustPanelViewModel : EntrustPanel
    {
        /// <summary>
        /// 个股限额
        /// </summary>
        private string NightQuota = ConfigHelper.Read<string>("SystemSettingSet", "NightQuota", "15000");
        private int MenuId;

        public NightEntrustPanelViewModel(int toolMenuId)
        {
            // MenuId drives the entrust way and op station lookups, while PtEntrustSrc uses the
            // inherited TradeMenuId.
            MenuId = toolMenuId;
        }
        /// <summary>
        /// 委托下单
        /// </summary>
        /// <returns></returns>
        protected override async Task<Reply> Entrust()
        {
            double price = this.EntrustPrice ?? this.DefaultEntrustPrice;

            if (this.StockType != "B" && this.StockType != "H")
            {
                if (!this.IsRegistration || !"1,2,3,4".Contains(this.EntrustProp) || this.ExchangeType != "3")
                {
                    // Example: StockType outside B and H, not a registration, EntrustProp "B",
                    // EntrustPrice 10.5 and DefaultEntrustPrice 10.2; the typed price is replaced,
                    // and 10.2 is sent.
                    if ("H,B".Contains(this.EntrustProp))
                    {
                        price = this.DefaultEntrustPrice;
                    }
                }
            }
            EntrustRequest request = new EntrustRequest(this.SecuUser);
            request.OpEntrustWay = Bribebex.PTrade.Core.TradeHelper.GetMenuEntrustWay(this.MenuId, this.SecuUser);
            request.ExchangeType = this.ExchangeType;
            request.StockCode = this.StockCode;
            request.EntrustPrice = price;
            // A missing amount is sent as 0.
            request.EntrustAmount = this.EntrustAmount ?? 0;
            request.EntrustBs = this.EntrustBS;
            request.EntrustProp = this.EntrustProp;
            request.PtEntrustSrc = this.TradeMenuId;
            request.OpStation = Bribebex.PTrade.Core.TradeHelper.GetOpStationWithEntrustExtra(this.MenuId, this.SecuUser);
            return await this.SecuUser.Api.NightEntrust(request);
        }

        /// <summary>
        /// 确认弹窗
        /// </summary>
        /// <returns></returns>
        protected override bool ConfirmEntrust()
        {
            // Reports the order as confirmed without showing any prompt.
            return true;
        }

        public override void OnOpened()
        {
            base.OnOpened();
            MessageBox.Info("个股当前额度为：" + NightQuota);
        }
        protected override void NotifyEntrustSuccess(Reply reply)
        {
            MessageBox.Success($"委托申购成功,委托可查看【其它委托】",
                "委托申购");
        }
        protected override void UpdateEntrustQueryInfo()
        {
            AHStockRefreshMessage message = new AHStockRefreshMessage { GroupId = this.GroupId, Mode = 0 };
            this.EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }
    }
}
