/*
 * Drives the portfolio monitor panel for the selected arbitrage template. It listens to the view's
 * solutions region for selection and build/redeem switches, and fills an observable list of stock
 * details plus one future detail from the template's portfolio info. The IsBuildDetail setter is
 * the hub: assigning it, even its own value, reloads the sorted stock list and swaps the future
 * and amount label between the build and close sides. The manual withdraw, remedy and
 * withdraw-remedy commands gather the codes of the selected rows and the selected future, then
 * pass them with the current direction to the order action region. Clearing works only while
 * IsEnabled is true, which a selection sets only when the template's solutions list is empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using System.Windows;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class PortfolioMonitor : Region
    {
        
        /// <summary>
        /// Set by SetContainer. Until then it is null, and Loaded returns early on that.
        /// </summary>
        FutureSpotArbitrage view;

        /// <summary>
        /// Template of the current selection. It is null when no usable solution is selected, and
        /// every manual command and ClearPortfolio returns early on that.
        /// </summary>
        TemplateItem templateItem;
        /// <summary>
        /// 标的明细
        /// </summary>
        public ObservableCollection<StockDetailMonitor> DetialModitor { get { return GetValue(() => DetialModitor); } set { SetValue(() => DetialModitor, value); } }
        /// <summary>
        /// 期货明细
        /// </summary>
        public FutureDetailMonitor FutureModitor { get { return GetValue(() => FutureModitor); } set { SetValue(() => FutureModitor, value); } }
        

        public PortfolioMonitor()
        {
            // Starts with an empty stock list, disabled clearing, the plain total-capital label
            // and the automatic layout visible.
            DetialModitor = new ObservableCollection<StockDetailMonitor>();
            IsEnabled = false;
            AmountName = "总资金:";
            AutoVis = Visibility.Visible;
            ManualVis = Visibility.Collapsed;
        }

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // The cast throws if the container is not a FutureSpotArbitrage view.
            view = (FutureSpotArbitrage) Container;
            // Removing the handlers before adding them keeps repeated SetContainer calls on the
            // same region from attaching each handler twice.
            view.SolutionsRegion.SelectedChanged -= SolutionsRegion_SelectedChanged;
            view.SolutionsRegion.DetialShowChanged -= SolutionsRegion_DetialShowChanged;

            view.SolutionsRegion.SelectedChanged += SolutionsRegion_SelectedChanged;
            view.SolutionsRegion.DetialShowChanged += SolutionsRegion_DetialShowChanged;


        }


        /// <summary>
        /// 显示投建组合还是赎回组合
        /// </summary>
        /// <param name="a"></param>
        void SolutionsRegion_DetialShowChanged(bool a)
        {
            // Assigning through the setter both stores the side and reloads the stock and future
            // details for it.
            IsBuildDetail = a;
        }


        #region 业务逻辑

        #region Command
        /// <summary>
        /// CheckBox全选操作
        /// </summary>
        public ICommand CheckedCommand
        {
            get
            {
                return new RelayCommand(() => AllSelected(true));
            }
        }

        /// <summary>
        /// CheckBox全选取消操作
        /// </summary>
        public ICommand UnCheckedCommand
        {
            get
            {
                return new RelayCommand(() => AllSelected(false));
            }
        }

        /// <summary>
        /// 撤回命令
        /// </summary>
        public ICommand WithdrawCommand
        {
            get { return new RelayCommand(ManualWithdraw); }
        }

        /// <summary>
        /// 补单命令
        /// </summary>
        public ICommand RemedyCommand
        {
            get { return new RelayCommand(ManualRemedy); }
        }

        /// <summary>
        /// 撤回补单命令
        /// </summary>
        public ICommand WithdrawRemedyCommand
        {
            get { return new RelayCommand(ManualWithdrawRemedy); }
        }

        /// <summary>
        /// 清空命令
        /// </summary>
        public ICommand ClearCommand
        {
            get { return new RelayCommand(ClearPortfolio); }
        }

        /// <summary>
        /// 引发加载完事件
        /// </summary>
        public ICommand LoadedCommand
        {
            get { return new RelayCommand(Loaded); }
        }

        /// <summary>
        /// 加载完成
        /// </summary>
        private void Loaded()
        {
            if (view == null)
                return;
            // Refreshes holdings for every template in the template region, not only the selected
            // one.
            foreach (var item in view.TemplateRegion.Values)
            {
                item.PortfolioInfo.UpdateHoldList();
            }
            
        }

        #endregion


        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabled
        {
            get { return GetValue(() => IsEnabled); }
            set { SetValue(() => IsEnabled, value); }
        }

        /// <summary>
        /// 组合Tab总资金名称
        /// </summary>
        public string AmountName
        {
            get { return GetValue(() => AmountName); }
            set { SetValue(() => AmountName, value); }
        }

        /// <summary>
        /// 解决方案列表发生变化
        /// </summary>
        void SolutionsRegion_SelectedChanged(SolutionsItem obj)
        {
            // Any missing piece, or a null solution, resets the panel. The list is emptied, the
            // template is dropped, clearing is disabled and the future monitor is replaced by a
            // fresh one. AutoVis and ManualVis keep their last values in this branch.
            if (obj == null|| obj.template==null || obj.template.templateSetting==null||obj.solutionIsNull)
            {
                DetialModitor.Clear();
                templateItem = null;
                IsEnabled = false;
                FutureModitor=new FutureDetailMonitor();
            }
            else
            {
                templateItem = obj.template;
                // Self-assignment reruns the setter so the details reload for the newly selected
                // template while keeping the current build or redeem side.
                IsBuildDetail = IsBuildDetail;
                // Clearing is enabled only when the template has no solutions. For example, a
                // count of 2 leaves IsEnabled false, and ClearPortfolio then shows an error
                // instead of clearing.
                if (templateItem.SolutionsList.Count > 0)
                    IsEnabled = false;
                else
                    IsEnabled = true;

                // Compares against the literal display text. Any other value, null included, shows
                // the manual layout.
                if (obj.AutoOrManual == "自动执行")
                {
                    AutoVis = Visibility.Visible;
                    ManualVis = Visibility.Collapsed;
                }
                else
                {
                    AutoVis = Visibility.Collapsed;
                    ManualVis = Visibility.Visible;
                }
            }

            
           
        }
        /// <summary>
        /// 标的投建组合是否被选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }
        


        /// <summary>
        /// 是否是投建组合还是赎回组合
        /// </summary>
        public bool IsBuildDetail
        {
            get { return GetValue(() => IsBuildDetail); }
            set
            {
                // The value is stored first. If there is no template or portfolio info, only the
                // flag changes and the displayed details stay as they were.
                SetValue(() => IsBuildDetail, value);
                if (templateItem == null)
                    return;
                if (templateItem.PortfolioInfo == null)
                    return;
                if (value)
                {
                    // The build side reads Buildedic and BuildFuture and labels the amount as the
                    // second account's total capital. The redeem side uses Closedic and
                    // ClosedFuture.
                    SortDetail(templateItem.PortfolioInfo.Buildedic.Values.ToList());
                    FutureModitor = templateItem.PortfolioInfo.BuildFuture;
                    AmountName = "第二账户总资金:";
                }
                else
                {
                    SortDetail(templateItem.PortfolioInfo.Closedic.Values.ToList());
                    FutureModitor = templateItem.PortfolioInfo.ClosedFuture;
                    AmountName = "总资金:";
                }
            }
        }



        private void SortDetail(List<StockDetailMonitor> details)
        {
            // Rows are ordered by code first. The loop keeps that order inside each group, so the
            // result lists Normal, then any other state, then Suspend, each sorted by code.
            // Example: A (Suspend), B (Normal), C (other) becomes B, C, A.
            details = details.OrderBy(p => p.UnderlyingObject.Code).ToList();
            List<StockDetailMonitor> normalList = new List<StockDetailMonitor>();
            List<StockDetailMonitor> otherList = new List<StockDetailMonitor>();
            List<StockDetailMonitor> suspendList = new List<StockDetailMonitor>();
            List<StockDetailMonitor> sortedList;
            foreach (StockDetailMonitor m in details)
            {
                switch (m.UnderlyingObject.State)
                {
                    case SecurityStatusEnum.Suspend:
                        suspendList.Add(m);
                        break;
                    case SecurityStatusEnum.Normal:
                        normalList.Add(m);
                        break;
                    default:
                        otherList.Add(m);
                        break;
                }
            }
            sortedList = new List<StockDetailMonitor>();
            sortedList.AddRange(normalList);
            sortedList.AddRange(otherList);
            sortedList.AddRange(suspendList);
            // Assigns a new collection instead of refilling the old one, so the property setter is
            // what signals the change to bindings.
            DetialModitor = new ObservableCollection<StockDetailMonitor>(sortedList);
        }

        /// <summary>
        /// 自动单
        /// </summary>
        public Visibility AutoVis { get { return GetValue(() => AutoVis); } set { SetValue(() => AutoVis, value); } }

        /// <summary>
        /// 手动搭建
        /// </summary>
        public Visibility ManualVis { get { return GetValue(() => ManualVis); } set { SetValue(() => ManualVis, value); } }

        #region 业务方法

        /// <summary>
        /// 全选或全不选
        /// </summary>
        private void AllSelected(bool a)
        {
            // Touches only the current stock rows. The future's selection flag is left as it is.
            if (a)
            {
                foreach (StockDetailMonitor i in DetialModitor)
                {
                    i.IsSelected = true;
                }
            }
            else
            {
                foreach (StockDetailMonitor i in DetialModitor)
                {
                    i.IsSelected = false;
                }
            }
        }


       

        /// <summary>
        /// 手动撤回
        /// </summary>
        private void ManualWithdraw()
        {
            if (templateItem == null || templateItem.PortfolioInfo == null)
                return;

            // The set drops duplicate codes, so a code that appears twice among the selected rows
            // is sent once.
            HashSet<string> codes = new HashSet<string>();
            foreach (var n in DetialModitor)
            {
                if (n.IsSelected)
                    codes.Add(n.UnderlyingObject.Code);
            }
            // The future's code joins the same set as the stocks, so one call covers both legs.
            var future = FutureModitor;
            if (future.IsSelected)
                codes.Add(future.futureObject.Code);
            // With nothing selected, nothing is logged and no order action is called.
            if (codes.Count == 0)
                return;
            view.LogRegion.AddLog(string.Format("手动-{0}-执行撤回操作!", templateItem.templateSetting.Name), HSLogLevel.Info);
            // The direction follows the shown side: build details give TemplateBuild, and redeem
            // details give TemplateRedeem.
            var direction = ArbitrageDirectionEnum.TemplateBuild;
            if (!IsBuildDetail)
                direction = ArbitrageDirectionEnum.TemplateRedeem;
            view.OrderActionRegion.ManualWithdraw(templateItem.templateSetting.TemplateID, codes, direction, false);
        }

        
        /// <summary>
        /// 手动补单
        /// </summary>
        private void ManualRemedy()
        {
            if (templateItem == null || templateItem.PortfolioInfo == null)
                return;

            // Collects codes and the direction exactly as ManualWithdraw does. Only the log text
            // and the order action called differ.
            HashSet<string> codes = new HashSet<string>();
            foreach (var detail in DetialModitor)
            {
                if (detail.IsSelected)
                    codes.Add(detail.UnderlyingObject.Code);
            }
            var future = FutureModitor;
            if (future.IsSelected)
                codes.Add(future.futureObject.Code);
            if (codes.Count == 0)
                return;
            view.LogRegion.AddLog(string.Format("手动-{0}-执行补单操作!", this.templateItem.templateSetting.Name), HSLogLevel.Info);
            var direction = ArbitrageDirectionEnum.TemplateBuild;
            if (!this.IsBuildDetail)
                direction = ArbitrageDirectionEnum.TemplateRedeem;
            view.OrderActionRegion.ManulRedeem(this.templateItem.templateSetting.TemplateID, codes, direction);
        }


        /// <summary>
        /// 手动撤回补单
        /// </summary>
        private void ManualWithdrawRemedy()
        {
            if (templateItem == null || templateItem.PortfolioInfo == null)
                return;

            // Same selection and direction rules as ManualWithdraw, sent to ManualWithdrawRedeem.
            HashSet<string> codes = new HashSet<string>();
            foreach (var detail in DetialModitor)
            {
                if (detail.IsSelected)
                    codes.Add(detail.UnderlyingObject.Code);
            }
            var future = FutureModitor;
            if (future.IsSelected)
                codes.Add(future.futureObject.Code);
            if (codes.Count == 0)
                return;
            view.LogRegion.AddLog(string.Format("手动-{0}-执行撤回补单操作!", this.templateItem.templateSetting.Name), HSLogLevel.Info);
            var direction = ArbitrageDirectionEnum.TemplateBuild;
            if (!this.IsBuildDetail)
                direction = ArbitrageDirectionEnum.TemplateRedeem;
            view.OrderActionRegion.ManualWithdrawRedeem(this.templateItem.templateSetting.TemplateID, codes, direction);
        }


        /// <summary>
        /// 清空操作
        /// </summary>
        private void ClearPortfolio()
        {
            if (this.templateItem == null || this.templateItem.PortfolioInfo == null)
                return;
            // Refuses while IsEnabled is false, which means the selected template still has
            // solutions. An error message box is shown and the portfolio is left untouched.
            if (!this.IsEnabled)
            {
                view.MessageBox.Show("清空时，关闭自动指令!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            this.templateItem.PortfolioInfo.Clear();
            // Self-assignment reloads the stock list, future and label from the now-cleared
            // portfolio info on the current side.
            IsBuildDetail = IsBuildDetail;
        }

        #endregion

        #endregion




    }
}
