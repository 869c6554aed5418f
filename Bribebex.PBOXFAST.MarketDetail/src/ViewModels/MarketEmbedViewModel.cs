/*
 * Loads a menu list from a config file for the view to show and passes a chosen menu entry on to
 * the shared MarketProcess instance. OnOpened clears the down flag, fills Menus, then subscribes
 * to event-aggregator messages. A MarketMessage copies the process status into IsProcessDown and
 * ErrorInfo for the view to bind to. Choosing a menu through MenuChangedCommand builds a window
 * tag from the item's attributes and sends it with a numeric ID.
 */
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel.Composition;

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    [Export("MarketEmbedViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarketEmbedViewModel : Plugin
    {
        #region Property
    
        public List<ConfigItem> Menus
        {
            get { return GetValue(() => Menus); }
            set { SetValue(() => Menus, value); }
        }

        public bool IsProcessDown
        {
            get { return GetValue(() => IsProcessDown); }
            set { SetValue(() => IsProcessDown, value); }
        }

        public string ErrorInfo
        {
            get { return GetValue(() => ErrorInfo); }
            set { SetValue(() => ErrorInfo, value); }
        }

        #endregion


        #region Constructor

        public override void OnOpened()
        {
            // Starts in the not-down state and stays there until a MarketMessage reports
            // otherwise.
            IsProcessDown = false;
            InitMenus();
            InitSubscribe();
        }

        #endregion


        #region 事件处理

        /// <summary>
        /// Each read of the property creates a new DelegateCommand around OnMenuChanged.
        /// </summary>
        public ICommand MenuChangedCommand
        {
            get { return new DelegateCommand<ConfigItem>(OnMenuChanged); }
        }

        #endregion


        #region 事件处理

        /// <summary>
        /// The menu item must carry both attributes. The tag placeholder is swapped for the
        /// process's current RemoteWindowTag when the item is clicked, not when it is loaded. If
        /// the ID attribute is not an integer, int.Parse throws and nothing is sent.
        /// </summary>
        private void OnMenuChanged(ConfigItem menu)
        {

            var remoteWindowTag = menu.GetAttribute(Constant.Attr_RemoteWindowTag).Replace(Constant.MarketTag_Replace, MarketProcess.Instance.RemoteWindowTag);
            var remoteWindowTagID = int.Parse(menu.GetAttribute(Constant.Attr_RemoteWindowTagID));

            MarketProcess.Instance.SendData(remoteWindowTagID, remoteWindowTag);
        }

        /// <summary>
        /// Replaces Menus with the items under the menu node, so each call reloads the whole list
        /// from the file.
        /// </summary>
        private void InitMenus()
        {
            var config = Config.Open(Constant.ConfigFile);

            Menus = config[Constant.Node_Menu].Items;
        }

        /// <summary>
        /// 订阅行情分发数据消息
        /// </summary>
        private void InitSubscribe()
        {
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(msg =>
                {
                });

            EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Subscribe(msg =>
                {
                    var quotecodeList = new List<QuoteCode>();
                    quotecodeList.Add(msg.QuoteCode);
                });

            // Overwrites both status fields from each message, so an ErrorInfo from an earlier
            // message does not carry over.
            EventAggregator.GetEvent<PubSubEvent<MarketMessage>>().Subscribe(msg =>
                 {
                     IsProcessDown = msg.IsProcessDown;
                     ErrorInfo = msg.ErrorInfo;
                 });
        }

        #endregion
    }
}
