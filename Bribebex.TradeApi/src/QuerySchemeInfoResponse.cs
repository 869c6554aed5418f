using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询方案信息的响应。
    /// </summary>
    public partial class QuerySchemeInfoResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 对应资金账号：外部资金账户
        /// </summary>
        public string FundAccount
        {
            // Values are kept by BindableBase under the property's own name, and SetValue notifies
            // the screen; the other bindable properties below follow the same pattern.
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }
        /// <summary>
        /// 资产属性：A-自营业务资产 B-委托资产
        /// </summary>
        public char AssetProp
        {
            get { return GetValue(() => AssetProp); }
            set { SetValue(() => AssetProp, value); }
        }
        /// <summary>
        /// 方案代码
        /// </summary>
        public long SchemeCode
        {
            get { return GetValue(() => SchemeCode); }
            set { SetValue(() => SchemeCode, value); }
        }
        /// <summary>
        /// 交易所类型
        /// 枚举值：
        ///        SH       ： 上海证券交易所
        ///        SZ       ： 深圳证券交易所
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 方案模板ID
        /// </summary>
        public int StrategyId
        {
            get { return GetValue(() => StrategyId); }
            set { SetValue(() => StrategyId, value); }
        }
        /// <summary>
        /// 方案模板名称
        /// </summary>
        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }
        /// <summary>
        /// 方案创建日期
        /// </summary>
        public int CreateDate
        {
            get { return GetValue(() => CreateDate); }
            set { SetValue(() => CreateDate, value); }
        }
        /// <summary>
        /// 方案创建时间
        /// </summary>
        public int CreateTime
        {
            get { return GetValue(() => CreateTime); }
            set { SetValue(() => CreateTime, value); }
        }
        /// <summary>
        /// 方案状态
        /// 方案状态取值范围：
        ///    1：待代理（未启动）
        ///    2：已启动
        ///    3：暂停中
        ///    4：已完成
        ///    5：撤销中
        ///    6：已撤销
        /// </summary>
        public char SchemeStatus
        {
            get { return GetValue(() => SchemeStatus); }
            set { SetValue(() => SchemeStatus, value); }
        }
        /// <summary>
        /// 异常标志
        /// </summary>
        public char SchemeAbnormalFlag
        {
            get { return GetValue(() => SchemeAbnormalFlag); }
            set { SetValue(() => SchemeAbnormalFlag, value); }
        }
        /// <summary>
        /// 撤销原因
        /// </summary>
        public string RevokeCause
        {
            get { return GetValue(() => RevokeCause); }
            set { SetValue(() => RevokeCause, value); }
        }
        /// <summary>
        /// 方案起始时间：yyyyMMdd HH:mm:ss
        /// </summary>
        public string SchemeStartTime
        {
            get { return GetValue(() => SchemeStartTime); }
            set { SetValue(() => SchemeStartTime, value); }
        }
        /// <summary>
        /// 方案结束时段：yyyyMMdd HH:mm:ss
        /// </summary>
        public string SchemeEndTime
        {
            get { return GetValue(() => SchemeEndTime); }
            set { SetValue(() => SchemeEndTime, value); }
        }
        /// <summary>
        /// 方案授权交易金额
        /// </summary>
        public double SchemeAuthBalance
        {
            get { return GetValue(() => SchemeAuthBalance); }
            set { SetValue(() => SchemeAuthBalance, value); }
        }
        /// <summary>
        /// 方案结束日期
        /// </summary>
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }
        /// <summary>
        /// 方案算法类型及参数
        /// </summary>
        public string AlgostrategyParams
        {
            get { return GetValue(() => AlgostrategyParams); }
            set { SetValue(() => AlgostrategyParams, value); }
        }
        /// <summary>
        /// 方案提供方
        /// 0: 客户方
        /// 500： 第三方方案
        /// 501： 第三方方案
        /// 503: 第三方方案
        /// </summary>
        public int StrategyProviderId
        {
            get { return GetValue(() => StrategyProviderId); }
            set { SetValue(() => StrategyProviderId, value); }
        }
        /// <summary>
        /// 原始单号
        /// </summary>
        public long OriginNo
        {
            get { return GetValue(() => OriginNo); }
            set { SetValue(() => OriginNo, value); }
        }
        /// <summary>
        /// 方案暂停标志
        /// 方案暂停标志取值范围：
        ///   0：停牌暂停（自动触发）
        ///   1：异常暂停
        ///   2：人工暂停
        /// </summary>
        public char SchemeStopFlag
        {
            get { return GetValue(() => SchemeStopFlag); }
            set { SetValue(() => SchemeStopFlag, value); }
        }
        /// <summary>
        /// 执行进度（范围0-100.00: 0%~100%）
        /// </summary>
        public double Schedule
        {
            // Progress is a percentage on a 0 to 100 scale, not a 0 to 1 fraction; for example
            // 37.5 means 37.5% done.
            get { return GetValue(() => Schedule); }
            set { SetValue(() => Schedule, value); }
        }
        /// <summary>
        /// 方案盈亏（正数为盈利，负数为亏损）
        /// </summary>
        public double ProfitBalance
        {
            get { return GetValue(() => ProfitBalance); }
            set { SetValue(() => ProfitBalance, value); }
        }
        /// <summary>
        /// 方案手续费
        /// </summary>
        public double Fee
        {
            get { return GetValue(() => Fee); }
            set { SetValue(() => Fee, value); }
        }
        /// <summary>
        /// 是否允许撤单
        /// </summary>
        public bool CanCancel
        {
            get
            {
                // A status of "1", "2" or "3" makes this true; any other status, including "4" to
                // "6", makes it false. The three literals join to "123" and Contains does a
                // substring test, so only a single status character is matched. A default char
                // '\0' also yields false.
                var b = ("1" + "2" + "3").Contains(SchemeStatus.ToString());
                // 如果状态发生变化，界面取消选择
                if (!b && IsChecked)
                {
                    // The getter has a side effect: reading CanCancel while the status is not 1, 2
                    // or 3 and the row is checked clears IsChecked, which raises its own change
                    // notification. A binding that reads CanCancel can therefore change the
                    // selection.
                    IsChecked = false;
                }
                // No change notification is raised for CanCancel itself. A status change through
                // SchemeStatus does not signal this property, so the screen sees the new value
                // only when it reads it again.
                return b;
            }
        }
        /// <summary>
        /// 方案盈亏含费(正数为盈利，负数为亏损）
        /// </summary>
        public double ProfitBalanceContainFee
        {
            get { return GetValue(() => ProfitBalanceContainFee); }
            set { SetValue(() => ProfitBalanceContainFee, value); }
        }
        /// <summary>
        /// 累计申报金额
        /// </summary>
        public double TotalInsAmount
        {
            get { return GetValue(() => TotalInsAmount); }
            set { SetValue(() => TotalInsAmount, value); }
        }

        /// <summary>
        /// 累计成交金额
        /// </summary>
        public double TotalDealAmount
        {
            get { return GetValue(() => TotalDealAmount); }
            set { SetValue(() => TotalDealAmount, value); }
        }
        
        /// <summary>
        /// 查询最大的结果可填0（新增字段，旧设备可选）
        /// </summary>
        public int UpdateItemId { get; set; }
        /// <summary>
        /// Algorithm status that 018's AlgoBarService filters schemes on; no reply of this version fills it.
        /// </summary>
        public string AlgoStatus { get; set; }
        /// <summary>
        /// 更新方案状态相关数据
        /// </summary>
        public void UpdateStatusData(QuerySchemeInfoResponse info)
        {
            // Only status fields are copied here: status, revoke cause, stop flag and
            // UpdateItemId. Amounts, progress and identity fields keep their current values, and
            // SchemeAbnormalFlag is not touched.
            SchemeStatus = info.SchemeStatus;
            RevokeCause = info.RevokeCause;
            SchemeStopFlag = info.SchemeStopFlag;
            // UpdateItemId is a plain auto-property, so unlike the fields above, assigning it
            // raises no change notification.
            UpdateItemId = info.UpdateItemId;
        }

        /// <summary>
        /// 更新方案数量相关数据
        /// </summary>
        /// <param name="info"></param>
        public void UpdateAmountData(QuerySchemeInfoResponse info)
        {
            // Only the running totals, profit, fee and progress are copied. Status and identity
            // are left as they are, so this can be applied separately from UpdateStatusData.
            TotalInsAmount = info.TotalInsAmount;
            TotalDealAmount = info.TotalDealAmount;
            ProfitBalance = info.ProfitBalance;
            Fee = info.Fee;
            ProfitBalanceContainFee = info.ProfitBalanceContainFee;
            Schedule = info.Schedule;
        }

        /// <summary>
        /// 更新方案相关数据
        /// </summary>
        /// <param name="info"></param>
        public void UpdateData(QuerySchemeInfoResponse info)
        {
            // Copies every field that comes from the server except SchemeAbnormalFlag. IsChecked
            // is not copied, so the row keeps its selection across a full refresh. A null info
            // throws NullReferenceException on this first read, before any field is changed.
            FundAccount = info.FundAccount;
            AssetProp = info.AssetProp;
            SchemeCode = info.SchemeCode;
            OriginNo = info.OriginNo;
            StrategyId = info.StrategyId;
            StrategyName = info.StrategyName;
            CreateDate = info.CreateDate;
            CreateTime = info.CreateTime;
            // Setting SchemeStatus does not re-evaluate CanCancel, so a checked row stays checked
            // after this refresh until something reads CanCancel.
            SchemeStatus = info.SchemeStatus;
            RevokeCause = info.RevokeCause;
            SchemeStartTime = info.SchemeStartTime;
            SchemeEndTime = info.SchemeEndTime;
            ExchangeType = info.ExchangeType;
            AlgostrategyParams = info.AlgostrategyParams;
            StrategyProviderId = info.StrategyProviderId;
            SchemeAuthBalance = info.SchemeAuthBalance;
            SchemeStopFlag = info.SchemeStopFlag;
            ProfitBalance = info.ProfitBalance;
            Fee = info.Fee;
            ProfitBalanceContainFee = info.ProfitBalanceContainFee;
            EndDate = info.EndDate;
            TotalInsAmount = info.TotalInsAmount;
            TotalDealAmount = info.TotalDealAmount;
            Schedule = info.Schedule;
            UpdateItemId = info.UpdateItemId;
        }
        public int AlgoId { get { return GetValue(() => AlgoId); } set { SetValue(() => AlgoId, value); } }
        public string AlgoName { get { return GetValue(() => AlgoName); } set { SetValue(() => AlgoName, value); } }
        public string AlgoType { get { return GetValue(() => AlgoType); } set { SetValue(() => AlgoType, value); } }
        public string ClientEntrustNo { get { return GetValue(() => ClientEntrustNo); } set { SetValue(() => ClientEntrustNo, value); } }
        public string EntrustNo { get { return GetValue(() => EntrustNo); } set { SetValue(() => EntrustNo, value); } }
        public string SchemeCodeVc { get { return GetValue(() => SchemeCodeVc); } set { SetValue(() => SchemeCodeVc, value); } }
        public int SchemeDate { get { return GetValue(() => SchemeDate); } set { SetValue(() => SchemeDate, value); } }
        public string SchemeStatusExtend { get { return GetValue(() => SchemeStatusExtend); } set { SetValue(() => SchemeStatusExtend, value); } }
        public int SchemeTime { get { return GetValue(() => SchemeTime); } set { SetValue(() => SchemeTime, value); } }
    }
}
