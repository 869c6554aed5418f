/*
 * Order-entry panel built on StockEntrustPanel with no extra options and fixed defaults: direction
 * '2', property "0", and amount and price steps looked up for "SSE". When a code is confirmed, it
 * copies the name and type, refreshes the steps and precision, and sets the default price. It then
 * awaits the enable amount before setting the default amount.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [Export("StockExercisePanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockExercisePanelViewModel : StockEntrustPanel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialOptions()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialValues()
        {
            // The direction and steps are fixed here rather than taken from input; the steps are
            // queried with the "SSE" market and the current user's node type.
            this.EntrustBS = '2';
            EntrustProp = "0"; // 当日限价委托


            EntrustAmountInterval = TradeHelper.GetAmountStep("SSE", " ", CurrentUser.NodeType, "", ' ');
            EntrustPriceInterval = TradeHelper.GetPriceStep("SSE", " ", CurrentUser.NodeType);
            

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            //更新数据
            this.InputConfirmResult = inputConfirm;
            this.StockName = inputConfirm.StockName;
            this.StockType = inputConfirm.StockType;

            //更新额外数据
            UpdateEntrustPriceInterval();
            UpdateEntrustAmountInterval();
            UpdatePricePrecision();

            //更新默认数据
            this.SetDefaultEntrustPrice();

            //这里需要等到更新结束后,才能设置委托数量
            await UpdateEnableAmount();
            this.SetDefaultEntrustAmount();


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StockExercisePanelViewModel() { }
    }
}
