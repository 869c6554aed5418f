using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using TORREBEX.Log;
using Bribebex.PTrade.Stock.Advance.Models;
#if !NOUSELICENSE
using Bribebex.License;
[assembly: EnabledAssemblyType]
#endif

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MulAccountViewModel", typeof(IPlugin))]//IPlugin元数据
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 可配置的子功能
        /// </summary>
        private Dictionary<string, IPlugin> plugins;

        /// <summary>
        /// 账户信息
        /// </summary>
        public List<MulAccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }
       /// <summary>
       /// 多账户交易
       /// </summary>
        public IPlugin MulAccountTrade
        {
            get { return GetValue(() => MulAccountTrade); }
            set { SetValue(() => MulAccountTrade, value); }
        }
        /// <summary>
        /// 多账户新股申购
        /// </summary>
        public IPlugin MulAccountNewShare
        {
            get { return GetValue(() => MulAccountNewShare); }
            set { SetValue(() => MulAccountNewShare, value); }
        }
        /// <summary>
        /// 多账户基金申购
        /// </summary>
        public IPlugin MulAccountOpenedFundTrade
        {
            get { return GetValue(() => MulAccountOpenedFundTrade); }
            set { SetValue(() => MulAccountOpenedFundTrade, value); }
        }
        /// <summary>
        /// 担保品划转
        /// </summary>
        public IPlugin MulAccountQueryMarginAsset
        {
            get { return GetValue(() => MulAccountQueryMarginAsset); }
            set { SetValue(() => MulAccountQueryMarginAsset, value); }
        }
        /// <summary>
        /// 多账户网络投票
        /// </summary>
        public IPlugin MulAccountSecuptTrade
        {
            get { return GetValue(() => MulAccountSecuptTrade); }
            set { SetValue(() => MulAccountSecuptTrade, value); }
        }
        /// <summary>
        /// 多账户碎股约定申报
        /// </summary>
        public IPlugin MulRefApplySloEntrust
        {
            get { return GetValue(() => MulRefApplySloEntrust); }
            set { SetValue(() => MulRefApplySloEntrust, value); }
        }
        /// <summary>
        /// 多账户网络投票
        /// </summary>
        public IPlugin MulOnlineVoteInfo
        {
            get { return GetValue(() => MulOnlineVoteInfo); }
            set { SetValue(() => MulOnlineVoteInfo, value); }
        }
        /// <summary>
        /// 多账户港股交易
        /// </summary>
        public IPlugin MulAccountHKTrade
        {
            get { return GetValue(() => MulAccountHKTrade); }
            set { SetValue(() => MulAccountHKTrade, value); }
        }
        /// <summary>
        /// 子功能
        /// </summary>
        public ObservableCollection<IPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }
        /// <summary>
        /// 当前订阅
        /// </summary>
        public IPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            set { SetValue(() => Plugin, value); }
        }

        public MulAccountViewModel()
        {
            this.plugins = new Dictionary<string, IPlugin>();
            this.AccountInfos = new List<MulAccountInfo>();
            this.MulAccountTrade = IoC.Get<IPlugin>(Constant.MULACCOUNT_J_TRADE);
            this.MulAccountHKTrade = IoC.Get<IPlugin>(Constant.MULACCOUNT_J_HK_TRADE);
            this.MulAccountNewShare = IoC.Get<IPlugin>(Constant.MULACCOUNT_J_NEW_SHARE);
            this.MulAccountOpenedFundTrade = IoC.Get<IPlugin>(Constant.MULACCOUNT_J_OPENEDFUND_TRADE);
            this.MulAccountQueryMarginAsset = IoC.Get<IPlugin>(Constant.CREDIT_MG_RIGHT_MUL);
            this.MulAccountSecuptTrade = IoC.Get<IPlugin>(Constant.MULACCOUNT_SECUPT_TRADE);
            this.MulRefApplySloEntrust = IoC.Get<IPlugin>(Constant.REF_APPLY_SLO_ENTRUST_RIGHT_MUL);
            this.MulOnlineVoteInfo = IoC.Get<IPlugin>(Constant.MULACCOUNT_ONLINE_VOTE_INFO);
            this.Plugins = new ObservableCollection<IPlugin>();
            this.TradeMenuId = int.Parse(Constant.TOOL_MUL_ACCOUNT);
            MulAccountTrade.UpdateMenu(TradeMenuId);
            MulAccountNewShare.UpdateMenu(TradeMenuId);
            MulAccountOpenedFundTrade.UpdateMenu(TradeMenuId);
            MulAccountQueryMarginAsset.UpdateMenu(TradeMenuId);
            MulAccountSecuptTrade.UpdateMenu(TradeMenuId);
            MulRefApplySloEntrust.UpdateMenu(TradeMenuId);
            MulOnlineVoteInfo.UpdateMenu(TradeMenuId);
            MulAccountHKTrade.UpdateMenu(TradeMenuId);
            plugins.Add(Constant.MULACCOUNT_J_TRADE, MulAccountTrade);
            plugins.Add(Constant.MULACCOUNT_J_NEW_SHARE, MulAccountNewShare);
            plugins.Add(Constant.MULACCOUNT_J_OPENEDFUND_TRADE, MulAccountOpenedFundTrade);
            plugins.Add(Constant.MULACCOUNT_SECUPT_TRADE, MulAccountSecuptTrade);
            plugins.Add(Constant.REF_APPLY_SLO_ENTRUST_RIGHT_MUL, MulRefApplySloEntrust);
            plugins.Add(Constant.MULACCOUNT_ONLINE_VOTE_INFO, MulOnlineVoteInfo);
            plugins.Add(Constant.MULACCOUNT_J_HK_TRADE, MulAccountHKTrade);
        }

        /// <summary>
        /// 功能菜单打开
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            List<IPlugin> child = new List<IPlugin>();

            string menuId = string.Format(Constant.MULHS_ACCOUNT_TOOL_CONFIGITEM, Constant.TOOL_MUL_ACCOUNT);

            if (Global.SystemConfig.HasItem(menuId))
            {
                foreach (var configItem in Global.SystemConfig.GetItem(menuId).Items)
                {
                    if (!string.IsNullOrEmpty(configItem.Key) && plugins.ContainsKey(configItem.Key))
                    {
                        child.Add(plugins[configItem.Key]);
                    }
                }
            }
            else
            {
                child = CompanyService.Instance.GetCompany(SecuUser).GetMulAccountPlugins(new Dictionary<string, IPlugin>() 
                { { Constant.MULACCOUNT_J_TRADE, MulAccountTrade }
                ,{ Constant.MULACCOUNT_J_NEW_SHARE,MulAccountNewShare}
                ,{ Constant.MULACCOUNT_J_OPENEDFUND_TRADE,MulAccountOpenedFundTrade}
                ,{ Constant.SECUPT_TRADE,MulAccountSecuptTrade} 
                ,{ Constant.REF_APPLY_SLO_ENTRUST_RIGHT,MulRefApplySloEntrust}  
                ,{ Constant.ONLINE_VOTE_INFO,MulOnlineVoteInfo}  
                ,{ Constant.MULACCOUNT_J_HK_TRADE,MulAccountHKTrade}  
                });
                
            }
            //添加担保品管理到菜单,如果有权限
            if (Global.HasCreditRight)
            {
                child.Add(MulAccountQueryMarginAsset);
            }
            Plugins = new ObservableCollection<IPlugin>(child);
            MultiAccountService.Instance.OnAutoLogined += OnMultiAccountChanged;
            MultiAccountService.Instance.OnMultiAccountChange += OnMultiAccountChanged;
            if (MultiAccountService.Instance.IsMulAccountAutoLogined)
            {
                MultiAccountChange();
            }
        }
        /// <summary>
        /// 功能菜单关闭
        /// </summary>
        public override void OnClosed()
        {
            MultiAccountService.Instance.OnMultiAccountChange -= OnMultiAccountChanged;
            MultiAccountService.Instance.OnAutoLogined -= OnMultiAccountChanged;
            MulAccountTrade.OnClosed();
            MulAccountOpenedFundTrade.OnClosed();
        }
        /// <summary>
        /// 账户有变化
        /// </summary>
        private void OnMultiAccountChanged()
        {
            MultiAccountChange();
        }
        /// <summary>
        /// 账户有变化
        /// </summary>
        private void MultiAccountChange()
        {
            AccountInfos = new List<MulAccountInfo>();
            foreach (var item in MultiAccountService.Instance.MultiSecuUsers)
            {
                MulAccountInfo accinfo = new MulAccountInfo()
                {
                    Account = item.FundAccount,
                    SecuUser = item as SecuUser
                };
                AccountInfos.Add(accinfo);
            }
            List<IPlugin> child = new List<IPlugin>();

            string menuId = string.Format(Constant.MULHS_ACCOUNT_TOOL_CONFIGITEM, Constant.TOOL_MUL_ACCOUNT);

            if (Global.SystemConfig.HasItem(menuId))
            {
                foreach (var configItem in Global.SystemConfig.GetItem(menuId).Items)
                {
                    if (!string.IsNullOrEmpty(configItem.Key) && plugins.ContainsKey(configItem.Key))
                    {
                        child.Add(plugins[configItem.Key]);
                    }
                }
            }
            else
            {
                child = CompanyService.Instance.GetCompany(SecuUser).GetMulAccountPlugins(new Dictionary<string, IPlugin>() 
                { 
                { Constant.MULACCOUNT_J_TRADE, MulAccountTrade }
                ,{ Constant.MULACCOUNT_J_NEW_SHARE,MulAccountNewShare}
                ,{ Constant.MULACCOUNT_J_OPENEDFUND_TRADE,MulAccountOpenedFundTrade}
                ,{ Constant.SECUPT_TRADE,MulAccountSecuptTrade} 
                ,{ Constant.REF_APPLY_SLO_ENTRUST_RIGHT,MulRefApplySloEntrust}  
                ,{ Constant.ONLINE_VOTE_INFO,MulOnlineVoteInfo}  
                ,{ Constant.MULACCOUNT_J_HK_TRADE,MulAccountHKTrade}  
                });
            }
            foreach (var item in child)
            {
                if (item is MulAccountTradeViewModel)
                {
                    (item as MulAccountTradeViewModel).CurrGroupChanged(AccountInfos, ToolMenuId);
                }
                else if (item is MulAccountNewShareViewModel)
                {
                    (item as MulAccountNewShareViewModel).CurrGroupChanged(AccountInfos, ToolMenuId);
                }
                else if (item is MulAccountOpenedFundTradeViewModel)
                {
                    (item as MulAccountOpenedFundTradeViewModel).CurrGroupChanged(AccountInfos, ToolMenuId);
                }
                else if (item is MulAccountSecuptTradeViewModel)
                {
                    (item as MulAccountSecuptTradeViewModel).CurrGroupChanged(AccountInfos, ToolMenuId);
                }
                else if (item is MulAccountHKTradeViewModel)
                {
                    (item as MulAccountHKTradeViewModel).CurrGroupChanged(AccountInfos, ToolMenuId);
                }
               
            }
        }

        public void OnImportsSatisfied()
        {
            MulAccountTrade.Title = "多账户交易";
            MulAccountNewShare.Title = "多账户新股申购";
            MulAccountOpenedFundTrade.Title = "多账户基金申购";
            MulAccountQueryMarginAsset.Title = "多账户担保品管理";
            MulAccountSecuptTrade.Title = "多账户网络投票";
            MulRefApplySloEntrust.Title = "多账户碎股约定申报";
            MulOnlineVoteInfo.Title = "多账户网络投票(新股投票)";
            MulAccountHKTrade.Title = "多账户港股交易";
        }
    }
}
