/*
 * Shows a confirmation dialog that lists triggered abnormal-behavior risk indices and the orders
 * that triggered them, and lets the user withdraw the checked orders or continue. Update merges
 * each incoming risk result into the two lists. It skips risk indices already present by type and
 * id, and orders already present by entrust number. IsSelectedAll and SelectAll share the
 * isUpdated flag, so recalculating the select-all checkbox during Update never overwrites
 * per-order choices. Choosing yes sends one batch withdraw for checked cancellable orders and
 * closes. Closing clears both lists for the next use.
 */
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Views;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;



using Bribebex.TradeApi;
using System.Windows.Interactivity;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class AbnormalBehaviorRiskWithdrawViewModel : EntrustConfirmPlugin
    {
        /// <summary>
        /// 触发风控指标列表
        /// </summary>
        public ObservableCollection<RiskTriggerInfoQryResponse> RiskTriggerInfos
        {
            get { return GetValue(() => RiskTriggerInfos); }
            set { SetValue(() => RiskTriggerInfos, value); }
        }

        /// <summary>
        /// 委托查询列表
        /// </summary>
        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 是否选中选择框
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            // Setting the property also calls SelectAll with the new value, which applies it to
            // every cancellable order unless Update is running.
            set { SetValue(() => IsSelectedAll, value, () => SelectAll(value)); }
        }

        #region   授权窗口状态

        /// <summary>
        /// 打开授权窗口执行的方法
        /// </summary>
        public override void OnOpened()
        {
        }

        /// <summary>
        /// 关闭授权窗口执行的方法
        /// </summary>
        public override void OnClosed()
        {
            // New empty collections are assigned so the next opening shows no rows left from
            // earlier updates.
            RiskTriggerInfos = new ObservableCollection<RiskTriggerInfoQryResponse>();
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            base.OnClosed();
        }

        #endregion

        #region   按钮按下状态

        /// <summary>
        /// 用户点击按钮执行的方法--撤销委托
        /// </summary>
        protected override void OnYes()
        {
            // BatchWithdraw is async void, so TryClose runs without waiting for the server reply;
            // result messages appear later.
            BatchWithdraw();
            TryClose();
        }

        /// <summary>
        /// 用户点击按钮执行的方法--继续委托
        /// </summary>
        protected override void OnNo()
        {
            TryClose();
        }

        #endregion

        /// <summary>
        /// 构造方法(主构造函数中写的代码最多是完成View中控件和ViewModel中数据的绑定操作,除此之外我们还可以进行一些初始化数据的操作)
        /// </summary>

        public AbnormalBehaviorRiskWithdrawViewModel()
        {
            RiskTriggerInfos = new ObservableCollection<RiskTriggerInfoQryResponse>();
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
        }

        /// <summary>
        /// 显示异常行为信息
        /// </summary>
        public void Update(AbnormalBehaviorRiskResult riskResult)
        {
            // Raised so the IsSelectedAll assignment below only refreshes the checkbox and leaves
            // each order's checked state unchanged.
            isUpdated = true;
            // Each RiskIndexType and RiskIndexId pair is listed once, however many results repeat
            // it.
            if (!RiskTriggerInfos.Any(r => r.RiskIndexType == riskResult.RiskIndexType
            && r.RiskIndexId == riskResult.RiskIndexId))
            {
                var riskInfo = new RiskTriggerInfoQryResponse()
                {
                    RiskIndexType = riskResult.RiskIndexType,
                    RiskIndexId = riskResult.RiskIndexId
                };
                RiskTriggerInfos.Add(riskInfo);
            }

            for (int i = 0; i < riskResult.TriggerEntrustInfos.Count; i++)
            {
                // A JSON round trip builds a new EntrustQryResponse from the trigger entry,
                // matching properties by name; unmatched properties keep their defaults.
                var entrustInfo = JsonConvert.DeserializeObject<EntrustQryResponse>(JsonConvert.SerializeObject(riskResult.TriggerEntrustInfos[i]));
                // Cancellable orders start checked; orders that cannot be cancelled start
                // unchecked.
                entrustInfo.IsChecked = entrustInfo.CanCancel;
                // An order already listed with the same EntrustNo is kept as is, so a checked
                // state the user changed survives later updates.
                if (EntrustInfos.Any(e => e.EntrustNo == entrustInfo.EntrustNo))
                {
                    var existEntrust = EntrustInfos.First(e => e.EntrustNo == entrustInfo.EntrustNo);
                }
                else
                {
                    EntrustInfos.Add(entrustInfo);
                }
            }

            // True unless some cancellable order is unchecked. For example, a checked cancellable
            // order plus an unchecked non-cancellable one gives true, and an empty list also gives
            // true.
            IsSelectedAll = EntrustInfos.Any(e => e.CanCancel && !e.IsChecked) ? false : true;
            isUpdated = false;
        }

        #region   全选框选中状态

        private bool isUpdated { get; set; }

        /// <summary>
        /// 全选交易记录
        /// </summary>
        /// <param name="isSelect"></param>
        private void SelectAll(bool isSelect)
        {
            // Skips the bulk change while Update recalculates the checkbox.
            if (isUpdated)
                return;
            foreach (var entrustInfo in EntrustInfos)
            {
                // Orders that cannot be cancelled are never toggled.
                if (entrustInfo.CanCancel)
                    entrustInfo.IsChecked = isSelect;
            }
        }

        #endregion

        private async void BatchWithdraw()
        {
            List<WithdrawRequest> batchWithdrawRequests = new List<WithdrawRequest>();
            for (int i = 0; i < EntrustInfos.Count; i++)
            {
                var entrustInfo = EntrustInfos[i];
                // Only rows that are both cancellable and checked become withdraw requests for the
                // current SecuUser.
                if (entrustInfo.CanCancel && entrustInfo.IsChecked)
                {
                    var request = new WithdrawRequest(SecuUser)
                    {
                        EntrustNo = entrustInfo.EntrustNo,
                        EntrustProp = entrustInfo.EntrustProp,
                        ExchangeType = entrustInfo.ExchangeType
                    };
                    batchWithdrawRequests.Add(request);
                }
            }
            // No request is sent when no order qualifies.
            if (batchWithdrawRequests.Count <= 0)
                return;
            var batchWithdrawResp = await SecuUser.BatchWithdraw(batchWithdrawRequests);
            if (batchWithdrawResp.HasError)
            {
                // On failure, the fail sound plays and the returned error info is shown.
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(batchWithdrawResp.ErrorInfo, "撤单失败");
            }
            else
            {
                // Success is reported only when the EntrustWithdrawFlag setting is true. One
                // success shows the entrust number via GetEntrustNoView, and any other count shows
                // the number withdrawn.
                if (SettingService.Read<bool>("EntrustWithdrawFlag"))
                {
                    if (batchWithdrawResp.Response.SuccessNum == 1)
                    {
                        var entrustNo = GetEntrustNoView(batchWithdrawResp.Response.Responses[0].EntrustNo);
                        MessageBox.Success($"成功撤销{entrustNo}号委托", "成功");
                    }
                    else
                    {
                        MessageBox.Success($"成功撤销{batchWithdrawResp.Response.SuccessNum}个委托", "成功");
                    }
                }
            }
        }
    }
}
