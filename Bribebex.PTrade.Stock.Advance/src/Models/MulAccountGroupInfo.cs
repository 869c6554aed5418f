/*
 * A bindable named group of accounts, with a remark, account and login counts, and the accounts
 * themselves. AccountCount is kept in step with the account collection when a collection is
 * assigned.
 */
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class MulAccountGroupInfo : WPF.Core.BindableBase
    {
        public string GroupName { get { return GetValue(() => GroupName); } set { SetValue(() => GroupName, value); } }

        public string Remark { get { return GetValue(() => Remark); } set { SetValue(() => Remark, value); } }

        public int AccountCount { get { return GetValue(() => AccountCount); } set { SetValue(() => AccountCount, value); } }

        public int LoginCount { get { return GetValue(() => LoginCount); } set { SetValue(() => LoginCount, value); } }

        /// <summary>
        /// The callback given to SetValue copies the new collection's Count into AccountCount.
        /// Adding to or removing from the current collection does not run it, so AccountCount stays
        /// unchanged until a new collection is assigned.
        /// </summary>
        public ObservableCollection<MulAccountInfo> AccountInfos { get { return GetValue(() => AccountInfos); } set { SetValue(() => AccountInfos, value, () => { AccountCount = AccountInfos.Count; }); } }

        public MulAccountGroupInfo()
        {
            // Starting with an empty collection means AccountInfos is not null after construction.
            AccountInfos = new ObservableCollection<MulAccountInfo>();
        }
    }
}
