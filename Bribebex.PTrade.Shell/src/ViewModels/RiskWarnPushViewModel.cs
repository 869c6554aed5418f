/*
 * Collects pushed risk-control warnings for display, newest first. Each incoming RiskWarnData
 * carries a packed T2 buffer, and HandleMessage walks its rows and, per row, the nested buffer in
 * entrust_content. Each nested row yields one record joining the row's order fields with the
 * nested template and threshold fields, and a row without a nested buffer yields one account-only
 * record. HandlePromptMessage empties the list first when isClose is set.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class RiskWarnPushViewModel : NotificationViewModel
    {
        public RiskWarnPushViewModel(): base(0)
        {
            RiskInfo = new ObservableCollection<RiskWarnData>();
        }

        public ObservableCollection<RiskWarnData> RiskInfo
        {
            get { return GetValue<ObservableCollection<RiskWarnData>>(() => RiskInfo); }
            set { SetValue(() => RiskInfo, value); }
        }
        
        /// <summary>
        /// When isClose is set, the existing records are dropped before the base class processes
        /// the prompt, so earlier warnings do not pile up in the list.
        /// </summary>
        protected override void HandlePromptMessage(PromptMessage promptMessage)
        {
            //只保存最后 次的数据
            if (isClose)
            {
                RiskInfo.Clear();
            }           
            base.HandlePromptMessage(promptMessage);
        }
        
        protected override void HandleMessage(object message)
        {
            // The message is expected to be a RiskWarnData; its EntrustClob is the packed result
            // set walked below, whose rows carry the order fields.
            RiskWarnData riskWarnData = message as RiskWarnData;
            Bribebex.Debug.DebugHelper.SendT2Return(riskWarnData.EntrustClob,360011);
            var t2unpacker = TORREBEX.WPF.Core.UcfContext.T2.GetT2UnPacker(riskWarnData.EntrustClob);
            while (!t2unpacker.IsEOF)
            {
                // A fresh holder per outer row starts from the message's account, branch and
                // risk-control kind, which every record built from this row repeats.
                RiskWarnData subData = new RiskWarnData();
                subData.FundAccount = riskWarnData.FundAccount;
                subData.BranchNo = riskWarnData.BranchNo;
                subData.RiskcontrolKind = riskWarnData.RiskcontrolKind;
                
                // A row's entrust_content holds its own nested buffer of risk details; when it is
                // missing, the row yields an account-only record instead.
                var entrustClob = t2unpacker.GetRaw("entrust_content");
                if (entrustClob != null)
                {
                    var htUnPacker = TORREBEX.WPF.Core.UcfContext.T2.GetT2UnPacker(entrustClob);
                    while (!htUnPacker.IsEOF)
                    {
                        // The order fields come from the outer unpacker even inside this inner
                        // loop, so every nested row of one outer row gets the same order values.
                        subData.ExchangeType = t2unpacker.GetStr("exchange_type");
                        subData.EntrustProp = t2unpacker.GetStr("entrust_prop"); //委托属性
                        subData.EntrustBs = t2unpacker.GetChar("entrust_bs"); //委托方向
                        subData.StockCode = t2unpacker.GetStr("stock_code"); //证券代码
                        subData.ExchangeKind = t2unpacker.GetStr("exchange_kind"); //交易市场
                        subData.TriggerFlag = t2unpacker.GetChar("triggerflag"); //需要触发的标志位
                        subData.SerialNo = t2unpacker.GetChar("serial_no"); //下单序列号
                        subData.EntrustAmount = t2unpacker.GetInt("entrust_amount"); //委托数量
                        subData.EntrustPrice = t2unpacker.GetDouble("entrust_price"); //委托价格

                        //风控委托详情
                        subData.RisktemplateId = htUnPacker.GetStr("risktemplate_id"); //模板Id
                        subData.TemplateName = htUnPacker.GetStr("template_name"); //模板名
                        subData.ThresholdName = htUnPacker.GetStr("threshold_name"); //阈值名
                        subData.RcriskindexKind = htUnPacker.GetStr("rcriskindex_kind"); //风险指标类型
                        subData.RcsubRiskindexKind = htUnPacker.GetStr("rcsub_riskindex_kind"); //风险指标子类型
                        subData.RiskfactorId = htUnPacker.GetInt("riskfactor_id"); //风险因子id
                        subData.ThresholdValue = htUnPacker.GetDouble("threshold_value"); //预警阈值
                        subData.RctriggeredValue = htUnPacker.GetDouble("rctriggered_value"); //触发时指标值
                        subData.RclogicalRelation = htUnPacker.GetChar("rclogical_relation"); //逻辑关系
                        subData.EntrustType = htUnPacker.GetChar("entrust_type"); //风控触发类型
                        subData.AccountLevel = htUnPacker.GetChar("account_level"); //客户风险等级
                        
                        // A separate copy is made for each nested row because subData is
                        // overwritten on the next pass; inserting subData itself would leave every
                        // entry from this row pointing at the same, last-written object.
                        var data = new RiskWarnData()
                        {
                            FundAccount = subData.FundAccount, //资金帐号
                            BranchNo = subData.BranchNo, //营业部代码
                            RiskcontrolKind = subData.RiskcontrolKind, //风控指标类型
                            ExchangeType = subData.ExchangeType, //交易市场
                            EntrustProp = subData.EntrustProp, //委托属性
                            EntrustBs = subData.EntrustBs, //委托方向
                            StockCode = subData.StockCode, //证券代码
                            ExchangeKind = subData.ExchangeKind, //交易市场
                            TriggerFlag = subData.TriggerFlag, //触发标志位
                            SerialNo = subData.SerialNo, //下单序列号
                            EntrustAmount = subData.EntrustAmount, //委托数量
                            EntrustPrice = subData.EntrustPrice, //委托价格

                            RisktemplateId = subData.RisktemplateId, //模板Id
                            TemplateName = subData.TemplateName, //模板名
                            ThresholdName = subData.ThresholdName, //阈值名
                            RcriskindexKind = subData.RcriskindexKind, //风险指标类型
                            RcsubRiskindexKind = subData.RcsubRiskindexKind, //风险指标子类型
                            RiskfactorId = subData.RiskfactorId, //风险因子id
                            ThresholdValue = subData.ThresholdValue, //预警阈值
                            RctriggeredValue = subData.RctriggeredValue, //触发时指标值
                            RclogicalRelation = subData.RclogicalRelation, //逻辑关系
                            EntrustType = subData.EntrustType, //风控触发类型
                            AccountLevel = subData.AccountLevel, //客户风险等级
                        };
                        // Inserting at 0 puts the newest first: nested rows A then B end up listed
                        // as B, A.
                        RiskInfo.Insert(0, data);
                        // Without advancing, IsEOF would never become true and this loop would not
                        // end.
                        htUnPacker.Next();
                    }
                }
                else
                {
                    // Only the three account fields are set, so the order and risk columns stay
                    // unset for this record.
                    var data = new RiskWarnData()
                    {
                        FundAccount = subData.FundAccount, //资金帐号
                        BranchNo = subData.BranchNo, //营业部代码
                        RiskcontrolKind = subData.RiskcontrolKind, //风控指标类型
                    };
                    RiskInfo.Insert(0, data);
                }

                // Advances to the next outer row; each one is processed on its own with a new
                // holder.
                t2unpacker.Next();
            }
        }
    }
}
