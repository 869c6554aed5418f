/*
 * Carries the settings of one order-book spread arbitrage monitor as bindable properties on a
 * ToolParameter: the target security, buy and sell basis, target fall and rise percentages, a
 * spread threshold, a rise-gap limit and three order quantities. ValidCheck is the gate before
 * use. It inspects a subset of these values in a fixed order and reports only the first zero it
 * finds to the user through a message box. Its batch flag decides whether the single quantity or
 * the pair of Shanghai and Shenzhen quantities is checked.
 */
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 盘口价差套利——委托监视界面所需的数据实体
    /// </summary>
    public class HandicapSpreadTradeMonitorParameter : ToolParameter
    {
        /// <summary>
        /// 目标证券代码
        /// </summary>
        public string TargetStockCode
        {
            get
            {
                return GetValue(() => TargetStockCode);
            }
            set
            {
                SetValue(() => TargetStockCode, value);
            }
        }

        /// <summary>
        /// 目标市场代码
        /// </summary>
        public string TargetMarketCode
        {
            get
            {
                return GetValue(() => TargetMarketCode);
            }
            set
            {
                SetValue(() => TargetMarketCode, value);
            }
        }

        /// <summary>
        /// 目标证券名称
        /// </summary>
        public string TargetStockName
        {
            get
            {
                return GetValue(() => TargetStockName);
            }
            set
            {
                SetValue(() => TargetStockName, value);
            }
        }

        /// <summary>
        /// 买入基差
        /// </summary>
        public double BuyBasis
        {
            get
            {
                return GetValue(() => BuyBasis);
            }
            set
            {
                SetValue(() => BuyBasis, value);
            }
        }

        /// <summary>
        /// 卖出基差
        /// </summary>
        public double SellBasis
        {
            get
            {
                return GetValue(() => SellBasis);
            }
            set
            {
                SetValue(() => SellBasis, value);
            }
        }

        /// <summary>
        /// 目标跌幅（%）
        /// </summary>
        public double TargetDownPercent
        {
            get
            {
                return GetValue(() => TargetDownPercent);
            }
            set
            {
                SetValue(() => TargetDownPercent, value);
            }
        }

        /// <summary>
        /// 目标涨幅（%）
        /// </summary>
        public double TargetUpPercent
        {
            get
            {
                return GetValue(() => TargetUpPercent);
            }
            set
            {
                SetValue(() => TargetUpPercent, value);
            }
        }

        /// <summary>
        /// 价差陷阱
        /// </summary>
        public double SpreadPitfall
        {
            get
            {
                return GetValue(() => SpreadPitfall);
            }
            set
            {
                SetValue(() => SpreadPitfall, value);
            }
        }

        /// <summary>
        /// 涨幅差距上限（%）
        /// </summary>
        public double RiseDifferenceLimit
        {
            get
            {
                return GetValue(() => RiseDifferenceLimit);
            }
            set
            {
                SetValue(() => RiseDifferenceLimit, value);
            }
        }

        /// <summary>
        /// 盘口差价委托量
        /// </summary>
        public int EntrustAmount
        {
            // ValidCheck checks this only when batchFlag is false.
            get
            {
                return GetValue(() => EntrustAmount);
            }
            set
            {
                SetValue(() => EntrustAmount, value);
            }
        }

        /// <summary>
        /// 转股上海委托量
        /// </summary>
        public int SSEntrustAmount
        {
            // ValidCheck checks this, together with SZEntrustAmount, only when batchFlag is true.
            get
            {
                return GetValue(() => SSEntrustAmount);
            }
            set
            {
                SetValue(() => SSEntrustAmount, value);
            }
        }

        /// <summary>
        /// 转股深圳委托量
        /// </summary>
        public int SZEntrustAmount
        {
            get
            {
                return GetValue(() => SZEntrustAmount);
            }
            set
            {
                SetValue(() => SZEntrustAmount, value);
            }
        }

        /// <summary>
        /// 合法性校验
        /// </summary>
        /// <param name="batchFlag">是否为批量交易，默认为否</param>
        /// <returns></returns>
        public bool ValidCheck(bool batchFlag = false)
        {
            // Each check compares exactly with 0, so negative or tiny nonzero values such as
            // 0.0001 pass. TargetDownPercent, TargetUpPercent, RiseDifferenceLimit and the target
            // code and name are not checked at all.
            if (BuyBasis == 0)
            {
                MessageBox.Info("状态信息：买入基差不能为0！", "合法性校验");
                return false;
            }
            if (SellBasis == 0)
            {
                MessageBox.Info("状态信息：卖出基差不能为0！", "合法性校验");
                return false;
            }
            if (SpreadPitfall == 0)
            {
                MessageBox.Info("状态信息：价差陷阱不能为0！", "合法性校验");
                return false;
            }
            // The flag picks which quantities must be nonzero. For example, with batchFlag true,
            // nonzero basis and pitfall values, EntrustAmount 0, SSEntrustAmount 100 and
            // SZEntrustAmount 0, the zero EntrustAmount is ignored. The call then stops at the
            // Shenzhen message and returns false.
            if (!batchFlag)
            {
                if (EntrustAmount == 0)
                {
                    MessageBox.Info("状态信息：盘口价差委托量不能为0！", "合法性校验");
                    return false;
                }
            }
            else
            {
                if (SSEntrustAmount == 0)
                {
                    MessageBox.Info("状态信息：转股上海委托量不能为0！", "合法性校验");
                    return false;
                }
                if (SZEntrustAmount == 0)
                {
                    MessageBox.Info("状态信息：转股深圳委托量不能为0！", "合法性校验");
                    return false;
                }
            }
            // Reached only when every check for the chosen mode has passed; no message is shown in
            // this case.
            return true;
        }
    }
}
