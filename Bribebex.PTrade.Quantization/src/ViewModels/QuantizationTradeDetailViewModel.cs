/*
 * Backs a detail view for a selected quantization trade. It listens for trade-selection messages,
 * shows the selected trade and strategy names, and lazily builds a position plugin and an entrust
 * plugin for the business type each message carries. The constructor resolves a chart plugin and
 * leaves every position and entrust slot null. OnOpened then subscribes RefreshQuantizationTrade,
 * which copies the names and business type and hands off to InitQuantizationTradeDetailContents to
 * fill the slots. The return command publishes a message the other way.
 */
using System;
using System.ComponentModel.Composition;
using System.Reflection;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported as IPlugin under a string contract name with a NonShared policy, so each resolution
    /// from the container yields a separate instance with its own subscription and plugin slots.
    /// </summary>
    [Export("QuantizationTradeDetailViewModel", typeof (IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationTradeDetailViewModel : Plugin
    {
        #region Constructors
        /// <summary>
        /// Starts with every position and entrust slot and BusinessType null, which
        /// InitQuantizationTradeDetailContents reads as not yet built. Only the chart plugin is
        /// created up front, independent of any selection.
        /// </summary>
        public QuantizationTradeDetailViewModel()
        {
            QuantizationTradeStockPositionPlugin = null;
            QuantizationTradeStockEntrustPlugin = null;
            QuantizationTradeHKPositionPlugin = null;
            QuantizationTradeHKEntrustPlugin = null;
            QuantizationTradeMarginPositionPlugin = null;
            QuantizationTradeMarginEntrustPlugin = null;
            QuantizationTradeFutuPositionPlugin = null;
            QuantizationTradeFutuEntrustPlugin = null;
            QuantizationTradeOptionPositionPlugin = null;
            QuantizationTradeOptionEntrustPlugin = null;
            BusinessType = null;
            QuantizationTradeDetailChartPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradeDetailChartPluginPath);
        }

        #endregion

        #region 方法重写
        public override void OnOpened()
        {
            IsShowName = false;
            // Subscribing here rather than in the constructor means selection messages are handled
            // only after the view has been opened. IsShowName is cleared first, so no names show
            // until a message with a non-null trade id arrives.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(RefreshQuantizationTrade);
        }
        #endregion

        #region 属性

        public string TradeName
        {
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }

        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }

        /// <summary>
        /// Bound visibility flag for the names; RefreshQuantizationTrade sets it true only when the
        /// selected trade id is non-null.
        /// </summary>
        public bool IsShowName
        {
            get { return GetValue(() => IsShowName); }
            set { SetValue(() => IsShowName, value); }
        }

        /// <summary>
        /// Each market has its own pair of position and entrust slots. The pair is filled together
        /// in InitQuantizationTradeDetailContents, and only the position slot is tested to decide
        /// whether the pair still needs building.
        /// </summary>
        public IPlugin QuantizationTradeStockPositionPlugin
        {
            get { return GetValue(() => QuantizationTradeStockPositionPlugin); }
            set { SetValue(() => QuantizationTradeStockPositionPlugin, value); }
        }

        public IPlugin QuantizationTradeHKPositionPlugin
        {
            get { return GetValue(() => QuantizationTradeHKPositionPlugin); }
            set { SetValue(() => QuantizationTradeHKPositionPlugin, value); }
        }

        public IPlugin QuantizationTradeMarginPositionPlugin
        {
            get { return GetValue(() => QuantizationTradeMarginPositionPlugin); }
            set { SetValue(() => QuantizationTradeMarginPositionPlugin, value); }
        }

        public IPlugin QuantizationTradeFutuPositionPlugin
        {
            get { return GetValue(() => QuantizationTradeFutuPositionPlugin); }
            set { SetValue(() => QuantizationTradeFutuPositionPlugin, value); }
        }

        public IPlugin QuantizationTradeOptionPositionPlugin
        {
            get { return GetValue(() => QuantizationTradeOptionPositionPlugin); }
            set { SetValue(() => QuantizationTradeOptionPositionPlugin, value); }
        }

        public IPlugin QuantizationTradeStockEntrustPlugin
        {
            get { return GetValue(() => QuantizationTradeStockEntrustPlugin); }
            set { SetValue(() => QuantizationTradeStockEntrustPlugin, value); }
        }

        public IPlugin QuantizationTradeHKEntrustPlugin
        {
            get { return GetValue(() => QuantizationTradeHKEntrustPlugin); }
            set { SetValue(() => QuantizationTradeHKEntrustPlugin, value); }
        }

        public IPlugin QuantizationTradeMarginEntrustPlugin
        {
            get { return GetValue(() => QuantizationTradeMarginEntrustPlugin); }
            set { SetValue(() => QuantizationTradeMarginEntrustPlugin, value); }
        }

        public IPlugin QuantizationTradeFutuEntrustPlugin
        {
            get { return GetValue(() => QuantizationTradeFutuEntrustPlugin); }
            set { SetValue(() => QuantizationTradeFutuEntrustPlugin, value); }
        }

        public IPlugin QuantizationTradeOptionEntrustPlugin
        {
            get { return GetValue(() => QuantizationTradeOptionEntrustPlugin); }
            set { SetValue(() => QuantizationTradeOptionEntrustPlugin, value); }
        }

        public IPlugin QuantizationTradeDetailChartPlugin
        {
            get { return GetValue(() => QuantizationTradeDetailChartPlugin); }
            set { SetValue(() => QuantizationTradeDetailChartPlugin, value); }
        }

        /// <summary>
        /// Selects which slot pair InitQuantizationTradeDetailContents fills; every selection
        /// message overwrites it, including repeats for the same trade id.
        /// </summary>
        public string BusinessType
        {
            get { return GetValue(() => BusinessType); }
            set { SetValue(() => BusinessType, value); }
        }
        
        /// <summary>
        /// A new DelegateCommand wired to QuantizationTradeReturn is built on every read of this
        /// property.
        /// </summary>
        public DelegateCommand ReturnCommand
        {
            get { return new DelegateCommand(QuantizationTradeReturn); }
        }

        /// <summary>
        /// 返回
        /// </summary>
        private void QuantizationTradeReturn()
        {
            // Publishes a QuantizationTradeMessage constructed with false; whatever subscribes to
            // that message decides what follows.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeMessage>>().Publish(new QuantizationTradeMessage(false));
        }
        #endregion
        #region 接口方法实现

        /// <summary>
        /// 初始化插件内容
        /// </summary>
        private void InitQuantizationTradeDetailContents()
        {
            // Each branch matches BusinessType against one Common constant, and a value matching
            // none, including null, builds nothing. Business types 1 and 2 both require SecuUser,
            // 3 requires CreUser, 4 FutuUser and 5 OptionUser.
            if (BusinessType == Common.BusinessType1)
            {
                // Slots are built at most once per instance, because after the first build the
                // null check skips the branch, so returning to this business type reuses the
                // existing plugins. If the required user is null the slots stay empty and are
                // tried again on the next message.
                if (QuantizationTradeStockPositionPlugin == null && SecuUser != null)
                {
                    // Every business type resolves the same position and entrust plugin paths; the
                    // market-specific behaviour comes only from the BusinessType passed to
                    // UpdateParam right after each resolution.
                    QuantizationTradeStockPositionPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradePositionPluginPath);
                    QuantizationTradeStockPositionPlugin.UpdateParam(BusinessType);
                    QuantizationTradeStockEntrustPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradeEntrustPluginPath);
                    QuantizationTradeStockEntrustPlugin.UpdateParam(BusinessType);
                }
            }
            else if (BusinessType == Common.BusinessType2)
            {
                if (QuantizationTradeHKPositionPlugin == null && SecuUser != null)
                {
                    QuantizationTradeHKPositionPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradePositionPluginPath);
                    QuantizationTradeHKPositionPlugin.UpdateParam(BusinessType);
                    QuantizationTradeHKEntrustPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradeEntrustPluginPath);
                    QuantizationTradeHKEntrustPlugin.UpdateParam(BusinessType);
                }
            }
            else if (BusinessType == Common.BusinessType3)
            {
                if (QuantizationTradeMarginPositionPlugin == null && CreUser != null)
                {
                    QuantizationTradeMarginPositionPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradePositionPluginPath);
                    QuantizationTradeMarginPositionPlugin.UpdateParam(BusinessType);
                    QuantizationTradeMarginEntrustPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradeEntrustPluginPath);
                    QuantizationTradeMarginEntrustPlugin.UpdateParam(BusinessType);
                }
            }
            else if (BusinessType == Common.BusinessType4)
            {
                if (QuantizationTradeFutuPositionPlugin == null && FutuUser!= null)
                {
                    QuantizationTradeFutuPositionPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradePositionPluginPath);
                    QuantizationTradeFutuPositionPlugin.UpdateParam(BusinessType);
                    QuantizationTradeFutuEntrustPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradeEntrustPluginPath);
                    QuantizationTradeFutuEntrustPlugin.UpdateParam(BusinessType);
                }
            }
            else if (BusinessType == Common.BusinessType5)
            {
                if (QuantizationTradeOptionPositionPlugin == null && OptionUser != null)
                {
                    QuantizationTradeOptionPositionPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradePositionPluginPath);
                    QuantizationTradeOptionPositionPlugin.UpdateParam(BusinessType);
                    QuantizationTradeOptionEntrustPlugin = IoC.Get<IPlugin>(Plugins.QuantizationTradeEntrustPluginPath);
                    QuantizationTradeOptionEntrustPlugin.UpdateParam(BusinessType);
                }
            }
        }

        /// <summary>
        /// Last trade id seen, starting null; comparing against it tells a newly selected trade
        /// apart from a repeat message for the same one.
        /// </summary>
        private string _quantizationTradeId;
        /// <summary>
        /// 获取选择的量化交易
        /// </summary>
        /// <param name="quantizationTradeSelectedMessage"></param>
        private void RefreshQuantizationTrade(QuantizationTradeSelectedMessage quantizationTradeSelectedMessage)
        {
            // Any exception during the refresh is caught and discarded. Properties assigned before
            // the throw keep their new values, and the publisher of the message sees no error.
            try
            {
                // A new trade id resets both names and the visibility flag; for the same id only
                // each changed name is updated.
                if (_quantizationTradeId != quantizationTradeSelectedMessage.TradeId)
                {
                    _quantizationTradeId = quantizationTradeSelectedMessage.TradeId;
                    TradeName = quantizationTradeSelectedMessage.TradeName;
                    StrategyName = quantizationTradeSelectedMessage.StrategyName;
                    // Example: with the stored id null, a message with id "A" sets IsShowName
                    // true. A later message with a null id counts as a change and sets it back to
                    // false.
                    IsShowName = _quantizationTradeId == null ? false : true;
                }
                else if (TradeName != quantizationTradeSelectedMessage.TradeName)
                {
                    TradeName = quantizationTradeSelectedMessage.TradeName;
                }
                // Runs after either branch. When the id has just changed, the strategy name
                // already matches, so this only takes effect for a repeated id.
                if (StrategyName != quantizationTradeSelectedMessage.StrategyName)
                {
                    StrategyName = quantizationTradeSelectedMessage.StrategyName;
                }
                // Assigned before the init call because InitQuantizationTradeDetailContents
                // chooses its branch from BusinessType.
                BusinessType = quantizationTradeSelectedMessage.BusinessType;
                InitQuantizationTradeDetailContents();
            }
            catch
            {
            }
        }
        #endregion
    }
}
