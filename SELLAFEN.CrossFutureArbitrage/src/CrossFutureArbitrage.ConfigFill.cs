/*
 * Wires the host into its region objects and loads the persisted cross-future setting, falling
 * back to a new one when nothing is stored.
 */
using System.Windows;
using System.Windows.Controls;
using SELLAFEN.DataCenter;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core.Common;
using TORREBEX.Log;
namespace SELLAFEN.CrossFutureArbitrage
{
    public partial class  CrossFutureArbitrage
    {
        #region 内部函数


        /// <summary>
        /// 状态栏的数据加载填充
        /// </summary>
        private void ConfigFill()
        {
        }


        /// <summary>
        /// 各区域模块间的容器函数初始化
        /// </summary>
        private void InitMvvm()
        {
            // A new OrderManager is created on every call and replaces the previous one.
            // CF_TradeAdapter must already be set, which OnApplyTemplate does.
            OrderManagerRegion = new OrderManager();
            this.SchemesRegion.SetContainer(this);
            CFAMonitorRegion.SetContainer(this);
            CF_TradeMonitorRegion.SetContainer(this);
            CF_ArbitrageInfoMonitorRegion.SetContainer(this);
            OrderManagerRegion.SetContainer(this);
            CF_TradeAdapter.SetContainer(this);

        }
       


        private CrossFutureSetting Load()
        {
            // Keyed by the account from GetAccount, so a futures account must have been accepted
            // by AccountChanged before this runs.
            CrossFutureSetting temp = SELLAFENContext.EntrustData.Load<CrossFutureSetting>(GetAccount(OptionGroupAccountType.Futures).AccountID, MODULE_MARK, FILE_NAME_SETTING);
            if (null == temp)
            {
                temp = new CrossFutureSetting();
            }

            temp.SetContainer(this);
            return temp;
        }
        #endregion
    }
}
