/*
 * Lets the user run one of two historical smart-algorithm queries over a date range. The
 * constructor fills the date strings from SettingService, binds Service and builds the query-type
 * choices. The date setters keep integer copies of the dates, and QueryHisInfosCommand dispatches
 * on the selected QueryTypeInfo to either the strategy-scheme or the scheme-detail history call.
 */
using DevExpress.Xpf.Grid;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    #region 智能算法统计 QueryHisInfoViewModel 历史查询

    /// <summary>
    /// 智能算法统计 QueryHisInfoViewModel 历史查询
    /// </summary>
    [Export("SmartAlgoQueryHisInfoViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SmartAlgoQueryHisInfoViewModel : QueryPlugin
    {
        #region 字段

        /// <summary>
        /// 查看策略方案
        /// </summary>
        private string StrScheme;

        /// <summary>
        /// 查询方案明细
        /// </summary>
        private string QuaSchemeDetail;

        /// <summary>
        /// 开始日期
        /// </summary>
        private int iStartDate;

        /// <summary>
        /// 结束日期
        /// </summary>
        private int iEndDate;
        #endregion

        #region  属性

        /// <summary>
        /// 查询类型
        /// </summary>
        public List<object> QueryTypeInfos
        {
            get { return GetValue(() => QueryTypeInfos); }
            set { SetValue(() => QueryTypeInfos, value); }
        }

        /// <summary>
        /// 查询类型
        /// </summary>
        public string QueryTypeInfo
        {
            get { return GetValue(() => QueryTypeInfo); }
            set { SetValue(() => QueryTypeInfo, value); }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate
        {
            get { return GetValue(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);
                // TryParse reads back the stored value: a yyyyMMdd string becomes the matching
                // eight-digit integer, while null or non-numeric text sets iStartDate to 0 because
                // TryParse zeroes its out value on failure.
                int.TryParse(StartDate, out iStartDate);
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                // As with StartDate, iEndDate follows the string and falls back to 0 when it does
                // not parse.
                int.TryParse(EndDate, out iEndDate);
            }
        }

        /// <summary>
        /// 策略方案编号
        /// </summary>
        public string SchemeNo
        {
            get { return GetValue(() => SchemeNo); }
            set { SetValue(() => SchemeNo, value); }
        }
        /// <summary>
        /// 策略方案代码
        /// </summary>
        public string SchemeCode
        {
            get { return GetValue(() => SchemeCode); }
            set { SetValue(() => SchemeCode, value); }
        }

        /// <summary>
        /// 智能算法代理服务
        /// </summary>
        public SmartAlgoService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public SmartAlgoQueryHisInfoViewModel()
        {
            //查询策略方案
            StrScheme = "查询策略方案";
            //查询方案明细
            QuaSchemeDetail = "查询方案明细";
            // Going through the property setters rather than the fields keeps the integer copies
            // in step with the formatted strings.
            StartDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
            // Here Service is bound at construction rather than in OnOpened, so the command can
            // use it at once.
            Service = SmartAlgoService.Instance;
            // Must run after StrScheme and QuaSchemeDetail are set, since both the choice list and
            // the default selection are built from them.
            LoadQueryTypeInfo();
        }
        #endregion

        #region 操作和业务

        /// <summary>
        /// 历史查询
        /// </summary>
        public ICommand QueryHisInfosCommand
        {
            get
            {
                // Each read of the property builds a fresh AsyncCommand wrapping QueryHisInfo.
                return new AsyncCommand(async () =>
                {
                    await QueryHisInfo();
                });
            }
        }

        /// <summary>
        /// 载入查询类型
        /// </summary>
        private void LoadQueryTypeInfo()
        {
            this.QueryTypeInfos = new List<object>
            {
                new {Key = "查询策略方案",Value= StrScheme },
                new {Key = "查询方案明细",Value= QuaSchemeDetail },
            };
            // The strategy-scheme query is selected by default, so QueryHisInfo has a matching
            // branch before the user picks anything.
            QueryTypeInfo = StrScheme;
        }

        /// <summary>
        /// 历史查询
        /// </summary>
        private async System.Threading.Tasks.Task QueryHisInfo()
        {
            // String == compares by value, so the selection matches when it holds the same text as
            // the field; a selection equal to neither field runs no query.
            if (QueryTypeInfo == StrScheme)
            {
                // Passes the parsed integer dates, so a date string that failed to parse is sent
                // as 0; SchemeNo goes through as bound, with no check here.
                await Service.QueryHisStrategyScheme(iStartDate, iEndDate, SchemeNo);
            }
            if (QueryTypeInfo == QuaSchemeDetail)
            {
                // Uses the same date range and scheme number as the strategy-scheme query, plus
                // SchemeCode.
                Service.QueryHisStrategySchemeDetail(iStartDate, iEndDate, SchemeNo, SchemeCode);
            }
        }
        #endregion

    }
    #endregion 智能算法统计 QueryHisInfoViewModel 历史查询
}
