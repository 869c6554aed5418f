/*
 * Backs the dialog for entering or editing one bond investor agency entry. The constructor fills
 * the investor-type choices and selects the first, the view binds the text fields, and Ok or
 * Cancel records the outcome in DialogResult and closes. The caller shows it with ShowDialog and
 * copies the fields out only when DialogResult is true. ExchangeType is not set by this dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    public class AddAgencyInfoViewModel : Core.Plugin
    {
        public Dictionary<string, string> BondInvestorTypeDic { get { return GetValue(() => BondInvestorTypeDic); } set { SetValue(() => BondInvestorTypeDic, value); } }

        /// <summary>
        /// 债券投资者账号
        /// </summary>
        public String BondInvestorId { get { return GetValue(() => BondInvestorId); } set { SetValue(() => BondInvestorId, value); } }
        public String BondInvestorType { get { return GetValue(() => BondInvestorType); } set { SetValue(() => BondInvestorType, value); } }
        public String BondInvestorName { get { return GetValue(() => BondInvestorName); } set { SetValue(() => BondInvestorName, value); } }
        /// <summary>
        /// 代码()
        /// </summary>
        public String AgencyNo { get { return GetValue(() => AgencyNo); } set { SetValue(() => AgencyNo, value); } }
        /// <summary>
        /// 代理机构名称
        /// </summary>
        public String AgencyName { get { return GetValue(() => AgencyName); } set { SetValue(() => AgencyName, value); } }

        /// <summary>
        /// 交易所类型(1-上交所;2-深交所)
        /// </summary>
        public String ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }

        /// <summary>
        /// Stays null until Ok or Cancel runs, so a dialog closed any other way reads as neither
        /// confirmed nor cancelled.
        /// </summary>
        public bool? DialogResult { get { return GetValue(() => DialogResult); } set { SetValue(() => DialogResult, value); } }

        public AddAgencyInfoViewModel()
        {
            BondInvestorTypeDic = new Dictionary<string, string>();

            Init();
        }
              

        /// <summary>
        /// Each get returns a new command bound to Ok.
        /// </summary>
        public DelegateCommand OkCommand { get { return new DelegateCommand(Ok); } }

        public DelegateCommand CancelCommand { get { return new DelegateCommand(Cancel); } }


        private void Init()
        {
            BondInvestorTypeDic.Add("1", "对手方");
            BondInvestorTypeDic.Add("2", "票面");
            BondInvestorTypeDic.Add("3", "交割");
            BondInvestorTypeDic.Add("4", "家属");

            // Preselects the first enumerated key, which is "1" as filled above. A caller that
            // assigns BondInvestorType after construction replaces this choice.
            this.BondInvestorType = this.BondInvestorTypeDic.First().Key;
        }

        private void Ok()
        {
            this.DialogResult = true;
            this.TryClose();
        }

        private void Cancel()
        {
            this.DialogResult = false;
            this.TryClose();
        }
    }
}
