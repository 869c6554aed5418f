/*
 * Holds the cross-future arbitrage strategies and exposes WPF commands to add, edit and delete
 * them through a StrategyDialog. Only Strategies is written to JSON, while Portfolios, the
 * selection and the commands are marked JsonIgnore. LoadedCommand borrows the portfolio list from
 * the parent CrossFutureSetting's PortfolioSetting and rebinds each strategy's PortA and PortB to
 * entries in that list. Delete and Validate reach the top-level CrossFutureArbitrage module
 * through two levels of Container, so this object is expected to sit in a CrossFutureSetting whose
 * Container is that module.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Windows.Input;
using SELLAFEN.CrossFutureArbitrage.Themes;
using Newtonsoft.Json;
using System.Windows;
using TORREBEX.WPF.Core;
using StrategyDialogs;

namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>
    /// 策略设置类
    /// </summary>
    public class CF_StrategySetting:Setting,IContainer
    {
        #region 公共属性
        /// <summary>
        /// 产品列表
        /// </summary>
        [JsonIgnore()]
        public ObservableCollection<Portfolio> Portfolios
        {
            // Stored through the base class's SetValue/GetValue rather than a field, and filled at
            // run time by LoadedCommand.
            set { SetValue(() => Portfolios, value); }
            get { 
                return GetValue(() => Portfolios);
            }
        }
        /// <summary>
        /// 策略列表
        /// </summary>
        public ObservableCollection<Strategy> Strategies
        {
            // This is the only public property here without JsonIgnore, so it is what gets saved
            // with the setting.
            set { SetValue(() => Strategies, value); }
            get
            {
                return GetValue(() => Strategies);
            }
        }
        [JsonIgnore()]
        public Strategy SelectedStrategy
        {
            set { SetValue(() => SelectedStrategy, value); }
            get
            {
                return GetValue(() => SelectedStrategy);
            }
        }
        #endregion

        #region 公共命令
        //添加命令
        [JsonIgnore()]
        public ICommand StrategyAddCommand { get {
            // Each read of the property builds a new RelayCommand. The dialog receives this
            // setting through SetContainer, and nothing here adds to Strategies after the dialog
            // closes.
            return new RelayCommand(() =>
            {
                StrategyDialog dialog = new StrategyDialog();
                dialog.SetContainer(this);
                dynamic settings = new ExpandoObject();
                settings.ResizeMode = ResizeMode.NoResize;
                settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                settings.Width = 250;
                settings.Height = 250;
                settings.Title = "添加策略";
                if (WindowHelper.ShowDialog(typeof(Window), dialog, CrossFutureThemeKeys.CF_StrategyAddTemplateKey, settings) == true)
                {
                }
            });
        } }
        //修改命令
        [JsonIgnore()]
        public ICommand StrategyModifyCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Does nothing without a selection. The dialog uses the same template and size
                    // as the add dialog, and LoadStrategy fills it with the selected strategy.
                    if (null != SelectedStrategy)
                    {
                        StrategyDialog dialog = new StrategyDialog();
                        dialog.SetContainer(this);
                        dialog.LoadStrategy(SelectedStrategy);
                        dynamic settings = new ExpandoObject();
                        settings.ResizeMode = ResizeMode.NoResize;
                        settings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        settings.Width = 250;
                        settings.Height = 250;
                        settings.Title = "修改策略";
                        if (WindowHelper.ShowDialog(typeof(Window), dialog, CrossFutureThemeKeys.CF_StrategyAddTemplateKey, settings) == true)
                        {
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 删除行
        /// </summary>
        [JsonIgnore()]
        public ICommand StrategyDeleteCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (null != SelectedStrategy)
                    {
                       // Container must be a CrossFutureSetting whose own Container is the
                       // CrossFutureArbitrage module that owns the MessageBox. Otherwise this cast
                       // throws or dereferences null.
                       CrossFutureArbitrage m_MainModule = (CrossFutureArbitrage)(Container as CrossFutureSetting).Container;
                       var dr = m_MainModule.MessageBox.Show("确定要删除选择的行吗？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (dr == MessageBoxResult.Yes)
                        {
                            // The selection is cleared after removal so that Modify and Delete no
                            // longer act on the removed strategy.
                            Strategies.Remove(SelectedStrategy);
                            SelectedStrategy = null;
                        }
                    }
                });
            }
        }

        [JsonIgnore()]
        public ICommand ListBoxIetmsSelectionCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (null != SelectedStrategy)
                    {
                       
                    }
                });
            }
        }

        [JsonIgnore()]
        public ICommand SelectionPortACommand {
            get {
                return new RelayCommand(() =>
                {
                  
                });
            }
        }
        /// <summary>
        /// 加载命令
        /// </summary>
        [JsonIgnore()]
        public ICommand LoadedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Assigns the same collection reference held by PortfolioSetting, so edits
                    // there are seen here.
                    Portfolios = (Container as CrossFutureSetting).PortfolioSetting.Portfolios;
                    foreach (var item in Strategies)
                    {
                        // Looks up the matching portfolio by PortfolioID so the strategy points at
                        // an object inside Portfolios. For example, a saved PortA with ID 3 is
                        // replaced by the listed portfolio with ID 3, and it becomes null if no
                        // portfolio has that ID.
                        if (item.PortA != null)
                        {
                            item.PortA = Portfolios.FirstOrDefault(b => b.PortfolioID == item.PortA.PortfolioID);
                        }
                        if (item.PortB != null)
                        {
                            item.PortB = Portfolios.FirstOrDefault(b => b.PortfolioID == item.PortB.PortfolioID);
                        }
                    }
                
                });
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 构造函数
        /// </summary>
        public CF_StrategySetting()
        {
            // On a fresh object Strategies is null, so an empty collection is created and the
            // loops over it can run.
            if (null == Strategies) {
                Strategies = new ObservableCollection<Strategy>();
            }
           
        }


        /// <summary>
        /// 输入内容检验
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            foreach (var item in Strategies)
            {
                // Each strategy is given the top-level module before its own Validate runs. The
                // loop returns false at the first failing strategy, and an empty list validates as
                // true.
                item.SetContainer((CrossFutureArbitrage)(Container as CrossFutureSetting).Container);
                if (false == item.Validate())
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
