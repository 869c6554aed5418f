/*
 * Shows backtest details in a maximized pop-up window that wraps the BacktestingDetail control.
 * The constructor stores every argument in fields. When the control raises ComponentOpened, it is
 * filled from historical backtest data, or from factor detail data if no historical data was
 * passed. On close, the control is uninitialised, its reference is dropped and the window is
 * removed from AIRobotContext's pop-up list.
 */
using System.Collections.Generic;
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    public partial class PopStrategyBackTestDetail : CWindow
    {
        // 历史回测
        private HisBackTestInfo M_HisBackTestInfoData = null;
        // 非历史回测
        private StrategyFactorDetailInfo M_FactorDetailInfo = null;
        private BackTestType M_Type;
        private List<ContentNameType> M_ContentDetail = null;
        private string[] M_Date = null;
        private string M_Title = null;
        private string M_factor_id_list = null;
        /// <summary>
        /// A2034
        /// 临时调仓列表
        /// </summary>
        private List<TradeFactorKeyValue> mTradeParam;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="backTestInfo">历史回测数据</param>
        /// <param name="detailInfo"></param>
        /// <param name="type"></param>
        /// <param name="contentDetail"></param>
        /// <param name="date"></param>
        /// <param name="title"></param>
        /// <param name="factor_id_list"></param>
        /// <param name="tradeParam"></param>
        public PopStrategyBackTestDetail(HisBackTestInfo backTestInfo, StrategyFactorDetailInfo detailInfo, BackTestType type, List<ContentNameType> contentDetail, string[] date, string title, string factor_id_list, List<TradeFactorKeyValue> tradeParam = null)
        {
            M_HisBackTestInfoData = backTestInfo;
            M_FactorDetailInfo = detailInfo;
            M_Type = type;
            M_ContentDetail = contentDetail;
            M_Date = date;

            M_Title = title;
            M_factor_id_list = factor_id_list;
            mTradeParam = tradeParam;
            // The fields are set before the control exists, because the ComponentOpened handler
            // reads them only when the control opens.
            InitializeComponent();
            // This handler is attached after InitializeComponent because BacktestingDetail is only
            // created there.
            BacktestingDetail.ComponentOpened += (a, e) =>
            {
                // Historical data wins if both sources are given; M_Date is passed only on this
                // path and mTradeParam only on the other.
                if (M_HisBackTestInfoData != null)
                    BacktestingDetail.InitHisBacktestingDetail(M_HisBackTestInfoData, M_Type, M_ContentDetail, M_Date, M_factor_id_list);
                else
                    BacktestingDetail.InitBacktestingDetail(M_FactorDetailInfo, M_Type, M_ContentDetail, M_factor_id_list, mTradeParam);
            };
            WindowState = WindowState.Maximized;  // 2016/8/26 放大到最大化
            this.Closed += (a, e) =>
              {
                  // The control is uninitialised before the field is nulled, because afterwards
                  // this window can no longer reach it.
                  this.BacktestingDetail.UnInitBacktestingDetail();
                  BacktestingDetail = null;
                  AIRobotContext.DelPopWindow(this);
              };
            this.Title = title;
        }
    }
}
