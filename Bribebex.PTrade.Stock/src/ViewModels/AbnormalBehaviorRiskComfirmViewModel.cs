/*
 * A confirmation dialog model for an order that a risk check has flagged as abnormal behaviour.
 * OnOpened copies the identifiers from abnormalBehaviorRiskResult into bindable properties. It
 * then builds a one-row order table from the inherited order fields. It also builds one
 * risk-detail row per entry, filling the '#' gaps in each description with that entry's
 * parameters. Two commands close the dialog: each stores the chosen amount in riskEntrustAmount
 * (the originally entered amount or the suggested one) and sets DialogResult to true.
 * abnormalBehaviorRiskResult must be assigned before OnOpened runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.TradeApi;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using System.Xml.Serialization;
using System.Windows.Controls.Primitives;
using System.Windows.Media.TextFormatting;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 异常行为通知ViewModel
    /// </summary>
    public class AbnormalBehaviorRiskComfirmViewModel : EntrustConfirmPlugin
    {
        /// <summary>
        /// 风险提示数据
        /// </summary>
        public AbnormalBehaviorRiskResult abnormalBehaviorRiskResult { get; set; }
        /// <summary>
        /// 允许下单数量
        /// </summary>
        public int riskEntrustAmount { get; set; }

        /// <summary>
        /// 风控类别
        /// C-止损类型风控 B-资产类型风控 G-规模类型风控 R-评级类型风控 W-事物类型风控 T-情绪类型 I-持仓个股类型 O-操作类型风控
        /// </summary>
        public Char RiskIndexType
        {
            get
            {
                return this.GetValue<Char>(() => this.RiskIndexType);
            }
            set
            {
                this.SetValue<Char>(() => this.RiskIndexType, value);
            }
        }

        /// <summary>
        /// 风控id
        /// </summary>
        public string RiskIndexId
        {
            get
            {
                return this.GetValue<string>(() => RiskIndexId);
            }
            set
            {
                this.SetValue<string>(() => this.RiskIndexId, value);
            }
        }

        /// <summary>
        /// 风控级别
        /// </summary>
        public Char RiskTriggerWarnModel
        {
            get
            {
                return this.GetValue<Char>(() => this.RiskTriggerWarnModel);
            }
            set
            {
                this.SetValue<Char>(() => this.RiskTriggerWarnModel, value);
            }
        }

        /// <summary>
        /// 委托信息
        /// </summary>
        public ObservableCollection<EntrustQryResponse> EntrustRequestInfos
        {
            get
            {
                return this.GetValue<ObservableCollection<EntrustQryResponse>>(() => this.EntrustRequestInfos);
            }
            set
            {
                this.SetValue<ObservableCollection<EntrustQryResponse>>(() => this.EntrustRequestInfos, value);
            }
        }

        /// <summary>
        /// 风控明细
        /// </summary>
        public ObservableCollection<RiskTriggerInfoQryResponse> RiskIndexDetailInfos
        {
            get
            {
                return this.GetValue<ObservableCollection<RiskTriggerInfoQryResponse>>(() => this.RiskIndexDetailInfos);
            }
            set
            {
                this.SetValue<ObservableCollection<RiskTriggerInfoQryResponse>>(() => this.RiskIndexDetailInfos, value);
            }
        }

        /// <summary>
        /// 系统建议风控数量
        /// </summary>
        public int SuggestAmount
        {
            get
            {
                return this.GetValue<int>(() => this.SuggestAmount);
            }
            set
            {
                this.SetValue<int>(() => this.SuggestAmount, value);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AbnormalBehaviorRiskComfirmViewModel()
            : base()
        {
        }

        /// <summary>
        /// 窗口打开调用
        /// </summary>
        public override void OnOpened()
        {
            // abnormalBehaviorRiskResult is dereferenced without a check, so if it is still null
            // when the window opens, a NullReferenceException is thrown here.
            RiskIndexType = abnormalBehaviorRiskResult.RiskIndexType;
            RiskIndexId = abnormalBehaviorRiskResult.RiskIndexId;
            RiskTriggerWarnModel = abnormalBehaviorRiskResult.RiskTriggerWarnModel;
            // _SetRiskInfo reads the inherited StockCode, StockName, EntrustBS, EntrustPrice and
            // EntrustAmount, so those must already hold the pending order.
            _SetRiskInfo();
            _SetRiskDetail(abnormalBehaviorRiskResult);
        }

        /// <summary>
        /// 设置风险明细
        /// </summary>
        private void _SetRiskDetail(AbnormalBehaviorRiskResult riskResult)
        {
            // EnableAmount becomes the suggested amount that OnSuggestAmount later copies into
            // riskEntrustAmount.
            SuggestAmount = riskResult.EnableAmount;
            List<RiskTriggerInfoQryResponse> list = new List<RiskTriggerInfoQryResponse>();
            // Each key produces one row. The same key must also exist in TriggerParamDict, because
            // its value is read below as the row's Remark.
            foreach (string rIndex in riskResult.ParamDict.Keys)
            {
                RiskTriggerInfoQryResponse info = new RiskTriggerInfoQryResponse();
                string param = riskResult.ParamDict[rIndex].RiskIndexDescription;
                // Empty pieces are dropped. For example, "loss over #% of assets" splits into
                // "loss over " and "% of assets", two pieces, so RiskParameterA is placed between
                // them. A leading, trailing or doubled '#' yields no extra piece, so "#x" gives a
                // single piece.
                string[] pType = param.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                // A description with n pieces receives the first n-1 of RiskParameterA to
                // RiskParameterD, in that order, between the pieces.
                switch (pType.Length)
                {
                    case 1:
                        // A single piece means there is nowhere to insert a parameter. The
                        // original text is shown as written, including any leading or trailing
                        // '#'.
                        info.RiskIndexDescription = param;
                        break;
                    case 2:
                        info.RiskIndexDescription = pType[0] + riskResult.ParamDict[rIndex].RiskParameterA + pType[1];
                        break;
                    case 3:
                        info.RiskIndexDescription = pType[0] + riskResult.ParamDict[rIndex].RiskParameterA + pType[1] + riskResult.ParamDict[rIndex].RiskParameterB + pType[2];
                        break;
                    case 4:
                        info.RiskIndexDescription = pType[0] + riskResult.ParamDict[rIndex].RiskParameterA + pType[1] + riskResult.ParamDict[rIndex].RiskParameterB + pType[2] + riskResult.ParamDict[rIndex].RiskParameterC + pType[3];
                        break;
                    case 5:
                        info.RiskIndexDescription = pType[0] + riskResult.ParamDict[rIndex].RiskParameterA + pType[1] + riskResult.ParamDict[rIndex].RiskParameterB + pType[2] + riskResult.ParamDict[rIndex].RiskParameterC + pType[3] + riskResult.ParamDict[rIndex].RiskParameterD + pType[4];
                        break;
                    // This covers zero pieces (an empty description, or one made only of '#') and
                    // more than five pieces. In both cases the raw description is shown with no
                    // parameters filled in.
                    default:
                        info.RiskIndexDescription = param;
                        break;
                }
                info.Remark = riskResult.TriggerParamDict[rIndex];
                list.Add(info);
            }

            // The collection is replaced as a whole rather than edited, and it holds rows in the
            // order the keys were enumerated.
            RiskIndexDetailInfos = new ObservableCollection<RiskTriggerInfoQryResponse>(list);
        }
        /// <summary>
        /// 下单手数命令
        /// </summary>
        public ICommand EntrustAmountCommand
        {
            get
            {
                // Each read of this property creates a new DelegateCommand bound to
                // OnEntrustAmount.
                return new DelegateCommand(OnEntrustAmount);
            }
        }
        /// <summary>
        /// 系统建议手数命令
        /// </summary>
        public ICommand SuggestAmountCommand
        {
            get
            {
                // Like EntrustAmountCommand, this property creates a new command on every read.
                return new DelegateCommand(OnSuggestAmount);
            }
        }

        /// <summary>
        /// 设置委托信息
        /// </summary>
        private void _SetRiskInfo()
        {
            List<EntrustQryResponse> list = new List<EntrustQryResponse>();
            // The grid shows only this one row, which holds the order being confirmed.
            EntrustQryResponse info = new EntrustQryResponse()
            {
                StockCode = this.StockCode,
                StockName = this.StockName,
                EntrustBS = this.EntrustBS,
                EntrustPrice = EntrustPrice,
                EntrustAmount = EntrustAmount
            };
            list.Add(info);

            EntrustRequestInfos = new ObservableCollection<EntrustQryResponse>(list);
        }

        /// <summary>
        /// 下单手数命令
        /// </summary>
        protected virtual void OnEntrustAmount()
        {
            // The user keeps the amount they entered, ignoring the suggestion. The method is
            // virtual, so subclasses can change what is stored before the dialog closes.
            riskEntrustAmount = EntrustAmount;
            DialogResult = true;
        }
        /// <summary>
        /// 系统建议手数命令
        /// </summary>
        protected virtual void OnSuggestAmount()
        {
            // SuggestAmount was set from EnableAmount in _SetRiskDetail, so this method gives the
            // right value only after OnOpened has run.
            riskEntrustAmount = SuggestAmount;
            DialogResult = true;
        }
    }
}
