using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// NOTE: 当前交易策略
    /// </summary>
    public abstract class Strategy : BindableBase, IStrategy, ICloneable
    {
        #region Property

        /// <summary>
        /// NOTE: 策略起始时间
        /// </summary>
        public abstract DateTime BeginTime { get; set; }

        /// <summary>
        /// NOTE: 策略终止时间
        /// </summary>
        public abstract DateTime EndTime { get; set; }

        /// <summary>
        /// NOTE: 委托盘口
        /// </summary>
        public abstract TriggerHandicap EntrustHandicap { get; set; }

        /// <summary>
        /// NOTE: 允许运行的市场列表
        /// </summary>
        protected virtual string[] AllowMarketCodes
        {
            get
            {
                // A fresh array is built on every read, so CheckMarketCode allocates per call;
                // callers cannot mutate the shared list. Subclasses override this to narrow the
                // allowed markets.
                return new string[]
                {
                    MarketCode.CodeHK,
                    MarketCode.CodeSH,
                    MarketCode.CodeSZ,
                    MarketCode.CodeU,
                    MarketCode.CodeZ
                };
            }
        }

        /// <summary>
        /// NOTE: 交易策略类型
        /// </summary>
        public StrategyType StrategyType { get; protected set; }

        /// <summary>
        /// NOTE: 委托买卖类型
        /// </summary>
        public char EntrustBS { get; protected set; }

        /// <summary>
        /// NOTE: 是否为当前选中策略
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // Backed by BindableBase storage so changes raise property notifications for WPF
                // bindings.
                return GetValue(() => this.IsChecked);
            }
            set
            {
                SetValue(() => this.IsChecked, value);
            }
        }

        /// <summary>
        /// NOTE: 是否禁止出发，防止重复出发
        /// </summary>
        public bool DisableChecked
        {
            get
            {
                return GetValue(() => this.DisableChecked);
            }
            set
            {
                // Set while a trigger is in flight so the same strategy does not fire twice.
                SetValue(() => this.DisableChecked, value);
            }
        }

        /// <summary>
        /// NOTE: 策略是否需要显示集合竞价拍单按钮
        /// </summary>
        public bool NeedCallAution { get; set; }

        /// <summary>
        /// NOTE: 策略唯一标识
        /// </summary>
        public string StrategyKey { get; set; }

        /// <summary>
        /// NOTE : 策略日志委托
        /// </summary>
        [JsonIgnore]
        public Action<string> LogAction { get; set; }

        /// <summary>
        /// NOTE: 策略状态
        /// </summary>
        public StrategyStatus StrategyStatus
        {
            get
            {
                return GetValue(() => this.StrategyStatus);
            }
            set
            {
                SetValue(() => this.StrategyStatus, value);

            }
        }
        #endregion

        #region Method

        /// <summary>
        /// NOTE: 策略
        /// </summary>
        public Strategy()
        {
            // Both run from the base constructor, before any subclass constructor body or field
            // initializer beyond declarations has run, so overrides must not rely on state the
            // subclass constructor sets.
            Initialize();
            // Reset follows Initialize so status fields start from the configured parameters.
            Reset();
        }

        protected abstract void Initialize();

        /// <summary>
        /// 重置状态
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// 运行策略
        /// </summary>
        /// <param name="snapshot">输入行情快照</param>
        public abstract bool Verify(QuoteSnapshot snapshot);

        /// <summary>
        /// NOTE: 更新被复制策略参数
        /// 1.双击左边盘口列时
        /// 2.切换策略选择时
        /// 3.强制更新策略
        /// </summary>
        /// <param name="quoteCode">当前策略对象改变参数原型</param>
        public virtual void UpdateParam(QuoteCode quoteCode)
        {

        }

        /// <summary>
        /// NOTE: 检查策略数据有效性
        /// </summary>
        /// <returns>true: 有效; false:无效</returns>
        public virtual bool CheckParams()
        {
            // Base accepts any parameters; subclasses with inputs override to reject invalid ones.
            return true;
        }

        /// <summary>
        /// NOTE: 复制一个策略对象
        /// </summary>
        /// <returns>复制的策略对象</returns>
        public abstract object Clone();

        /// <summary>
        /// NOTE: 检测市场代码是否允许
        /// </summary>
        /// <param name="marketCode">输入市场代码</param>
        /// <returns>true:市场代码允许; false: 市场代码不允许</returns>
        public virtual bool CheckMarketCode(string marketCode)
        {
            // Matching is exact and case-sensitive; a null marketCode is allowed by Contains and
            // simply returns false.
            return AllowMarketCodes.Contains(marketCode);
        }
        #endregion

    }
}
