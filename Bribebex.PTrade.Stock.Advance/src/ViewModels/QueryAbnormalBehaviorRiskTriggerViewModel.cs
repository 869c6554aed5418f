/*
 * Shows abnormal-behavior risk triggers for the current securities user as a grouped list, from
 * either a live query or a history query over a date range. OnOpened fills the two query-type
 * choices and sets the default dates. QueryCommand then runs QueryCore, which picks the API call
 * from the selected Key. Raw response rows are first flattened by
 * GetAbnormalBehaviorRiskTriggerSummaryInfo, which also expands parameter markers in each
 * description. They are then grouped into summary rows that each carry their own list of detail
 * descriptions. The finished list replaces RiskTriggerSummaryInfos in one assignment, so a bound
 * view sees a single collection change.
 */
#region Using Directives

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

#endregion // Using Directives

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported under a string contract name with a non-shared creation policy, so each import
    /// through MEF gets its own instance with its own dates and results.
    /// </summary>
    [Export("QueryAbnormalBehaviorRiskTriggerViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryAbnormalBehaviorRiskTriggerViewModel:ToolPlugin
    {
        /// <summary>
        /// Numeric yyyyMMdd copies of StartDate and EndDate, kept in step by the property setters.
        /// If the text does not parse, int.TryParse leaves the field at 0.
        /// </summary>
        private int intStartDate;
        private int intEndDate;

        /// <summary>
        /// Working list that QueryCore rebuilds on every query. It is only published to the view
        /// when QueryCore reaches its final assignment.
        /// </summary>
        private List<AbnormalBehaviorRiskTriggerSummaryInfo> lstQueryAbnormalBehaviorRiskTriggerSummaryInfo;
        /// <summary>
        /// Options for the query-type selector, built in LoadBaseInfo. Key "1" leads QueryCore to
        /// the live call and any other key to the history call.
        /// </summary>
        public ObservableCollection<QueryType> RiskTriggerQueryTypes
        { 
            get { return GetValue(() => RiskTriggerQueryTypes); } 
            set { SetValue(() => RiskTriggerQueryTypes, value); }
        }

        public QueryType RiskTriggerQueryType
        { 
            get { return GetValue(() => RiskTriggerQueryType); } 
            set { SetValue(() => RiskTriggerQueryType, value); }
        }

        public string StartDate
        { 
            get { return GetValue(() => StartDate); } 
            // The integer copy is refreshed after the value is stored. QueryCore's order check
            // compares these integers, while its format check and range check re-parse the
            // strings.
            set { SetValue(() => StartDate, value);int.TryParse(StartDate,out intStartDate); }
        }

        public string EndDate
        { 
            get { return GetValue(() => EndDate); } 
            set { SetValue(() => EndDate, value);int.TryParse(EndDate, out intEndDate); }
        }  
        public ObservableCollection<AbnormalBehaviorRiskTriggerSummaryInfo> RiskTriggerSummaryInfos
        { 
            get { return GetValue(() => RiskTriggerSummaryInfos); } 
            set { SetValue(() => RiskTriggerSummaryInfos, value); }
        }  
        public AbnormalBehaviorRiskTriggerSummaryInfo RiskTriggerSummaryInfo
        { 
            get { return GetValue(() => RiskTriggerSummaryInfo); } 
            set { SetValue(() => RiskTriggerSummaryInfo, value); }
        }

        public QueryAbnormalBehaviorRiskTriggerViewModel()
        { 
        }

        /// <summary>
        /// The query types are loaded before the dates are set, so RiskTriggerQueryType already has
        /// its first entry when the view can first run a query.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            LoadBaseInfo();
            
            // The dates are written as yyyyMMdd text, the same form the TryParseExact calls in
            // QueryCore expect, and the setters also fill intStartDate and intEndDate.
            StartDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            EndDate   = SettingService.GetEndDate().ToString("yyyyMMdd");
        }

        /// <summary>
        /// Each read of this property builds a new AsyncCommand that wraps QueryCore, so no command
        /// state carries over between reads.
        /// </summary>
        public AsyncCommand QueryCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    await QueryCore();
                });
            }
        }
        
        /// <summary>
        /// Builds exactly two query types and selects the first one, Key "1", so a query run
        /// straight after opening uses the live call.
        /// </summary>
        private void LoadBaseInfo()
        {
            List<QueryType> lstQueryTypes = new List<QueryType>();
            QueryType queryCurrent = new QueryType() { Key = "1", Value = "实时" };
            QueryType queryHistory = new QueryType() { Key = "2", Value = "历史" };
            lstQueryTypes.Add(queryCurrent);
            lstQueryTypes.Add(queryHistory);
            
            RiskTriggerQueryTypes = new ObservableCollection<QueryType>(lstQueryTypes);
            RiskTriggerQueryType = RiskTriggerQueryTypes[0];            
        }      

        /// <summary>
        /// Both branches fill lstQueryAbnormalBehaviorRiskTriggerSummaryInfo and then fall through
        /// to the final assignment. A failed API reply therefore shows an empty list. The early
        /// returns on a date warning skip that assignment, so the earlier results stay on screen.
        /// </summary>
        private async Task QueryCore()
        {
            // The list is reset first so that an error reply publishes an empty list rather than
            // the previous query's rows.
            lstQueryAbnormalBehaviorRiskTriggerSummaryInfo = new List<AbnormalBehaviorRiskTriggerSummaryInfo>();
            // The live query sends only the user and ignores both dates, so none of the date
            // checks below apply to it.
            if (RiskTriggerQueryType.Key == "1")
            {
                RiskTriggerInfoQryRequest request = new RiskTriggerInfoQryRequest(SecuUser);
                var r = await QueryRiskTriggerInfo(request);
                if (r.HasError)
                { 
                    MessageBox.Error(r.ErrorInfo, "查询实时异常行为信息");
                }
                else
                {
                    // Live rows are grouped by GroupNo alone. Every header field comes from the
                    // first row in each group, and each row in the group adds one description to
                    // RiskIndexDetailInfos. For example, three rows with GroupNo 7 become one
                    // summary row with three detail lines. GroupBy keeps the order in which groups
                    // first appear.
                    lstQueryAbnormalBehaviorRiskTriggerSummaryInfo = GetAbnormalBehaviorRiskTriggerSummaryInfo(r.Result).GroupBy(d => new { d.GroupNo })
                                                                       .Select(g => new AbnormalBehaviorRiskTriggerSummaryInfo
                                                                       {
                                                                           GroupNo = g.Key.GroupNo,
                                                                           InitDate = g.First().InitDate,
                                                                           FundAccount = g.First().FundAccount,
                                                                           AssetProp = g.First().AssetProp,
                                                                           StockCode = g.First().StockCode,
                                                                           ExchangeType = g.First().ExchangeType,
                                                                           OccurTime = g.First().OccurTime,
                                                                           RiskIndexId = g.First().RiskIndexId,
                                                                           RiskIndexType = g.First().RiskIndexType,
                                                                           RiskIndexDetailInfos = new ObservableCollection<RiskTriggerInfoQryResponse>(g.Select(m => new RiskTriggerInfoQryResponse { RiskIndexDescription = m.RiskIndexDescription }).ToList())
                                                                       }).ToList();
                }
            }
            else
            {
                // This compares the yyyyMMdd integers, which sort like the dates they encode. It
                // runs before the format check, so an unparsable StartDate counts as 0 and does
                // not trigger this warning.
                if (intStartDate > intEndDate)
                {
                    MessageBox.Warn("开始日期不能大于结束日期", "提示");
                    return;
                }
                // "start" is parsed from EndDate and "end" from StartDate, so start.Subtract(end)
                // below is the span from StartDate to EndDate in days. The query stops if either
                // text is not exactly eight digits in yyyyMMdd form.
                DateTime start, end;
                if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out start)
                    || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out end))
                {
                    MessageBox.Warn("日期格式不正确", "提示");
                    return;
                }
                // A setting of zero or below turns the span limit off, and the query goes ahead
                // whatever the length of the range.
                int intQueryRange = SettingService.Read<int>("RiskManageQueryRange");
                if (intQueryRange > 0)
                {
                    // Days is the whole-day count from StartDate to EndDate. With a setting of 90,
                    // a span of 90 days is allowed and a span of 91 days stops with an info
                    // message.
                    if (start.Subtract(end).Days > intQueryRange)
                    {
                        MessageBox.Info(string.Format("降低风险管理数据查询范围至{0}天（默认90天），有助于提高交易性能！", intQueryRange), "提示");
                        return;
                    }
                }
                // The history request takes the integer dates, not the DateTime values checked
                // above; the two come from the same strings.
                var request = new RiskTriggerInfoQryRequest(SecuUser) { StartDate = intStartDate, EndDate = intEndDate };
                var r = await QueryHisRiskTriggerInfo(request);
                if (r.HasError)
                {
                    MessageBox.Error(r.ErrorInfo, "查询实时异常行为信息");
                }
                else
                {
                    // History rows are grouped by InitDate and GroupNo together, so the same group
                    // number on two days gives two summary rows. The result is then sorted by
                    // InitDate; OrderBy is stable, so rows on the same date keep their first-seen
                    // order.
                    lstQueryAbnormalBehaviorRiskTriggerSummaryInfo = GetAbnormalBehaviorRiskTriggerSummaryInfo(r.Result).GroupBy(d => new { d.InitDate,d.GroupNo })
                                                                       .Select(g => new AbnormalBehaviorRiskTriggerSummaryInfo 
                                                                       { 
                                                                           InitDate = g.Key.InitDate,
                                                                           GroupNo = g.Key.GroupNo,
                                                                           FundAccount = g.First().FundAccount,
                                                                           AssetProp = g.First().AssetProp,
                                                                           StockCode = g.First().StockCode,
                                                                           ExchangeType = g.First().ExchangeType,
                                                                           OccurTime = g.First().OccurTime,
                                                                           RiskIndexId = g.First().RiskIndexId,
                                                                           RiskIndexType = g.First().RiskIndexType,
                                                                           RiskIndexDetailInfos = new ObservableCollection<RiskTriggerInfoQryResponse>(g.Select(m => new RiskTriggerInfoQryResponse { RiskIndexDescription = m.RiskIndexDescription }).ToList())
                                                                       }).OrderBy(a => a.InitDate).ToList();
                }
            }
            // A new collection replaces the old one instead of being updated in place, so the view
            // gets one property change per query.
            RiskTriggerSummaryInfos = new ObservableCollection<AbnormalBehaviorRiskTriggerSummaryInfo>(lstQueryAbnormalBehaviorRiskTriggerSummaryInfo);
        }

        /// <summary>
        /// Maps each response row one to one onto a summary row and copies the identifying fields.
        /// It builds the readable description by splitting the template on the literal "Param" and
        /// placing parameter A, B, C, D, each with its trigger value, between the pieces in that
        /// order.
        /// </summary>
        private List<AbnormalBehaviorRiskTriggerSummaryInfo> GetAbnormalBehaviorRiskTriggerSummaryInfo(List<RiskTriggerInfoQryResponse> RiskTriggerInfoQryResponses)
        {
            List<AbnormalBehaviorRiskTriggerSummaryInfo> AbnormalBehaviorRiskTriggerSummaryInfos = new List<AbnormalBehaviorRiskTriggerSummaryInfo>();
            for (int i = 0; i < RiskTriggerInfoQryResponses.Count; i++)
            {
                AbnormalBehaviorRiskTriggerSummaryInfo TempAbnormalBehaviorRiskTriggerSummaryInfo = new AbnormalBehaviorRiskTriggerSummaryInfo();
                TempAbnormalBehaviorRiskTriggerSummaryInfo.InitDate = RiskTriggerInfoQryResponses[i].InitDate;
                TempAbnormalBehaviorRiskTriggerSummaryInfo.OccurTime = RiskTriggerInfoQryResponses[i].OccurTime;
                TempAbnormalBehaviorRiskTriggerSummaryInfo.FundAccount = RiskTriggerInfoQryResponses[i].FundAccount;
                TempAbnormalBehaviorRiskTriggerSummaryInfo.AssetProp = RiskTriggerInfoQryResponses[i].AssetProp;
                TempAbnormalBehaviorRiskTriggerSummaryInfo.StockCode = RiskTriggerInfoQryResponses[i].StockCode;
                TempAbnormalBehaviorRiskTriggerSummaryInfo.ExchangeType = RiskTriggerInfoQryResponses[i].ExchangeType;
                TempAbnormalBehaviorRiskTriggerSummaryInfo.RiskIndexType = RiskTriggerInfoQryResponses[i].RiskIndexType;
                TempAbnormalBehaviorRiskTriggerSummaryInfo.RiskIndexId = RiskTriggerInfoQryResponses[i].RiskIndexId;
                TempAbnormalBehaviorRiskTriggerSummaryInfo.GroupNo = RiskTriggerInfoQryResponses[i].GroupNo;
                
                string strDes = RiskTriggerInfoQryResponses[i].RiskIndexDescription;
                // RemoveEmptyEntries drops empty pieces. A template that starts or ends with
                // "Param", or has two markers side by side, yields fewer pieces than markers plus
                // one, and the parameters are then placed by piece count.
                string[] sArray = strDes.Split(new string[] { "Param" }, StringSplitOptions.RemoveEmptyEntries);

                // The piece count selects how many parameters are placed. For example, "X Param Y
                // Param Z" splits into three pieces, so A is placed after "X " and B after " Y ".
                switch (sArray.Length)
                {
                    // A single piece means no marker separated any text, and the template is used
                    // unchanged.
                    case 1:
                        TempAbnormalBehaviorRiskTriggerSummaryInfo.RiskIndexDescription = strDes;
                        break;
                    case 2:
                        TempAbnormalBehaviorRiskTriggerSummaryInfo.RiskIndexDescription =
                            sArray[0] + RiskTriggerInfoQryResponses[i].RiskParameterA
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterATrigger) + sArray[1];
                        break;
                    case 3:
                        TempAbnormalBehaviorRiskTriggerSummaryInfo.RiskIndexDescription =
                            sArray[0] + RiskTriggerInfoQryResponses[i].RiskParameterA
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterATrigger) + sArray[1]
                            + RiskTriggerInfoQryResponses[i].RiskParameterB
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterBTrigger) + sArray[2];
                        break;
                    case 4:
                        TempAbnormalBehaviorRiskTriggerSummaryInfo.RiskIndexDescription =
                            sArray[0] + RiskTriggerInfoQryResponses[i].RiskParameterA
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterATrigger) + sArray[1]
                            + RiskTriggerInfoQryResponses[i].RiskParameterB
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterBTrigger) + sArray[2]
                            + RiskTriggerInfoQryResponses[i].RiskParameterC
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterCTrigger) + sArray[3];
                        break;
                    case 5:
                            TempAbnormalBehaviorRiskTriggerSummaryInfo.RiskIndexDescription =
                            sArray[0] + RiskTriggerInfoQryResponses[i].RiskParameterA
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterATrigger) + sArray[1]
                            + RiskTriggerInfoQryResponses[i].RiskParameterB
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterBTrigger) + sArray[2]
                            + RiskTriggerInfoQryResponses[i].RiskParameterC
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterCTrigger) + sArray[3]
                            + RiskTriggerInfoQryResponses[i].RiskParameterD
                            + string.Format("【触发值:{0}】", RiskTriggerInfoQryResponses[i].ParameterDTrigger) + sArray[4];
                        break;
                    // Zero pieces, which comes from an empty template, or more than five pieces,
                    // which is more than the four parameters A to D can fill, leaves the original
                    // text as the description.
                    default:
                        TempAbnormalBehaviorRiskTriggerSummaryInfo.RiskIndexDescription = strDes;
                        break;
                }
                AbnormalBehaviorRiskTriggerSummaryInfos.Add(TempAbnormalBehaviorRiskTriggerSummaryInfo);
            }
            return AbnormalBehaviorRiskTriggerSummaryInfos;
        }
        /// <summary>
        /// Key and text pair for the query-type selector. QueryCore only reads Key.
        /// </summary>
        public class QueryType
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Live lookup through the user's API. The Reply is returned as is, and QueryCore checks
        /// HasError before it reads Result.
        /// </summary>
        private async Task<Reply<RiskTriggerInfoQryResponse>> QueryRiskTriggerInfo(RiskTriggerInfoQryRequest request)
        {
            return await SecuUser.Api.QueryRiskTriggerInfo(request);
        }

        /// <summary>
        /// History lookup through the user's API, with the request carrying the integer StartDate
        /// and EndDate set by QueryCore.
        /// </summary>
        private async Task<Reply<RiskTriggerInfoQryResponse>> QueryHisRiskTriggerInfo(RiskTriggerInfoQryRequest request)
        {
            return await SecuUser.Api.QueryHisRiskTriggerInfo(request);
        }  
    }
}
