/*
 * Shows a list of agreements and tracks which ones the user has viewed. IsReady turns true once
 * every listed agreement has been selected at least once. UpdateParam either rebuilds
 * AgreementInfos from a query response list or sets ShowDateTime from a bool. Each selection
 * passes through AddReadProtocol, which records the agreement's FileNum.
 */
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    /// <summary>
    /// 协议确认授权界面
    /// </summary>
    [Export("AgreementCheckViewModel", typeof(Plugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AgreementCheckViewModel : Plugin
    {
        /// <summary>
        /// Holds the FileNum of each agreement selected so far, with no repeats. Its count is
        /// compared with AgreementInfos.Count to decide IsReady.
        /// </summary>
        private List<string> checkedAgreementList = new List<string>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public AgreementCheckViewModel()
        {
            AgreementInfos = new ObservableCollection<AgreementInfo>();
            // ConfirmMessage is read from settings once, when the view model is created.
            ConfirmMessage = SettingService.Read<string>("ConfirmMessage");
            // Dates are shown by default until a bool parameter arrives through UpdateParam.
            ShowDateTime = true;
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 协议列表
        /// </summary>
        public ObservableCollection<AgreementInfo> AgreementInfos
        {
            get { return GetValue(() => AgreementInfos); }
            set { SetValue(() => AgreementInfos, value); }
        }

        /// <summary>
        /// 选择的协议
        /// </summary>
        public AgreementInfo SelectedAgreement
        {
            get { return GetValue(() => SelectedAgreement); }
            set
            {
                // AddReadProtocol is passed to SetValue along with the value, so picking an
                // agreement records it as viewed.
                SetValue(() => SelectedAgreement, value, () => AddReadProtocol(value));
            }
        }

        /// <summary>
        /// 确认授权信息
        /// </summary>
        public string ConfirmMessage
        {
            get { return GetValue(() => ConfirmMessage); }
            set { SetValue(() => ConfirmMessage, value); }
        }

        /// <summary>
        /// 是否显示日期时间
        /// </summary>
        public bool ShowDateTime
        {
            get { return GetValue(() => ShowDateTime); }
            set { SetValue(() => ShowDateTime, value); }
        }

        /// <summary>
        /// 是否准备好了
        /// </summary>
        public bool IsReady
        {
            get { return GetValue(() => IsReady); }
            set { SetValue(() => IsReady, value); }
        }

        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead
        {
            get { return GetValue(() => IsRead); }
            set { SetValue(() => IsRead, value); }
        }

        /// <summary>
        /// A bool parameter changes only ShowDateTime and leaves the list untouched. Parameters of
        /// any other type are ignored.
        /// </summary>
        public override void UpdateParam(object param)
        {
            if (param is List<AgreementInfoQryResponse>)
            {
                var list = param as List<AgreementInfoQryResponse>;

                // Selecting the first item marks it read at once. An empty list selects nothing.
                var infos = list.Select(i => new AgreementInfo(i));
                AgreementInfos = new ObservableCollection<AgreementInfo>(infos);
                SelectedAgreement = AgreementInfos.FirstOrDefault();
            }
            if (param is bool)
            {
                // Unboxes the bool. The comparison with true turns the nullable result into a
                // plain bool.
                ShowDateTime = (param as bool?) == true;
            }
        }

        #region Command

        public ICommand OKCommand
        {
            get
            {
                // Closes with true without checking IsReady itself.
                return new DelegateCommand(() =>
                {
                    TryClose(true);
                });
            }
        }

        #endregion

        private void AddReadProtocol(AgreementInfo info)
        {
            if (info != null)
            {
                // A count of zero means this FileNum has not been recorded yet, so selecting the
                // same agreement again adds nothing. For example, with three agreements, selecting
                // 1, 2, 1, 3 grows the list to 1, 2, 2, 3 entries.
                if (checkedAgreementList.Count(i => i == info.Agreement.FileNum) == 0)
                {
                    checkedAgreementList.Add(info.Agreement.FileNum);
                    // In that example, IsReady turns true on the third distinct agreement. Nothing
                    // in this class sets it back to false.
                    if (checkedAgreementList.Count == AgreementInfos.Count)
                    {
                        IsReady = true;
                    }
                }
            }
        }
    }
}
