/*
 * Wraps one manual arbitrage trade entry together with a solution ID in a Region. The constructor
 * creates the entry, and SetContainer passes its container down to it, so both share one
 * container. Nothing here copies ManualSolutionID into the entry's own ManualSolutionID.
 */
using System.Linq.Expressions;
using System.Windows;
using SELLAFEN.Common;

namespace SELLAFEN.FutureSpotArbitrage {
    /// <summary>
    /// 手动套利交易方案数据类
    /// 1. 组成：套利突破交易记录 + 套利突破交易记录 + ……
    /// 2. 每一个 ManualSolutionsItem 表示一条套利突破交易记录，一半买入，一般卖出
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class ManualSolutions : Region {
        public string ManualSolutionID {
            get { return GetValue(() => ManualSolutionID); }
            set { SetValue(() => ManualSolutionID, value); }
        }

        public ManualSolutionsItem ManualSolutionsItem {
            get { return GetValue(() => ManualSolutionsItem); }
            set { SetValue(() => ManualSolutionsItem, value); }
        }


        public ManualSolutions() {
            this.ManualSolutionsItem = new ManualSolutionsItem();
        }

        public override void SetContainer(IContainer container) {
            // base.Container is read after the base call, so the entry gets the container just
            // recorded. An entry later swapped in through the setter is not given the container
            // automatically.
            base.SetContainer(container);
            ManualSolutionsItem.SetContainer(base.Container);
        }
    }
}
