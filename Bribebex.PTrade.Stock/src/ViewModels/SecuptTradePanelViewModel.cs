/*
 * Drives an order-entry panel that adds counterparty fields and a reduction flag on top of
 * StockEntrustPanel by overriding its hooks. InitialEntrustProps builds the selectable entrust
 * properties from system config, filtered by exchange. CheckInput and ConfirmEntrust validate the
 * input and show a confirmation dialog, then Entrust builds a SecuprtEntrustRequest and sends it
 * through SecuUser.Api. The IsReduction flag is shared state: changing it re-runs
 * UpdateEnableAmount, and the enable-buy and enable-sell queries turn it into '1' or '0'.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so every panel keeps its own
    /// field values.
    /// </summary>
    [Export("SecuptTradePanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SecuptTradePanelViewModel : StockEntrustPanel
    {
        /// <summary>
        /// 协议人姓名
        /// </summary>
        public string RelationName
        {
            get { return GetValue(() => RelationName); }
            set { SetValue(() => RelationName, value); }
        }
        /// <summary>
        /// 协议人电话
        /// </summary>
        public string RelationTel
        {
            get { return GetValue(() => RelationTel); }
            set { SetValue(() => RelationTel, value); }
        }
        /// <summary>
        /// 减持类别
        /// </summary>
        public char ReductionType
        {
            get { return GetValue(() => ReductionType); }
            set { SetValue(() => ReductionType, value); }
        }
        /// <summary>
        /// 协商减持参与人
        /// </summary>
        public string CbpconferId
        {
            get { return GetValue(() => CbpconferId); }
            set { SetValue(() => CbpconferId, value); }
        }
        /// <summary>
        /// 三板协议转让座位号
        /// </summary>
        public string PropSeatNo
        {
            get { return GetValue(() => PropSeatNo); }
            set { SetValue(() => PropSeatNo, value); }
        }
        /// <summary>
        /// 是否为减持
        /// </summary>
        public bool IsReduction
        {
            get { return GetValue(() => IsReduction); }
            set
            {
                // The callback passed here refreshes the enabled amount and logs the new flag
                // whenever IsReduction is set through this setter.
                SetValue(
                    () => IsReduction,
                    value,
                    async () =>
                    {
                        await UpdateEnableAmount();
                        LogHelper.LogInfo(value.ToString(), "SecuptViewModel");
                    });
            }
        } 

        protected override void InitialEntrustProps()
        {
            string filter = "210";

            // Exchange "2" offers ten property codes and any other exchange offers five; the
            // initial "210" above is always replaced by one of these lists.
            if (ExchangeType == "2")
            { 
                filter = "21001,21002,21011,21012,21021,21022,21031,21032,21041,21042";
            }
            else
            {
                filter = "21003,21013,21023,21033,21043";
            }

            var EntrustPropGroup = Global.SystemConfig["StockEntrustProp"]["EntrustProp"].Items;

            var list = new List<ConfigItem>();
              
            // The filter is split on commas so a key passes only when it equals one of the
            // listed codes in full.
            var temp = from i in EntrustPropGroup where filter.Split(',').Contains(i.Key) select new ConfigItem() { Key = i.Key, Name = i.Name };

            foreach (var obj in temp)
            { 
                list.Add(obj);
            }

            // Items keep their config order, so with exchange "1" the first configured key among
            // 21003 to 21043 becomes the selected EntrustProp.
            EntrustProps = list.GoObservableCollection();
            EntrustProp = EntrustProps[0].Key;
        }
        protected override void SetEntrustProp()
        {
            EntrustProp = "210";
        }

        protected override async Task<Reply> Entrust()
        {
            // An empty price falls back to DefaultEntrustPrice, and an empty amount is sent as 0.
            var price = EntrustPrice ?? DefaultEntrustPrice;
            char reductionType = '0';
            // For exchange "1", a property found within the text "210,211" sends reduction type
            // '0' whatever IsReduction says; every other case follows the flag.
            if (ExchangeType == "1" && "210,211".Contains(EntrustProp))
            {
                reductionType = '0';
            }
            else
            {
                reductionType = IsReduction ? '1' : '0';
            }
            var request = new SecuprtEntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustPrice = price,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustProp = EntrustProp,
                EntrustBS = EntrustBS,
                ReductionType = reductionType,
                AgreementId = AgreementId
            };

            // Properties "210" and "211" carry the seat number and participant id, and any other
            // property carries counterparty name and phone, so only one pair is set on the
            // request.
            if (EntrustProp == "210" || EntrustProp == "211")
            {
                request.PropSeatNo = PropSeatNo;
                request.CbpconferId = CbpconferId;
            }
            else
            {
                request.RelationName = RelationName;
                request.Relation_Tel = RelationTel;
            }

            return await SecuUser.Api.SecuprtEntrust(request);
        }
        protected override void UpdateEntrustQueryInfo()
        {
            var message = new AHStockRefreshMessage
            {
                GroupId = GroupId,
                Source = this,
                Mode = 1
            };
            // GroupId and Mode 1 travel with the message, so subscribers can limit their refresh
            // to this panel's group.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        protected override bool ConfirmEntrust()
        {
            // For example, exchange "1", property "210" and a filled seat number show "211" in the
            // dialog, while Entrust still sends the unchanged EntrustProp.
            var prop = (!string.IsNullOrEmpty(PropSeatNo) && ExchangeType == "1" && EntrustProp == "210") ? "211" : EntrustProp;
            var vm = new StockEntrustConfirmViewModel
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustProp = prop,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                StockType = StockType,
                IsStarMarketBond = IsStarMarketBond,
                NoticeNo = NoticeNo,
                NoticeInfo = NoticeInfo,
                IsRegistration = IsRegistration
            };

            // ShowDialog returns a nullable bool, so only an explicit true confirms the order;
            // false or null cancels it.
            return WindowManager.ShowDialog(vm) == true;
        }

        /// <summary>
        /// The reduction type here depends only on IsReduction, without the exchange "1" and
        /// 210/211 override that Entrust applies.
        /// </summary>
        protected override async Task<Reply<EnableBuyQryResponse>> EnableBuyQuery(string exchangeType, string stockCode, double price, string entrustProp, char entrustBs)
        {
            var request = new EnableBuyQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = entrustBs,
                StockAccount = StockAccount,
                ReductionType = IsReduction ? '1' : '0'
            };

            return await CompanyService.Instance.GetCompany(SecuUser).GetEnableBuyQuery(request);
        }
        protected override async Task UpdateEnableSellAmount()
        {
            // With an invalid code the query is skipped and EnableAmount keeps its previous value.
            if (!IsValidCode())
            { 
                return;
            }
            // InputConfirmResult is updated in place with the account and reduction flag before it
            // is passed to the company's sell-amount query.
            InputConfirmResult.StockAccount = StockAccount;
            InputConfirmResult.ReductionType = IsReduction ? '1' : '0';
            EnableAmount = await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(InputConfirmResult, EntrustPrice ?? DefaultEntrustPrice, EntrustProp);
        }

        protected override bool CheckInput()
        {
            // Base validation runs first, and each check below stops at the first missing field
            // with a single prompt.
            if (!base.CheckInput())
            {
                return false;
            } 
            // Only the exact value "210" takes the seat and participant path; any other property,
            // "211" included, needs counterparty name and phone.
            if (EntrustProp != "210") 
            {
                if (string.IsNullOrEmpty(RelationName))
                { 
                    MessageBox.Info("请输入交易对手名称", "提示");
                    return false;
                }
                if (string.IsNullOrEmpty(RelationTel))
                { 
                    MessageBox.Info("请输入交易对手联系电话", "提示");
                    return false;
                } 
            }
            else 
            {
                if (string.IsNullOrEmpty(PropSeatNo))
                {
                    MessageBox.Info("请输入协议转让席位", "提示");
                    return false;
                }

                if (string.IsNullOrEmpty(CbpconferId))
                {
                    MessageBox.Info("请输入选择参与的主协商机构", "提示");
                    return false;
                } 
            }

            return true;
        }
    }
}
