/*
 * Drives the modify-order dialog for an existing swap entrust. The caller supplies EntrustInfo and
 * TradeType. The user edits the price, the order type and, for algo orders, the strategy, time
 * window and strategy parameters; OnOk then validates the input and sends a
 * SwapUpdateEntrustRequest. The StartDate and EndDate setters keep the integer fields startDate
 * and endDate in step, and those integers, not the strings, feed both the validation and the algo
 * JSON. Changing TouchModeTypeSelected rebuilds OrderTypeList from the node type and TradeType.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Swap.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Swap.ViewModels
{
    public class SwapUpdateEntrustViewModel : Plugin
    {
        /// <summary>
        /// Integer copies of StartDate and EndDate kept by their setters; text that does not parse
        /// becomes 0 through int.TryParse.
        /// </summary>
        int startDate = 0,endDate =0;
        public SwapUpdateEntrustViewModel()
        {
            OrderTypeList = new List<object>() { new { Value = OrderType.LimitPrice, Title = EnumHelper.GetDescription(OrderType.LimitPrice) },
                                                new { Value =OrderType.MarketOrder, Title = EnumHelper.GetDescription(OrderType.MarketOrder) }};
            AlgoTypeList = new List<object>() { new { Value = AlgoType.TWAP, Title = EnumHelper.GetDescription(AlgoType.TWAP) },
                                                new { Value = AlgoType.VWAP, Title = EnumHelper.GetDescription(AlgoType.VWAP) },
                                                new { Value = AlgoType.POV, Title = EnumHelper.GetDescription(AlgoType.POV) },
                                                new { Value = AlgoType.ICEBERG, Title = EnumHelper.GetDescription(AlgoType.ICEBERG) }};

            // Defaults the window to today. Times are HHmmss read back as int, so 09:05:07 becomes
            // 90507 and loses its leading zero, which GetAlgoParamJson pads back.
            StartDate = DateTime.Now.ToString("yyyyMMdd");
            EndDate = DateTime.Now.ToString("yyyyMMdd");
            StartTime = int.Parse(DateTime.Now.ToString("HHmmss"));
            EndTime = int.Parse(DateTime.Now.ToString("HHmmss"));

        }
        public override void OnOpened()
        {
            base.OnOpened();

            // SetValue gets LoadOrderTypeList as its change callback here. EntrustInfo must
            // already be set, because the next line reads it, and the string form of its OrderType
            // must be an integer or Convert.ToInt32 throws.
            TouchModeTypeSelected = TouchModeType.HighTouch;
            OrderTypeSelected = (OrderType)Convert.ToInt32(EntrustInfo.OrderType.ToString());
        }

        public TradeType TradeType
        {
            // When the value is Algo, OnOk runs the date and time checks, the request carries the
            // algo JSON and touch mode 2, and OrderTypeList widens for market nodes.
            get { return GetValue(() => TradeType); }
            set { SetValue(() => TradeType, value); }
        }
        #region 显示相关
        /// <summary>
        /// 算法类型
        /// </summary>
        public List<object> AlgoTypeList
        {
            get { return GetValue(() => AlgoTypeList); }
            set { SetValue(() => AlgoTypeList, value); }
        }

        public AlgoType AlgoTypeSelected
        {
            get { return GetValue(() => AlgoTypeSelected); }
            set
            {
                SetValue(() => AlgoTypeSelected, value);
            }
        }

        public SwapEntrustQryResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set
            {
                SetValue(() => EntrustInfo, value);
            }
        }

        public double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set
            {
                SetValue(() => EntrustPrice, value);
            }
        }

        /// <summary>
        ///算法参数
        /// </summary>
        public string AlgoParam
        {
            get { return GetValue(() => AlgoParam); }
            set
            {
                SetValue(() => AlgoParam, value);
            }
        }
        #region 常规单
        /// <summary>
        /// 委托类型
        /// </summary>
        public OrderType OrderTypeSelected
        {
            get { return GetValue(() => OrderTypeSelected); }
            set { SetValue(() => OrderTypeSelected, value); }
        }

        public List<object> OrderTypeList
        {
            get { return GetValue(() => OrderTypeList); }
            set { SetValue(() => OrderTypeList, value); }
        }
        #endregion
        #region 算法单

        public string StartDate
        {
            get { return GetValue(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);
                // Besides storing the text, the setter parses it into startDate, which OnOk and
                // GetAlgoParamJson use; text that fails to parse gives 0.
                int.TryParse(StartDate, out startDate);

            }
        }

        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                // Unparsable text gives endDate 0, so any real start date then fails the
                // start-not-after-end check in OnOk.
                int.TryParse(EndDate, out endDate);

            }
        }


        public int StartTime
        {
            get { return GetValue(() => StartTime); }
            set
            {
                SetValue(() => StartTime, value);
            }
        }

        public int EndTime
        {
            get { return GetValue(() => EndTime); }
            set
            {
                SetValue(() => EndTime, value);
            }
        }
        /// <summary>
        /// POV百分比
        /// </summary>
        public double TradeRatio
        {
            // Has to be a whole number unless the node type is Market or SharedMarket; OnOk
            // enforces this, and GetAlgoParamJson relies on it.
            get { return GetValue(() => TradeRatio); }
            set
            {
                SetValue(() => TradeRatio, value);
            }
        }
        /// <summary>
        /// 冰山委托量
        /// </summary>
        public int DisplayAmount
        {
            get { return GetValue(() => DisplayAmount); }
            set
            {
                SetValue(() => DisplayAmount, value);
            }
        }
        /// <summary>
        /// 触发模式
        /// </summary>
        public TouchModeType TouchModeTypeSelected
        {
            get { return GetValue(() => TouchModeTypeSelected); }
            set
            {
                SetValue(() => TouchModeTypeSelected, value, () =>
                {
                    LoadOrderTypeList();
                });
            }
        }

        #endregion
        #endregion

        #region 命令
        /// <summary>
        /// 确定按钮命令
        /// </summary>
        public DelegateCommand OkCommand
        {
            get
            {
                return new DelegateCommand(OnOk);
            }
        }
        /// <summary>
        /// 取消按钮命令
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                    {
                        // Closes with false, the same result OnOk passes after a submission.
                        this.TryClose(false);
                    });
            }
        }
        #endregion

        private async void OnOk()
        {
            // A missing price counts as 0, so null, zero and negative prices are all refused here;
            // this check is what lets UpdateEntrust read EntrustPrice.Value.
            if ((EntrustPrice ?? 0) <= 0)
            {
                MessageBox.Info("您没有填写价格，请填写！", "提示");
                return;
            }

            if (TradeType==TradeType.Algo)
            {
                if (startDate > endDate)
                {
                    MessageBox.Warn("开始日期必须小于等于结束日期！", "警告");
                    return;
                }

                // On the same day the start time must be strictly earlier: 93000 to 93000 is
                // refused, while 93000 to 93001 passes.
                if (startDate == endDate && StartTime >= EndTime)
                {
                    MessageBox.Warn("开始时间必须小于结束时间！", "警告");
                    return;
                }

                // Only nodes other than Market and SharedMarket need a whole POV ratio: 12.5 is
                // refused because Math.Floor gives 12, while 12 passes.
                if (AlgoTypeSelected == AlgoType.POV
                    && !(SwapUser.SwapNodeType == SwapNodeType.Market || SwapUser.SwapNodeType == SwapNodeType.SharedMarket)
                    && TradeRatio != Math.Floor(TradeRatio))
                {
                    MessageBox.Warn("POV百分比必须为整数！", "警告");
                    return;
                }
            }


            Reply<SwapUpdateEntrustResponse> ret = await UpdateEntrust(EntrustInfo);
            // Two failure paths are reported: HasError with the reply's ErrorInfo, or a response
            // whose ErrorNo is not 0 with the response's own ErrorInfo.
            if (ret.HasError)
            {
                MessageBox.Info(string.Format("改单失败，错误原因：{0}", ret.ErrorInfo), "提示");
            }
            else
            {
                if (ret.Response.ErrorNo == 0)
                {
                    MessageBox.Info("改单委托已提交！", "提示");
                }
                else
                {
                    MessageBox.Info(string.Format("改单失败，错误原因：{0}", ret.Response.ErrorInfo), "提示");
                }
            }

            // Reached after every submission, success or not, so only the validation returns above
            // keep the dialog open for another try.
            this.TryClose(false);
        }

        /// <summary>
        /// Three outcomes. Limit and market go to Market or SharedMarket nodes on algo orders or
        /// high-touch quick orders, and to DiscretionaryAccess nodes. Limit and market-stop go to
        /// StopMarket nodes. Limit alone covers every other case, including a null SwapUser.
        /// </summary>
        private void LoadOrderTypeList()
        {
            //如果是算法单限价/市价或日内算法
            if (((SwapUser != null && (SwapUser.SwapNodeType == SwapNodeType.Market || SwapUser.SwapNodeType == SwapNodeType.SharedMarket))
                && (TradeType == TradeType.Algo || (TradeType == TradeType.Quick && TouchModeTypeSelected == TouchModeType.HighTouch)))
                || (SwapUser != null && SwapUser.SwapNodeType == SwapNodeType.DiscretionaryAccess))
            {
                OrderTypeList = new List<object>() { new { Value = OrderType.LimitPrice, Title = EnumHelper.GetDescription(OrderType.LimitPrice) },
                                                new { Value = OrderType.MarketOrder, Title = EnumHelper.GetDescription(OrderType.MarketOrder) }};
            }
            else if (SwapUser != null && SwapUser.SwapNodeType == SwapNodeType.StopMarket)
            {
                OrderTypeList = new List<object>() { new { Value = OrderType.LimitPrice, Title = EnumHelper.GetDescription(OrderType.LimitPrice) },
                                                new { Value = OrderType.MarketStops, Title = EnumHelper.GetDescription(OrderType.MarketStops) }};
            }
            else
            {
                OrderTypeList = new List<object>() { new { Value = OrderType.LimitPrice, Title = EnumHelper.GetDescription(OrderType.LimitPrice) }};
            }
        }

        /// <summary>
        /// The strategy name comes from EnumHelper.GetDescription. Every strategy gets start_time
        /// and end_time; POV adds trade_ratio and ICEBERG adds display_amount. A strategy matching
        /// no branch yields an empty string.
        /// </summary>
        private string GetAlgoParamJson()
        {
            // The time is padded to six digits, so StartTime 93015 gives the start date, a dash,
            // then "093015".
            var startTime = string.Format( "{0}-{1}", startDate, StartTime.ToString().PadLeft(6,'0'));
            var endTime = string.Format("{0}-{1}", endDate, EndTime.ToString().PadLeft(6, '0'));

            string sStart = string.IsNullOrEmpty(startTime) ? ",\"start_time\":null" : ",\"start_time\":\"" + startTime + "\"";
            string sEnd = string.IsNullOrEmpty(endTime) ? ",\"end_time\":null" : ",\"end_time\":\"" + endTime + "\"";

            string strAlgoParam = "";
            if (AlgoTypeSelected == AlgoType.TWAP || AlgoTypeSelected == AlgoType.VWAP)
            {
                strAlgoParam = "{\"strategy\":\"" + EnumHelper.GetDescription(AlgoTypeSelected) + "\"" + sStart + sEnd + "}";

            }
            else if (AlgoTypeSelected == AlgoType.POV)
            {
                // int.Parse of the ratio's text succeeds only for a whole number, which OnOk has
                // already required on these nodes; Market and SharedMarket nodes keep the double
                // as it is.
                var tradeRatio = ((SwapUser.SwapNodeType == SwapNodeType.Market || SwapUser.SwapNodeType == SwapNodeType.SharedMarket) ? TradeRatio : int.Parse(TradeRatio.ToString()));
                strAlgoParam = "{\"strategy\":\"" + EnumHelper.GetDescription(AlgoTypeSelected) + "\"" + sStart + sEnd + ",\"trade_ratio\":" + tradeRatio + "}";
            }
            else if (AlgoTypeSelected == AlgoType.ICEBERG)
            {
                strAlgoParam = "{\"strategy\":\"" + EnumHelper.GetDescription(AlgoTypeSelected) + "\"" + sStart + sEnd + ",\"display_amount\":" + DisplayAmount + "}";
            }
            else if (AlgoTypeSelected == AlgoType.SNIPER)
            {
                strAlgoParam = "{\"strategy\":\"" + EnumHelper.GetDescription(AlgoTypeSelected) + "\"" + sStart + sEnd + "}";
            }
            return strAlgoParam;
        }

        /// <summary>
        /// Reads EntrustPrice.Value, so a price must already be set, as OnOk checks before calling.
        /// </summary>
        private async Task<Reply<SwapUpdateEntrustResponse>> UpdateEntrust(SwapEntrustQryResponse entrustInfo)
        {
            // Algo orders send touch mode "2", whatever was selected, plus the JSON from
            // GetAlgoParamJson; other orders send the selected touch mode's numeric value and an
            // empty AlgoParam.
            var request = new SwapUpdateEntrustRequest(SecuUser)
            {
                ContractId = entrustInfo.ContractId,
                OrderId = entrustInfo.OrderId,
                OrderType = (int)OrderTypeSelected,
                EntrustPrice = EntrustPrice.Value,
                AlgoParam = TradeType == Models.TradeType.Algo ? GetAlgoParamJson() : "",
                TouchMode = TradeType == Models.TradeType.Algo ? 2.ToString() : ((int)TouchModeTypeSelected).ToString()
            };

            return await SwapUser.Api.SwapUpdateEntrust(request);
        }

    }
}
