/*
 * Collects a trigger price and planned amount for one grid-trading monitor item, either to edit an
 * existing trigger or to add new ones. SetTriggerItem must be called first: it supplies the
 * monitor item and, for edits, the trigger to change. On confirm, OnOK runs Validate and then
 * Save. Save either writes the new values back to the edited trigger or builds a stock or futures
 * trigger. It then inserts that trigger into the monitor's trigger list, keeping the list sorted
 * by price from high to low.
 */
using ModulusFE;
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using QUABERIX.Component.Quote;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// IsModify selects the mode: true edits TriggerItem in place, false creates a new trigger each
    /// time Save runs.
    /// </summary>
    public class GTHandicapValueEditor : Editor
    {
        #region 属性
        public double TriggerValue
        {
            get { return GetValue(() => TriggerValue); }
            set { SetValue(() => TriggerValue, value); }
        }
        public int TriggerAmount
        {
            get { return GetValue(() => TriggerAmount); }
            set { SetValue(() => TriggerAmount, value); }
        }
        /// <summary>
        /// 是否循环
        /// </summary>
        public bool EnableRepeat
        {
            get { return GetValue(() => EnableRepeat); }
            set { SetValue(() => EnableRepeat, value); }
        }

        /// <summary>
        /// 触发项
        /// </summary>
        public GTTriggerItem TriggerItem
        {
            get { return GetValue(() => TriggerItem); }
            set { SetValue(() => TriggerItem, value); }
        }

        /// <summary>
        /// 监控项
        /// </summary>
        public GTMonitorItem TMonitorItem
        {
            get { return GetValue(() => TMonitorItem); }
            set { SetValue(() => TMonitorItem, value); }
        }

        /// <summary>
        /// 设置触发项
        /// </summary>
        /// <param name="triggerItem"></param>
        public void SetTriggerItem(GTTriggerItem triggerItem,GTMonitorItem gTMonitorItem)
        {
            TriggerItem = triggerItem;
            // A null trigger leaves IsModify as it was. A non-null trigger switches the editor to
            // modify mode and loads its amount and price into the fields.
            if (triggerItem!=null)
            {
                IsModify = true;
                TriggerAmount = triggerItem.PlanAmount;// 数量
                TriggerValue = triggerItem.TriggerValue;
            }
            TMonitorItem = gTMonitorItem;
        }
        #endregion
        #region 构造
        public GTHandicapValueEditor()
        {

        }
        #endregion
        #region 数据验证

        /// <summary>
        /// 数据验证
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // 修改时TriggerItem不为空,新建时TriggerItem为空
            if (TriggerItem == null && IsModify) return false;
            // Checks run in order and stop at the first failure. Each failed check shows its own
            // message, except the modify-mode check above, which returns false without any
            // message.
            if (TriggerValue <= 0)
            {
                ((QCControl)Container).MessageBox.Show("请输入正确的触发价格");
                return false;
            }

            // 小数位数大于档位价格小数位数,返回
            if (!IsDecimalTrue(TriggerValue, TMonitorItem.TradePrepareSetting.ChangedUnit))
            {
                ((QCControl)Container).MessageBox.Show("触发价格的小数位数与目标价格的小数位数不匹配");
                return false;
            }
            if (TriggerAmount <= 0)
            {
                ((QCControl)Container).MessageBox.Show("计划数量不能为零","错误",MessageBoxButton.OK,MessageBoxImage.Error);
                return false;
            }
            // Only stock monitors require whole lots of 100, so 250 fails and 300 passes. Futures
            // amounts only need to be positive.
            if (TMonitorItem is GTStockMonitorItem)
            {
                if (TriggerAmount % 100 != 0)
                {
                    ((QCControl)Container).MessageBox.Show("计划数量必须为100的整数倍", "错误",MessageBoxButton.OK,MessageBoxImage.Error);
                    return false;
                }
            }
            // Duplicates are found by exact double equality on the price. When editing, a match
            // that is the edited trigger itself, compared by reference, is allowed, so saving an
            // unchanged price passes.
            if (!IsModify)
            {
                // 新增触发项审查
                if (TMonitorItem.TriggerList.FirstOrDefault(c => c.TriggerValue == this.TriggerValue) != null)
                {
                    ((QCControl)Container).MessageBox.Show("触发项已存在");
                    return false;
                }
            }
            else
            {
                //修改触发项审查 
                var item = TMonitorItem.TriggerList.FirstOrDefault(c => c.TriggerValue == this.TriggerValue);
                // 修改后与其他触发项重复 返回失败
                if (item != null && item != TriggerItem)
                {
                    ((QCControl)Container).MessageBox.Show("触发项已存在");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 判断小数位数
        /// </summary>
        /// <param name="HandicapPrice"></param>
        /// <param name="changeset"></param>
        /// <returns></returns>
        private bool IsDecimalTrue(double HandicapPrice, double changeset)
        {
            // Decimal places are counted from the default ToString text. For example, price 10.25
            // with unit 0.05 gives 2 and 2 places, scales to 1025 and 5, and passes. Price 10.3
            // with unit 0.5 gives 1 and 1 places, scales to 103 and 5, and fails.
            string handicapPriceStr = HandicapPrice.ToString();
            string changesetStr = changeset.ToString();

            int priceDecimalLen = 0;
            int setDecimalLen = 0;
            if (handicapPriceStr.Contains('.'))
            {
                priceDecimalLen = handicapPriceStr.Substring(handicapPriceStr.IndexOf('.') + 1).Length;
            }
            if (changesetStr.Contains('.'))
            {
                setDecimalLen = changesetStr.Substring(changesetStr.IndexOf('.') + 1).Length;
            }

            //档位价格小数位数大于变动价小数位数，返回false
            if (priceDecimalLen > setDecimalLen) return false;

            // 档位价格放大为整数
            long decimalpowvalue = (long)Math.Round(HandicapPrice * Math.Pow(10, setDecimalLen));
            // 变动价放大为整数
            long decimalleftmount = (long)Math.Round(changeset * Math.Pow(10, setDecimalLen));

            // 档位价格不是变动价的整数倍，返回false
            if (decimalpowvalue % decimalleftmount != 0)
            {
                // A price with the right number of decimals still fails here if it is not a whole
                // multiple of the unit. For example, 10.23 with unit 0.05 gives 1023 % 5 = 3.
                return false;
            }
            return true;
        }

        #endregion

        #region 事件
        /// <summary>
        /// 确认
        /// </summary>
        protected override void OnOK()
        {
            try
            {
                // Any exception thrown by Validate or Save is caught below and shown as an error
                // message, and the dialog stays open.
                if (Validate())
                {
                    if (IsModify)
                    {
                        Save();
                        DialogResult = true;
                    }
                    else
                    {
                        Save();//保存并关闭
                        if (!EnableRepeat)
                        {
                            DialogResult = true;
                        }
                        else
                        {
                            // In repeat mode the dialog stays open in add mode and only the price
                            // is cleared. The amount is kept, and each confirm adds another new
                            // trigger.
                            TriggerValue = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((QCControl)Container).MessageBox.Show(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            // Save checks the amount again itself, so a call that skips Validate still refuses a
            // non-positive amount.
            if (TriggerAmount <= 0)
            {
                ((QCControl)Container).MessageBox.Show("计划数量不能为零", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (IsModify)//修改
            {
                TriggerItem.TriggerValue = TriggerValue;
                TriggerItem.PlanAmount = TriggerAmount;
            }
            else//新建
            {
                if (TMonitorItem is GTStockMonitorItem)//股票
                {
                    TriggerItem = new GTStockTriggerItem()
                    {
                        TriggerValue = TriggerValue,
                        PlanAmount = TriggerAmount,
                    };
                }              
                else if (TMonitorItem is GTFuturesMonitorItem)//期货
                {
                    TriggerItem = new GTFuturesTriggerItem()
                    {
                        TriggerValue = TriggerValue,
                        PlanAmount = TriggerAmount,
                    };
                }
                // 初始化触发项属性
                var initTriggerItem = TMonitorItem.TriggerList.FirstOrDefault(c => c.TriggerType == TriggersType.Init);
                // If the list has an Init trigger, the new trigger copies its initial grid value.
                // A price above the Init price makes it a Sell trigger, and a price equal to or
                // below it makes it a Buy trigger. Without an Init trigger, neither value is set.
                if (initTriggerItem != null)
                {
                    TriggerItem.InitGridValue = initTriggerItem.InitGridValue;// 初始格子价值
                    TriggerItem.TriggerType = TriggerItem.TriggerValue > initTriggerItem.TriggerValue ? TriggersType.Sell : TriggersType.Buy;//触发类型
                }

                //期货与股票新建触发项时增加相同内容并且 加线
                int index = 0;

                // The loop counts the leading entries whose price is not below the new price. For
                // a list of 12, 11, 10 and a new price of 10.5, index becomes 2 and the list ends
                // as 12, 11, 10.5, 10.
                for (int i = 0; i < TMonitorItem.TriggerList.Count; i++)
                {
                    if (TMonitorItem.TriggerList[i].TriggerValue < TriggerItem.TriggerValue)
                    {
                        break;
                    }
                    index++;
                }

                // 加线
                LineInfo li = new LineInfo();
                // The line is built at the trigger's price, and its key is the trigger's hash code
                // as text.
                li.Brush = Brushes.Gray;
                li.LinePattern = LinePattern.Dot;
                li.Price = TriggerItem.TriggerValue;
                li.Selectable = true;
                li.Key = TriggerItem.GetHashCode().ToString();
                // offset不重要,不添加在quoteControlBase
                // 赋监控项
                TriggerItem.SetContainer(TMonitorItem);
                // The monitor item is assigned to the trigger before the trigger is inserted into
                // that monitor's list.
                TMonitorItem.TriggerList.Insert(index, TriggerItem);
            }           
        }
        #endregion
    }
}
