/*
 * Makes one asset entry the default for the securities user, then copies its account code and
 * asset number to the current-user config and to each credit, futures or option user that exists.
 * The command reads _global, which OnOpened sets, so OnOpened must run before the command
 * executes.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("AssetManageViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetManageViewModel : ConfigPlugin
    {
        Global _global;
        
        
        public override void OnOpened()
        {
            // The direct cast throws InvalidCastException if the registered IGlobal is not a
            // Global.
            _global = (Global)IoC.Get<IGlobal>();            
        }

        public ICommand SetDefaultCommand
        {
            // Each read of this property builds a new DelegateCommand. A null argument does
            // nothing.
            get { return new DelegateCommand<AmAssetQryResponse>(a =>
            {
                if (a!=null)
                {
                    // All flags are cleared first so that only the matching entry ends up marked
                    // as default.
                    foreach (var item in SecuUser.TradeData.AmAssetInfos)
                    {
                        item.IsDefault = false;
                    }
                    // First throws InvalidOperationException if the list has no entry with the
                    // same account code and asset number.
                    var asset = SecuUser.TradeData.AmAssetInfos.First(a1 => a1.AccountCode == a.AccountCode && a1.AssetNo == a.AssetNo);
                    asset.IsDefault = true;

                    SecuUser.AccountCode = a.AccountCode;
                    SecuUser.AssetNo = a.AssetNo;

                    // FirstOrDefault leaves CapitalInfo null when no capital row matches the pair.
                    SecuUser.TradeData.CapitalInfo = SecuUser.TradeData.CapitalInfos.FirstOrDefault(c => c.AccountCode == a.AccountCode && c.AssetNo == a.AssetNo);

                    // Storing the pair as attributes on the current-user config item lets the
                    // choice be read back as the stored default.
                    var currentUserItem = _global.UserConfig["CurrentUser"];
                    currentUserItem.SetAttribute("default_account", a.AccountCode);
                    currentUserItem.SetAttribute("default_asset", a.AssetNo);

                    if (CreUser != null)
                    {
                        CreUser.AccountCode = a.AccountCode;
                        CreUser.AssetNo = a.AssetNo;
                    }

                    if (FutuUser != null)
                    {
                        FutuUser.AccountCode = a.AccountCode;
                        FutuUser.AssetNo = a.AssetNo;
                        // Only the futures user triggers a balance refresh, keyed by its
                        // FundAccount.
                        EventAggregator.GetEvent<PubSubEvent<BalanceUpdateMessage>>().Publish(
                        new BalanceUpdateMessage { FundAccount = FutuUser.FundAccount });
                    }

                    if (OptionUser != null)
                    {
                        OptionUser.AccountCode = a.AccountCode;
                        OptionUser.AssetNo = a.AssetNo;
                        // CurrentAsset becomes null if the option user has no asset matching the
                        // pair.
                        OptionUser.TradeData.CurrentAsset = OptionUser.TradeData.Asset.FirstOrDefault(c => c.AccountCode == a.AccountCode && c.AssetNo == a.AssetNo);
                    }
                }

             }); }
        }
    }
    
}
