/*
 * Turns a security's orders into buy and sell markers for quote charts and lets the user act on
 * them. Intraday (Trend) markers come from the current user's live order dictionaries and carry
 * context menus for copying or cancelling the order. K-line markers come from history lists that
 * are replaced whenever a HisEntrustInfosUpdateMessage arrives on a background thread.
 * TradeMarkerDictionary links each intraday marker's Id back to its order and is rebuilt on every
 * intraday request. Exchange types "G" and "S" send every lookup and request to the HK data and
 * API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using IUC = QUABERIX.Component.Quote;
using Point = System.Windows.Point;
using System.Globalization;
using System.Text;
using QUABERIX.Common.Models;
namespace Bribebex.PTrade.Core
{
    public class TradeMarkerService
    {
        #region 字段
        private SecuUser secuUser;
        private IEventAggregator eventAggregator;
        /// <summary>
        /// 买卖标记字段
        /// </summary>
        private Dictionary<Guid, EntrustQryResponse> TradeMarkerDictionary;
        /// <summary>
        /// History snapshots for K-line markers. Each update message replaces a whole list instead
        /// of merging into it, and both lists stay empty until a message arrives.
        /// </summary>
        private List<HisEntrustQryResponse> historyEntrusts;
        private List<HKHisEntrustQryResponse> historyHKEntrusts;
        #endregion

        #region 构造函数
        /// <summary>
        /// SecuUser and the event aggregator are read from IoC once; every later query and request
        /// uses this user.
        /// </summary>
        public TradeMarkerService()
        {
            secuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;
            eventAggregator = IoC.Get<IEventAggregator>();
            TradeMarkerDictionary = new Dictionary<Guid, EntrustQryResponse>();
            historyEntrusts = new List<HisEntrustQryResponse>();
            historyHKEntrusts = new List<HKHisEntrustQryResponse>();

            // Subscribes during construction, so K-line markers stay empty until an update message
            // has been received.
            HisEntrustInfosHandle();
        }
        #endregion
        #region 方法
        /// <summary>
        ///历史委托数据更新事件
        /// </summary>
        private void HisEntrustInfosHandle()
        {
            // The handler runs on a background thread. The message's IsHKEntrusts flag decides
            // which of the two lists is replaced, and orders with status '6' or '9' are dropped,
            // as they are for live orders.
            eventAggregator.GetEvent<PubSubEvent<HisEntrustInfosUpdateMessage>>().Subscribe(msg =>
            {
                if (msg.IsHKEntrusts)
                {
                    this.historyHKEntrusts = new List<HKHisEntrustQryResponse>(msg.HisHKEntrustInfos.Where(e => e.EntrustStatus != '6'
                    && e.EntrustStatus != '9'));
                }
                else
                {
                    this.historyEntrusts = new List<HisEntrustQryResponse>(msg.HisEntrustInfos.Where(e => e.EntrustStatus != '6'
                    && e.EntrustStatus != '9'));
                }
            }, null, ThreadOption.BackgroundThread);
        }
        /// <summary>
        /// 获取买卖标记数据
        /// </summary>
        /// <param name="tradeMarkerTypeEnum"></param>
        /// <param name="quoteCode"></param>
        /// <param name="stockChartType"></param>
        /// <returns></returns>
        public List<QUABERIX.Component.Quote.TradeMarker> GetTradeMarkerInfos(TradeMarkerTypeEnum tradeMarkerTypeEnum, QuoteCode quoteCode, QUABERIX.Component.Quote.StockChartType stockChartType = QUABERIX.Component.Quote.StockChartType.Day)
        {
            // A null code yields an empty list instead of an error. The market code is converted
            // to the exchange type used to filter orders.
            if (quoteCode == null) return new List<QUABERIX.Component.Quote.TradeMarker>();
            string stockCode = quoteCode.ProdCode;
            string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteCode.MarketCode);
            // Only Trend reads live orders; every other marker type takes the K-line path with the
            // given chart type, which defaults to Day.
            if (tradeMarkerTypeEnum == TradeMarkerTypeEnum.Trend)
            {
                return GetTrendTradeMarkerData(stockCode, exchangeType);
            }
            else
            {
                return GetKlineTradeMarkerData(stockCode, exchangeType, stockChartType);
            }
        }
        /// <summary>
        /// 格式化时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public string GetTime(int time)
        {
            // Reduces an order time to HHmm. Values of three digits or fewer become "0000". Values
            // shorter than six digits are left-padded, so 93015 becomes "093015" and then "0930".
            // Values longer than six digits lose their last three digits, so 93015123 becomes
            // "093015123", then "093015", then "0930".
            string strTime = time.ToString();
            if (strTime.Length <= 3)
            {
                strTime = "000000";
            }
            else if (strTime.Length < 6)
            {
                strTime = strTime.PadLeft(6, '0');
            }
            else if (strTime.Length > 6)
            {
                strTime = strTime.PadLeft(9, '0');
                strTime = strTime.Remove(strTime.Length - 3, 3);
            }
            strTime = strTime.Substring(0, 4);
            return strTime;
        }
        /// <summary>
        /// 获取分时买卖标记数据(个股委托信息)
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        private List<QUABERIX.Component.Quote.TradeMarker> GetTrendTradeMarkerData(string stockCode, string exchangeType)
        {
            List<QUABERIX.Component.Quote.TradeMarker> result = new List<QUABERIX.Component.Quote.TradeMarker>();
            List<EntrustQryResponse> entrustInfos = GetEntrustInfos(stockCode, exchangeType);
            // Because the map is cleared here, the menu actions only resolve markers from the
            // latest intraday build.
            TradeMarkerDictionary.Clear();
            foreach (var item in entrustInfos)
            {
                var markType = GetTradeMarkerType(item.EntrustStatus, item.EntrustBS);
                //处理t日没有完成的委托单
                var strDate = item.EntrustDate == 0 ? item.InitDate.ToString() : item.EntrustDate.ToString();
                // The 8-digit date (InitDate when EntrustDate is 0) plus the 4-digit HHmm from
                // GetTime gives the 12 characters that yyyyMMddHHmm expects. ParseExact throws if
                // the date is not 8 digits.
                var strTime = GetTime(item.EntrustTime);
                var tradeDate = DateTime.ParseExact(string.Format("{0}{1}", strDate, strTime), "yyyyMMddHHmm", CultureInfo.CurrentCulture);
                StringBuilder sbMarkDetail = new StringBuilder();
                sbMarkDetail.AppendLine(string.Format("委托时间：{0}", ConverterEntrustTime(item.EntrustTime)));
                sbMarkDetail.AppendLine(string.Format("委托代码：{0}", item.StockCode));
                // Any EntrustBS other than '1' is shown as a sell.
                string entrustBsDesc = item.EntrustBS == '1' ? "买入" : "卖出";
                sbMarkDetail.AppendLine(string.Format("委托方向：{0}", entrustBsDesc));
                sbMarkDetail.AppendLine(string.Format("委托价格：{0}", item.EntrustPrice.ToString("N3")));
                sbMarkDetail.AppendLine(string.Format("委托数量：{0}", item.EntrustAmount));
                var mark = new QUABERIX.Component.Quote.TradeMarker(markType, tradeDate, item.EntrustPrice, new Point(), sbMarkDetail.ToString());
                // Every intraday marker gets the copy menu; the cancel menu is added only when the
                // order reports CanCancel.
                var contextMenuCopy = new QUABERIX.Component.Quote.TradeMarkerContextMenu("复制委托单", m => this.OnTradeMarkerEntrust(m));
                mark.ContextMenuList.Add(contextMenuCopy);
                if (item.CanCancel)
                {
                    var contextMenuWithdraw = new QUABERIX.Component.Quote.TradeMarkerContextMenu("撤单", m => this.OnTradeMarkerWithdraw(m));
                    mark.ContextMenuList.Add(contextMenuWithdraw);
                }
                // Dictionary.Add throws on a duplicate key, so each marker Id must be distinct.
                TradeMarkerDictionary.Add(mark.Id, item);
                result.Add(mark);
            }
            return result;
        }
        /// <summary>
        /// 获取K线买卖标记数据
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="stockChartType"></param>
        /// <returns></returns>
        private List<QUABERIX.Component.Quote.TradeMarker> GetKlineTradeMarkerData(string stockCode, string exchangeType, QUABERIX.Component.Quote.StockChartType stockChartType)
        {
            List<QUABERIX.Component.Quote.TradeMarker> result = new List<QUABERIX.Component.Quote.TradeMarker>();
            // HK exchange types read the HK history list and all others read the regular one. Both
            // loops take matching orders in list order.
            if (exchangeType == "G" || exchangeType == "S")
            {
                foreach (var item in historyHKEntrusts)
                {
                    if (item.StockCode == stockCode && item.ExchangeType == exchangeType)
                    {
                        // The cap is checked before adding, so at most 100 markers are returned.
                        if (result.Count >= 100)
                        {
                            break;
                        }
                        var markType = GetTradeMarkerType(item.EntrustStatus, item.EntrustBS);
                        // GetKlineDateTime snaps the order time to the start of the chart's bar.
                        DateTime tradeDate = GetKlineDateTime(item, stockChartType);
                        StringBuilder sbMarkDetail = new StringBuilder();
                        // HK markers leave out the order-time line that the regular branch
                        // includes.
                        sbMarkDetail.AppendLine(string.Format("委托代码：{0}", item.StockCode));
                        string entrustBsDesc = item.EntrustBS == '1' ? "买入" : "卖出";
                        sbMarkDetail.AppendLine(string.Format("委托方向：{0}", entrustBsDesc));
                        sbMarkDetail.AppendLine(string.Format("委托价格：{0}", item.EntrustPrice.ToString("N3")));
                        sbMarkDetail.AppendLine(string.Format("委托数量：{0}", item.EntrustAmount));
                        var mark = new QUABERIX.Component.Quote.TradeMarker(markType, tradeDate, item.EntrustPrice, new Point(), sbMarkDetail.ToString());
                        result.Add(mark);
                    }
                }
            }
            else
            {
                foreach (var item in historyEntrusts)
                {
                    if (item.StockCode == stockCode && item.ExchangeType == exchangeType)
                    {
                        if (result.Count >= 100)
                        {
                            break;
                        }
                        var markType = GetTradeMarkerType(item.EntrustStatus, item.EntrustBS);
                        DateTime tradeDate = GetKlineDateTime(item, stockChartType);
                        StringBuilder sbMarkDetail = new StringBuilder();
                        sbMarkDetail.AppendLine(string.Format("委托时间：{0}", ConverterEntrustTime(item.EntrustTime)));
                        sbMarkDetail.AppendLine(string.Format("委托代码：{0}", item.StockCode));
                        string entrustBsDesc = item.EntrustBS == '1' ? "买入" : "卖出";
                        sbMarkDetail.AppendLine(string.Format("委托方向：{0}", entrustBsDesc));
                        sbMarkDetail.AppendLine(string.Format("委托价格：{0}", item.EntrustPrice.ToString("N3")));
                        sbMarkDetail.AppendLine(string.Format("委托数量：{0}", item.EntrustAmount));
                        var mark = new QUABERIX.Component.Quote.TradeMarker(markType, tradeDate, item.EntrustPrice, new Point(), sbMarkDetail.ToString());
                        result.Add(mark);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 获取买卖标记相关的委托信息
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        private List<EntrustQryResponse> GetEntrustInfos(string stockCode, string exchangeType)
        {
            List<EntrustQryResponse> entrusts = null;
            // Orders are filtered by code, exchange type and status ('6' and '9' excluded), sorted
            // by EntrustNo through IntComparer, and capped at the first 100.
            if (exchangeType == "G" || exchangeType == "S")
            {
                entrusts = secuUser.TradeData.HKEntrustDictionary.Values.Where(e => e.StockCode == stockCode && e.ExchangeType == exchangeType
            && e.EntrustStatus != '6'
                    && e.EntrustStatus != '9').OrderBy(e => e.EntrustNo, new IntComparer()).Take(100).ToList();
            }
            else
            {
                entrusts = secuUser.TradeData.EntrustDictionary.Values.Where(e => e.StockCode == stockCode && e.ExchangeType == exchangeType
            && e.EntrustStatus != '6'
                    && e.EntrustStatus != '9').OrderBy(e => e.EntrustNo, new IntComparer()).Take(100).ToList();
            }
            return entrusts;
        }
        /// <summary>
        /// 获取买卖标记类型
        /// </summary>
        /// <param name="entrustStatus"></param>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private QUABERIX.Component.Quote.TradeMarkerType GetTradeMarkerType(char entrustStatus, char entrustBS)
        {
            // Only status '8' counts as filled, and any other status gives an unfilled marker. Any
            // EntrustBS other than '1' is treated as a sell.
            if (entrustBS == '1')
            {
                //买入
                if (entrustStatus == '8')//已成
                {
                    return QUABERIX.Component.Quote.TradeMarkerType.BuySuccessMarker;//买入：已成
                }
                return QUABERIX.Component.Quote.TradeMarkerType.BuyMarker;//买入：未成
            }
            else
            {
                //卖出
                if (entrustStatus == '8')//已成
                {
                    return QUABERIX.Component.Quote.TradeMarkerType.SellSuccessMarker;//卖出：已成
                }
                return QUABERIX.Component.Quote.TradeMarkerType.SellMarker;//卖出：未成
            }
        }
        /// <summary>
        /// 复制委托单下单
        /// </summary>
        /// <param name="tradeMarker"></param>
        private async void OnTradeMarkerEntrust(IUC.TradeMarker tradeMarker)
        {
            // Throws KeyNotFoundException if the marker Id is not in the latest intraday build.
            var temp = this.TradeMarkerDictionary[tradeMarker.Id];
            // Names come from dictionaries 1301 and 1204. A prop of "0" is shown as limit price
            // without a lookup.
            var exchangeType = SystemDictionaryHelper.GetDictionaryItemName(1301, temp.ExchangeType);
            var entrustBs = SystemDictionaryHelper.GetDictionaryItemName(1204, temp.EntrustBS);
            var entrustProp = temp.EntrustProp == "0" ? "限价" : SystemDictionaryHelper.GetDictionaryItemName(1200, temp.EntrustProp);

            StringBuilder sbConfirm = new StringBuilder();
            sbConfirm.AppendLine(string.Format("委托代码：{0},{1}({2})", temp.StockCode, temp.StockName, exchangeType));
            sbConfirm.AppendLine(string.Format("委托方向：{0}", entrustBs));
            sbConfirm.AppendLine(string.Format("委托属性：{0}", entrustProp));
            sbConfirm.AppendLine(string.Format("委托价格：{0}", temp.EntrustPrice));
            sbConfirm.AppendLine(string.Format("委托数量：{0}", temp.EntrustAmount));
            sbConfirm.AppendLine("确定要复制该委托信息进行下单吗？");

            // Nothing is sent unless the user answers Yes.
            var result = MessageBox.Confirm(sbConfirm.ToString(), "操作确认");
            if (result != MessageBoxResult.Yes) return;
            // The new order copies the exchange, code, price, amount, direction, prop and
            // MaxPriceLevels of the stored order. int.Parse throws if the menu constant is not
            // numeric.
            var request = new EntrustRequest(secuUser);
            request.PtEntrustSrc = int.Parse(Constant.MENU_TRADE);//添加"PoxBox委托来源"
            request.ExchangeType = temp.ExchangeType;
            request.StockCode = temp.StockCode;
            request.EntrustPrice = temp.EntrustPrice;
            request.EntrustAmount = temp.EntrustAmount;
            request.EntrustBs = temp.EntrustBS;
            request.EntrustProp = temp.EntrustProp;
            request.MaxPriceLevels = temp.MaxPriceLevels;
            Reply<EntrustResponse> response = new Reply<EntrustResponse>();
            // G and S go to HKEntrust and everything else goes to Entrust; the awaited reply
            // replaces the placeholder created above.
            if (temp.ExchangeType == "G" || temp.ExchangeType == "S")
            {
                response = await secuUser.Api.HKEntrust(request);
            }
            else
            {
                response = await secuUser.Api.Entrust(request);
            }
            if (!response.HasError)
            {
                // Only the part of EntrustNo before the first '&' is shown.
                MessageBox.Success(string.Format("委托成功！委托编号：{0}", response.Response.EntrustNo.Split('&')[0]), "成功");
            }
            else
            {
                MessageBox.Error(response.ErrorInfo, "错误");
            }
        }
        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="tradeMarker"></param>
        private async void OnTradeMarkerWithdraw(IUC.TradeMarker tradeMarker)
        {
            var entrustQryResponse = this.TradeMarkerDictionary[tradeMarker.Id];
            // The prompt shows EntrustNo only up to the first '&', but the request below sends the
            // full value.
            var result = MessageBox.Confirm(string.Format("您确定要撤销委托{0}吗？", entrustQryResponse.EntrustNo.Split('&')[0]), "撤单确认");
            // Only an explicit Yes goes on to submit the cancel request.
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            var request = new WithdrawRequest(secuUser);
            request.EntrustNo = entrustQryResponse.EntrustNo;
            request.EntrustProp = entrustQryResponse.EntrustProp;
            request.ExchangeType = entrustQryResponse.ExchangeType;
            Reply<WithdrawResponse> response = new Reply<WithdrawResponse>();
            // Cancels go through SecuApiService instead of Api, again splitting HK exchange types
            // G and S from the rest.
            if (entrustQryResponse.ExchangeType == "G" || entrustQryResponse.ExchangeType == "S")
            {
                response = await this.secuUser.SecuApiService.HKWithdraw(request);
            }
            else
            {
                response = await this.secuUser.SecuApiService.Withdraw(request);
            }

            // Success here only means the reply carries no error; the message reports that the
            // request was submitted.
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "错误");
            }
            else
            {
                MessageBox.Success("撤单请求已提交！", "成功");
            }
        }

        /// <summary>
        /// 获取K线买卖标记时间
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <param name="stockChartType"></param>
        /// <returns></returns>
        private DateTime GetKlineDateTime(HisEntrustQryResponse entrustInfo, IUC.StockChartType stockChartType)
        {
            // Chart types not handled below leave tradeDate at its default value.
            DateTime tradeDate = new DateTime();
            var strDate = entrustInfo.EntrustDate == 0 ? entrustInfo.InitDate.ToString() : entrustInfo.EntrustDate.ToString();
            var strTime = GetTime(entrustInfo.EntrustTime);
            // Parsed the same way as intraday times: an 8-digit date followed by HHmm.
            var datetime = DateTime.ParseExact(string.Format("{0}{1}", strDate, strTime), "yyyyMMddHHmm", CultureInfo.CurrentCulture);
            // Day and longer charts keep only the date.
            if (stockChartType == QUABERIX.Component.Quote.StockChartType.Day || stockChartType == QUABERIX.Component.Quote.StockChartType.Week
                || stockChartType == QUABERIX.Component.Quote.StockChartType.Month || stockChartType == QUABERIX.Component.Quote.StockChartType.Year)
            {
                tradeDate = new DateTime(datetime.Year, datetime.Month, datetime.Day);
            }
            else if (stockChartType == QUABERIX.Component.Quote.StockChartType.OneMinute)
            {
                // One-minute bars keep the minute and set seconds to zero, which GetTime has
                // already dropped.
                tradeDate = new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, datetime.Minute, 0);
            }
            else if (stockChartType == QUABERIX.Component.Quote.StockChartType.FiveMinute)
            {
                // Minutes are floored to the start of the bar; for example, 09:37 becomes 09:35.
                tradeDate = new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, (datetime.Minute / 5) * 5, 0);
            }
            else if (stockChartType == QUABERIX.Component.Quote.StockChartType.TenMinute)
            {
                tradeDate = new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, (datetime.Minute / 10) * 10, 0);
            }
            else if (stockChartType == QUABERIX.Component.Quote.StockChartType.FifteenMinute)
            {
                // For example, 09:37 becomes 09:30 on 15-minute bars.
                tradeDate = new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, (datetime.Minute / 15) * 15, 0);
            }
            else if (stockChartType == QUABERIX.Component.Quote.StockChartType.MoreMinute)
            {
                // Half-hour bars: minute 37 becomes 30, and minute 12 becomes 0.
                tradeDate = new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, datetime.Minute < 30 ? 0 : 30, 0);
            }
            else if (stockChartType == QUABERIX.Component.Quote.StockChartType.MoreHour)
            {
                // Hourly bars drop the minutes; for example, 10:45 becomes 10:00.
                tradeDate = new DateTime(datetime.Year, datetime.Month, datetime.Day, datetime.Hour, 0, 0);
            }
            return tradeDate;
        }

        /// <summary>
        /// 从int型转换为datetime(时分秒)
        /// </summary>
        /// <param name="entrustTime"></param>
        private string ConverterEntrustTime(int entrustTime)
        {
            try
            {
                // "D6" pads to at least six digits. Longer values with milliseconds are padded to
                // nine digits, then trimmed back to HHmmss.
                string tempTime = entrustTime.ToString("D6");
                if (tempTime.Length > 6)
                {
                    tempTime = tempTime.PadLeft(9, '0');
                    tempTime = tempTime.Remove(tempTime.Length - 3, 3);
                }

                DateTime dateTime;
                // On success the time is formatted with the current culture's long time pattern,
                // so 93015 becomes "093015" and then 09:30:15. An invalid time such as 996000
                // returns the raw number as text.
                if (DateTime.TryParseExact(tempTime, "HHmmss", null, System.Globalization.DateTimeStyles.None, out dateTime))
                {
                    return string.Format("{0:T}", dateTime);
                }
                else
                {
                    return entrustTime.ToString();
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged, and an empty string is returned instead of a time.
                LogHelper.LogException(ex);
                return string.Empty;
            }
        }
        #endregion
    }
}
