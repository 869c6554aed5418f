using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using DevExpress.Xpf.Editors.Helpers;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    ///     帐号列表管理视图模型
    /// </summary>
    [Export("TradeUnitManageViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TradeUnitManageViewModel : ConfigPlugin
    {
        /// <summary>
        /// 当前选中的交易单元
        /// </summary>
        public AmAssetQryResponse CurrAmAsset
        {
            get { return GetValue(() => CurrAmAsset); }
            set { SetValue(() => CurrAmAsset, value); }
        }

        /// <summary>
        ///     证券交易及交易单元证券账户集合
        /// </summary>
        public ObservableCollection<AmAssetQryResponse> AmAssetInfos
        {
            get { return GetValue(() => AmAssetInfos); }
            set { SetValue(() => AmAssetInfos, value); }
        }
        /// <summary>
        ///     添加指令
        /// </summary>
        public ICommand AddCommand
        {
            get { return new DelegateCommand(OnAdd); }
        }

        /// <summary>
        ///     删除指令
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(OnDelete); }
        }

        /// <summary>
        ///     添加交易单元
        /// </summary>
        /// <returns></returns>
        public void OnAdd()
        {
            var addViewModel = new TradeUnitAddViewModel();
            // ShowDialog returns a nullable bool, so a dialog closed without a result counts as
            // cancelled.
            if (this.WindowManager.ShowDialog(addViewModel) == true)
            {
                var tradeUnit = addViewModel.TradeUnit;
                var assetProp = addViewModel.AssetProp;
                // Duplicates are found by exact, case-sensitive match on AccountCode across both
                // securities and credit units, so the same code cannot exist under both kinds.
                var assetInfo = AmAssetInfos.FirstOrDefault(s => s.AccountCode == tradeUnit);
                if (assetInfo != null)
                {
                    MessageBox.Error("交易单元", "交易单元名称不能重复！");
                    return;
                }

                assetInfo = new AmAssetQryResponse
                {
                    AssetProp = assetProp,
                    AccountCode = tradeUnit,
                    CapitalAccount= assetProp == '7' ? this.CreUser.FundAccount : this.SecuUser.FundAccount,
                    // The securities trade data restores at its start only the units of this trade day.
                    Date = Bribebex.PBOXFAST.Infrastructure.TradeHelperBase.GetNextOrToday()
                };
                AmAssetInfos.Add(assetInfo);
            }
        }

        /// <summary>
        ///     删除交易单元
        /// </summary>
        /// <returns></returns>
        public void OnDelete()
        {
            // Nothing is selected, so there is nothing to remove.
            if (CurrAmAsset is null)
            {
                return;
            }

            AmAssetInfos.Remove(CurrAmAsset);
        }

        /// <summary>
        ///     读取帐号列表管理配置信息
        /// </summary>
        /// <returns></returns>
        public override void ReadConfig()
        {
            // Copies into a new collection so edits here do not change the user's list until
            // SaveConfig runs.
            AmAssetInfos = new ObservableCollection<AmAssetQryResponse>(SecuUser.TradeData.AmAssetInfos);
            // Credit units follow the securities units in the combined list.
            CreUser.TradeData.AmAssetInfos.ForEach(a => AmAssetInfos.Add(a));
        }

        /// <summary>
        ///     保存帐号列表管理配置信息
        /// </summary>
        /// <returns></returns>
        public override void SaveConfig()
        {
            // Units are split back by their flag; a unit whose flag is neither '0' nor '7' goes to
            // neither account.
            SecuUser.TradeData.AmAssetInfos = new ObservableCollection<AmAssetQryResponse>(AmAssetInfos.Where(e=>e.AssetProp=='0'));
            CreUser.TradeData.AmAssetInfos = new ObservableCollection<AmAssetQryResponse>(AmAssetInfos.Where(e => e.AssetProp == '7'));
            // Each account's units are stored in the file its trade data loads them from at the next
            // start (001 SecuTradeData.InitAmAssetInfos, CreTradeData.InitAmAssetInfos).
            DataHelper.SaveUserJsonData($"{SecuUser.FundAccount}\\AmAssetInfos.json", SecuUser.TradeData.AmAssetInfos);
            DataHelper.SaveUserJsonData($"Margin_{CreUser.FundAccount}.json", CreUser.TradeData.AmAssetInfos);
        }

    }
}
