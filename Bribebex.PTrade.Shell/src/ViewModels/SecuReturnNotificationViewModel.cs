/*
 * Lists securities deal returns as notification entries, newest first. Each DealReturn message
 * becomes one entry, with the stock name looked up from its code and exchange type and a remark
 * derived from its entrust property, real type and real status. HandlePromptMessage empties the
 * list first when isClose is set.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class SecuReturnNotificationViewModel : NotificationViewModel
    {
        public SecuReturnNotificationViewModel()
            : base(0)
        {
            NotificationInfos = new ObservableCollection<SecuReturnNotificationInfo>();
        }

        public ObservableCollection<SecuReturnNotificationInfo> NotificationInfos
        {
            get { return GetValue<ObservableCollection<SecuReturnNotificationInfo>>(() => NotificationInfos); }
            set { SetValue(() => NotificationInfos, value); }
        }
        
        /// <summary>
        /// Clearing before the base call means entries from earlier prompts are dropped once
        /// isClose is set.
        /// </summary>
        protected override void HandlePromptMessage(PromptMessage promptMessage)
        {
            //只保存最后 次的数据
            if (isClose)
            {
                NotificationInfos.Clear();
            }           
            base.HandlePromptMessage(promptMessage);
        }
        
        protected override void HandleMessage(object message)
        {
            // Messages of any other type add nothing.
            if (message is DealReturn dealReturn)
            {
                var secuReturnNotificationInfo=new SecuReturnNotificationInfo()
                {
                    StockCode=dealReturn.StockCode,  //证券代码
                    StockName= MarketExchangeTypeHelper.GetStockName(dealReturn.StockCode,dealReturn.ExchangeType),  //证券名称
                    BusinessId=dealReturn.BusinessId, //成交编号
                    BusinessTime=dealReturn.BusinessTime,//成交时间
                    BusinessAmount=dealReturn.BusinessAmount,//成交数量
                    BusinessPrice=dealReturn.BusinessPrice,//成交价格
                    EntrustBS=dealReturn.EntrustBS,//买卖方向
                    Remark=ReturnNotificationHelper.GetSecuReturnRemark(dealReturn.EntrustProp,dealReturn.RealType ,dealReturn.RealStatus) //备注
                };
                // Inserting at index 0 keeps the latest deal at the top: deals D1 then D2 leave
                // the list as D2, D1.
                NotificationInfos.Insert(0, secuReturnNotificationInfo);
            }
        }
    }
}
