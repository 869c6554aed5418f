/*
 * Edits the quick order settings of the stock trading plugin: trading defaults, price choices,
 * focus behaviour flags and keyboard shortcuts. OnOpened fills the two option lists and then
 * copies stored values from SettingService and ShortcutService into bindable properties.
 * SaveCommand writes the properties back and closes with true, while CancelCommand closes with
 * false without writing. ExportOutCommand packs the current property values into a Config saved as
 * XML. ExportInCommand reads such a file back into the properties only, so for the plain settings
 * the imported values reach SettingService only through a later save. Most setting keys are
 * spelled the same in load, save, import and export, so renaming one means changing all four
 * places.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IPlugin under this contract name. NonShared gives every import its own
    /// instance, so each opened dialog starts from OnOpened with stored values, and edits dropped
    /// by CancelCommand do not carry over into the next instance.
    /// </summary>
    [Export("QuickEntrustSettingViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuickEntrustSettingViewModel : Plugin
    {
        /// <summary>
        /// Persisted under the key "QuickEntrustBuyUnable", not under its own name, in load, save,
        /// import and export alike.
        /// </summary>
        public Boolean IsBuyAll
        {
            get { return GetValue(() => IsBuyAll); }
            set { SetValue(() => IsBuyAll, value); }
        }

        /// <summary>
        /// 一键委托金额
        /// </summary>
        public Double QuickEntrustFixedMoney
        {
            // Saved and exported as text through ToString, but read back as Double by LoadConfig
            // and ExportInCommand.
            get { return GetValue(() => QuickEntrustFixedMoney); }
            set { SetValue(() => QuickEntrustFixedMoney, value); }
        }

        /// <summary>
        /// 一键委托买入手数
        /// </summary>
        public Int32 QuickEntrustFixedAmountBuy
        {
            get { return GetValue(() => QuickEntrustFixedAmountBuy); }
            set { SetValue(() => QuickEntrustFixedAmountBuy, value); }
        }

        /// <summary>
        /// 一键委托卖出手数
        /// </summary>
        public Int32 QuickEntrustFixedAmountSell
        {
            get { return GetValue(() => QuickEntrustFixedAmountSell); }
            set { SetValue(() => QuickEntrustFixedAmountSell, value); }
        }

        /// <summary>
        /// 委托买入价格设置
        /// </summary>
        public ObservableCollection<object> Handicaps
        {
            get { return GetValue(() => Handicaps); }
            set { SetValue(() => Handicaps, value); }
        }

        
        /// <summary>
        /// Read, saved, imported and exported under "QuickEntrustBuyPrice". An import file without
        /// this entry sets it to default(Handicap).
        /// </summary>
        public Handicap QuickEntrustBuyPrice
        {
            get { return GetValue(() => QuickEntrustBuyPrice); }
            set { SetValue(() => QuickEntrustBuyPrice, value); }
        }

        /// <summary>
        /// Handled like QuickEntrustBuyPrice under its own key "QuickEntrustSellPrice".
        /// </summary>
        public Handicap QuickEntrustSellPrice
        {
            get { return GetValue(() => QuickEntrustSellPrice); }
            set { SetValue(() => QuickEntrustSellPrice, value); }
        }

        /// <summary>
        /// 价格模式
        /// </summary>
        public ObservableCollection<ConfigItem> QuickEntrustPriceSelectModes
        {
            get { return GetValue(() => QuickEntrustPriceSelectModes); }
            set { SetValue(() => QuickEntrustPriceSelectModes, value); }
        }

        /// <summary>
        /// 价格模式
        /// </summary>
        public string QuickEntrustPriceSelectMode
        {
            // Holds one of the keys "0", "1" or "2" from QuickEntrustPriceSelectModes. LoadConfig
            // and SaveConfig use the StringTable key, while import and export use the literal
            // "QuickEntrustPriceSelectMode".
            get { return GetValue(() => QuickEntrustPriceSelectMode); }
            set { SetValue(() => QuickEntrustPriceSelectMode, value); }
        }



        /// <summary>
        /// 减少数量最大值
        /// </summary>
        public Int32 QuantityDeclineMaxAmount
        {
            get { return GetValue(() => QuantityDeclineMaxAmount); }
            set { SetValue(() => QuantityDeclineMaxAmount, value); }
        }

        /// <summary>
        /// 按nn分钟自动刷新价格
        /// </summary>
        
        public Boolean IsAutoFillPrice
        {
            get { return GetValue(() => IsAutoFillPrice); }
            set { SetValue(() => IsAutoFillPrice, value); }
        }
      
        /// <summary>
        /// Stored under its own key next to IsAutoFillPrice in every load, save, import and export
        /// path.
        /// </summary>
        public Boolean IsAutoRefreshPrice
        {
            get { return GetValue(() => IsAutoRefreshPrice); }
            set { SetValue(() => IsAutoRefreshPrice, value); }
        }

        /// <summary>
        /// 券商股票委托时，价格不栏委托
        /// </summary>
        public Boolean IsCanStockEntrust
        {
            get { return GetValue(() => IsCanStockEntrust); }
            set { SetValue(() => IsCanStockEntrust, value); }
        }

        /// <summary>
        /// 买卖价位后自动委托
        /// </summary>
        public Boolean IsAutoEntrustAfterPrice
        {
            get { return GetValue(() => IsAutoEntrustAfterPrice); }
            set { SetValue(() => IsAutoEntrustAfterPrice, value); }
        }

        /// <summary>
        /// 买入最高价按钮
        /// </summary>
        public Double EnableBuyRadio
        {
            get { return GetValue(() => EnableBuyRadio); }
            set { SetValue(() => EnableBuyRadio, value); }
        }

        /// <summary>
        /// 买入最大可买数量只显示 100或10的整数倍
        /// </summary>
        public Boolean IsCheckedEnableBuyAmount
        {
            get { return GetValue(() => IsCheckedEnableBuyAmount); }
            set { SetValue(() => IsCheckedEnableBuyAmount, value); }
        }

        /// <summary>
        /// 撤1次焦点设置
        /// </summary>
        public Boolean IsChangeFocusAfterWithdraw
        {
            get { return GetValue(() => IsChangeFocusAfterWithdraw); }
            // The callback handed to SetValue clears IsFocusPriceAfterWithdraw whenever this flag
            // is set to true, so the two withdraw focus options never both stay on through these
            // setters. Setting false leaves the other flag alone.
            set { SetValue(() => IsChangeFocusAfterWithdraw, value, () =>
            {
                if (value)
                    IsFocusPriceAfterWithdraw = false;
            }); }
        }

        /// <summary>
        /// 进入交易自动焦点到快捷委托面板 
        /// </summary>
        public Boolean IsAutoPanelFocus
        {
            get { return GetValue(() => IsAutoPanelFocus); }
            set { SetValue(() => IsAutoPanelFocus, value); }
        }

        /// <summary>
        /// 撤1次后焦点回到价格栏
        /// </summary>
        public Boolean IsFocusPriceAfterWithdraw
        {
            get { return GetValue(() => IsFocusPriceAfterWithdraw); }
            // Mirror of IsChangeFocusAfterWithdraw. Because each true clears the other, the flag
            // assigned last wins. Example: both stored as true, loaded Change then FocusPrice,
            // gives Change=false and FocusPrice=true.
            set { SetValue(() => IsFocusPriceAfterWithdraw, value, () =>
            {
                if (value)
                    IsChangeFocusAfterWithdraw = false;
            }); }
        }


        /// <summary>
        /// 切换面板，焦点自动到价格栏
        /// </summary>
        public Boolean IsFocusPriceOnSwitchPanel
        {
            get { return GetValue(() => IsFocusPriceOnSwitchPanel); }
            set { SetValue(() => IsFocusPriceOnSwitchPanel, value); }
        }


        /// <summary>
        /// VK_CANCEL="换买入面板快捷键"
        /// </summary>
        public IShortcut FocusBuyPanelShortcut
        {
            // Each shortcut property is filled from ShortcutService by name in LoadConfig, or from
            // an import file through SafeToConfigValue. Export calls ChangeToConfigItem on every
            // one of them.
            get { return GetValue(() => FocusBuyPanelShortcut); }
            set { SetValue(() => FocusBuyPanelShortcut, value); }
        }

        /// <summary>
        /// VK_CONTROL+VK_CANCEL="换卖出面板快捷键"
        /// </summary>
        public IShortcut FocusSellPanelShortcut
        {
            get { return GetValue(() => FocusSellPanelShortcut); }
            set { SetValue(() => FocusSellPanelShortcut, value); }
        }

        /// <summary>
        /// VK_MENU+VK_A="买入委托快捷键"
        /// </summary>
        public IShortcut BuyEntrustShortcut
        {
            get { return GetValue(() => BuyEntrustShortcut); }
            set { SetValue(() => BuyEntrustShortcut, value); }
        }

        /// <summary>
        /// VK_MENU+VK_D="卖出委托快捷键"
        /// </summary>
        public IShortcut SellEntrustShortcut
        {
            get { return GetValue(() => SellEntrustShortcut); }
            set { SetValue(() => SellEntrustShortcut, value); }
        }

        /// <summary>
        /// VK_MENU+VK_Z="撤1次快捷键"
        /// </summary>
        public IShortcut WithdrawLastShortcut
        {
            get { return GetValue(() => WithdrawLastShortcut); }
            set { SetValue(() => WithdrawLastShortcut, value); }
        }

        /// <summary>
        /// VK_MENU+VK_Q="撤个股快捷键"
        /// </summary>
        public IShortcut WithdrawCodeShortcut
        {
            get { return GetValue(() => WithdrawCodeShortcut); }
            set { SetValue(() => WithdrawCodeShortcut, value); }
        }

        /// <summary>
        /// VK_MENU+VK_W="撤最后-单快捷键"
        /// </summary>
        public IShortcut WithdrawAllShortcut
        {
            get { return GetValue(() => WithdrawAllShortcut); }
            set { SetValue(() => WithdrawAllShortcut, value); }
        }

        /// <summary>
        /// VK_MENU+VK_S="撤选中快捷键"
        /// </summary>
        public IShortcut WithdrawCheckedShortcut
        {
            get { return GetValue(() => WithdrawCheckedShortcut); }
            set { SetValue(() => WithdrawCheckedShortcut, value); }
        }

        /// <summary>
        /// VK_MENU+VK_X="撤买快捷键"
        /// </summary>
        public IShortcut WithdrawBuyShortcut
        {
            get { return GetValue(() => WithdrawBuyShortcut); }
            set { SetValue(() => WithdrawBuyShortcut, value); }
        }


        /// <summary>
        /// VK_MENU+VK_C="撤卖快捷键"
        /// </summary>
        public IShortcut WithdrawSellShortcut
        {
            get { return GetValue(() => WithdrawSellShortcut); }
            set { SetValue(() => WithdrawSellShortcut, value); }
        }


        /// <summary>
        /// VK_MENU+N="焦点委托当日委托快捷键"
        /// </summary>
        public IShortcut FocusEntrustGridShortcut
        {
            get { return GetValue(() => FocusEntrustGridShortcut); }
            set { SetValue(() => FocusEntrustGridShortcut, value); }
        }


        /// <summary>
        /// VK_MENU+V ="焦点资金股份查询快捷键"
        /// </summary>
        public IShortcut FocusCapitalGridShortcut
        {
            get { return GetValue(() => FocusCapitalGridShortcut); }
            set { SetValue(() => FocusCapitalGridShortcut, value); }
        }


        /// <summary>
        /// VK_MENU+C ="焦点持仓查询快捷键"
        /// </summary>
        public IShortcut FocusPositionGridShortcut
        {
            get { return GetValue(() => FocusPositionGridShortcut); }
            set { SetValue(() => FocusPositionGridShortcut, value); }
        }

        /// <summary>
        /// VK_MENU+Space ="刷新行情快捷键"
        /// </summary>
        public IShortcut RefreshPriceShortcut
        {
            get { return GetValue(() => RefreshPriceShortcut); }
            set { SetValue(() => RefreshPriceShortcut, value); }
        }

        /// <summary>
        /// VK_E ="显示设置快捷键"
        /// </summary>
        public IShortcut ShowSettingShortcut
        {
            get { return GetValue(() => ShowSettingShortcut); }
            set { SetValue(() => ShowSettingShortcut, value); }
        }


        /// <summary>
        /// The option lists are built before LoadConfig assigns the selected values, so a selector
        /// bound to these lists already has its items when the stored selection arrives.
        /// </summary>
        public override void OnOpened()
        {
            // 价格模式
            this.BuildHandicaps();
            this.BuildQuickEntrustPriceSelectModes();

            this.LoadConfig();
        }

      
         #region ICommand

        /// <summary>
        /// 导入配置
        /// </summary>
        public ICommand ExportInCommand
        {
            get
            {
                // Each read of the property returns a new DelegateCommand. The command holds no
                // state between runs.
                return new DelegateCommand(() =>
                {
                    var filePicker = new OpenFileDialog();
                    filePicker.Filter = "xml(*.xml)|*.xml";
                    // ShowDialog returns a nullable bool, and only an explicit true, meaning a
                    // file was chosen, continues the import.
                    if (filePicker.ShowDialog() == true)
                    {
                       
                        var file = filePicker.FileName;
                        if (!File.Exists(file))
                        {
                            MessageBox.Error(string.Format("加载配置文件{0}失败！", file), "确认");
                        }
                        // 加载配置文件
                        try
                        {
                            //文档对象
                            XmlDocument document = new XmlDocument();
                            // With no resolver, Load does not fetch external DTDs or entities
                            // referenced by the chosen file.
                            document.XmlResolver = null;
                            document.Load(file);
                            XmlSerializer serializer = new XmlSerializer(typeof(Config));
                            // The loaded document's InnerXml is re-encoded as UTF-8 bytes so that
                            // XmlSerializer can read it from a stream.
                            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(document.InnerXml)))
                            {
                                // The "as" cast gives null if the result is not a Config. The
                                // following ToConfigValue calls then throw, and the catch below
                                // handles it.
                                Config config = serializer.Deserialize(ms) as Config;

                                // Values go straight into the bound properties, so the dialog
                                // shows them at once, and setter side effects such as the withdraw
                                // focus exclusion run here too.
                                IsBuyAll = ToConfigValue<Boolean>(config, "QuickEntrustBuyUnable");

                                // 一键委托金额
                                QuickEntrustFixedMoney = ToConfigValue<Double>(config, "QuickEntrustFixedMoney");

                                // 一键委托买入手数
                                QuickEntrustFixedAmountBuy = ToConfigValue<Int32>(config, "QuickEntrustFixedAmountBuy");

                                // 一键委托卖出手数
                                 QuickEntrustFixedAmountSell = ToConfigValue<Int32>(config, "QuickEntrustFixedAmountSell");

                                // 委托买入价格设置
                                QuickEntrustBuyPrice = ToConfigValue<Handicap>(config, "QuickEntrustBuyPrice");

                                // 委托卖出价格设置
                                QuickEntrustSellPrice = ToConfigValue<Handicap>(config, "QuickEntrustSellPrice");

                                QuickEntrustPriceSelectMode =
                                    ToConfigValue<String>(config, "QuickEntrustPriceSelectMode");

                                // A missing or empty mode falls back to "0", the first entry built
                                // by BuildQuickEntrustPriceSelectModes. This is also what happens
                                // when ToConfigValue returns null for an absent key.
                                if (string.IsNullOrEmpty(QuickEntrustPriceSelectMode))
                                {
                                    QuickEntrustPriceSelectMode = "0";
                                }
                                // 改单减仓最大量
                                QuantityDeclineMaxAmount = ToConfigValue<Int32>(config, "QuantityDeclineMaxAmount");

                                // 按nn分钟自动刷新价格
                                 IsAutoFillPrice = ToConfigValue<Boolean>(config, "IsAutoFillPrice");

                                 IsAutoRefreshPrice = ToConfigValue<Boolean>(config, "IsAutoRefreshPrice");

                                // 券商股票委托时，价格不栏委托
                                 IsCanStockEntrust = ToConfigValue<Boolean>(config, "IsCanStockEntrust");

                                // 买卖价位后自动委托
                                 IsAutoEntrustAfterPrice = ToConfigValue<Boolean>(config, "IsAutoEntrustAfterPrice");

                                // 买入最高价按钮
                                 EnableBuyRadio = ToConfigValue<Double>(config, "EnableBuyRadio");

                                // 买入最大可买数量只显示 100或10的整数倍
                                 IsCheckedEnableBuyAmount = ToConfigValue<Boolean>(config, "IsCheckedEnableBuyAmount");

                                 IsAutoPanelFocus = ToConfigValue<Boolean>(config, "IsAutoPanelFocus");

                                 // Same order as LoadConfig. If the file has both focus flags
                                 // true, the later IsFocusPriceAfterWithdraw assignment clears
                                 // IsChangeFocusAfterWithdraw.
                                 IsChangeFocusAfterWithdraw =
                                    ToConfigValue<Boolean>(config, "IsChangeFocusAfterWithdraw");

                                 IsFocusPriceAfterWithdraw = ToConfigValue<Boolean>(config, "IsFocusPriceAfterWithdraw");

                                 IsFocusPriceOnSwitchPanel = ToConfigValue<Boolean>(config, "IsFocusPriceOnSwitchPanel");


                                // SafeToConfigValue always searches the file's "Shortcuts"
                                // section. The third argument only sets the Type of the resulting
                                // shortcut. Panel, buy/sell, refresh and setting shortcuts get
                                // "TradeShortcuts", and the withdraw and grid shortcuts get
                                // "Shortcuts".
                                FocusBuyPanelShortcut = SafeToConfigValue(config, "FocusBuyPanel", "TradeShortcuts");
                                FocusSellPanelShortcut = SafeToConfigValue(config, "FocusSellPanel", "TradeShortcuts");
                              

                                BuyEntrustShortcut = SafeToConfigValue(config, "QuickEntrustBuy", "TradeShortcuts");
                                SellEntrustShortcut = SafeToConfigValue(config, "QuickEntrustSell", "TradeShortcuts");
                              
                                WithdrawAllShortcut = SafeToConfigValue(config, "WithdrawAll", "Shortcuts");
                                WithdrawCheckedShortcut = SafeToConfigValue(config, "WithdrawChecked", "Shortcuts");
                                WithdrawBuyShortcut = SafeToConfigValue(config, "WithdrawBuy", "Shortcuts");
                                WithdrawSellShortcut = SafeToConfigValue(config, "WithdrawSell", "Shortcuts");
                                WithdrawLastShortcut = SafeToConfigValue(config, "WithdrawLast", "Shortcuts");
                                WithdrawCodeShortcut = SafeToConfigValue(config, "WithdrawCode", "Shortcuts");

                                FocusEntrustGridShortcut = SafeToConfigValue(config, "FocusEntrustGrid", "Shortcuts");
                                FocusPositionGridShortcut = SafeToConfigValue(config, "FocusPositionGrid", "Shortcuts");
                                FocusCapitalGridShortcut = SafeToConfigValue(config, "FocusCapitalGrid", "Shortcuts");
                             

                                RefreshPriceShortcut = SafeToConfigValue(config, "RefreshPrice", "TradeShortcuts");
                                ShowSettingShortcut = SafeToConfigValue(config, "ShowSetting", "TradeShortcuts");

                               

                                // Shown only after every assignment above has finished without
                                // throwing.
                                MessageBox.Success("导入配置成功", "确认");
                            }
                        }
                        catch
                        {
                            // Any exception from loading, deserializing or assigning ends up here
                            // with the same message. Properties assigned before the failure keep
                            // their new values.
                            MessageBox.Error(string.Format("加载配置文件{0}失败！", file), "确认");
                        }

                    }
                });
            }
        }

        /// <summary>
        /// 导出配置
        /// </summary>
        public ICommand ExportOutCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Suggests a default file name with an .xml extension. Only a confirmed dialog
                    // leads to building and saving the Config.
                    var folder = new SaveFileDialog();
                    folder.FileName = "快速委托默认设置";
                    folder.DefaultExt = ".xml";
                    folder.Filter = "xml(*.xml)|*.xml";
                    if (folder.ShowDialog() == true)
                    {

                        var path = folder.FileName;
                        // A fresh Config is built for each export, so the file holds only the
                        // items set below plus the shortcut section.
                        Config config = new Config();
                        // 一键委托买入不可用，点击买入价格按钮
                        config.SetItem("QuickEntrustBuyUnable", this.IsBuyAll);

                        // 一键委托金额
                        config.SetItem("QuickEntrustFixedMoney", this.QuickEntrustFixedMoney.ToString());
                        config.SetItem("QuickEntrustFixedMoney", this.QuickEntrustFixedMoney.ToString());

                        // 一键委托买入手数
                        config.SetItem("QuickEntrustFixedAmountBuy", this.QuickEntrustFixedAmountBuy);

                        // 一键委托卖出手数
                        config.SetItem("QuickEntrustFixedAmountSell", this.QuickEntrustFixedAmountSell);

                        // 委托买入价格设置
                        config.SetItem("QuickEntrustBuyPrice", this.QuickEntrustBuyPrice);

                        // 委托卖出价格设置
                        config.SetItem("QuickEntrustSellPrice", this.QuickEntrustSellPrice);

                        // 价格模式
                        config.SetItem("QuickEntrustPriceSelectMode", this.QuickEntrustPriceSelectMode);

                        // 改单减仓最大量
                        config.SetItem("QuantityDeclineMaxAmount", this.QuantityDeclineMaxAmount);

                        // 按nn分钟自动刷新价格
                        config.SetItem("IsAutoFillPrice", this.IsAutoFillPrice);
                        config.SetItem("IsAutoRefreshPrice", this.IsAutoRefreshPrice);

                        // 券商股票委托时，价格不栏委托
                        config.SetItem("IsCanStockEntrust", this.IsCanStockEntrust);

                        // 买卖价位后自动委托
                        config.SetItem("IsAutoEntrustAfterPrice", this.IsAutoEntrustAfterPrice);

                        // 买入最高价按钮
                        config.SetItem("EnableBuyRadio", this.EnableBuyRadio);

                        // 买入最大可买数量只显示 100或10的整数倍
                        config.SetItem("IsCheckedEnableBuyAmount", this.IsCheckedEnableBuyAmount);

                        config.SetItem("IsAutoPanelFocus", this.IsAutoPanelFocus);
                        config.SetItem("IsChangeFocusAfterWithdraw", this.IsChangeFocusAfterWithdraw);
                        config.SetItem("IsFocusPriceAfterWithdraw", this.IsFocusPriceAfterWithdraw);
                        config.SetItem("IsFocusPriceOnSwitchPanel", this.IsFocusPriceOnSwitchPanel);



                        // Every shortcut is appended to the single "Shortcuts" section, whatever
                        // its Type. That is the one section SafeToConfigValue searches on import.
                        var shortcuts = config["Shortcuts"];
                        shortcuts.Items.Add(this.FocusBuyPanelShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.FocusSellPanelShortcut.ChangeToConfigItem());
                      
                        shortcuts.Items.Add(this.BuyEntrustShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.SellEntrustShortcut.ChangeToConfigItem());
                       
                        shortcuts.Items.Add(this.WithdrawAllShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.WithdrawCheckedShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.WithdrawBuyShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.WithdrawSellShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.WithdrawLastShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.WithdrawCodeShortcut.ChangeToConfigItem());

                        shortcuts.Items.Add(this.FocusEntrustGridShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.FocusPositionGridShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.FocusCapitalGridShortcut.ChangeToConfigItem());
                      

                        shortcuts.Items.Add(this.RefreshPriceShortcut.ChangeToConfigItem());
                        shortcuts.Items.Add(this.ShowSettingShortcut.ChangeToConfigItem());

                        
                        // 导出
                        try
                        {
                            // Only the write is inside the try. A failure shows the exception
                            // message and leaves the dialog open.
                            config.Save(path);

                            

                            MessageBox.Success("导出配置成功！", "确认");
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Error("导出配置配置失败，错误原因：" + ex.Message, "确认");

                        }



                    }
                });
            }

        }


        /// <summary>
        /// 确认
        /// </summary>
        public ICommand SaveCommand => new DelegateCommand(() =>
        {

            // SaveConfig runs before the message and TryClose(true). If it throws, the exception
            // propagates, so neither the success message nor the close happens.
            this.SaveConfig();

            MessageBox.Success("保存配置成功", "确认");

            this.TryClose(true);

        });

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(() => TryClose(false));


        #endregion

        #region Private void

        /// <summary>
        /// 创建买入价位
        /// </summary>
        private void BuildHandicaps()
        {
            // The entries are anonymous objects, so the list is typed as object. Each exposes Key,
            // a Handicap value, and Name for display. The None entry uses fixed text, and every
            // other entry uses the enum value's GetDescription. List order is the order offered to
            // the user.
            this.Handicaps = new ObservableCollection<object>()
            {
                 new { Key = Handicap.None,Name = "无"},
                 new { Key = Handicap.BidPrice1,Name = Handicap.BidPrice1.GetDescription()},
                 new { Key = Handicap.LastPrice,Name = Handicap.LastPrice.GetDescription()},
                 new { Key = Handicap.UpPrice,Name = Handicap.UpPrice.GetDescription()},
                 new { Key = Handicap.DownPrice,Name = Handicap.DownPrice.GetDescription()},

                 new { Key = Handicap.OfferPrice1,Name =  Handicap.OfferPrice1.GetDescription()},
                 new { Key = Handicap.OfferPrice2,Name =  Handicap.OfferPrice2.GetDescription()},
                 new { Key = Handicap.OfferPrice3,Name =  Handicap.OfferPrice3.GetDescription()},
                 new { Key = Handicap.OfferPrice4,Name =  Handicap.OfferPrice4.GetDescription()},
                 new { Key = Handicap.OfferPrice5,Name =  Handicap.OfferPrice5.GetDescription()},
                 new { Key = Handicap.BidPrice2, Name =  Handicap.BidPrice2.GetDescription()},
                 new { Key = Handicap.BidPrice3, Name =  Handicap.BidPrice3.GetDescription()},
                 new { Key = Handicap.SELLPRICE1UP, Name =  Handicap.SELLPRICE1UP.GetDescription()},
                 new { Key = Handicap.SELLPRICE1DOWN, Name = Handicap.SELLPRICE1DOWN.GetDescription()},

            };
        }


       
        private void BuildQuickEntrustPriceSelectModes()
        {
            // Keys are strings matching what QuickEntrustPriceSelectMode stores. Import falls back
            // to "0" when no mode is found.
            this.QuickEntrustPriceSelectModes = new ObservableCollection<ConfigItem>()
            {
                new ConfigItem(){Key = "0",Name = "跳过停牌、涨跌停不委托"},
                new ConfigItem(){Key = "1",Name =  "涨跌停可委托"},
                new ConfigItem(){Key = "2",Name =  "自动调整"}
            };

        }


        /// <summary>
        /// 加载配置
        /// </summary>
        private void LoadConfig()
        {
            // 买入全仓可卖按钮
            this.IsBuyAll = SettingService.Read<Boolean>("QuickEntrustBuyUnable");

            // 一键委托金额
            this.QuickEntrustFixedMoney = SettingService.Read<Double>("QuickEntrustFixedMoney");

            // 一键委托买入手数
            this.QuickEntrustFixedAmountBuy = SettingService.Read<Int32>("QuickEntrustFixedAmountBuy");

            // 一键委托卖出手数
            this.QuickEntrustFixedAmountSell = SettingService.Read<Int32>("QuickEntrustFixedAmountSell");

            // 委托买入价格设置
            this.QuickEntrustBuyPrice = SettingService.Read<Handicap>("QuickEntrustBuyPrice");

            // 委托卖出价格设置
            this.QuickEntrustSellPrice = SettingService.Read<Handicap>("QuickEntrustSellPrice");

            // Read and saved under the key the quick order reads the mode by (QuickEntrustViewModel.GetSelectMode).
            this.QuickEntrustPriceSelectMode = SettingService.Read<String>(QuickEntrustViewModel.StringTable.Get(93930));

            // 改单减仓最大量
            this.QuantityDeclineMaxAmount = SettingService.Read<Int32>("QuantityDeclineMaxAmount");

            // 按nn分钟自动刷新价格
            this.IsAutoFillPrice = SettingService.Read<Boolean>("IsAutoFillPrice");
            // Uses its own key, and the same key is used by SaveConfig, import and export.
            this.IsAutoRefreshPrice = SettingService.Read<Boolean>("IsAutoRefreshPrice");

            // 券商股票委托时，价格不栏委托
            this.IsCanStockEntrust = SettingService.Read<Boolean>("IsCanStockEntrust");

            // 买卖价位后自动委托
            this.IsAutoEntrustAfterPrice = SettingService.Read<Boolean>("IsAutoEntrustAfterPrice");

            // 买入最高价按钮
            this.EnableBuyRadio = SettingService.Read<Double>("EnableBuyRadio");

            // 买入最大可买数量只显示 100或10的整数倍
            this.IsCheckedEnableBuyAmount = SettingService.Read<Boolean>("IsCheckedEnableBuyAmount");

            // Assignment order matters because of the mutual exclusion in the setters. If both
            // flags were stored true, reading IsFocusPriceAfterWithdraw second leaves only it on.
            this.IsChangeFocusAfterWithdraw = SettingService.Read<Boolean>("IsChangeFocusAfterWithdraw");
            this.IsAutoPanelFocus = SettingService.Read<Boolean>("IsAutoPanelFocus");
            this.IsFocusPriceAfterWithdraw = SettingService.Read<Boolean>("IsFocusPriceAfterWithdraw");
            this.IsFocusPriceOnSwitchPanel = SettingService.Read<Boolean>("IsFocusPriceOnSwitchPanel");


            // Shortcut names read here are the same Key values that SafeToConfigValue looks up in
            // an import file and that export writes out.
            this.FocusBuyPanelShortcut = ShortcutService.ShortcutRead("FocusBuyPanel");
            this.FocusSellPanelShortcut = ShortcutService.ShortcutRead("FocusSellPanel");
           
            this.BuyEntrustShortcut = ShortcutService.ShortcutRead("QuickEntrustBuy");
            this.SellEntrustShortcut = ShortcutService.ShortcutRead("QuickEntrustSell");
           
            this.WithdrawAllShortcut = ShortcutService.ShortcutRead("WithdrawAll");
            this.WithdrawCheckedShortcut = ShortcutService.ShortcutRead("WithdrawChecked");
            this.WithdrawBuyShortcut = ShortcutService.ShortcutRead("WithdrawBuy");
            this.WithdrawSellShortcut = ShortcutService.ShortcutRead("WithdrawSell");
            this.WithdrawLastShortcut = ShortcutService.ShortcutRead("WithdrawLast");
            this.WithdrawCodeShortcut = ShortcutService.ShortcutRead("WithdrawCode");

            this.FocusEntrustGridShortcut = ShortcutService.ShortcutRead("FocusEntrustGrid");
            this.FocusPositionGridShortcut = ShortcutService.ShortcutRead("FocusPositionGrid");
            this.FocusCapitalGridShortcut =ShortcutService.ShortcutRead("FocusCapitalGrid");
        

            this.RefreshPriceShortcut = ShortcutService.ShortcutRead("RefreshPrice");
            this.ShowSettingShortcut = ShortcutService.ShortcutRead("ShowSetting");

        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            // 买入全仓可卖按钮
            SettingService.Save("QuickEntrustBuyUnable", this.IsBuyAll);

            // 一键委托金额
            SettingService.Save("QuickEntrustFixedMoney", this.QuickEntrustFixedMoney.ToString());

            // 一键委托买入手数
            SettingService.Save("QuickEntrustFixedAmountBuy", this.QuickEntrustFixedAmountBuy);

            // 一键委托卖出手数
            SettingService.Save("QuickEntrustFixedAmountSell", this.QuickEntrustFixedAmountSell);

            // 委托买入价格设置
            SettingService.Save("QuickEntrustBuyPrice", this.QuickEntrustBuyPrice);

            // 委托卖出价格设置
            SettingService.Save("QuickEntrustSellPrice", this.QuickEntrustSellPrice);

            // Uses the same StringTable key as LoadConfig, so the saved mode is found again on the
            // next open.
            SettingService.Save(QuickEntrustViewModel.StringTable.Get(93930), this.QuickEntrustPriceSelectMode);


            // 改单减仓最大量
            SettingService.Save("QuantityDeclineMaxAmount", this.QuantityDeclineMaxAmount);

            // 按nn分钟自动刷新价格
            SettingService.Save("IsAutoFillPrice", this.IsAutoFillPrice);
            // Saved under its own key, the same one LoadConfig reads.
            SettingService.Save("IsAutoRefreshPrice", this.IsAutoRefreshPrice);

            // 券商股票委托时，价格不栏委托
            SettingService.Save("IsCanStockEntrust", this.IsCanStockEntrust);

            // 买卖价位后自动委托
            SettingService.Save("IsAutoEntrustAfterPrice", this.IsAutoEntrustAfterPrice);

            // 买入最高价按钮
            SettingService.Save("EnableBuyRadio", this.EnableBuyRadio);

            // 买入最大可买数量只显示 100或10的整数倍
            SettingService.Save("IsCheckedEnableBuyAmount", this.IsCheckedEnableBuyAmount);

            // Both withdraw focus flags are written as they stand. The setters already keep at
            // most one of them true.
            SettingService.Save("IsChangeFocusAfterWithdraw", this.IsChangeFocusAfterWithdraw);
            SettingService.Save("IsAutoPanelFocus", this.IsAutoPanelFocus);
            SettingService.Save("IsFocusPriceAfterWithdraw", this.IsFocusPriceAfterWithdraw);
            SettingService.Save("IsFocusPriceOnSwitchPanel", this.IsFocusPriceOnSwitchPanel);

            // Both shortcut sections are saved with null as the second argument. Neither call
            // receives the shortcut properties of this view model as arguments.
            ShortcutService.ShortcutsSave("Shortcuts", null);
            ShortcutService.ShortcutsSave("TradeShortcuts", null);
        }

        /// <summary>
        /// 转换类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="config"></param>
        /// <param name="configKey"></param>
        /// <returns></returns>
        private T ToConfigValue<T>(Config config, string configKey)
        {
            // A key absent from the file yields default(T): 0 for numbers, false for Boolean, and
            // null for String.
            var item = config.GetItem(configKey);
            if (item == null)
            {
                return default(T);
            }

            // 类型转换 ，当转换失败时返回默认值
            return item.Value.CastTo(default(T));
        }

        /// <summary>
        /// Builds a Shortcut from the import file's "Shortcuts" section by key. The type argument
        /// defaults to "TradeShortcuts" and only sets the Type.
        /// </summary>
        private IShortcut SafeToConfigValue(Config config, string path, string type = "TradeShortcuts")
        {

            // Returned as an empty Shortcut when the file has no entry with this key.
            IShortcut entity = new Shortcut();

            // Find returns the first item whose Key equals path, or null when there is none. Any
            // duplicates later in the section are ignored.
            var configShortcut = config["Shortcuts"].Items.Find(i => i.Key == path);

            if (configShortcut != null)
            {
                // Copies Key and Value from the file entry and stamps it with the Type chosen by
                // the caller.
                entity = new Shortcut()
                {
                    Key = configShortcut.Key,
                    Value = configShortcut.Value,
                    Type = type
                };

            }

            // ShortcutCheck is called both for a shortcut found in the file and for the empty
            // fallback before the result is returned.
            ShortcutService.ShortcutCheck(entity);

            return entity;
        }
        #endregion
    }
}
