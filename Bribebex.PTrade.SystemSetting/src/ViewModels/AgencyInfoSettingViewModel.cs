/*
 * Manages the per-account list of bond investor agency entries on a settings page. OnOpened loads
 * the list from a user JSON file named after the fund account. Add and Alter collect values
 * through the AddAgencyInfoViewModel dialog, Delete removes the selected row, and SaveConfig
 * writes the list back and then announces the change. BondInvestorInfo is the selected row that
 * Delete and Alter act on, and edits stay in memory until SaveConfig runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("AgencyInfoSettingViewModel", typeof(IConfigPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class AgencyInfoSettingViewModel : ConfigPlugin
    {
        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> BondInvestorInfos { get { return GetValue(() => BondInvestorInfos); } set { SetValue(() => BondInvestorInfos, value); } }

        public ExtuserBondInvestorInfoQryResponse BondInvestorInfo { get { return GetValue(() => BondInvestorInfo); } set { SetValue(() => BondInvestorInfo, value); } }

        public AgencyInfoSettingViewModel()
        {
            BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>();

        }


        public ICommand AddCommand { get { return new DelegateCommand(OnAdd); } }

        public ICommand DeleteCommand { get { return new DelegateCommand(OnDelete); } }

        public ICommand AlterCommand { get { return new DelegateCommand(OnAlter); } }


        public void OnAdd()
        {
            AddAgencyInfoViewModel addAgency = new AddAgencyInfoViewModel();
            this.WindowManager.ShowDialog(addAgency);
            // Only a confirmed dialog adds a row. ExchangeType is always set to "1" here rather
            // than read from the dialog.
            if (addAgency.DialogResult == true)
            {
                ExtuserBondInvestorInfoQryResponse bondInvestorInfo = new ExtuserBondInvestorInfoQryResponse()
                {
                    AgencyName = addAgency.AgencyName,
                    AgencyNo = addAgency.AgencyNo,
                    BondInvestorId = addAgency.BondInvestorId,
                    BondInvestorName = addAgency.BondInvestorName,
                    BondInvestorType = addAgency.BondInvestorType,
                    ExchangeType = "1"
                };
                BondInvestorInfos.Add(bondInvestorInfo);
            }
        }

        public void OnDelete()
        {
            if (BondInvestorInfo == null) { return; }
            BondInvestorInfos.Remove(BondInvestorInfo);
        }

        public void OnAlter()
        {
            // With no selected row there is nothing to edit, so the dialog is not shown.
            if (BondInvestorInfo == null) { return; }
            AddAgencyInfoViewModel addAgency = new AddAgencyInfoViewModel();
            // The row is copied into the dialog after its constructor has run, so the row's type
            // replaces the dialog's default first choice.
            addAgency.BondInvestorType = this.BondInvestorInfo.BondInvestorType;
            addAgency.AgencyName = this.BondInvestorInfo.AgencyName;
            addAgency.AgencyNo = this.BondInvestorInfo.AgencyNo;
            addAgency.BondInvestorId = this.BondInvestorInfo.BondInvestorId;
            addAgency.BondInvestorName = this.BondInvestorInfo.BondInvestorName;
            this.WindowManager.ShowDialog(addAgency);
            if (addAgency.DialogResult == true)
            {
                // The selected object is changed in place, so the entry keeps its position in the
                // list. On cancel it is left as it was.
                this.BondInvestorInfo.BondInvestorType = addAgency.BondInvestorType;
                this.BondInvestorInfo.AgencyName = addAgency.AgencyName;
                this.BondInvestorInfo.AgencyNo = addAgency.AgencyNo;
                this.BondInvestorInfo.BondInvestorId = addAgency.BondInvestorId;
                this.BondInvestorInfo.BondInvestorName = addAgency.BondInvestorName;
            }
        }

        public override void OnOpened()
        {
            Load();
        }

        public override void SaveConfig()
        {
            // The file is written before the message goes out, so any subscriber that reloads it
            // finds the new list.
            Save();
            ConfigChangedMessage message = new ConfigChangedMessage { ConfigName = "AgencyInfoSettingViewModel" };
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ConfigChangedMessage>>().Publish(message);
        }

        private void Load()
        {
            // For fund account 123 the file is BondInvestorInfos_123.json. A null result keeps the
            // empty collection built in the constructor.
            var setting = DataHelper.LoadUserJsonData<ObservableCollection<ExtuserBondInvestorInfoQryResponse>>(string.Format("BondInvestorInfos_{0}.json", SecuUser.FundAccount));
            if (setting != null)
            {
                this.BondInvestorInfos = setting;
            }
        }

        private void Save()
        {
            // Writes to the same per-account file name that Load reads.
            DataHelper.SaveUserJsonData<ObservableCollection<ExtuserBondInvestorInfoQryResponse>>(
                string.Format("BondInvestorInfos_{0}.json", SecuUser.FundAccount), this.BondInvestorInfos);
           
        }
    }
}
